/*
 * Two-level browse tree: a projects node is expanded by ProjectsChild, and a project node is given
 * NoChild, so browsing stops there. Neither level has a child selector. The node store is checked
 * before any provider is built, so a null store fails before anything is registered.
 */
using System;
using System.Collections.Generic;
using JaldeMex.ConfigBrowseProvider.ChildProviders;
using JaldeMex.ConfigBrowseProvider.NodeProviders;
using JaldeMex.SCADASystem;
using JaldeMex.ConfigBrowseProvider.Interfaces;
using JaldeMex.Common.ThrowHelper;

namespace JaldeMex.ConfigBrowseProvider.HierarchyProviders
{
    public class ProjectHierarchy : BaseHierarchy
    {
        public ProjectHierarchy(INodeStore nodeStore)
        {
            ThrowHelper.ThrowIfArgumentNull(nodeStore, "nodeStore");

            ChildProviders.Add(typeof(ProjectsNode), new Tuple<List<IChildProvider>, ChildSelector>(
                new List<IChildProvider> { new ProjectsChild(nodeStore) },
				null));

            ChildProviders.Add(typeof(ProjectNode), new Tuple<List<IChildProvider>, ChildSelector>(
                new List<IChildProvider> { new NoChild() },
				null));
        }
    }
}
