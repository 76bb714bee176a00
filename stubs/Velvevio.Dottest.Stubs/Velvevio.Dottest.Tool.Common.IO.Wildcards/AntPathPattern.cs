// Stand-in for the maker's Ant-style path pattern: '**' any directories, '*' and '?' within
// one path element, '/' and '\' alike; the whole path must match, case ignored.
using System.Text;
using System.Text.RegularExpressions;

namespace Velvevio.Dottest.Tool.Common.IO.Wildcards
{
    public sealed class AntPathPattern : Regex
    {
        public AntPathPattern(string pattern)
            : base(ToRegex(pattern), RegexOptions.IgnoreCase | RegexOptions.CultureInvariant)
        {
        }

        private static string ToRegex(string pattern)
        {
            var regex = new StringBuilder("^");
            for (int i = 0; i < pattern.Length; i++)
            {
                char c = pattern[i];
                if (c == '*' && i + 1 < pattern.Length && pattern[i + 1] == '*')
                {
                    i++;
                    if (i + 1 < pattern.Length && (pattern[i + 1] == '/' || pattern[i + 1] == '\\'))
                    {
                        i++;
                        regex.Append(@"(?:.*[/\\])?");
                    }
                    else
                    {
                        regex.Append(".*");
                    }
                }
                else if (c == '*')
                {
                    regex.Append(@"[^/\\]*");
                }
                else if (c == '?')
                {
                    regex.Append(@"[^/\\]");
                }
                else if (c == '/' || c == '\\')
                {
                    regex.Append(@"[/\\]");
                }
                else
                {
                    regex.Append(Escape(c.ToString()));
                }
            }
            return regex.Append('$').ToString();
        }
    }
}
