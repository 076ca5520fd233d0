/*
 * Builds and caches the browse trees for a Citect configuration. Initialize reads paths and
 * encoding settings from the CtEdit INI section, loads entity definitions from citect.frm and its
 * XML extensions, creates the SCADA system with a change logger, sets up lazily created explorer
 * and editor wrappers, and registers eight hierarchies, each with a root node. Nodes are held in a
 * global id map and in per-hierarchy maps, which AddNodes and RemoveNodes keep in step. GetNode
 * rebuilds a node's children when it is marked dirty, and GetId reuses the id of a matching node
 * or draws a new one from an interlocked counter. Explorer and Editor need Initialize to have run
 * first, since their lazy holders are created there.
 */
using Citect.Platform.Logging;
using JaldeMex.Common.AssemblyResolver;
using JaldeMex.Common.FileWatcher;
using JaldeMex.Common.IniFile;
using JaldeMex.Common.Language;
using JaldeMex.Common.RequestQueue;
using JaldeMex.Common.ThrowHelper;
using JaldeMex.ConfigBrowseProvider.Interfaces;
using JaldeMex.ConfigBrowseProvider.NodeProviders;
using JaldeMex.ConfigBrowseProvider.Utilities;
using JaldeMex.FrmModel.Reader;
using JaldeMex.SCADASystem;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace JaldeMex.ConfigBrowseProvider
{
    /// <summary>
    /// <see cref="INodeStore"/> implementation for Citect node hierarchies.
    /// </summary>
    public class ConfigNodeStore : INodeStore, INodeInfoProvider, IDisposable
    {
        /// <summary>
        /// Hierarchy providers in registration order; the Hierarchies property returns this list
        /// itself.
        /// </summary>
        private readonly List<IHierarchyProvider> hierarchies = new List<IHierarchyProvider>();
        /// <summary>
        /// Global id-to-node map that GetNode looks ids up in.
        /// </summary>
        private readonly ConcurrentDictionary<ulong, BaseNode> nodes = new ConcurrentDictionary<ulong, BaseNode>();
        /// <summary>
        /// Per-hierarchy id-to-node maps, searched by GetId for existing nodes and pruned by
        /// RemoveNodes.
        /// </summary>
        private readonly ConcurrentDictionary<IHierarchyProvider, ConcurrentDictionary<ulong, BaseNode>> nodesByHierarchy = new ConcurrentDictionary<IHierarchyProvider, ConcurrentDictionary<ulong, BaseNode>>();
        /// <summary>
        /// Assigned in Initialize; the wrapper is only built on the first Explorer read.
        /// </summary>
        private Lazy<IProjectStore> projectStore;
        /// <summary>
        /// Assigned in Initialize; the editor is only built on the first Editor read.
        /// </summary>
        private Lazy<ITools> tools;
        /// <summary>
        /// Incremented before use, so the first id handed out is 1.
        /// </summary>
        private long id;//used for nodesId generation

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigNodeStore"/> class.
        /// </summary>
        /// <param name="iniFile">IniFile access.</param>
        /// <param name="fileWatcherFactory">Factory for fileWatchers.</param>
        public ConfigNodeStore(IIniFile iniFile, IFileWatcherFactory fileWatcherFactory)
        {
            ThrowHelper.ThrowIfArgumentNull(iniFile, nameof(iniFile));
            ThrowHelper.ThrowIfArgumentNull(fileWatcherFactory, nameof(fileWatcherFactory));

            IniFile = iniFile;
            FileWatcherFactory = fileWatcherFactory;
        }

        /// <inheritdoc/>
        public void Initialize(IntPtr windowHandle)
        {
            // All four settings default to an empty string when their key is absent.
            string user = IniFile.GetString("CtEdit", "User", string.Empty);
            string binPath = IniFile.GetString("CtEdit", "Bin", string.Empty);
            string configPath = IniFile.GetString("CtEdit", "Config", string.Empty);
            string logsPath = IniFile.GetString("CtEdit", "Logs", string.Empty);

            // Sets the current directory for the whole process; an empty bin path makes this call
            // throw ArgumentException.
            Directory.SetCurrentDirectory(binPath);

            EncodingHelper encodingHelper = new EncodingHelper();

            string ansiToOem = IniFile.GetString("CtEdit", "AnsiToOem", "0");
            // Only the exact string "1" selects the OEM code page; any other value, such as "01"
            // or "true", selects the ANSI code page.
            Encoding defaultEncoding = encodingHelper.GetEncodingForSystemLocale(string.CompareOrdinal(ansiToOem, "1") == 0 ? CodePageType.OemCodePage : CodePageType.AnsiCodePage);
            Encoding defaultEncodingWithoutLocale = Encoding.Default;
            try
            {
                // Encoding for reading citect.frm comes from the current UI culture's ANSI code
                // page; if that code page is invalid or unsupported, the catches below keep
                // Encoding.Default.
                defaultEncodingWithoutLocale = Encoding.GetEncoding(Thread.CurrentThread.CurrentUICulture.TextInfo.ANSICodePage);
            }
            catch (ArgumentException)
            {
                // ignore the exception and fall back to the default.
            }
            catch (NotSupportedException)
            {
                // ignore the exception and fall back to the default.
            }

            string citectFrmPath = Path.Combine(binPath, "citect.frm");

            List<IEntityDefinition> entityDefinitions;
            // The reader is disposed at the end of this block, so the definitions are materialized
            // with ToList and the system is created inside it.
            using (FrmReader citectFrmReader = new FrmReader(citectFrmPath, defaultEncodingWithoutLocale))
            {
                XDocument citectFrmExtensions = XDocument.Load(Path.Combine(binPath, "CitectFrmExtensions.xml"));
                CitectRepositoryDefinitionFactory citectRepositoryDefinitionFactory = new CitectRepositoryDefinitionFactory(citectFrmReader, citectFrmExtensions, Path.Combine(binPath, "CitectFrmExtensions.xsd"));

                entityDefinitions = citectRepositoryDefinitionFactory.CreateEntityDefinitions().ToList();
                ScadaSystem = SystemFactory.CreateSystem(
                    user,
                    entityDefinitions,
                    binPath,
                    configPath,
                    defaultEncoding,
                    Common.CitectRegistry.CitectRegistry.BuildSpecialProjectsList("8.0"));

                const char separator = '\\';
                // The log folder is the logs path, a backslash and "ChangeLogs", so "C:\Logs"
                // gives "C:\Logs\ChangeLogs".
                ScadaSystem.RegisterTransactionProcessor(new CitectTransactionLogger(string.Concat(logsPath, separator, "ChangeLogs"), 1000, entityDefinitions));
            }

            // Captures the window handle and INI path; the explorer wrapper is created on the
            // first Explorer read.
            projectStore = new Lazy<IProjectStore>(() =>
            {
                return new CtExplorerWrapper(windowHandle, IniFile.Path, encodingHelper.GetEncodingForSystemLocale(CodePageType.AnsiCodePage));
            });
            // Building the editor forces the explorer to be built first, because the explorer's
            // initialise packet is handed to the editor before the editor is returned.
            tools = new Lazy<ITools>(() =>
            {
                CtExplorerWrapper explorer = (CtExplorerWrapper)Explorer;
                CtEditorWrapper editor = new CtEditorWrapper(windowHandle, encodingHelper.GetEncodingForSystemLocale(CodePageType.AnsiCodePage));
                IntPtr initialisePacket = explorer.BlockWaitInitialise();
                editor.BlockWaitInitialise(initialisePacket);
                return editor;
            });


            // Each hierarchy follows the same steps: create the provider, attach a Hierarchy with
            // a name, namespace and root node, add it to the list, and index the root with
            // AddNodes.
            HierarchyProviders.MenuHierarchy menus = new HierarchyProviders.MenuHierarchy();
            menus.Hierarchy = new CitectIDE.Asb.Web.CommonV1.Hierarchy
            {
                Name = "Menus",
                Namespace = "ConfigBrowseProvider",
                RootNode = new NodeProviders.MenusNode(menus, this, "MenuRoot")
            };
            hierarchies.Add(menus);
            AddNodes(menus, new BaseNode[] { (BaseNode)menus.Hierarchy.RootNode });

            HierarchyProviders.ProjectHierarchy projects = new HierarchyProviders.ProjectHierarchy(this);
            projects.Hierarchy = new CitectIDE.Asb.Web.CommonV1.Hierarchy
            {
                Name = "Projects",
                Namespace = "ConfigBrowseProvider",
                RootNode = new NodeProviders.ProjectsNode(projects, this, "ProjectsRoot")
            };
            hierarchies.Add(projects);
            AddNodes(projects, new BaseNode[] { (BaseNode)projects.Hierarchy.RootNode });

            // The topology hierarchies reuse ProjectsNode as their root and differ only in
            // provider type and root key.
            HierarchyProviders.TopologyClusterHierarchy topologyClusters = new HierarchyProviders.TopologyClusterHierarchy(this);
            topologyClusters.Hierarchy = new CitectIDE.Asb.Web.CommonV1.Hierarchy
            {
                Name = "TopologyCluster",
                Namespace = "ConfigBrowseProvider",
                RootNode = new NodeProviders.ProjectsNode(topologyClusters, this, "TopologyClusterRoot")
            };
            hierarchies.Add(topologyClusters);
            AddNodes(topologyClusters, new BaseNode[] { (BaseNode)topologyClusters.Hierarchy.RootNode });

            HierarchyProviders.TopologyMachineHierarchy topologyMachines = new HierarchyProviders.TopologyMachineHierarchy(this);
            topologyMachines.Hierarchy = new CitectIDE.Asb.Web.CommonV1.Hierarchy
            {
                Name = "TopologyMachine",
                Namespace = "ConfigBrowseProvider",
                RootNode = new NodeProviders.ProjectsNode(topologyMachines, this, "TopologyMachineRoot")
            };
            hierarchies.Add(topologyMachines);
            AddNodes(topologyMachines, new BaseNode[] { (BaseNode)topologyMachines.Hierarchy.RootNode });

            HierarchyProviders.TopologyClusterProjectBasedHierarchy topologyClusterProjectBased = new HierarchyProviders.TopologyClusterProjectBasedHierarchy(this);
            topologyClusterProjectBased.Hierarchy = new CitectIDE.Asb.Web.CommonV1.Hierarchy
            {
                Name = "TopologyClusterProjectBased",
                Namespace = "ConfigBrowseProvider",
                RootNode = new NodeProviders.ProjectsNode(topologyClusterProjectBased, this, "TopologyClusterProjectBasedRoot")
            };
            hierarchies.Add(topologyClusterProjectBased);
            AddNodes(topologyClusterProjectBased, new BaseNode[] { (BaseNode)topologyClusterProjectBased.Hierarchy.RootNode });

            HierarchyProviders.TopologyMachineProjectBasedHierarchy topologyMachineProjectBased = new HierarchyProviders.TopologyMachineProjectBasedHierarchy(this);
            topologyMachineProjectBased.Hierarchy = new CitectIDE.Asb.Web.CommonV1.Hierarchy
            {
                Name = "TopologyMachineProjectBased",
                Namespace = "ConfigBrowseProvider",
                RootNode = new NodeProviders.ProjectsNode(topologyMachineProjectBased, this, "TopologyMachineProjectBasedRoot")
            };
            hierarchies.Add(topologyMachineProjectBased);
            AddNodes(topologyMachineProjectBased, new BaseNode[] { (BaseNode)topologyMachineProjectBased.Hierarchy.RootNode });

            HierarchyProviders.TopologyGenericProjectHierarchy topologyGenericProjectBased = new HierarchyProviders.TopologyGenericProjectHierarchy(this);
            topologyGenericProjectBased.Hierarchy = new CitectIDE.Asb.Web.CommonV1.Hierarchy
            {
                Name = "TopologyGenericProjectBased",
                Namespace = "ConfigBrowseProvider",
                RootNode = new NodeProviders.ProjectsNode(topologyGenericProjectBased, this, "TopologyGenericProjectBasedRoot")
            };
            hierarchies.Add(topologyGenericProjectBased);
            AddNodes(topologyGenericProjectBased, new BaseNode[] { (BaseNode)topologyGenericProjectBased.Hierarchy.RootNode });

            HierarchyProviders.TopologyOnePassProjectHierarchy topologyOnePassProjectBased = new HierarchyProviders.TopologyOnePassProjectHierarchy(this);
            topologyOnePassProjectBased.Hierarchy = new CitectIDE.Asb.Web.CommonV1.Hierarchy
            {
                Name = "TopologyOnePassProjectBased",
                Namespace = "ConfigBrowseProvider",
                RootNode = new NodeProviders.ProjectsNode(topologyOnePassProjectBased, this, "TopologyOnePassProjectBasedRoot")
            };
            hierarchies.Add(topologyOnePassProjectBased);
            AddNodes(topologyOnePassProjectBased, new BaseNode[] { (BaseNode)topologyOnePassProjectBased.Hierarchy.RootNode });
        }

        /// <inheritdoc/>
        public IIniFile IniFile { get; private set; }

        /// <inheritdoc />
        public ISystem ScadaSystem { get; set; }

        /// <inheritdoc/>
        public IReadOnlyCollection<IHierarchyProvider> Hierarchies
        {
            get
            {
                // Callers receive the live list, so entries added in Initialize are visible
                // through it.
                return hierarchies;
            }
        }

        /// <inheritdoc/>
        public IProjectStore Explorer
        {
            get
            {
                // Throws NullReferenceException if Initialize has not run, since projectStore is
                // still null.
                return projectStore.Value;
            }
        }

        /// <inheritdoc/>
        public ITools Editor
        {
            get
            {
                return tools.Value;
            }
        }

        /// <inheritdoc/>
        public CitectIDE.Asb.Web.CommonV1.Node GetNode(ulong id, bool allDescendants)
        {
            // An id that is not in the global map returns null.
            if (!nodes.TryGetValue(id, out BaseNode baseNode))
            {
                return null;
            }

            // A dirty node gets fresh children from GetNodes; the old children leave both maps
            // unless KeepChildren is set, and the new subtree is then indexed.
            if (baseNode.AreNodesDirty)
            {
                IEnumerable<BaseNode> children = baseNode.Children.Cast<BaseNode>();
                List<BaseNode> newChildren = baseNode.GetNodes(this).Cast<BaseNode>().ToList();
                if (!baseNode.KeepChildren)
                {
                    RemoveNodes(baseNode.HierarchyProvider, children);
                }

                AddNodes(baseNode.HierarchyProvider, newChildren);
                // Descendants are only visited when this node was itself dirty, and each child is
                // rebuilt only if it is dirty in turn.
                if (allDescendants)
                {
                    foreach (BaseNode newChild in newChildren)
                    {
                        GetNode(newChild.Id, true);
                    }
                }
            }

            // Returns the stored instance; ConfigBrowseProvider copies it before handing it out.
            return baseNode;
        }

        /// <summary>
        /// Gets the <see cref="IFileWatcherFactory"/> for types to add custom monitored file changes to.
        /// </summary>
        public IFileWatcherFactory FileWatcherFactory { get; private set; }

        /// <inheritdoc/>
        public ulong GetId(IHierarchyProvider hierarchyProvider, Type type, string key)
        {
            // Matches on exact runtime type and ordinal key equality, so two nodes with the same
            // key but different types get different ids. Each call scans the hierarchy's nodes in
            // a linear pass.
            if (nodesByHierarchy.TryGetValue(hierarchyProvider, out ConcurrentDictionary<ulong, BaseNode> nodeStore))
            {
                BaseNode node = nodeStore.Values.FirstOrDefault(x => x.GetType() == type && x.Key == key);
                if (node != null)
                {
                    return node.Id;
                }
            }

            // When the hierarchy has no map or no node matches, a new id is issued; it only
            // appears in the maps once AddNodes stores a node with it.
            return GetNextId();
        }

        private ulong GetNextId()
        {
            // Interlocked keeps ids unique across threads; the long counter is cast to ulong
            // without an overflow check.
            return unchecked((ulong)Interlocked.Increment(ref id));
        }

        #region IDisposable Support

        private bool disposedValue = false;

        /// <summary>
        /// Dispose ConfigNodeStore
        /// </summary>
        /// <param name="disposing">bool set to true by default</param>
        protected virtual void Dispose(bool disposing)
        {
            // Repeated calls do nothing after the first.
            if (!disposedValue)
            {
                if (disposing)
                {
                    // IsValueCreated is checked first so that disposing never builds an editor or
                    // explorer just to dispose it.
                    if (tools != null && tools.IsValueCreated && Editor != null)
                    {
                        ((CtEditorWrapper)Editor).Dispose();
                    }
                    if (projectStore != null && projectStore.IsValueCreated && Explorer != null)
                    {
                        ((CtExplorerWrapper)Explorer).Dispose();
                    }
                }

                disposedValue = true;
            }
        }

        /// <inheritdoc/>
        public void Dispose()
        {
            Dispose(true);
        }
        #endregion

        private void RemoveNodes(IHierarchyProvider hierarchy, IEnumerable<BaseNode> oldNodes)
        {
            // A hierarchy with no map of its own leaves both maps unchanged.
            if (nodesByHierarchy.TryGetValue(hierarchy, out ConcurrentDictionary<ulong, BaseNode> hierarchyDictionary))
            {
                foreach (BaseNode node in oldNodes)
                {
                    // Each node is removed by id from both the hierarchy map and the global map.
                    hierarchyDictionary.TryRemove(node.Id, out BaseNode oldNode);
                    nodes.TryRemove(node.Id, out oldNode);
                }
            }
        }

        private void AddNodes(IHierarchyProvider hierarchy, IEnumerable<BaseNode> nodes)
        {
            if (!nodesByHierarchy.TryGetValue(hierarchy, out ConcurrentDictionary<ulong, BaseNode> hierarchyDictionary))
            {
                // The per-hierarchy map is created the first time a hierarchy's nodes are added.
                nodesByHierarchy[hierarchy] = hierarchyDictionary = new ConcurrentDictionary<ulong, BaseNode>();
            }

            foreach (BaseNode node in nodes)
            {
                // The indexers overwrite any entry with the same id, so re-adding a node under an
                // id reused from GetId replaces the old one.
                this.nodes[node.Id] = node;
                hierarchyDictionary[node.Id] = node;

                // Recursion indexes a whole subtree in one call, and a null or empty Children is
                // treated as a leaf.
                if (node.Children != null && node.Children.Any())
                {
                    AddNodes(hierarchy, node.Children.Cast<BaseNode>().ToList());
                }
            }
        }
    }
}
