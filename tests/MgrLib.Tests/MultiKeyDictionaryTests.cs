using Brimelio.Manager.Toolkit;
using Xunit;

namespace MgrLib.Tests
{
    public class MultiKeyDictionaryTests
    {
        [Fact]
        public void RemoveNotifiesAHandlerThatReadsCount()
        {
            MultiKeyDictionary<string, string, int> map = new MultiKeyDictionary<string, string, int>();
            map.Add("id1", "host1", 1);
            int count = -1;
            map.CollectionChanged += (sender, e) => count = map.Count;
            Assert.True(map.Remove("id1"));
            Assert.Equal(0, count);
        }
    }
}
