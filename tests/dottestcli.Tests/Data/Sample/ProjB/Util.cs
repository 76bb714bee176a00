/*
 * Gives ProjB's fixed name as a read-only property.
 */
namespace ProjB
{
    public static class Util
    {
        public static string Name => "ProjB";
    }
}
