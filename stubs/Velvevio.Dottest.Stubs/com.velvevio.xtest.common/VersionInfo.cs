// Stand-in for the Java part's version number: dotted numbers such as 9.5.0.0, compared part by part.
using System;
using System.Linq;

namespace com.velvevio.xtest.common
{
    public class VersionInfo
    {
        private readonly int[] _parts;

        public VersionInfo(int[] parts)
        {
            _parts = (int[])(parts ?? new int[0]).Clone();
        }

        // Parses "9.5.0.0"; a part takes its leading digits (none: 0). Null for null or empty text.
        public static VersionInfo get(string version)
        {
            if (string.IsNullOrWhiteSpace(version))
            {
                return null;
            }
            return new VersionInfo(version.Trim().Split('.').Select(ParsePart).ToArray());
        }

        private static int ParsePart(string part)
        {
            string digits = new string(part.Trim().TakeWhile(char.IsDigit).ToArray());
            return int.TryParse(digits, out int value) ? value : 0;
        }

        // Negative, zero or positive as this version is lower than, equal to or higher than the other;
        // missing parts count as 0.
        public int compareTo(VersionInfo other)
        {
            int[] otherParts = other?._parts ?? new int[0];
            for (int i = 0; i < Math.Max(_parts.Length, otherParts.Length); i++)
            {
                int mine = i < _parts.Length ? _parts[i] : 0;
                int theirs = i < otherParts.Length ? otherParts[i] : 0;
                if (mine != theirs)
                {
                    return mine.CompareTo(theirs);
                }
            }
            return 0;
        }

        public override string ToString()
        {
            return string.Join(".", _parts);
        }
    }
}
