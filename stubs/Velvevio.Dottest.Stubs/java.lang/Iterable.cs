// Stand-in for java.lang.Iterable, as the converted Java classes expose it to C#.
namespace java.lang
{
    public interface Iterable
    {
        java.util.Iterator iterator();
    }
}
