/*
 * Represents an IO device node. BaseNode sets up its key, id and watcher factory, and this class
 * only adds a dynamic entity.
 */
using System;

using JaldeMex.ConfigBrowseProvider.Interfaces;

namespace JaldeMex.ConfigBrowseProvider.NodeProviders
{
	/// <summary>
	/// Implements the io device node
	/// </summary>
	public class IoDeviceNode : BaseNode
	{
		#region Constructors

		/// <summary>
		/// The key combines project and name, so "Plant" and "Dev1" give "Plant.Dev1". A null
		/// hierarchy or watcher factory throws.
		/// </summary>
		public IoDeviceNode( IHierarchyProvider hierarchyProvider, INodeInfoProvider nodeInfoProvider, string nodeName, ProjectNode baseProjectNode, string entityType, object entity, Object dynamicEntity )
			: base( hierarchyProvider, nodeInfoProvider, nodeName, baseProjectNode, entityType, entity, nodeInfoProvider.FileWatcherFactory)
		{
			DynamicEntity = dynamicEntity;
		}
		#endregion
	}
}
