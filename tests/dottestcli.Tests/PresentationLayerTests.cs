/*
 * Checks the console copy that PresentationLayer writes to a file: which lines reach the file, and
 * how a path naming a folder is handled.
 */
using System.IO;
using Velvevio.Dottest.Common.Api.Console;
using Velvevio.Dottest.Tool.App.Exceptions.Critical;
using Velvevio.Dottest.Tool.App.UI;
using Xunit;

namespace Velvevio.Dottest.Tool.App.Tests
{
    public class PresentationLayerTests
    {
        [Fact]
        public void OutSwitchCopiesConsoleIntoTheFile()
        {
            // The sub folder does not exist yet, so writing the file there depends on Reinitialize
            // creating it.
            string outFile = Path.Combine(TestFiles.NewFolder(), "sub", "console.txt");
            using (var layer = new PresentationLayer(outFile))
            {
                layer.Reinitialize();
                layer.Console.WriteLine("first line");
                // With verbosity at Normal, the Low severity line is left out of the file, while
                // the error is written as its plain text.
                layer.Console.Verbosity = MessageSeverity.Normal;
                layer.Console.WriteLine("hidden detail", MessageSeverity.Low);
                layer.Console.Error("an error");
            }

            Assert.Equal(new[] { "first line", "an error" }, File.ReadAllLines(outFile));
        }

        [Fact]
        public void OutSwitchNamingADirectoryIsRejected()
        {
            using (var layer = new PresentationLayer(TestFiles.NewFolder()))
            {
                // The directory path is accepted when the layer is constructed and rejected as a
                // bad command-line argument only when Reinitialize runs.
                Assert.Throws<CorruptedCommandLineArgsException>(() => layer.Reinitialize());
            }
        }
    }
}
