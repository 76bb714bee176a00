/*
 * Hands out a per-day session number kept in a two-line session.no file under rootDir. The first
 * line holds the date the file was written and the second the last number issued. Each call reads
 * the file, picks the next number, and always rewrites the file with today's date, creating the
 * directory if needed.
 */
using System;
using System.IO;

namespace Velvevio.Dottest.Tool.IISManager.RESTService
{
    static class SessionNumerator
    {
        const string SESSION_NUMERATOR_FILE_NAME = "session.no";

        public static int ComputeSessionNumerator(string rootDir)
        {
            int res = 1;
            string numeratorPath = Path.Combine(rootDir, SESSION_NUMERATOR_FILE_NAME);

            if (!File.Exists(numeratorPath))
            {
                UpdateNumeratorFile(res, numeratorPath);
                return res;
            }
            string[] numeratorLines = File.ReadAllLines(numeratorPath);

            if (numeratorLines.Length == 0)
            {
                UpdateNumeratorFile(res, numeratorPath);
                return res;
            }

            DateTime dt;
            // Counting continues only when the file has at least two lines, the first parses as a
            // date not earlier than today, and the second parses as an int. For example, today's
            // date with 4 gives 5. Any other content, including an older date or a single line,
            // restarts the count at 1.
            if (numeratorLines.Length >= 2 && DateTime.TryParse(numeratorLines[0], out dt))
            {
                if (dt < DateTime.Now.Date)
                {
                    UpdateNumeratorFile(res, numeratorPath);
                    return res;
                }

                int last;
                if (Int32.TryParse(numeratorLines[1], out last))
                {
                    res = last + 1;
                    UpdateNumeratorFile(res, numeratorPath);
                    return res;
                }
            }

            UpdateNumeratorFile(res, numeratorPath);
            return res;
        }

        static void UpdateNumeratorFile(int numeratorValue, string numeratorPath)
        {
            string numeratorContent = DateTime.Now.ToString("yyyy-MM-dd") + "\r\n" + numeratorValue.ToString();

            string dir = Path.GetDirectoryName(numeratorPath);

            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
  
            File.WriteAllText(numeratorPath, numeratorContent);
        }
    }
}
