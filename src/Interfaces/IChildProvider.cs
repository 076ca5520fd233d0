using System.Collections.Generic;

using JaldeMex.CitectIDE.Asb.Web.CommonV1;

namespace JaldeMex.ConfigBrowseProvider.Interfaces
{
	/// <summary>
	/// Builds child nodes for a parent, which it reads through IDbProvider such as its Where filter
	/// and base project.
	/// </summary>
	public interface IChildProvider
	{
		/// <summary>
		/// Retrieves the children of the Data Provider
		/// </summary>
		/// <param name="nodeInfoProvider"></param>
		/// <param name="dbProvider"></param>
		/// <returns>collection of nodes of child nodes</returns>
		IReadOnlyCollection<Node> GetChildren(INodeInfoProvider nodeInfoProvider, IDbProvider dbProvider);
	}
}
