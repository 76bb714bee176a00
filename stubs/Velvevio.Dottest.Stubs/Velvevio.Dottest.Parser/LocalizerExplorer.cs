// Stand-in for the maker's parser: finds where a localizer's symbol is in the sources. The symbol
// index of the parser is not rebuilt, so an explorer knows the locations it is given.
using System.Collections.Generic;
using Velvevio.Dottest.Parser.API;
using Velvevio.Dottest.Symbols.Localizers;

namespace Velvevio.Dottest.Parser
{
    public sealed class LocalizerExplorer
    {
        private readonly Dictionary<string, List<Location>> _locations = new Dictionary<string, List<Location>>();

        public ICollection<Location> GetLocalizerLocation(Localizer localizer)
        {
            return _locations.TryGetValue(localizer.ToString(), out var locations) ? locations : new List<Location>();
        }
    }
}
