/*
 * Builds the computer child nodes for a project. It finds the project tree whose name matches the
 * base project node, collects the project names reached by a depth-first traversal from it, and
 * loads all computer entities from those projects. Each entity becomes a ComputerNode, followed by
 * one extra node with an empty name. A change in the computer repository marks every registered
 * root ProjectsNode as dirty.
 */
using JaldeMex.CitectIDE.Asb.Web.CommonV1;
using JaldeMex.Common.ThrowHelper;
using JaldeMex.ConfigBrowseProvider.Entities;
using JaldeMex.ConfigBrowseProvider.Interfaces;
using JaldeMex.ConfigBrowseProvider.NodeProviders;
using JaldeMex.SCADASystem;
using System;
using System.Linq;
using System.Collections.Generic;

namespace JaldeMex.ConfigBrowseProvider.ChildProviders
{
    public class ComputerChild : BaseChild
    {
        public ComputerChild()
        {
        }

        public ComputerChild(INodeStore nodeStore) : base(nodeStore)
        {
        }

        public override IReadOnlyCollection<Node> GetChildren(INodeInfoProvider nodeInfoProvider, IDbProvider dbProvider)
        {
            ThrowHelper.ThrowIfArgumentNull(nodeInfoProvider, "nodeInfoProvider");
            ThrowHelper.ThrowIfArgumentNull(dbProvider, "dbProvider");

            var nodes = new List<Node>();
            var projectNode = dbProvider.BaseProjectNode;
            var scadaSystem = nodeInfoProvider.ScadaSystem;
            IReadOnlyCollection<IProjectTree> projectTrees;
            scadaSystem.GetProjectTrees(out projectTrees);
            // First throws if no project tree has the base project node's name, compared ignoring
            // case.
            var projectTreeNames = projectTrees
                .First(x => x.ProjectName.Equals(projectNode.Name, StringComparison.OrdinalIgnoreCase)).DepthFirstTraversal().Select(x => x.ProjectName).ToList();
            IReadOnlyCollection<IEntity> computerEntities;
            scadaSystem.GetRepository("computer").GetAllEntities(projectTreeNames, out computerEntities).Check();
            // Removed before it is added, so repeated calls keep one subscription to the event.
            scadaSystem.EntityChangedEvent -= EntityChanged;
            scadaSystem.EntityChangedEvent += EntityChanged;
            // Each node is parented to the base project node, while its ComputerEntity carries the
            // computer's own ProjectName, which can be a project lower in the tree.
            nodes.AddRange(computerEntities.Select(computer => new ComputerNode(dbProvider.HierarchyProvider, nodeInfoProvider, 
                computer["Name"].Value.ToString(), 
                projectNode, ComputerEntity.EntityTypeName, new ComputerEntity(computer["ProjectName"].Value.ToString())
                    {Name = computer["Name"].Value.ToString()
                    , Comment = computer["Comment"].Value.ToString()}, computer)));
            // The trailing node has an empty name, an entity with an empty project name and a null
            // backing entity.
            nodes.Add(new ComputerNode(dbProvider.HierarchyProvider, nodeInfoProvider, string.Empty, projectNode, ComputerEntity.EntityTypeName, new ComputerEntity(String.Empty), null));
            return nodes;
        }

        private void EntityChanged(object sender, EntityChangedEventArgs args)
        {
            // The repository name is compared ignoring case, so the "computer" repository queried
            // above matches.
            if (String.Equals(args.RepositoryRef, "COMPUTER", StringComparison.OrdinalIgnoreCase))
            {
                var projectsNodes = GetRootProjectsNodes();
                foreach (var projectsNode in projectsNodes)
                {
                    projectsNode.AreNodesDirty = true;
                }
            }
        }
    } 
}
