/*
 * Tests the child selectors and the address-list string helpers directly, without the sample.
 * Parent nodes are ClusterNode objects on one shared ConfigNodeStore, and records are SCADASystem
 * records with the given fields. A selector takes a candidate record and a parent node and says
 * whether the record goes under that node. How many ContextualNodes the parent has, and their
 * names, change the rule. Name comparisons ignore case, as c1 against C1 shows.
 */
using System.Collections.Generic;
using System.Linq;
using JaldeMex.CitectIDE.Asb.Web.CommonV1;
using JaldeMex.Common.FileWatcher;
using JaldeMex.Common.IniFile;
using JaldeMex.ConfigBrowseProvider.HierarchyProviders;
using JaldeMex.ConfigBrowseProvider.NodeProviders;
using JaldeMex.ConfigBrowseProvider.Utilities;
using JaldeMex.SCADASystem;
using Xunit;

namespace JaldeMex.ConfigBrowseProvider.Tests
{
    /// <summary>
    /// The rules the browse jobs rest on: which records the selectors put under a node, and the
    /// string helpers that read address lists.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// Built once and shared by every test; no test changes it.
        /// </summary>
        private static readonly ConfigNodeStore Store = new ConfigNodeStore(new CitectIniFile(null).IniFile, new FileWatcherFactory(new FolderWatcherStore()));

        private static BaseNode Parent(string name, params string[] contextualNames)
        {
            // The name is what the selectors compare. The other arguments are the shared store, a
            // new MenuHierarchy and nulls.
            var node = new ClusterNode(new MenuHierarchy(), Store, name, null, null, null, null);
            // With no names given, ContextualNodes keeps what the constructor set; the tests use
            // this as the case without contextual nodes.
            if (contextualNames.Length > 0)
            {
                node.ContextualNodes = contextualNames.Select(n => new Node { Name = n }).ToList();
            }

            return node;
        }

        /// <summary>
        /// A record of the repository with the given field and value pairs.
        /// </summary>
        private static IEntity Record(string repository, params string[] fieldsAndValues)
        {
            var fields = new Dictionary<string, string>();
            // Arguments are read in pairs, e.g. "CLUSTER", "c1" becomes one field. Callers pass an
            // even count; an odd one throws IndexOutOfRangeException.
            for (var i = 0; i < fieldsAndValues.Length; i += 2)
            {
                fields[fieldsAndValues[i]] = fieldsAndValues[i + 1];
            }

            return new SCADASystem.Record(repository, fields);
        }

        private static bool Cluster(IEntity candidate, BaseNode parent)
        {
            return ChildSelectors.ClusterNodeChildSelector(candidate, parent);
        }

        private static bool Address(string netAddr, BaseNode parent)
        {
            // A null address gives an ewssrv record with no NETADDR field. Any other value gives a
            // scanner record holding that address list.
            var candidate = netAddr == null ? Record("ewssrv") : Record("scanner", "NETADDR", netAddr);
            return ChildSelectors.NetworkAddressNodeChildSelector(candidate, parent);
        }

        [Fact]
        public void ClusterSelectorWithoutContextualNodesMatchesTheClusterName()
        {
            // Case is ignored, so c1 goes under C1. A record without a CLUSTER field goes only
            // under a node with an empty name.
            Assert.True(Cluster(Record("almsrv", "CLUSTER", "c1"), Parent("C1")));
            Assert.False(Cluster(Record("almsrv", "CLUSTER", "C2"), Parent("C1")));
            Assert.True(Cluster(Record("opcsrv"), Parent(string.Empty)));
            Assert.False(Cluster(Record("opcsrv"), Parent("C1")));
        }

        [Fact]
        public void ClusterSelectorWithOneContextualNodeTakesEverything()
        {
            // With a single contextual node every record is accepted, even one naming another
            // cluster.
            Assert.True(Cluster(Record("almsrv", "CLUSTER", "Other"), Parent(string.Empty, string.Empty)));
        }

        [Fact]
        public void ClusterSelectorWithTwoContextualNodesGivesUnclusteredServersToTheNamedCluster()
        {
            // With contextual nodes C1 and empty, the named node also takes servers with an empty
            // cluster. The empty node takes servers naming a cluster that is not listed.
            var named = Parent("C1", "C1", string.Empty);
            var empty = Parent(string.Empty, "C1", string.Empty);

            Assert.True(Cluster(Record("almsrv", "CLUSTER", string.Empty), named));
            Assert.True(Cluster(Record("trnsrv", "CLUSTER", "C1"), named));
            // Without a CLUSTER field the named node refuses the record, while the empty node
            // accepts one.
            Assert.False(Cluster(Record("ewssrv"), named));
            Assert.False(Cluster(Record("almsrv", "CLUSTER", string.Empty), empty));
            Assert.True(Cluster(Record("almsrv", "CLUSTER", "Other"), empty));
            Assert.False(Cluster(Record("almsrv", "CLUSTER", "c1"), empty));
            Assert.True(Cluster(Record("opcsrv"), empty));
        }

        [Fact]
        public void ClusterSelectorWithMoreContextualNodesGivesUnknownClustersToTheEmptyNode()
        {
            // With three or more contextual nodes, the empty node takes empty and unlisted
            // clusters but not listed ones. A named node takes only its own name, case ignored.
            var empty = Parent(string.Empty, "C1", "C2", string.Empty);

            Assert.True(Cluster(Record("repsrv", "CLUSTER", "Other"), empty));
            Assert.True(Cluster(Record("repsrv", "CLUSTER", string.Empty), empty));
            Assert.False(Cluster(Record("repsrv", "CLUSTER", "C1"), empty));
            Assert.True(Cluster(Record("repsrv", "CLUSTER", "c2"), Parent("C2", "C1", "C2", string.Empty)));
            Assert.False(Cluster(Record("repsrv", "CLUSTER", "Other"), Parent("C2", "C1", "C2", string.Empty)));
        }

        [Fact]
        public void AddressSelectorOnTheClientSideMatchesAnyListedAddress()
        {
            // The list is split on commas and trimmed, so "B, a" matches node A through its second
            // entry.
            Assert.True(Address("B, a", Parent("A")));
            Assert.False(Address("B", Parent("A")));
            // A record without NETADDR matches only the node with an empty name.
            Assert.True(Address(null, Parent(string.Empty)));
            Assert.False(Address(null, Parent("A")));
        }

        [Fact]
        public void AddressSelectorOnTheServerSideSharesOutUnaddressedAndUnknownServers()
        {
            // With one contextual node any address is accepted.
            Assert.True(Address("B", Parent(string.Empty, string.Empty)));

            // With nodes A and empty, node A takes empty addresses and its own. The empty node
            // takes addresses that are not listed.
            Assert.True(Address(string.Empty, Parent("A", "A", string.Empty)));
            Assert.False(Address("B", Parent("A", "A", string.Empty)));
            Assert.True(Address("B", Parent(string.Empty, "A", string.Empty)));
            Assert.False(Address("A", Parent(string.Empty, "A", string.Empty)));

            // With three or more, the empty node takes empty and unlisted addresses. A list
            // containing any listed address, such as "C, A", is refused there even though C is
            // unlisted. A named node matches when its name appears anywhere in the list.
            var empty = Parent(string.Empty, "A", "B", string.Empty);
            Assert.True(Address(string.Empty, empty));
            Assert.True(Address("C", empty));
            Assert.False(Address("C, A", empty));
            Assert.True(Address("A, B", Parent("B", "A", "B", string.Empty)));
        }

        [Fact]
        public void ServerSelectorMatchesTheDevicesServer()
        {
            // The SERVER field is compared with the node name, case ignored. A record without that
            // field matches an empty name.
            Assert.True(ChildSelectors.ServerNodeChildSelector(Record("units", "SERVER", "io1"), Parent("IO1")));
            Assert.False(ChildSelectors.ServerNodeChildSelector(Record("units", "SERVER", "IO2"), Parent("IO1")));
            Assert.True(ChildSelectors.ServerNodeChildSelector(Record("almsrv"), Parent(string.Empty)));
        }

        [Fact]
        public void ComputerSelectorMatchesTheAddressesComputer()
        {
            // An empty COMPUTER value does not match a named node; a record without the field
            // matches the empty name.
            Assert.True(ChildSelectors.ComputerNodeChildSelector(Record("netaddr", "COMPUTER", "pc1"), Parent("PC1")));
            Assert.False(ChildSelectors.ComputerNodeChildSelector(Record("netaddr", "COMPUTER", string.Empty), Parent("PC1")));
            Assert.True(ChildSelectors.ComputerNodeChildSelector(Record("almsrv"), Parent(string.Empty)));
        }

        [Fact]
        public void AddressListsAreSplitTrimmedAndSorted()
        {
            // Entries are trimmed, the empty one between the commas is dropped, and the rest are
            // sorted and joined with the token and no spaces.
            Assert.Equal("A,b,c", " c, b ,, A ".GetTrimmedSortedStringByToken(","));
            // The trailing comma adds no empty entry, and an empty string gives an empty set.
            Assert.Equal(new[] { "x", "y" }, " x , y,".GetTrimmedStringHashSetByToken(","));
            Assert.Empty(string.Empty.GetTrimmedStringHashSetByToken(","));
        }
    }
}
