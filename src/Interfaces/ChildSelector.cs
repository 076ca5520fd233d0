/*
 * Decides whether a candidate entity belongs under a given parent node.
 */
using JaldeMex.ConfigBrowseProvider.NodeProviders;

namespace JaldeMex.ConfigBrowseProvider.Interfaces
{
	public delegate bool ChildSelector( object candidate, BaseNode parentNode );
}
