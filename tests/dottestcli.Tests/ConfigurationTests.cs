/*
 * Loads text through java.util.Properties and checks the typed reads that Configuration gives over
 * it. Load encodes the text as ISO-8859-1 because Properties.load reads a byte stream in that
 * encoding, so comments, escapes and line continuations follow the Java properties format.
 */
using System.Linq;
using System.Text;
using Xunit;

namespace Velvevio.Dottest.Tool.App.Tests
{
    public class ConfigurationTests
    {
        private static Configuration Load(string text)
        {
            var properties = new java.util.Properties();
            using (var input = new java.io.ByteArrayInputStream(Encoding.GetEncoding("ISO-8859-1").GetBytes(text)))
            {
                properties.load(input);
            }
            return new Configuration(properties);
        }

        [Fact]
        public void ReadsSettingsFileValuesTyped()
        {
            // In this syntax # and ! start comments, and =, : or whitespace ends the key. A
            // doubled backslash gives one backslash, and a trailing backslash joins the next line
            // with its leading spaces dropped. An escaped space inside the value is kept, so the
            // last line's key is just "spaced".
            var configuration = Load(
                "# comment\n" +
                "! another comment\n" +
                "count = 42\n" +
                "flag:True\n" +
                "path=C:\\\\dir\\\\file.sln\n" +
                "list=one;\\\n" +
                "     two\n" +
                "spaced key\\ name value\n");

            Assert.Equal("42", configuration.GetString("count"));
            Assert.Equal(42, configuration.GetInt("count"));
            Assert.True(configuration.GetBool("flag"));
            Assert.Equal(@"C:\dir\file.sln", configuration.GetString("path"));
            Assert.Equal("one;two", configuration.GetString("list"));
            Assert.Equal("key name value", configuration.GetString("spaced"));
            Assert.Equal(new[] { "count", "flag", "list", "path", "spaced" }, configuration.Keys.OrderBy(k => k));
        }

        [Fact]
        public void FallsBackWhereValueIsMissingOrUnparsable()
        {
            // Unparsable values behave like missing ones: GetInt gives 0 or the default, and
            // GetBool gives null or the default.
            var configuration = Load("count=many\nflag=maybe\n");

            Assert.Null(configuration.GetString("missing"));
            Assert.Equal("default", configuration.GetString("missing", "default"));
            Assert.Equal(0, configuration.GetInt("count"));
            Assert.Equal(7, configuration.GetInt("count", 7));
            Assert.Equal(7, configuration.GetInt("missing", 7));
            Assert.Null(configuration.GetBool("flag"));
            Assert.True(configuration.GetBool("flag", true));
            Assert.False(configuration.GetBool("missing", false));
        }

        [Fact]
        public void SetPropertyReplacesAndReturnsPreviousValue()
        {
            var configuration = Load("key=old\n");

            // SetProperty returns the value it replaced, or null for a new key.
            Assert.Equal("old", configuration.SetProperty("key", "new"));
            Assert.Null(configuration.SetProperty("other", "value"));
            Assert.Equal("new", configuration.GetString("key"));
        }
    }
}
