/*
 * Validates and parses -testTagFilter entries of the form name=values into a map from normalized
 * tag name to a set of tag values.
 */
using System;
using System.Collections.Generic;
using Velvevio.Dottest.VSTest.Common.Utils;

namespace Velvevio.Dottest.Tool.App.CommandLine
{
  class TestTagFilterParser
  {

    private readonly AssociationTagUtil tagUtil =
      new AssociationTagUtil();


    public IDictionary<string, ISet<string>> GetRelationTagsFilter(IToolCommandLineInterface commandLine)
    {
      string reason;
      // Verify accepts a null collection, so it can run before the empty check below.
      if (!Verify(commandLine.TestTagFilter, out reason))
      {
        throw new TestTagFilterSyntaxException(reason);
      }

      if (commandLine.TestTagFilter == null || commandLine.TestTagFilter.Count == 0 ) // empty?
      {
        // Null rather than an empty map signals that no filter applies.
        return null;
      }

      var relationTagsFilter = new Dictionary<string, ISet<string>>();

      foreach (string tagFilterPart in commandLine.TestTagFilter)
      {
        string[] keyAndValue = SplitSwitch(tagFilterPart);

        string tagName = tagUtil.NormalizeTagName( keyAndValue[0] );
        IEnumerable<string> tagValues = tagUtil.ParseTagValue(keyAndValue[1]);

        // Combining tags - many tag values to the same tag name shall be unified.
        if( !relationTagsFilter.ContainsKey( tagName ) ) relationTagsFilter[tagName] = new HashSet<string>(); // init
        // Repeated entries for the same normalized tag name merge, so the set holds the union of
        // all their parsed values.
        relationTagsFilter[tagName].UnionWith( tagValues );
      }

      return relationTagsFilter;
    }

    public static bool Verify( ICollection<string> testTagFilterSwitch, out string reason )
    {
      if ( testTagFilterSwitch != null )
      {
        foreach ( string tagFilterPart in testTagFilterSwitch )
        {
          string[] parts = SplitSwitch( tagFilterPart );

          // Splitting on every '=' means "a=b=c" gives three parts and is rejected, as is an entry
          // with no '=' at all.
          if ( parts.Length != 2 )
          {
            reason = "Expected exactly one equal sign in '" + tagFilterPart + "'";
            return false;
          }

          // A whitespace-only name or value also fails.
          if ( String.IsNullOrWhiteSpace( parts[0] ) )
          {
            reason = "Got empty tag name in '" + tagFilterPart + "'";
            return false;
          }

          if ( String.IsNullOrWhiteSpace( parts[1] ) )
          {
            reason = "Got empty artifacts in '" + tagFilterPart + "'";
            return false;
          }
        }
      }
      reason = null;
      return true;
    }

    private static string[] SplitSwitch( string tagArtifacts )
    {
      // Both Verify and parsing use this helper, so they split entries the same way.
      return tagArtifacts.Split( '=' );
    }
  }
}
