/*
 * Defines the topology browse tree of projects, clusters, servers and I/O devices, where each node
 * type maps to the one child provider that lists its children. All providers except NoChild read
 * from the node store passed to the constructor. Cluster and server nodes also register a child
 * selector, and I/O device nodes end the tree.
 */
namespace JaldeMex.ConfigBrowseProvider.HierarchyProviders
{
    using System;
    using System.Collections.Generic;
    using ChildProviders;
    using Interfaces;
    using NodeProviders;

    public class TopologyClusterHierarchy : BaseHierarchy
    {
        /// <summary>
        /// The same node store instance is shared by every child provider this hierarchy creates.
        /// </summary>
        public TopologyClusterHierarchy(INodeStore nodeStore)
        {
            this.ChildProviders.Add(
                typeof(ProjectsNode),
                new Tuple<List<IChildProvider>, ChildSelector>(new List<IChildProvider> { new ProjectsChild(nodeStore) }, null));

            this.ChildProviders.Add(
                typeof(ProjectNode),
                new Tuple<List<IChildProvider>, ChildSelector>(new List<IChildProvider> { new ClusterChild(nodeStore) }, null));

            // Cluster nodes register ClusterNodeChildSelector next to the server provider; the
            // other levels register null.
            this.ChildProviders.Add(
                typeof(ClusterNode),
                new Tuple<List<IChildProvider>, ChildSelector>(new List<IChildProvider> { new ServerChild(nodeStore) }, ChildSelectors.ClusterNodeChildSelector));
            
            this.ChildProviders.Add(
                typeof(ServerNode),
                new Tuple<List<IChildProvider>, ChildSelector>(new List<IChildProvider> { new IoDeviceChild(nodeStore) }, ChildSelectors.ServerNodeChildSelector));

            // NoChild makes I/O device nodes the leaves of this hierarchy.
            this.ChildProviders.Add(
                typeof(IoDeviceNode),
                new Tuple<List<IChildProvider>, ChildSelector>(new List<IChildProvider> { new NoChild() }, null));
        }
    }
}
