/*
 * Supplies no children: after null checks on both arguments it returns a new empty list on each
 * call.
 */
using System.Collections.Generic;
using JaldeMex.CitectIDE.Asb.Web.CommonV1;
using JaldeMex.Common.ThrowHelper;
using JaldeMex.ConfigBrowseProvider.Interfaces;

namespace JaldeMex.ConfigBrowseProvider.ChildProviders
{
    public class NoChild : IChildProvider
    {
        public IReadOnlyCollection<Node> GetChildren(INodeInfoProvider nodeInfoProvider, IDbProvider dbProvider)
        {
            ThrowHelper.ThrowIfArgumentNull(nodeInfoProvider, "nodeInfoProvider");
            ThrowHelper.ThrowIfArgumentNull(dbProvider, "iDbProvider");
            return new List<Node>();
        }
    }
}
