using System;

using JaldeMex.ConfigBrowseProvider.Interfaces;

namespace JaldeMex.ConfigBrowseProvider.NodeProviders
{
	/// <summary>
	/// Network Address node
	/// </summary>
	/// <remarks>
	/// Implements a network address node, which represents a configured network address.
	/// Network Addresses are stored in the SystemDatabase of the project.
	/// No Extended Properties are associated with Network Addresses
	/// </remarks>
	public class NetworkAddressNode : BaseNode
	{
		#region Constructors

		public NetworkAddressNode( IHierarchyProvider hierarchyProvider, INodeInfoProvider nodeInfoProvider, string nodeName, ProjectNode baseProjectNode, string entityType, object entity, Object dynamicEntity )
			: base( hierarchyProvider, nodeInfoProvider, nodeName, baseProjectNode, entityType, entity, nodeInfoProvider.FileWatcherFactory)
		{
			// Keeps runtime state; the address configuration is carried in entity.
			DynamicEntity = dynamicEntity;
		}
		#endregion
	}
}
