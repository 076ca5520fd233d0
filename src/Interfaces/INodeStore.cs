/*
 * Shares the INI file, explorer, editor, SCADA system and registered hierarchies with actions and
 * nodes, and finds a node by id, optionally loading all of its descendants.
 */
using System.Collections.Generic;

using JaldeMex.SCADASystem;
using JaldeMex.Common.IniFile;
using JaldeMex.CitectIDE.Asb.Web.CommonV1;

namespace JaldeMex.ConfigBrowseProvider.Interfaces
{
    /// <summary>
    /// contains all the Provider information
    /// </summary>
    public interface INodeStore
    {
        IIniFile IniFile { get; }

        /// <summary>
        /// ShowAboutDialogAction calls ShowAboutDialog on this.
        /// </summary>
        IProjectStore Explorer { get; }

        ITools Editor { get; }

        ISystem ScadaSystem { get; set; }

        IReadOnlyCollection<IHierarchyProvider> Hierarchies { get; }

        Node GetNode(ulong id, bool allDescendants);
    }
}
