// Stand-in for the maker's version helper: the version of the running program.
using System;
using System.Reflection;

namespace Velvevio.Dottest.Common
{
    public static class ToolVersionUtil
    {
        private static Version Version => Assembly.GetEntryAssembly()?.GetName().Version ?? new Version(0, 0, 0, 0);

        public static string ShortVersion => Version.ToString(3);

        public static string LongVersion => Version.ToString(4);

        public static string InternalVersion => Version.ToString(4);
    }
}
