// Stand-in for the maker's parser API: a span of source text in a file.
namespace Velvevio.Dottest.Parser.API
{
    public sealed class FileResource
    {
        public FileResource(string path)
        {
            Path = path;
        }

        public string Path { get; }
    }

    public sealed class Location
    {
        public FileResource FileResource { get; set; }
        public int StartLine { get; set; }
        public int StartColumn { get; set; }
        public int EndLine { get; set; }
        public int EndColumn { get; set; }
    }
}
