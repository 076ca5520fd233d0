using JaldeMex.ConfigBrowseProvider.Interfaces;

namespace JaldeMex.ConfigBrowseProvider.NodeProviders
{
	/// <summary>
	/// Implements the miscellaneous node
	/// </summary>
	internal class MiscellaneousNode: BaseNode
	{
		#region Constructors

		/// <summary>
		/// Constructor for miscellaneous node
		/// </summary>
		/// <param name="hierarchyProvider"></param>
		/// <param name="nodeInfoProvider"></param>
		/// <param name="nodeName"></param>
		public MiscellaneousNode( IHierarchyProvider hierarchyProvider, INodeInfoProvider nodeInfoProvider, string nodeName )
			: base( hierarchyProvider, nodeInfoProvider, nodeName )
		{
		}
		#endregion
	}
}
