/*
 * Browse tree that runs projects, then project, cluster, server and finally I/O device nodes, each
 * key holding the one provider that expands that node type. The same node store is handed to every
 * provider that takes one. The two upper levels have no selector, while cluster and server nodes
 * take theirs from ChildSelectors. Dictionary.Add would throw on a repeated key, so each node type
 * appears once.
 */
using System;
using System.Collections.Generic;
using JaldeMex.ConfigBrowseProvider.ChildProviders;
using JaldeMex.ConfigBrowseProvider.NodeProviders;
using JaldeMex.ConfigBrowseProvider.Interfaces;
using JaldeMex.Common.ThrowHelper;

namespace JaldeMex.ConfigBrowseProvider.HierarchyProviders
{
    public class TopologyClusterProjectBasedHierarchy : BaseHierarchy
    {
        public TopologyClusterProjectBasedHierarchy(INodeStore nodeStore)
        {
            ChildProviders.Add(typeof(ProjectsNode), new Tuple<List<IChildProvider>, ChildSelector>(
                new List<IChildProvider> { new ProjectsChild(nodeStore) },
                null));

            ChildProviders.Add(typeof(ProjectNode), new Tuple<List<IChildProvider>, ChildSelector>(
                new List<IChildProvider> { new ClusterChild(nodeStore) },
                null));

            // The selector is stored next to the provider for the parent type, so the
            // cluster-to-server relation is decided by ChildSelectors.ClusterNodeChildSelector.
            ChildProviders.Add(typeof(ClusterNode), new Tuple<List<IChildProvider>, ChildSelector>(
                new List<IChildProvider> { new ServerChild(nodeStore) },
                ChildSelectors.ClusterNodeChildSelector));

            ChildProviders.Add(typeof(ServerNode), new Tuple<List<IChildProvider>, ChildSelector>(
                new List<IChildProvider> { new IoDeviceChild(nodeStore) },
                ChildSelectors.ServerNodeChildSelector));

            // I/O device nodes are the leaves: NoChild ends browsing at this level.
            ChildProviders.Add(typeof(IoDeviceNode), new Tuple<List<IChildProvider>, ChildSelector>(
                new List<IChildProvider> { new NoChild() },
                null));
        }
    }
}
