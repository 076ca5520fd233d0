using JaldeMex.ConfigBrowseProvider.Interfaces;

namespace JaldeMex.ConfigBrowseProvider.NodeProviders
{
	/// <summary>
	/// Implements the menu node
	/// </summary>
	public class MenuNode: BaseNode
	{
		#region Constructors

		/// <summary>
		/// Constructor for menu node
		/// </summary>
		/// <param name="hierarchyProvider"></param>
		/// <param name="nodeInfoProvider"></param>
		/// <param name="nodeName"></param>
		public MenuNode( IHierarchyProvider hierarchyProvider, INodeInfoProvider nodeInfoProvider, string nodeName )
			: base( hierarchyProvider, nodeInfoProvider, nodeName )
		{
		}
		#endregion
	}
}
