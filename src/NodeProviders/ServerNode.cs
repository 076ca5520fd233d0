using JaldeMex.ConfigBrowseProvider.Interfaces;

namespace JaldeMex.ConfigBrowseProvider.NodeProviders
{
	/// <summary>
	/// implements the server node which represents
	/// a particular configured server on the machine
	/// </summary>
	public class ServerNode : BaseNode
	{
		#region Constructors

		/// <summary>
		/// Constructor for a server node
		/// </summary>
		/// <param name="hierarchyProvider"></param>
		/// <param name="nodeInfoProvider"></param>
		/// <param name="nodeName"></param>
		/// <param name="baseProjectNode">Project node where this server is located</param>
		/// <param name="entityType">Entity type of the server</param>
		/// <param name="entity">Entity which represents this server</param>
		public ServerNode( IHierarchyProvider hierarchyProvider, INodeInfoProvider nodeInfoProvider, string nodeName, ProjectNode baseProjectNode, string entityType, object entity, object dynamicEntity)
			: base( hierarchyProvider, nodeInfoProvider, nodeName, baseProjectNode, entityType, entity, nodeInfoProvider.FileWatcherFactory)
		{
			// Holds runtime state for the server, kept apart from the configured entity.
			DynamicEntity = dynamicEntity;
		}
		#endregion
	}
}
