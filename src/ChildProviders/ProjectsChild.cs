/*
 * Lists the SCADA system's projects as browse nodes and links each project to the projects it
 * includes. GetChildren keeps projects other than "System" whose directory exists, sorted by name.
 * It then reads the "include" records and sets each node's Children from the other listed project
 * nodes. A change to the project or include repository marks the root project nodes dirty through
 * EntityChanged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JaldeMex.CitectIDE.Asb.Web.CommonV1;
using JaldeMex.Common.ThrowHelper;
using JaldeMex.ConfigBrowseProvider.Entities;
using JaldeMex.ConfigBrowseProvider.Interfaces;
using JaldeMex.ConfigBrowseProvider.NodeProviders;
using JaldeMex.SCADASystem;

namespace JaldeMex.ConfigBrowseProvider.ChildProviders
{
    public class ProjectsChild : BaseChild
    {
        public ProjectsChild()
        {
        }

        public ProjectsChild(INodeStore root)
            : base(root)
        {
        }

        public override IReadOnlyCollection<Node> GetChildren(INodeInfoProvider nodeInfoProvider, IDbProvider dbProvider)
        {
            ThrowHelper.ThrowIfArgumentNull(nodeInfoProvider, "nodeInfoProvider");
            ThrowHelper.ThrowIfArgumentNull(dbProvider, "iDbProvider");

            var scadaSys = nodeInfoProvider.ScadaSystem;
            IEntityDefinition projectEntityDefn;
            IReadOnlyCollection<IEntity> projectEntityCollection;
            scadaSys.GetProjects(out projectEntityDefn, out projectEntityCollection)
                .Check();
            // Removed before it is added, so repeated calls keep one subscription to the event.
            scadaSys.EntityChangedEvent -= EntityChanged;
            scadaSys.EntityChangedEvent += EntityChanged;
            var projectNodes = new List<ProjectNode>();
            //Do not show any project whose directory doesn't exist
            foreach (var projectEntity in projectEntityCollection.Where(
                x =>
                    !x["ProjectName"].Value.ToString().Equals("System", StringComparison.OrdinalIgnoreCase)
                    && Directory.Exists(x["Path"].Value.ToString()))
                    .OrderBy(x => x["ProjectName"].Value.ToString(), StringComparer.OrdinalIgnoreCase))
            {
                ProjectEntity projectManagerEntity = new ProjectEntity(nodeInfoProvider, projectEntity);
                // Passes null where NetworkAddressChild passes the base project node.
                var projectNode = new ProjectNode(dbProvider.HierarchyProvider, nodeInfoProvider,
                    projectEntity["ProjectName"].Value.ToString(),
                    null, ProjectEntity.EntityTypeName, projectManagerEntity, projectEntity);
                projectNodes.Add(projectNode);
            }

            IReadOnlyCollection<IEntity> includes;
            // Reads all include records across every project, with no project filter.
            scadaSys.GetRepository("include")
                .GetAllEntities(out includes)
                .Check();

            foreach (var node in projectNodes)
            {
                var projectName = node.Name;
                // Picks this project's include records, leaving out any record where the project
                // includes itself, and keeps the included project names.
                var childEntities = includes.Where(
                    x =>
                        x["ProjectName"].Value.ToString().Equals(projectName, StringComparison.OrdinalIgnoreCase) &&
                        !x["Name"].Value.ToString().Equals(projectName, StringComparison.OrdinalIgnoreCase))
                    .Distinct()
                    .Select(x => x["Name"].Value.ToString());
                // Maps each name to a node already in projectNodes, so includes of hidden or
                // missing projects drop out. For example, if A includes B and C and C's directory
                // is gone, A's Children holds only B. The children are the same instances as the
                // top-level nodes.
                var nodes = childEntities.Select(includeName => projectNodes.FirstOrDefault(projectNode => projectNode.Name.Equals(includeName, StringComparison.OrdinalIgnoreCase))).Where(x => x != null);
                node.Children = new List<Node>(nodes);
            }
            return projectNodes;
        }

        private void EntityChanged(object sender, EntityChangedEventArgs args)
        {
            // The comparison here is exact and case-sensitive, unlike the case-insensitive check
            // in NetworkAddressChild.
            if (args.RepositoryRef == "ProjectRepository" || args.RepositoryRef == "include")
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
