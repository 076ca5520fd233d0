using System.Linq;
using Xunit;

namespace JaldeMex.ConfigBrowseProvider.Tests
{
    [Collection("Sample")]
    public class StartTests
    {
        private readonly SampleFixture sample;

        public StartTests(SampleFixture sample)
        {
            this.sample = sample;
        }

        [Fact]
        public void InitializeRegistersTheEightHierarchies()
        {
            Assert.Equal(
                new[] { "Menus", "Projects", "TopologyCluster", "TopologyMachine", "TopologyClusterProjectBased", "TopologyMachineProjectBased", "TopologyGenericProjectBased", "TopologyOnePassProjectBased" },
                sample.Browse.GetHierarchies().Select(h => h.Name));
        }
    }
}
