/*
 * Checks what ConfigBrowseProvider.Initialize leaves in the shared sample. The browse provider
 * lists eight hierarchies in a fixed order. The operate provider, used as an authorization
 * provider, grants an action to an authenticated principal and refuses one whose identity is not
 * authenticated.
 */
using System.Linq;
using System.Security.Claims;
using JaldeMex.Asb.Core;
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

        [Fact]
        public void OnlyAnAuthenticatedPrincipalIsGrantedTheActions()
        {
            var authorization = (IAuthorizationProvider)sample.Operate;
            Assert.False(authorization.CheckAccess(new ClaimsPrincipal(new ClaimsIdentity()), "Config.Run", "Plant"));
            // A ClaimsIdentity given an authentication type reports IsAuthenticated as true; one
            // built without a type reports false.
            Assert.True(authorization.CheckAccess(new ClaimsPrincipal(new ClaimsIdentity("Windows")), "Config.Run", "Plant"));
        }
    }
}
