/*
 * Builds a two-level hierarchy without selectors: ProjectsChild supplies the projects under the
 * root, and OnePassChild supplies the children of each project.
 */
using System;
using System.Collections.Generic;

using JaldeMex.ConfigBrowseProvider.Interfaces;
using JaldeMex.ConfigBrowseProvider.NodeProviders;
using JaldeMex.ConfigBrowseProvider.ChildProviders;

namespace JaldeMex.ConfigBrowseProvider.HierarchyProviders
{
	internal class TopologyOnePassProjectHierarchy: BaseHierarchy
	{
		#region Constructor

		public TopologyOnePassProjectHierarchy( INodeStore nodeStore )
		{
			// ProjectNode built under this hierarchy gets KeepChildren, because it is not a
			// ProjectHierarchy.
			ChildProviders.Add(typeof(ProjectsNode), new Tuple<List<IChildProvider>, ChildSelector>(new List<IChildProvider> { new ProjectsChild( nodeStore ) }, null));
			ChildProviders.Add(typeof(ProjectNode), new Tuple<List<IChildProvider>, ChildSelector>(new List<IChildProvider> { new OnePassChild( nodeStore ) }, null));
		}

		#endregion
	}
}
