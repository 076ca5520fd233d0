/*
 * Represents a project. A top-level project uses itself as its own base project, and the hierarchy
 * it is built under decides whether it starts clean or keeps its children across reloads.
 */
using System;

using JaldeMex.ConfigBrowseProvider.HierarchyProviders;
using JaldeMex.ConfigBrowseProvider.Interfaces;

namespace JaldeMex.ConfigBrowseProvider.NodeProviders
{
	/// <summary>
	/// Implements the project node
	/// </summary>
	public class ProjectNode : BaseNode
	{
		public ProjectNode(IHierarchyProvider hierarchyProvider, INodeInfoProvider nodeInfoProvider, string nodeName, ProjectNode baseProjectNode, string entityType, object entity, Object dynamicEntity)
			: base(hierarchyProvider, nodeInfoProvider, nodeName, baseProjectNode, entityType, entity, nodeInfoProvider.FileWatcherFactory)
		{
			// With no base project, the key stays nodeName alone and descendants reach this node
			// through BaseProjectNode.
			if ( baseProjectNode == null )
				BaseProjectNode = this;

			// BaseNode starts the node dirty. Under any other hierarchy, KeepChildren makes
			// GetNodes replace children that have a matching Id and append new ones.
			if ( hierarchyProvider is ProjectHierarchy )
				AreNodesDirty = false;
			else
                KeepChildren = true;

			DynamicEntity = dynamicEntity;
		}
	}
}
