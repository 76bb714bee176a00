namespace ProjA
{
    public static class Calc
    {
        // TODO: check for overflow
        public static int Add(int a, int b) => a + b;

        /// <summary>
        /// Goes through Add, so it wraps the same way: Twice(int.MaxValue) gives -2.
        /// </summary>
        public static int Twice(int a) => Add(a, a); // TODO: use a shift
    }
}
