/*
 * Checks the daily session counter that SessionNumerator keeps in a session.no file under a given
 * root folder.
 */
using System;
using System.IO;
using Velvevio.Dottest.Tool.IISManager.RESTService;
using Xunit;

namespace Velvevio.Dottest.Tool.App.Tests
{
    public class SessionNumeratorTests
    {
        [Fact]
        public void CountsSessionsOfTheDayAndRestartsOnANewDay()
        {
            // The root does not exist yet; the later File.WriteAllText into it only works because
            // the first call creates it.
            string root = Path.Combine(TestFiles.NewFolder(), "not-yet-created");

            Assert.Equal(1, SessionNumerator.ComputeSessionNumerator(root));
            Assert.Equal(2, SessionNumerator.ComputeSessionNumerator(root));
            Assert.Equal(3, SessionNumerator.ComputeSessionNumerator(root));

            // The file holds a date line and a count. A count dated yesterday makes numbering
            // restart at 1, and so does content that cannot be read as a date and count.
            File.WriteAllText(Path.Combine(root, "session.no"), DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd") + "\r\n7");
            Assert.Equal(1, SessionNumerator.ComputeSessionNumerator(root));

            File.WriteAllText(Path.Combine(root, "session.no"), "garbage");
            Assert.Equal(1, SessionNumerator.ComputeSessionNumerator(root));
        }
    }
}
