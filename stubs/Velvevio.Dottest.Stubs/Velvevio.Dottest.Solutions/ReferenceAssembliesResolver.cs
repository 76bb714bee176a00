// Stand-in for the maker's resolver of referenced assemblies: the extra folders given with -reference.
using System.Collections.Generic;
using System.IO;

namespace Velvevio.Dottest.Solutions
{
    public sealed class ReferenceAssembliesResolver
    {
        private readonly List<string> _paths = new List<string>();

        public static ReferenceAssembliesResolver Instance { get; } = new ReferenceAssembliesResolver();

        public void AddAdditionalAssembliesPaths(IEnumerable<string> paths)
        {
            foreach (string path in paths)
            {
                string full = Path.GetFullPath(path);
                if (!_paths.Contains(full))
                {
                    _paths.Add(full);
                }
            }
        }
    }
}
