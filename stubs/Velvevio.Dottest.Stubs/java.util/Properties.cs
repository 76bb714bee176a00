// Stand-in for java.util.Properties: string settings read from the Java .properties format.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace java.util
{
    /// <summary>
    /// Parses and writes the Java .properties format over the .NET stream inside a java.io stream,
    /// keeping entries in the inherited Hashtable.
    /// </summary>
    [Serializable]
    public class Properties : Hashtable
    {
        public string getProperty(string key)
        {
            return get(key) as string;
        }

        public string getProperty(string key, string defaultValue)
        {
            return getProperty(key) ?? defaultValue;
        }

        public object setProperty(string key, string value)
        {
            return put(key, value);
        }

        // Reads key/value pairs in the ISO 8859-1 .properties format: '#' and '!' comments,
        // '=', ':' or white space between key and value, backslash escapes and continued lines.
        public void load(java.io.InputStream input)
        {
            var reader = new StreamReader(input.Stream, Encoding.GetEncoding("ISO-8859-1"));
            foreach (string line in LogicalLines(reader))
            {
                int position = 0;
                string key = ReadToken(line, ref position, true);
                while (position < line.Length && IsWhiteSpace(line[position]))
                {
                    position++;
                }
                if (position < line.Length && (line[position] == '=' || line[position] == ':'))
                {
                    position++;
                }
                while (position < line.Length && IsWhiteSpace(line[position]))
                {
                    position++;
                }
                put(key, ReadToken(line, ref position, false));
            }
        }

        // Writes every pair in the same format, after the comments line and a date line.
        public void store(java.io.OutputStream output, string comments)
        {
            var writer = new StreamWriter(output.Stream, Encoding.GetEncoding("ISO-8859-1"));
            if (comments != null)
            {
                // Comments are written as given, whereas Java's store escapes characters above
                // U+00FF and starts each embedded line with '#'.
                writer.Write("#" + comments + "\n");
            }
            // The date uses the current culture's day and month names and has no time zone field,
            // and lines end with '\n', where Java writes English names, a zone and the platform
            // line separator.
            writer.Write("#" + DateTime.Now.ToString("ddd MMM dd HH:mm:ss yyyy") + "\n");
            var names = keys();
            while (names.hasMoreElements())
            {
                string key = (string)names.nextElement();
                writer.Write(Escape(key, true) + "=" + Escape(getProperty(key), false) + "\n");
            }
            writer.Flush();
        }

        private static string Escape(string text, bool isKey)
        {
            var escaped = new StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                switch (c)
                {
                    case '\\': escaped.Append("\\\\"); break;
                    case '\t': escaped.Append("\\t"); break;
                    case '\n': escaped.Append("\\n"); break;
                    case '\r': escaped.Append("\\r"); break;
                    case '\f': escaped.Append("\\f"); break;
                    case '=': case ':': case '#': case '!':
                        escaped.Append('\\').Append(c);
                        break;
                    case ' ':
                        escaped.Append(isKey || i == 0 ? "\\ " : " ");
                        break;
                    default:
                        if (c < 0x20 || c > 0x7e)
                        {
                            escaped.Append("\\u").Append(((int)c).ToString("X4"));
                        }
                        else
                        {
                            escaped.Append(c);
                        }
                        break;
                }
            }
            return escaped.ToString();
        }

        private static IEnumerable<string> LogicalLines(TextReader reader)
        {
            var logical = new StringBuilder();
            bool continued = false;
            string natural;
            while ((natural = reader.ReadLine()) != null)
            {
                string text = natural.TrimStart(' ', '\t', '\f');
                if (!continued && (text.Length == 0 || text[0] == '#' || text[0] == '!'))
                {
                    continue;
                }
                int backslashes = 0;
                while (backslashes < text.Length && text[text.Length - 1 - backslashes] == '\\')
                {
                    backslashes++;
                }
                continued = backslashes % 2 == 1;
                logical.Append(continued ? text.Substring(0, text.Length - 1) : text);
                if (!continued)
                {
                    yield return logical.ToString();
                    logical.Clear();
                }
            }
            if (logical.Length > 0)
            {
                yield return logical.ToString();
            }
        }

        private static string ReadToken(string line, ref int position, bool isKey)
        {
            var token = new StringBuilder();
            while (position < line.Length)
            {
                char c = line[position];
                if (isKey && (c == '=' || c == ':' || IsWhiteSpace(c)))
                {
                    break;
                }
                position++;
                if (c != '\\' || position >= line.Length)
                {
                    token.Append(c);
                    continue;
                }
                char escaped = line[position++];
                switch (escaped)
                {
                    case 't': token.Append('\t'); break;
                    case 'n': token.Append('\n'); break;
                    case 'r': token.Append('\r'); break;
                    case 'f': token.Append('\f'); break;
                    case 'u':
                        token.Append((char)Convert.ToInt32(line.Substring(position, 4), 16));
                        position += 4;
                        break;
                    default: token.Append(escaped); break;
                }
            }
            return token.ToString();
        }

        private static bool IsWhiteSpace(char c)
        {
            return c == ' ' || c == '\t' || c == '\f';
        }
    }
}
