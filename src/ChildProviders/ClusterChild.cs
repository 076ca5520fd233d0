/*
 * Builds the cluster nodes shown under a project node. It finds the project tree whose name
 * matches the base project node, ignoring case, walks that tree depth-first to collect the names
 * of the project and every project beneath it, and loads the cluster entities for all of those
 * names. Each cluster becomes a ClusterNode. One extra node with an empty name and no source
 * entity is appended, and every node receives the whole list as its ContextualNodes. A handler on
 * the entity changed event marks the root project nodes dirty after any cluster change.
 */
using System.Collections.Generic;
using System.Linq;
using JaldeMex.CitectIDE.Asb.Web.CommonV1;
using JaldeMex.Common.ThrowHelper;
using JaldeMex.ConfigBrowseProvider.Entities;
using JaldeMex.ConfigBrowseProvider.Interfaces;
using JaldeMex.ConfigBrowseProvider.NodeProviders;
using JaldeMex.SCADASystem;

namespace JaldeMex.ConfigBrowseProvider.ChildProviders
{
    public class ClusterChild : BaseChild
    {
        public ClusterChild() { }

        public ClusterChild(INodeStore root) : base(root) { }

        public override IReadOnlyCollection<Node> GetChildren(INodeInfoProvider nodeInfoProvider, IDbProvider dbProvider)
        {
            ThrowHelper.ThrowIfArgumentNull(nodeInfoProvider, "nodeInfoProvider");
            ThrowHelper.ThrowIfArgumentNull(dbProvider, "iDbProvider");

            var retVal = new List<Node>();
            var baseProjectNode = dbProvider.BaseProjectNode;

            var rootNodeStore = (INodeStore)nodeInfoProvider;

            IReadOnlyCollection<IProjectTree> projectTrees;
            rootNodeStore.ScadaSystem.GetProjectTrees(out projectTrees);

            // A base node named main matches a tree named MAIN; First throws if no tree matches.
            var projectsInProject =
                projectTrees.First(x => x.ProjectName.Equals(baseProjectNode.Name, System.StringComparison.OrdinalIgnoreCase))
                    .DepthFirstTraversal()
                    .Select(x => x.ProjectName)
                    .ToList();


            IReadOnlyCollection<IEntity> allClusters;
            rootNodeStore.ScadaSystem.GetRepository("cluster")
                            .GetAllEntities(projectsInProject, out allClusters)
                            .Check();

            // Removed before it is added, so repeated calls keep one subscription to the event.
            rootNodeStore.ScadaSystem.EntityChangedEvent -= EntityChanged;
            rootNodeStore.ScadaSystem.EntityChangedEvent += EntityChanged;

            // Each ClusterEntity takes its project from the entity's own ProjectName field, so
            // clusters from included projects keep their source project.
            retVal.AddRange(allClusters.Select(cluster => new ClusterNode(dbProvider.HierarchyProvider, nodeInfoProvider,
                cluster["Name"].Value.ToString(), baseProjectNode,
                ClusterEntity.EntityTypeName, new ClusterEntity(cluster["ProjectName"].Value.ToString())
                {
                    Comment = cluster["Comment"].Value.ToString(),
                    Name = cluster["Name"].Value.ToString()
                }, cluster)));

            //Add toss node
            retVal.Add(new ClusterNode(dbProvider.HierarchyProvider, nodeInfoProvider, string.Empty, baseProjectNode, ClusterEntity.EntityTypeName, new ClusterEntity(""), null));

            // Each node shares the same list object, including the empty-named node added above.
            foreach(var node in retVal)
            {
                ((BaseNode)node).ContextualNodes = retVal;
            }

            return retVal;
        }

        private void EntityChanged(object sender, EntityChangedEventArgs args)
        {
            // Only changes to the cluster repository matter here; the comparison ignores case, so
            // "cluster" matches as well.
            if (string.Equals(args.RepositoryRef, "CLUSTER", System.StringComparison.OrdinalIgnoreCase))
            {
                var nodes = GetRootProjectsNodes();
                foreach (var node in nodes)
                {
                    node.AreNodesDirty = true;
                }
            }
        }
    }
}
