using JaldeMex.ConfigBrowseProvider.Interfaces;

namespace JaldeMex.ConfigBrowseProvider.NodeProviders
{
	/// <summary>
	/// Implements the menus node
	/// </summary>
	public class MenusNode: BaseNode
	{
		#region Constructors

		/// <summary>
		/// Constructor for menus node
		/// </summary>
		/// <param name="hierarchyProvider"></param>
		/// <param name="nodeInfoProvider"></param>
		/// <param name="nodeName"></param>
		public MenusNode( IHierarchyProvider hierarchyProvider, INodeInfoProvider nodeInfoProvider, string nodeName )
			: base( hierarchyProvider, nodeInfoProvider, nodeName )
		{
		}
		#endregion
	}
}
