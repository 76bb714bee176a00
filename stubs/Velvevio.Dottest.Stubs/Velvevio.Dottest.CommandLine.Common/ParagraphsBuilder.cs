// Stand-in for the maker's text builder of usage and invocation paragraphs.
using System.Text;

namespace Velvevio.Dottest.CommandLine.Common
{
    public sealed class ParagraphsBuilder
    {
        private readonly StringBuilder _text = new StringBuilder();

        internal void AppendParagraph(string paragraph)
        {
            if (_text.Length > 0)
            {
                _text.AppendLine();
            }
            _text.AppendLine(paragraph);
        }

        internal void AppendLine(string line)
        {
            _text.AppendLine(line);
        }

        public override string ToString()
        {
            return _text.ToString();
        }
    }
}
