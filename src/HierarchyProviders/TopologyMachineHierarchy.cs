/*
 * Builds a hierarchy in which projects contain network addresses, addresses contain servers and
 * servers contain IO devices. It registers, for each node type, the child providers and an
 * optional selector that BaseNode looks up by the node's own type. BaseNode.GetNodes gathers
 * children from the providers, and BaseNode.Where wraps a selector to test each candidate against
 * the parent node.
 */
using System;
using System.Collections.Generic;

using JaldeMex.ConfigBrowseProvider.Interfaces;
using JaldeMex.ConfigBrowseProvider.NodeProviders;
using JaldeMex.ConfigBrowseProvider.ChildProviders;

namespace JaldeMex.ConfigBrowseProvider.HierarchyProviders
{
	public class TopologyMachineHierarchy : BaseHierarchy
	{
		#region Constructor

		public TopologyMachineHierarchy(INodeStore nodeStore)
		{
			// The projects root and each project use no selector, so nothing is filtered at these
			// two levels.
			ChildProviders.Add(typeof(ProjectsNode), new Tuple<List<IChildProvider>, ChildSelector>(new List<IChildProvider> { new ProjectsChild(nodeStore) }, null));
			ChildProviders.Add(typeof(ProjectNode), new Tuple<List<IChildProvider>, ChildSelector>(new List<IChildProvider> { new NetworkAddressChild(nodeStore) }, null));

			// ServerChild candidates are filtered by NetworkAddressNodeChildSelector, which
			// BaseNode.Where calls with the address node as parent.
			ChildProviders.Add(typeof(NetworkAddressNode), new Tuple<List<IChildProvider>, ChildSelector>(new List<IChildProvider> { new ServerChild(nodeStore) }, ChildSelectors.NetworkAddressNodeChildSelector));
			ChildProviders.Add(typeof(ServerNode), new Tuple<List<IChildProvider>, ChildSelector>(new List<IChildProvider> { new IoDeviceChild(nodeStore) }, ChildSelectors.ServerNodeChildSelector));

			// IoDeviceNode is the deepest level and is registered with NoChild.
			ChildProviders.Add(typeof(IoDeviceNode), new Tuple<List<IChildProvider>, ChildSelector>(new List<IChildProvider> { new NoChild() }, null));
		}
		#endregion
	}
}
