// Stand-in for the analysis engine ("the Java part", com.velvevio.dottest.app.DottestApp).
namespace Velvevio.Dottest.Engine
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            return 0;
        }
    }
}
