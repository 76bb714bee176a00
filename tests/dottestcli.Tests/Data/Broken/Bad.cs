/*
 * Reads an undeclared name, so building the Broken solution fails on this file.
 */
namespace Broken
{
    public class Bad
    {
        public int Value => missing;
    }
}
