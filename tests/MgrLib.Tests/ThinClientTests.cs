using Brimelio.Manager.Common;
using Xunit;

namespace MgrLib.Tests
{
    public class ThinClientTests
    {
        [Fact]
        public void DoubleEqualsFilterMatchesOnlyThatName()
        {
            // As the server's client search filters its list with a criteria text.
            ThinClient alpha = new ThinClient("id1") { Name = "alpha" };
            ThinClient beta = new ThinClient("id2") { Name = "beta" };
            Assert.True(alpha.Match("Name == 'alpha'"));
            Assert.False(beta.Match("Name == 'alpha'"));
        }

        [Fact]
        public void NameCriteriaStartingWithNotIsAnInclude()
        {
            // As a group's host-name filter holds its wildcards; only "not " with a space excludes.
            StringCriteria notebooks = new StringCriteria("notebook*");
            Assert.True(notebooks.Include);
            Assert.Equal("notebook*", notebooks.BasePattern);
            Assert.True(new StringCriteria("not LAB*").Excluded);
        }
    }
}
