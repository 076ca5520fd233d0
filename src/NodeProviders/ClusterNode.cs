using System;

using JaldeMex.ConfigBrowseProvider.Interfaces;

namespace JaldeMex.ConfigBrowseProvider.NodeProviders
{
	/// <summary>
	/// alarm clusters
	/// </summary>
	public class ClusterNode : BaseNode
	{
		#region Constructor
		/// <summary>
		/// Constuctor for cluster node
		/// </summary>
		/// <param name="hierarchyProvider"></param>
		/// <param name="nodeInfoProvider"></param>
		/// <param name="nodeName"></param>
		/// <param name="baseProjectNode">ProjectNode that contains this cluster</param>
		/// <param name="entityType">Definition Name</param>
		/// <param name="entity">Cluster entity type</param>
		/// <param name="dynamicEntity">Cluster dynamic entity such as the IO Server State </param>
		public ClusterNode( IHierarchyProvider hierarchyProvider, INodeInfoProvider nodeInfoProvider, string nodeName, ProjectNode baseProjectNode, string entityType, object entity, Object dynamicEntity )
			: base( hierarchyProvider, nodeInfoProvider, nodeName, baseProjectNode, entityType, entity, nodeInfoProvider.FileWatcherFactory )
		{
			// Holds runtime state, such as server state, kept apart from the configuration entity.
			DynamicEntity = dynamicEntity;
		}
		#endregion
	}
}
