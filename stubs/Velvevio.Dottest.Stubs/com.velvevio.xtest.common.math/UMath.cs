// Stand-in for the Java part's math helpers.
using System;

namespace com.velvevio.xtest.common.math
{
    public static class UMath
    {
        // part of total in percent, rounded half up; 0 when total is 0.
        public static int roundedPercent(int part, int total)
        {
            if (total == 0)
            {
                return 0;
            }
            return (int)Math.Floor(100.0 * part / total + 0.5);
        }
    }
}
