/*
 * Exercises the browse provider against the shared sample. Each test reads hierarchies and nodes
 * through sample.Browse and compares the text from sample.Tree with an expected string, which has
 * one node name per line, indented two spaces per level. The class belongs to the Sample
 * collection, so its fixture is shared with the other tests there, and its state carries over
 * between them; the project list and table contents can change as other tests run. ChangeHandlers
 * uses reflection on private fields to count the handlers on the system's change event, and the
 * last test uses it to check that a rebuild adds none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using JaldeMex.ConfigBrowseProvider.Entities;
using JaldeMex.SCADASystem;
using Xunit;

namespace JaldeMex.ConfigBrowseProvider.Tests
{
    [Collection("Sample")]
    public class BrowseTests
    {
        /// <summary>
        /// Expected text below a project node. Cluster1 and Cluster2 come first, each with its
        /// servers, and IO servers have their devices one level deeper. Last comes a node with an
        /// empty name, shown as a blank line, which holds the remaining servers.
        /// </summary>
        private const string ClusterTree =
            "Cluster1\n  Alarm1\n  IO1\n    Dev1\n    Dev3\n  Report1\n  Trend1\n  SharedTrend\n" +
            "Cluster2\n  Alarm2\n  IO2\n    Dev2\n  Trend2\n" +
            "\n  Report2\n  Ews1\n  Ews2\n  Opc1\n  Opc2\n";

        /// <summary>
        /// Generic layout. Shared comes first with its empty-named nodes, then each computer with
        /// its address, then a top-level empty-named node holding Addr3. The cluster layout of
        /// ClusterTree comes last, so computers must be listed before clusters.
        /// </summary>
        private const string GenericTree =
            "Shared\n  \n    \n      SharedTrend\n  \n    SharedTrend\n" +
            "PC1\n  Addr1\n    Alarm1\n    IO1\n      Dev1\n      Dev3\n    IO2\n      Dev2\n    Report1\n    Trend1\n    SharedTrend\n    Ews1\n    Opc1\n  \n" +
            "PC2\n  Addr2\n    Alarm2\n    IO2\n      Dev2\n    Report2\n    Trend2\n    Ews2\n    Opc2\n  \n" +
            "\n  Addr3\n  \n" +
            ClusterTree;

        private readonly SampleFixture sample;

        public BrowseTests(SampleFixture sample)
        {
            this.sample = sample;
        }

        /// <summary>
        /// Looks up the top node of the named hierarchy for the Plant project and renders
        /// everything below it.
        /// </summary>
        private string PlantTree(string hierarchy)
        {
            return sample.Tree(sample.TopNode(hierarchy, "Plant").Id);
        }

        [Fact]
        public void MenusListTheThreeEntriesByName()
        {
            // The first hierarchy returned must be the menu one, and its three entries must come
            // in this order, which is not alphabetical.
            Assert.Equal("MenuRoot", sample.Browse.GetHierarchies().First().RootNode.Name);
            Assert.Equal("Projects\nTopology\nDeployment\n", sample.Tree(sample.Root("Menus")));
        }

        [Fact]
        public void ProjectsAreSortedWithTheirIncludesLeavingOutSystemAndMissingFolders()
        {
            // Retired is left out here: the project removal test takes it off the list.
            var tree = sample.Tree(sample.Root("Projects")).Replace("Retired\n", string.Empty);
            // SparePC is removed as well, so the assertion holds whether or not that entry is
            // present. What remains must be Plant with its include Shared, then Shared and Spare
            // at top level.
            Assert.Equal("Plant\n  Shared\nShared\nSpare\n", tree.Replace("SparePC\n", string.Empty));
        }

        [Fact]
        public void ClusterTopologiesPutServersUnderTheirClustersAndDevicesUnderTheirServers()
        {
            // The plain cluster hierarchy and the ProjectBased one must give the same text: the
            // included Shared project with SharedTrend under an empty-named node, then the
            // clusters.
            var expected = "Shared\n  \n    SharedTrend\n" + ClusterTree;
            Assert.Equal(expected, PlantTree("TopologyCluster"));
            Assert.Equal(expected, PlantTree("TopologyClusterProjectBased"));
        }

        [Fact]
        public void MachineTopologiesPutServersUnderEachOfTheirAddresses()
        {
            // Each address repeats its own servers, so IO2 and Dev2 appear under both Addr1 and
            // Addr2. The text ends with Addr3, which has no children, followed by a top-level node
            // with an empty name.
            var expected = "Shared\n  \n    SharedTrend\n" +
                "Addr1\n  Alarm1\n  IO1\n    Dev1\n    Dev3\n  IO2\n    Dev2\n  Report1\n  Trend1\n  SharedTrend\n  Ews1\n  Opc1\n" +
                "Addr2\n  Alarm2\n  IO2\n    Dev2\n  Report2\n  Trend2\n  Ews2\n  Opc2\n" +
                "Addr3\n\n";
            Assert.Equal(expected, PlantTree("TopologyMachine"));
            Assert.Equal(expected, PlantTree("TopologyMachineProjectBased"));
        }

        [Fact]
        public void GenericTopologyListsComputersThenClusters()
        {
            Assert.Equal(GenericTree, PlantTree("TopologyGenericProjectBased"));
        }

        [Fact]
        public void OnePassTopologyBuildsTheSameTreeCleanInOnePass()
        {
            // A node left dirty would be rebuilt on GetNode, and this hierarchy has no child
            // provider below the project: the walk would throw.
            Assert.Equal(GenericTree, PlantTree("TopologyOnePassProjectBased"));
        }

        [Fact]
        public void DevicesCarryTheirProjectAndTheirModeWithPrimaryForAnEmptyOne()
        {
            // Each path starts with a hierarchy name and then lists the node names to step through
            // below the Plant top node. Dev1 is appended, so the loop ends on the device node.
            // Single throws if a name is missing or repeated among the siblings, which fails the
            // test.
            foreach (var path in new[] { "TopologyCluster/Cluster1/IO1", "TopologyMachine/Addr1/IO1", "TopologyOnePassProjectBased/Cluster1/IO1", "TopologyOnePassProjectBased/PC1/Addr1/IO1" })
            {
                var names = path.Split('/');
                var node = sample.TopNode(names[0], "Plant");
                foreach (var name in names.Skip(1).Concat(new[] { "Dev1" }))
                {
                    node = sample.Browse.GetNode(node.Id, false, false).Children.Single(n => n.Name == name);
                }

                // The cast requires the detail of a device node to be an IODeviceEntity. All four
                // paths must reach the same device data: project Plant and mode Primary.
                var device = (IODeviceEntity)sample.Browse.GetNodeDetail(node.Id, false);
                Assert.Equal("Plant", device.ProjectName);
                Assert.Equal("Primary", device.Mode);
            }
        }

        [Fact]
        public void NodeDetailIsACloneOfTheEntity()
        {
            var cluster = sample.Browse.GetNode(sample.TopNode("TopologyCluster", "Plant").Id, false, false).Children.Single(n => n.Name == "Cluster1");
            var detail = (ClusterEntity)sample.Browse.GetNodeDetail(cluster.Id, false);
            Assert.Equal("First cluster", detail.Comment);
            Assert.Equal("Plant", detail.ProjectName);

            // Changing the returned copy must leave the stored entity as it was, so a second
            // GetNodeDetail still reads the first comment.
            detail.Comment = "changed";
            Assert.Equal("First cluster", ((ClusterEntity)sample.Browse.GetNodeDetail(cluster.Id, false)).Comment);
            // An id that no node has gives null from both GetNodeDetail and GetNode rather than an
            // exception.
            Assert.Null(sample.Browse.GetNodeDetail(ulong.MaxValue, false));
            Assert.Null(sample.Browse.GetNode(ulong.MaxValue, false, false));
        }

        /// <summary>
        /// How many handlers the system's change event holds.
        /// </summary>
        private int ChangeHandlers()
        {
            // Reads the factory's private nodeStore field to get at the system it wraps.
            var store = (Interfaces.INodeStore)typeof(ConfigProviderFactory).GetField("nodeStore", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(sample.Factory);
            // A field-like C# event keeps its delegate in a private field of the same name, so
            // reading that field gives the combined handler. With no handler attached the field
            // would be null, and GetInvocationList would throw.
            var handlers = (Delegate)store.ScadaSystem.GetType().GetField("EntityChangedEvent", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(store.ScadaSystem);
            return handlers.GetInvocationList().Length;
        }

        [Fact]
        public void ATableChangeMarksTheTreesDirtyAndKeepsTheNodeIds()
        {
            // The id of Spare's top node in the cluster hierarchy is kept so that the test can
            // check it survives the rebuild. The handler count is taken before the change for the
            // same reason.
            var before = sample.TopNode("TopologyCluster", "Spare").Id;
            var treeBefore = sample.Tree(before);
            Assert.DoesNotContain("NewCluster", treeBefore);
            Assert.DoesNotContain("NewCluster", sample.Tree(sample.TopNode("TopologyOnePassProjectBased", "Spare").Id));
            var handlers = ChangeHandlers();

            var update = new BulkUpdate
            {
                ProjectName = "Spare",
                RepositoryRef = "cluster",
                Records = new[] { new Dictionary<string, string> { { "Name", "NewCluster" } } }
            };
            // Adds one cluster record named NewCluster to Spare's cluster table. The change must
            // reach both the cluster hierarchy and the one-pass hierarchy.
            sample.Execute("Topology.AddNewComputer", update);

            // The project node the host already holds is rebuilt in place: the reloaded children
            // replace the earlier ones, and the rebuild adds no change handlers.
            Assert.Equal(treeBefore, sample.Tree(before).Replace("NewCluster\n", string.Empty));
            // Removing NewCluster from the new text gives back the old text exactly, so that
            // addition is the only change. The top node also keeps its id, so ids the host already
            // holds stay valid.
            Assert.Equal(before, sample.TopNode("TopologyCluster", "Spare").Id);
            Assert.Contains("NewCluster\n", sample.Tree(before));
            Assert.Contains("NewCluster\n", sample.Tree(sample.TopNode("TopologyOnePassProjectBased", "Spare").Id));
            // An unchanged handler count shows that the rebuild did not subscribe to the change
            // event again.
            Assert.Equal(handlers, ChangeHandlers());
        }
    }
}
