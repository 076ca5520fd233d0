/*
 * Supplies the fixed top-level menu of three nodes, Projects, Topology and Deployment, each built
 * with the same hierarchy provider and info provider.
 */
using System.Collections.Generic;
using JaldeMex.CitectIDE.Asb.Web.CommonV1;
using JaldeMex.Common.ThrowHelper;
using JaldeMex.ConfigBrowseProvider.Interfaces;
using JaldeMex.ConfigBrowseProvider.NodeProviders;

namespace JaldeMex.ConfigBrowseProvider.ChildProviders
{
	public class MenuChild : IChildProvider
	{
		public IReadOnlyCollection<Node> GetChildren(INodeInfoProvider nodeInfoProvider, IDbProvider dbProvider)
		{
			ThrowHelper.ThrowIfArgumentNull(nodeInfoProvider, "nodeInfoProvider");
			ThrowHelper.ThrowIfArgumentNull(dbProvider, "iDbProvider");

			// The list order sets the order in which the three entries are returned.
			var retVal = new List<Node>
			{
				new MenuNode(dbProvider.HierarchyProvider, nodeInfoProvider ,"Projects"),
				new MenuNode(dbProvider.HierarchyProvider, nodeInfoProvider ,"Topology"),
				new MenuNode(dbProvider.HierarchyProvider, nodeInfoProvider, "Deployment")
            };

         return retVal;
		}
	}
}
