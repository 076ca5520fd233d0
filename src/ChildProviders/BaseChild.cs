/*
 * Base class for child providers. Subclasses supply GetChildren, and the class holds an optional
 * node store, which it uses to find the registered hierarchies whose root node is a ProjectsNode.
 */
using JaldeMex.CitectIDE.Asb.Web.CommonV1;
using JaldeMex.ConfigBrowseProvider.Interfaces;
using JaldeMex.ConfigBrowseProvider.NodeProviders;
using System.Collections.Generic;
using System.Linq;

namespace JaldeMex.ConfigBrowseProvider.ChildProviders
{
    public abstract class BaseChild : IChildProvider
    {
        private readonly INodeStore nodeStore;

        protected BaseChild()
        {
            // An instance built with this constructor has no store, so GetRootProjectsNodes needs
            // the constructor that takes one.
            nodeStore = null;
        }

        protected BaseChild(INodeStore nodeStore)
        {
            this.nodeStore = nodeStore;
        }

        public abstract IReadOnlyCollection<Node> GetChildren(INodeInfoProvider nodeInfoProvider, IDbProvider dbProvider);

        /// <summary>
        /// Returns an IEnumerable of all <see cref="ProjectsNode"/>s (root hierarchies) which are registered.
        /// </summary>
        protected IEnumerable<ProjectsNode> GetRootProjectsNodes()
        {
            // OfType drops every root node that is not a ProjectsNode.
            return nodeStore.Hierarchies.Select(h => h.Hierarchy.RootNode).OfType<ProjectsNode>();
        }
    }
}
