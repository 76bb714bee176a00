// Stand-in for the maker's test association tags: tag names compared without case, values listed by commas.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velvevio.Dottest.VSTest.Common.Utils
{
    public class AssociationTagUtil
    {
        public string NormalizeTagName(string tagName)
        {
            return tagName.Trim().ToLowerInvariant();
        }

        public IEnumerable<string> ParseTagValue(string tagValue)
        {
            return tagValue.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries).Select(value => value.Trim()).Where(value => value.Length > 0);
        }
    }
}
