using System;

using JaldeMex.Common.FileWatcher;
using JaldeMex.Common.IniFile;
using JaldeMex.SCADASystem;

namespace JaldeMex.ConfigBrowseProvider.Interfaces
{
	public interface INodeInfoProvider
	{
		/// <summary>
		/// Returns the id the node
		/// </summary>
		/// <param name="hierarchy">hierarchy or parent node</param>
		/// <param name="type">type of the node</param>
		/// <param name="key">key of the node</param>
		/// <returns></returns>
		ulong GetId(IHierarchyProvider hierarchy, Type type, string key);

		/// <summary>
		/// Ini file passed to nodes that use it for editors.
		/// </summary>
		IIniFile IniFile { get; }

		/// <summary>
		/// Factory nodes use to create the file watchers that mark them dirty.
		/// </summary>
		IFileWatcherFactory FileWatcherFactory { get; }

		/// <summary>
		/// SCADA system the child providers read the project tables from.
		/// </summary>
		ISystem ScadaSystem { get; }
	}
}
