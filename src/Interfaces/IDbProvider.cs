using System;

using JaldeMex.ConfigBrowseProvider.NodeProviders;

namespace JaldeMex.ConfigBrowseProvider.Interfaces
{
	/// <summary>
	/// Interface that defines a data provider. A data provider is a node that can contain
	/// subnodes
	/// </summary>
	public interface IDbProvider
	{
		#region Properties

		/// <summary>
		/// Project that owns this node; a top-level project points to itself.
		/// </summary>
		ProjectNode BaseProjectNode { get; }


        /// <summary>
        ///  Provides a consistant interface to get children using the Where(x==true) predicate concept
        /// </summary>
		Func<object, bool> Where { get; }

		/// <summary>
		/// store of information about the child
		///		*note* if the INodeProvider is not linked to the knowledge, then this will be null
		/// </summary>
		IHierarchyProvider HierarchyProvider { get; }
		#endregion
	}
}
