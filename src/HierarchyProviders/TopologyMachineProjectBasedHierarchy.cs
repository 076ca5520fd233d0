/*
 * Browse tree organised by machine: projects, then project, network address, server and I/O device
 * nodes, with no cluster level. The same node store is handed to every provider that takes one.
 * Network address and server levels take their selectors from ChildSelectors, while the two upper
 * levels have none.
 */
using System;
using System.Collections.Generic;
using JaldeMex.ConfigBrowseProvider.ChildProviders;
using JaldeMex.ConfigBrowseProvider.NodeProviders;
using JaldeMex.ConfigBrowseProvider.Interfaces;
using JaldeMex.Common.ThrowHelper;

namespace JaldeMex.ConfigBrowseProvider.HierarchyProviders
{
    public class TopologyMachineProjectBasedHierarchy : BaseHierarchy
    {
        public TopologyMachineProjectBasedHierarchy(INodeStore nodeStore)
        {
            ChildProviders.Add(typeof(ProjectsNode), new Tuple<List<IChildProvider>, ChildSelector>(
                new List<IChildProvider> { new ProjectsChild(nodeStore) },
				null));

            // Project nodes are expanded straight into network addresses, so this tree shows
            // servers only through the address they are reached by.
            ChildProviders.Add(typeof(ProjectNode), new Tuple<List<IChildProvider>, ChildSelector>(
                new List<IChildProvider> { new NetworkAddressChild(nodeStore) },
                null));

            ChildProviders.Add(typeof(NetworkAddressNode), new Tuple<List<IChildProvider>, ChildSelector>(
                new List<IChildProvider> { new ServerChild(nodeStore) },
                ChildSelectors.NetworkAddressNodeChildSelector));

            ChildProviders.Add(typeof(ServerNode), new Tuple<List<IChildProvider>, ChildSelector>(
                new List<IChildProvider> { new IoDeviceChild(nodeStore) },
                ChildSelectors.ServerNodeChildSelector));

            // NoChild makes I/O devices the leaves of this tree.
            ChildProviders.Add(typeof(IoDeviceNode), new Tuple<List<IChildProvider>, ChildSelector>(
                new List<IChildProvider> { new NoChild() },
                null));
        }
    }
}
