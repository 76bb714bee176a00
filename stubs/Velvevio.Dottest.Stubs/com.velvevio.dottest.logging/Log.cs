// Stand-in for the Java part's logging: the converted Java classes in this process log through
// the writer the program sets.
namespace com.velvevio.dottest.logging
{
    public interface ILogWriter
    {
        void log(string message);
        void dispose();
    }

    public static class Log
    {
        private static ILogWriter _writer;

        public static void setWriter(ILogWriter writer)
        {
            _writer = writer;
        }

        internal static void log(string message)
        {
            _writer?.log(message);
        }
    }
}
