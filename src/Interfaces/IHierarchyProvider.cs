using System;

using JaldeMex.CitectIDE.Asb.Web.CommonV1;

namespace JaldeMex.ConfigBrowseProvider.Interfaces
{
	/// <summary>
	/// Interface for the hiearrchy
	/// </summary>
	public interface IHierarchyProvider
	{
		#region Properties
		/// <summary>
		/// Hierarchy definition described by this provider.
		/// </summary>
		Hierarchy Hierarchy { get; set; }
		#endregion

		#region Command Methods

		/// <summary>
		/// Returns the chils provider
		/// </summary>
		/// <param name="type">type of the node</param>
		/// <returns>list of child providers</returns>
		IChildProvider[] GetChildProvider(Type type);

		/// <summary>
		/// Selector used to filter children of the given node type, or null to accept every
		/// candidate.
		/// </summary>
		ChildSelector ParentChildRelationship(Type type);
		#endregion
	}
}
