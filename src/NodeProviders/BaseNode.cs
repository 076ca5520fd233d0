using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;

using JaldeMex.CitectIDE.Asb.Web.CommonV1;
using JaldeMex.ConfigBrowseProvider.Interfaces;
using JaldeMex.Common.FileWatcher;
using JaldeMex.Common.IniFile;
using JaldeMex.Common.ThrowHelper;
using JaldeMex.SCADASystem;
using JaldeMex.ConfigBrowseProvider.Entities;

namespace JaldeMex.ConfigBrowseProvider.NodeProviders
{
	/// <summary>
	/// Concrete node classes should be declared as sealed
	/// </summary>
	public abstract class BaseNode: Node, INodeProvider, IDbProvider, ICloneable, IEquatable<BaseNode>
	{
		#region instance variables

		protected readonly IFileWatcherFactory FileWatcherFactory;

		// Used for editors
		protected readonly IIniFile IniFile;

		private readonly List<IWatcher> watchers = new List<IWatcher>();

		#endregion

		#region Constructors

		/// <summary>
		/// Used for ProjectsNode
		/// </summary>
		/// <param name="hierarchyProvider"></param>
		/// <param name="nodeInfoProvider"></param>
		/// <param name="nodeName"></param>
		protected BaseNode( IHierarchyProvider hierarchyProvider, INodeInfoProvider nodeInfoProvider, string nodeName )
		{
			ThrowHelper.ThrowIfArgumentNull( hierarchyProvider, "hierarchyProvider" );

			// Starts dirty so the first GetNodes call always builds the children.
			AreNodesDirty = true;

			HierarchyProvider = hierarchyProvider;
			Key = nodeName;
			// Id comes from the provider using the runtime type and Key, so two node types with
			// the same name get separate ids.
			Id = nodeInfoProvider.GetId( hierarchyProvider, GetType(), Key );
			Name = nodeName;

			// Children starts empty so GetNodes and callers never see null before the first load.
			Children = new List<Node>();
		}

		/// <summary>
		/// Used for Machine nodes
		/// </summary>
		/// <param name="hierarchyProvider"></param>
		/// <param name="nodeInfoProvider"></param>
		/// <param name="nodeName"></param>
		/// <param name="fileWatcherFactory"></param>
		/// <param name="iniFile"></param>
		protected BaseNode( IHierarchyProvider hierarchyProvider, INodeInfoProvider nodeInfoProvider, string nodeName,
			IFileWatcherFactory fileWatcherFactory, IIniFile iniFile)
		{
			ThrowHelper.ThrowIfArgumentNull( hierarchyProvider, "hierarchyProvider" );
			ThrowHelper.ThrowIfArgumentNull( fileWatcherFactory, "fileWatcherFactory" );

			AreNodesDirty = true;

			HierarchyProvider = hierarchyProvider;
			Key = nodeName;
			Id = nodeInfoProvider.GetId( hierarchyProvider, GetType(), Key );
			Name = nodeName;

			FileWatcherFactory = fileWatcherFactory;
			IniFile = iniFile;

			Children = new List<Node>();
		}

		/// <summary>
		/// Used by projectNode
		/// </summary>
		/// <param name="hierarchyProvider"></param>
		/// <param name="nodeInfoProvider"></param>
		/// <param name="nodeName"></param>
		/// <param name="baseProjectNode"></param>
		/// <param name="entityType"></param>
		/// <param name="entity"></param>
		/// <param name="fileWatcherFactory"></param>
		protected BaseNode( IHierarchyProvider hierarchyProvider, INodeInfoProvider nodeInfoProvider, string nodeName, ProjectNode baseProjectNode, string entityType, object entity, IFileWatcherFactory fileWatcherFactory )
		{
			// Argument name passed here is "hierarchy", unlike the other constructors.
			ThrowHelper.ThrowIfArgumentNull( hierarchyProvider, "hierarchy" );
			ThrowHelper.ThrowIfArgumentNull( fileWatcherFactory, "fileWatcherFactory" );

			AreNodesDirty = true;

			HierarchyProvider = hierarchyProvider;
			// Key is qualified by the owning project, e.g. project "Plant" and node "IO1" gives
			// "Plant.IO1"; with no project the bare name is used.
			Key = baseProjectNode != null ? baseProjectNode.Name + "." + nodeName : nodeName;
			// ReSharper disable once VirtualMemberCallInContructor
			Id = nodeInfoProvider.GetId( hierarchyProvider, GetType(), Key );

			FileWatcherFactory = fileWatcherFactory;

			// ReSharper disable once DoNotCallOverridableMethodsInConstructor
			Name = nodeName;

			// Set after Name so subclasses such as ProjectNode can replace a null project with
			// themselves.
			BaseProjectNode = baseProjectNode;
			EntityType = entityType;
			Entity = entity;

			Children = new List<Node>();
		}

		/// <summary>
		/// Destructor to clear out the Watchers
		/// </summary>
		~BaseNode()
		{
			// Runs on the finalizer thread; it detaches handlers and disposes every watcher still
			// held.
			ClearWatchers();
		}

		/// <summary>
		/// Remove the watchers
		/// </summary>
		private void ClearWatchers()
		{
			foreach ( var watcher in watchers )
			{
				watcher.Changed -= OnWatcherDetectChange;
				watcher.Created -= OnWatcherDetectChange;
				watcher.Deleted -= OnWatcherDetectChange;
				watcher.Renamed -= OnWatcherDetectChange;

				watcher.Dispose();
			}

			// Cleared after the loop because the list cannot be changed while it is enumerated.
			watchers.Clear();
		}

		/// <summary>
		/// Remove the watcher
		/// </summary>
		protected void ClearWatcher( IWatcher watcher )
		{
			watcher.Changed -= OnWatcherDetectChange;
			watcher.Created -= OnWatcherDetectChange;
			watcher.Deleted -= OnWatcherDetectChange;
			watcher.Renamed -= OnWatcherDetectChange;

			watcher.Dispose();
			// Handlers are removed and the watcher disposed before it leaves the list, so no
			// change event arrives from it afterwards.
			watchers.Remove( watcher );
		}

		/// <summary>
		/// Add watcher for notification
		/// </summary>
		/// <param name="watcher">file watcher</param>
		protected void AddWatcher( IWatcher watcher )
		{
			// Any watcher added here is owned by this node and disposed by ClearWatcher or the
			// finalizer.
			watchers.Add( watcher );

			watcher.Changed += OnWatcherDetectChange;
			watcher.Created += OnWatcherDetectChange;
			watcher.Deleted += OnWatcherDetectChange;
			watcher.Renamed += OnWatcherDetectChange;
		}

		/// <summary>
		/// Node needs to update its nodes
		/// </summary>
		/// <param name="sender">file watcher where change was detected</param>
		/// <param name="args">file data</param>
		private void OnWatcherDetectChange( object sender, System.IO.FileSystemEventArgs args )
		{
			// Only flags the node; children are rebuilt on the next GetNodes call, not here.
			AreNodesDirty = true;
		}
		#endregion

		#region INodeProvider Members

		public string Key { get; private set; }

		public bool AreNodesDirty { get; set; }

		public ProjectNode BaseProjectNode { get; protected set; }

		public List<Node> ContextualNodes { get; set; }

		public Func<object, bool> Where
		{
			get
			{
				// With no selector registered for this type every candidate is accepted.
				Func<object, bool> returnEntity = entityCandidate => true;

				var childSelector = HierarchyProvider.ParentChildRelationship( GetType() );
				if ( childSelector != null )
					returnEntity = candidate => childSelector( candidate, this );

				return returnEntity;
			}
		}

		public IHierarchyProvider HierarchyProvider { get; set; }

		#endregion

		#region IDbProvider Members

		// The problem with this is the code has no control when this function gets changed
		//  already put in place the contextual nodes because it seemed like a good idea
		public bool KeepChildren { get; set; }

		/// <summary>
		/// Retrieve the nodes for this object
		///		Dirty flag will be used to lazy update the node
		/// </summary>
		/// <returns></returns>
		public virtual IReadOnlyCollection<Node> GetNodes( INodeInfoProvider nodeInfoProvider )
		{
			ThrowHelper.ThrowIfArgumentNull( nodeInfoProvider, "nodeInfoProvider" );

			// Cleared before loading, so a change seen during the load marks the node dirty again.
			AreNodesDirty = false;

			// Update timestamp
			var dbEntity = Entity as ITimestampedEntity;
			if ( dbEntity != null )
				dbEntity.LastModified = DateTimeOffset.Now;

			try
			{
				var unsortedNodes = new List<Node>();
				foreach ( var childProvider in HierarchyProvider.GetChildProvider( GetType() ) )
				{
					unsortedNodes.AddRange( childProvider.GetChildren( nodeInfoProvider, this ) );
				}

				// KeepChildren keeps the existing list, where a reloaded node replaces the earlier one
				// with its id and new nodes are appended; otherwise the list is replaced.
				if ( KeepChildren )
				{
					foreach ( Node node in unsortedNodes )
					{
						Children.Remove( Children.FirstOrDefault( child => child.Id == node.Id ) );
						Children.Add( node );
					}
				}
				else
				{
					Children = unsortedNodes;
				}
			}
			catch ( SCADASystemException )
			{
				// A SCADA system failure leaves the node with no children instead of throwing.
				Children = new List<Node>();
			}

			// Wrapped read-only so callers cannot change Children through the result.
			return new ReadOnlyCollection<Node>( Children );
		}

		#endregion

		#region Cloneable Interface
		public object Clone()
		{
			// Shallow copy: watchers, Children and the hierarchy are shared with the original;
			// only a cloneable Entity is copied. The original alone disposes the watchers.
			Node clone= (Node)MemberwiseClone();
			GC.SuppressFinalize( clone );

			// reinitialize the result
			var entityAsClonable = clone.Entity as ICloneable;
			if ( entityAsClonable != null )
			{
				clone.Entity = entityAsClonable.Clone();
			}

			return clone;
		}
		#endregion

		#region IEquatable

		public bool Equals( BaseNode other )
		{
			// Throws if other is null. Same type and a case-insensitive name match count as equal,
			// so "Pump" equals "PUMP".
			return GetType() == other.GetType() && Name.Equals( other.Name, StringComparison.OrdinalIgnoreCase );
		}
		#endregion
	}
}
