using System.Collections.Generic;

using JaldeMex.CitectIDE.Asb.Web.CommonV1;

namespace JaldeMex.ConfigBrowseProvider.Interfaces
{
	/// <summary>
	/// Interface that defines a data node, a node that has a key and can recognise child nodes
	/// </summary>
	public interface INodeProvider
	{
		#region Public Command Methods

		/// <summary>
		/// Retrieve the nodes for this object
		/// </summary>
		/// <param name="nodeInfoProvider"></param>
		/// <returns></returns>
		IReadOnlyCollection<Node> GetNodes( INodeInfoProvider nodeInfoProvider );

		/// <summary>
		/// Identify if the underlying structure has changed
		/// </summary>
		bool AreNodesDirty { get; set; }
		#endregion
	}
}
