/*
 * Root node for the list of projects. Unlike project-scoped nodes, it stores the INI file, and it
 * is given a freshly timestamped entity.
 */
using JaldeMex.ConfigBrowseProvider.Interfaces;
using JaldeMex.ConfigBrowseProvider.Entities;
using System;

namespace JaldeMex.ConfigBrowseProvider.NodeProviders
{
	/// <summary>
	/// Implements the projects node
	/// </summary>
	public class ProjectsNode : BaseNode
	{
		#region Constructors

		/// <summary>
		/// The key is nodeName without a project prefix. A null hierarchy or file-watcher factory
		/// throws.
		/// </summary>
		public ProjectsNode( IHierarchyProvider hierarchyProvider, INodeInfoProvider nodeInfoProvider, string nodeName )
			: base( hierarchyProvider, nodeInfoProvider, nodeName, nodeInfoProvider.FileWatcherFactory, nodeInfoProvider.IniFile)
		{
			Entity = new TimestampedEntity( DateTimeOffset.Now );
			// EntityType is the plain type name "TimestampedEntity".
			EntityType = typeof(TimestampedEntity).Name;
		}
		#endregion
	}
}
