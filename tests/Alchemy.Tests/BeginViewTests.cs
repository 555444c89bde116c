using Xunit;

namespace Alchemy.Tests
{
    public class BeginViewTests : Scene
    {
        [Fact]
        public void StartShowsFiveEmptySlots()
        {
            for (int i = 0; i < 5; i++)
                Assert.Equal("空", Text($"ViewManager/beginView/rootFileSelect/{i}/3"));
            Assert.True(Find("ViewManager/beginView/btnNew").activeInHierarchy);
        }
    }
}
