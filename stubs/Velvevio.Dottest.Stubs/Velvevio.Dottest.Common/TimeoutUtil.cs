// Stand-in for the maker's timeout helper.
namespace Velvevio.Dottest.Common
{
    public static class TimeoutUtil
    {
        // The timeout, at most maximum; a timeout that is not positive becomes the default.
        public static double NormalizeTimeout(double timeout, int maximum, int defaultTimeout)
        {
            return timeout <= 0 ? defaultTimeout : timeout > maximum ? maximum : timeout;
        }
    }
}
