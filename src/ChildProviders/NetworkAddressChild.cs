/*
 * Builds the browse nodes for network address records of a base project and the projects in its
 * tree. GetChildren reads the project trees and the "netaddr" records, then builds two node lists:
 * the returned list, filtered by the provider's selector, and a full list that every returned node
 * shares as its ContextualNodes. It also subscribes to the system's entity change event. When a
 * change to that repository arrives, EntityChanged sets each root project node returned by
 * GetRootProjectsNodes to dirty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.CitectIDE.Asb.Web.CommonV1;
using JaldeMex.Common.Language;
using JaldeMex.Common.ThrowHelper;
using JaldeMex.ConfigBrowseProvider.Entities;
using JaldeMex.ConfigBrowseProvider.Interfaces;
using JaldeMex.ConfigBrowseProvider.NodeProviders;
using JaldeMex.SCADASystem;

namespace JaldeMex.ConfigBrowseProvider.ChildProviders
{
    public class NetworkAddressChild : BaseChild
    {
        public NetworkAddressChild()
        {
        }

        /// <summary>
        /// Passes the node store to BaseChild.
        /// </summary>
        public NetworkAddressChild(INodeStore nodeStore)
            : base(nodeStore)
        {
        }

        public override IReadOnlyCollection<Node> GetChildren(INodeInfoProvider nodeInfoProvider, IDbProvider dbProvider)
        {
            ThrowHelper.ThrowIfArgumentNull(nodeInfoProvider, "nodeInfoProvider");
            ThrowHelper.ThrowIfArgumentNull(dbProvider, "iDbProvider");
            var allContextualNodes = new List<Node>();
            var nodesList = new List<Node>();
            var childSelector = dbProvider.Where;
            var baseProject = dbProvider.BaseProjectNode;
            ISystem scadaSystem = nodeInfoProvider.ScadaSystem;
            IReadOnlyCollection<IProjectTree> ptrees;
            scadaSystem.GetProjectTrees(out ptrees);
            // Takes names from a depth-first walk of the tree whose ProjectName matches the base
            // project name, ignoring case. First throws if no tree matches.
            var distinctProjectNames = ptrees.First(x => x.ProjectName.Equals(baseProject.Name, StringComparison.OrdinalIgnoreCase))
                .DepthFirstTraversal()
                .Select(x => x.ProjectName)
                .ToList();
            IReadOnlyCollection<IEntity> networkAddressList;
            // Reads the network address records of all those projects at once, and passes the
            // result to Check before the list is used.
            scadaSystem.GetRepository("netaddr")
                .GetAllEntities(distinctProjectNames, out networkAddressList)
                .Check();
            // Removed before it is added, so repeated calls keep one subscription to the event.
            scadaSystem.EntityChangedEvent -= EntityChanged;
            scadaSystem.EntityChangedEvent += EntityChanged;
            // Only records that pass dbProvider.Where become returned nodes. Each node gets a
            // NetworkAddressEntity built from the record's ProjectName, Comment, Address, Name and
            // Computer values as strings, plus the raw record.
            nodesList.AddRange(networkAddressList.Where(networkAddress => childSelector(networkAddress))
                .Select(networkAddress =>
                    new NetworkAddressNode(dbProvider.HierarchyProvider, nodeInfoProvider,
                        networkAddress["Name"].Value.ToString(),
                        baseProject,
                        NetworkAddressEntity.EntityTypeName,
                        new NetworkAddressEntity(networkAddress["ProjectName"].Value.ToString())
                        {
                            Comment = networkAddress["Comment"].Value.ToString(),
                            Address = networkAddress["Address"].Value.ToString(),
                            Name = networkAddress["Name"].Value.ToString(),
                            Computer = networkAddress["Computer"].Value.ToString()
                        }, networkAddress)));
            // Builds a node for every record, with no filter. For example, with 3 records of which
            // 2 pass the selector, nodesList ends with 3 nodes and allContextualNodes with 4, once
            // the empty nodes below are added.
            allContextualNodes.AddRange(
                networkAddressList.Select(
                    networkAddress =>
                        new NetworkAddressNode(dbProvider.HierarchyProvider, nodeInfoProvider,
                            networkAddress["Name"].Value.ToString(),
                            baseProject,
                            NetworkAddressEntity.EntityTypeName,
                            new NetworkAddressEntity(networkAddress["ProjectName"].Value.ToString())
                            {
                                Comment = networkAddress["Comment"].Value.ToString(),
                                Address = networkAddress["Address"].Value.ToString(),
                                Name = networkAddress["Name"].Value.ToString(),
                                Computer = networkAddress["Computer"].Value.ToString()
                            }, networkAddress)));
            // Appends a node with an empty name, an entity with an empty project name and no raw
            // record. A separate instance of the same node goes into the contextual list.
            nodesList.Add(new NetworkAddressNode(dbProvider.HierarchyProvider, nodeInfoProvider, string.Empty,
                baseProject, NetworkAddressEntity.EntityTypeName,
                new NetworkAddressEntity(""), null));
            allContextualNodes.Add(new NetworkAddressNode(dbProvider.HierarchyProvider, nodeInfoProvider,
                string.Empty,
                baseProject, NetworkAddressEntity.EntityTypeName,
                new NetworkAddressEntity(""), null));
            foreach (BaseNode node in nodesList)
            {
                // Every returned node gets the same list instance, not a copy.
                node.ContextualNodes = allContextualNodes;
            }
            return nodesList;
        }

        private void EntityChanged(object sender, EntityChangedEventArgs args)
        {
            // Matches the "netaddr" repository read above, ignoring case; changes to other
            // repositories are ignored.
            if (string.Equals(args.RepositoryRef, "NETADDR", StringComparison.OrdinalIgnoreCase))
            {
                var projectsNodes = GetRootProjectsNodes();
                foreach (var node in projectsNodes)
                {
                    node.AreNodesDirty = true;
                }
            }
        }
    }
}
