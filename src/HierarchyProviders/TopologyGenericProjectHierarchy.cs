/*
 * Browse tree with two branches under each project: a computer branch going through network
 * addresses to servers, and a cluster branch going straight to servers. Both branches then lead to
 * I/O devices, which are the leaves. The same node store is handed to every provider that takes
 * one, and every level below the project has a selector from ChildSelectors.
 */
using System;
using System.Collections.Generic;
using JaldeMex.ConfigBrowseProvider.ChildProviders;
using JaldeMex.ConfigBrowseProvider.NodeProviders;
using JaldeMex.SCADASystem;
using JaldeMex.ConfigBrowseProvider.Interfaces;

namespace JaldeMex.ConfigBrowseProvider.HierarchyProviders
{
    class TopologyGenericProjectHierarchy : BaseHierarchy
    {
        public TopologyGenericProjectHierarchy(INodeStore nodeStore)
        {
            ChildProviders.Add(typeof(ProjectsNode), new Tuple<List<IChildProvider>, ChildSelector>(
                new List<IChildProvider> { new ProjectsChild(nodeStore) },
                null));

            // Two providers are listed for project nodes; GetChildProvider returns them in this
            // order, computer branch first and cluster branch second.
            ChildProviders.Add(typeof(ProjectNode), new Tuple<List<IChildProvider>, ChildSelector>(
                new List<IChildProvider>{new ComputerChild(nodeStore), new ClusterChild(nodeStore)},
                null));

            ChildProviders.Add(typeof(ComputerNode), new Tuple<List<IChildProvider>, ChildSelector>(
                new List<IChildProvider> { new NetworkAddressChild(nodeStore) },
                ChildSelectors.ComputerNodeChildSelector));

            ChildProviders.Add(typeof(ClusterNode), new Tuple<List<IChildProvider>, ChildSelector>(
                new List<IChildProvider> { new ServerChild(nodeStore) },
                ChildSelectors.ClusterNodeChildSelector));

            // ServerChild is registered under both ClusterNode and NetworkAddressNode, so which
            // servers appear depends on the selector paired with the parent type:
            // NetworkAddressNodeChildSelector here, ClusterNodeChildSelector under clusters.
            ChildProviders.Add(typeof(NetworkAddressNode), new Tuple<List<IChildProvider>, ChildSelector>(
                new List<IChildProvider> { new ServerChild(nodeStore) },
                ChildSelectors.NetworkAddressNodeChildSelector));

            ChildProviders.Add(typeof(ServerNode), new Tuple<List<IChildProvider>, ChildSelector>(
                new List<IChildProvider> { new IoDeviceChild(nodeStore) },
                ChildSelectors.ServerNodeChildSelector));

            // NoChild makes I/O devices the end of either branch.
            ChildProviders.Add(typeof(IoDeviceNode), new Tuple<List<IChildProvider>, ChildSelector>(
                new List<IChildProvider> {new NoChild()},
                null));
        }
    }
}
