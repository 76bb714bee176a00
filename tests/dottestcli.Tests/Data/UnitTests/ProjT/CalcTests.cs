/*
 * Three facts: one passes, one fails on a wrong sum, and one carries a pr trait of 12.
 */
using Xunit;

namespace ProjT
{
    public class CalcTests
    {
        [Fact]
        public void AddsTwoNumbers() => Assert.Equal(4, 2 + 2);

        [Fact]
        public void FailsOnPurpose() => Assert.Equal(5, 2 + 2);

        [Fact]
        [Trait("pr", "12")]
        public void TaggedWithPullRequest() => Assert.True(true);
    }
}
