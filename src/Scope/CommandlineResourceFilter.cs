/*
 * Accepts every artifact when no resource paths were given on the command line. Otherwise it
 * accepts an artifact only when its full resource path and some given path are prefixes of each
 * other. Paths are split on '/' after trailing slashes are trimmed, and segments are compared
 * case-insensitively under the invariant culture.
 */
using System;
using System.Collections.Generic;
using Velvevio.Dottest.Solutions;
using Velvevio.Dottest.Solutions.Analyzer.Api.Scope;

namespace Velvevio.Dottest.Tool.App.Scope
{
  public class CommandlineResourceFilter : ISolutionScopeFilter
  {
    private readonly IList<ResourcePath> _resources = new List<ResourcePath>();

    public CommandlineResourceFilter(IToolCommandLineInterface commandLine)
    {
      if (commandLine.Resources.Count > 0)
      {
        foreach (string s in commandLine.Resources)
        {
          _resources.Add(new ResourcePath(s));
        }
      }
    }

    public bool Accept(IArtifact artifact)
    {
      if (_resources.Count > 0)
      {
        ResourcePath resourcePath = new ResourcePath(artifact.FullResourcePath);
        foreach (ResourcePath path in _resources)
        {
          // Either direction counts. Given "A/B", both the parent "A" and the child "A/B/C" are
          // accepted, so the containers of a chosen resource stay in scope.
          if (resourcePath.IsPrefixOf(path) || path.IsPrefixOf(resourcePath))
          {
            return true;
          }
        }

        return false;
      }
      else
      {
        return true;
      }
    }

    private class ResourcePath
    {
      private readonly IList<String> _parts;
      private readonly String _path;

      public ResourcePath(String path)
      {
        this._path = path;
        // Trimming first keeps "A/B/" from yielding an empty third segment, which would make it
        // fail to prefix "A/B/C".
        this._parts = path.TrimEnd(new char[] { '/' }).Split(new char[] { '/' });
      }

      public IList<String> Parts
      {
        get { return _parts; }
      }
      
      public bool IsPrefixOf(ResourcePath resourcePath)
      {
        StringComparer comparer = StringComparer.InvariantCultureIgnoreCase;
        // A longer path can never be a prefix. Equal lengths with all segments equal count as a
        // match.
        if (this.Parts.Count <= resourcePath.Parts.Count)
        {
          for (var i = 0; i < this.Parts.Count; i++)
          {
            if (comparer.Compare(this.Parts[i], resourcePath.Parts[i]) != 0)
            {
              return false;
            }
          }
          return true;
        }
        else
        {
          return false;
        }
			
      }

      public override string ToString ()
      {
        return _path;
      }
    }
  }
}
