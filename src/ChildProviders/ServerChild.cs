/*
 * Builds the server child nodes shown under a project node in a configuration browse tree.
 * GetChildren finds the project tree whose name matches the base project node and collects the
 * names of the projects it reaches. It then reads six server repositories for those projects, each
 * mapped to its own entity type. Every record that passes the provider's filter becomes a
 * ServerNode wrapping a typed entity, with many empty fields replaced by defaults. GetChildren
 * also hooks EntityChanged to the system's change event. A change in any of the same six
 * repositories then marks every root project node dirty.
 */
using JaldeMex.ConfigBrowseProvider.Entities;
using JaldeMex.ConfigBrowseProvider.Interfaces;
using JaldeMex.ConfigBrowseProvider.NodeProviders;
using JaldeMex.ConfigBrowseProvider.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.CitectIDE.Asb.Web.CommonV1;
using JaldeMex.Common.ThrowHelper;
using JaldeMex.SCADASystem;

namespace JaldeMex.ConfigBrowseProvider.ChildProviders
{
    /// <summary>
    /// Supplies the server children of a project node and flags project nodes when server
    /// configuration changes.
    /// </summary>
    public class ServerChild : BaseChild
    {
        public ServerChild()
        {
            // Empty constructor for when we just want to retrieve the node children without an instance of Node Store
        }

        /// <summary>
        /// EntityChanged gets the project nodes to flag through the inherited GetRootProjectsNodes,
        /// and this constructor passes that call its store through the base constructor.
        /// </summary>
        public ServerChild(INodeStore root): base(root)
        {
        }

        /// <summary>
        /// Runs six read-and-project passes in a fixed order: alarm, I/O, report, trend, EWS and
        /// OPC. Each pass appends to one list, so the result keeps that type order. Within a type,
        /// items follow repository order.
        /// </summary>
        public override IReadOnlyCollection<Node> GetChildren(INodeInfoProvider nodeInfoProvider, IDbProvider dbProvider)
        {
            // Both providers are required because every later step reads from one or the other.
            ThrowHelper.ThrowIfArgumentNull(nodeInfoProvider, "nodeInfoProvider");
            ThrowHelper.ThrowIfArgumentNull(dbProvider, "iDbProvider");

            var children = new List<Node>();
            // Every raw entity in all six passes goes through this predicate before a node is
            // built from it, so entities it rejects never become nodes.
            var childSelector = dbProvider.Where;
            // Serves as the parent of every node created below, and its Name selects which project
            // tree is read.
            var parentNode = dbProvider.BaseProjectNode;
            var system = nodeInfoProvider.ScadaSystem;
            IReadOnlyCollection<IProjectTree> prjTree;
            system.GetProjectTrees(out prjTree);
            // First throws InvalidOperationException when no tree name matches the parent's name,
            // ignoring case. Otherwise projectList holds the name of every project reached by
            // DepthFirstTraversal from that tree, and each repository read is limited to that
            // list.
            List<string> projectList = prjTree.First(x => x.ProjectName.Equals(parentNode.Name, StringComparison.OrdinalIgnoreCase)).DepthFirstTraversal().Select(x => x.ProjectName).ToList();
            const string serverAlarmRepository = "almsrv";
            IReadOnlyCollection<IEntity> servers;
            // The result of each GetAllEntities call goes through Check before servers is used.
            system.GetRepository(serverAlarmRepository)
                .GetAllEntities(projectList, out servers)
                .Check();

            // Removed before it is added, so repeated calls keep one subscription to the event.
            system.EntityChangedEvent -= EntityChanged;
            system.EntityChangedEvent += EntityChanged;

            // Every field below is read through Value.ToString() without a null check, except
            // NetAddr. When the indexer returns null for NetAddr, NetworkAddress stays null
            // instead of being read.
            children.AddRange(from server in servers
                              where childSelector(server)
                              select new ServerNode(dbProvider.HierarchyProvider, nodeInfoProvider, server["Name"].Value.ToString(), parentNode, AlarmServerEntity.EntityTypeName, new AlarmServerEntity(server["ProjectName"].Value.ToString())
                              {
                                  // Port fills LegacyPort here, and PubPort fills ServerPort.
                                  // Fields wrapped in GetDefaultIfEmptyOrNull take their fallback
                                  // from DefaultEntityValues.AlarmServer.
                                  Name = server["Name"].Value.ToString(),
                                  Cluster = server["Cluster"].Value.ToString(),
                                  Comment = server["Comment"].Value.ToString(), 
                                  LegacyPort = server["Port"].Value.ToString().GetDefaultIfEmptyOrNull(DefaultEntityValues.AlarmServer.LegacyPort), 
                                  NetworkAddress = server["NetAddr"] != null ? server["NetAddr"].Value.ToString().GetTrimmedSortedStringByToken(",") : null,
                                  ServerMode = server["Mode"].Value.ToString().GetDefaultIfEmptyOrNull(DefaultEntityValues.AlarmServer.ServerMode),
                                  ServerPort = server["PubPort"].Value.ToString().GetDefaultIfEmptyOrNull(DefaultEntityValues.AlarmServer.ServerPort),
                                  DbPort = server["DbPort"].Value.ToString().GetDefaultIfEmptyOrNull(DefaultEntityValues.AlarmServer.DbPort),
                                  ExtendedMemory = server["ExtMem"].Value.ToString().GetDefaultIfEmptyOrNull(DefaultEntityValues.AlarmServer.ExtendedMemory)
                              }, server));
            // The out variable servers is reused for every read. Each query expression takes its
            // source when it is built, and AddRange enumerates it at once, so overwriting servers
            // afterwards leaves earlier results unchanged.
            const string serverIoRepository = "scanner";
            system.GetRepository(serverIoRepository)
                .GetAllEntities(projectList, out servers)
                .Check();
            // Unlike the other five passes, this one passes null, not the raw entity, as the last
            // ServerNode argument.
            children.AddRange(from server in servers
                              where childSelector(server)
                              select new ServerNode(dbProvider.HierarchyProvider, nodeInfoProvider, server["Name"].Value.ToString(), parentNode, IOServerEntity.EntityTypeName, new IOServerEntity(server["ProjectName"].Value.ToString())
                              {
                                  // The port mapping differs from the alarm pass: Port fills
                                  // ServerPort, and PeerPort fills LegacyPort, with fallbacks from
                                  // DefaultEntityValues.IOServer.
                                  Name = server["Name"].Value.ToString(),
                                  Cluster = server["Cluster"].Value.ToString(),
                                  Comment = server["Comment"].Value.ToString(),
                                  ServerPort = server["Port"].Value.ToString().GetDefaultIfEmptyOrNull(DefaultEntityValues.IOServer.ServerPort),
                                  LegacyPort = server["PeerPort"].Value.ToString().GetDefaultIfEmptyOrNull(DefaultEntityValues.IOServer.LegacyPort),
                                  NetworkAddress = server["NetAddr"] != null ? server["NetAddr"].Value.ToString().GetTrimmedSortedStringByToken(",") : null,
                              }, null));

            const string serverReportRepository = "repsrv";
            system.GetRepository(serverReportRepository)
                .GetAllEntities(projectList, out servers)
                .Check();
            children.AddRange(from server in servers
                              where childSelector(server)
                              select new ServerNode(dbProvider.HierarchyProvider, nodeInfoProvider, server["Name"].Value.ToString(), parentNode, ReportServerEntity.EntityTypeName, new ReportServerEntity(server["ProjectName"].Value.ToString())
                              {
                                  // PfPort fills ServerPort and Port fills LegacyPort. Fallbacks
                                  // come from DefaultEntityValues.ReportServer.
                                  Name = server["Name"].Value.ToString(),
                                  Cluster = server["Cluster"].Value.ToString(),
                                  Comment = server["Comment"].Value.ToString(),
                                  LegacyPort = server["Port"].Value.ToString().GetDefaultIfEmptyOrNull(DefaultEntityValues.ReportServer.LegacyPort),
                                  NetworkAddress = server["NetAddr"] != null ? server["NetAddr"].Value.ToString().GetTrimmedSortedStringByToken(",") : null,
                                  ServerPort = server["PfPort"].Value.ToString().GetDefaultIfEmptyOrNull(DefaultEntityValues.ReportServer.ServerPort),
                                  ServerMode = server["Mode"].Value.ToString().GetDefaultIfEmptyOrNull(DefaultEntityValues.ReportServer.ServerMode),
                              }, server));

            const string serverTrendRepository = "trnsrv";
            system.GetRepository(serverTrendRepository)
                .GetAllEntities(projectList, out servers)
                .Check();
            children.AddRange(from server in servers
                               where childSelector(server)
                               select new ServerNode(dbProvider.HierarchyProvider, nodeInfoProvider, server["Name"].Value.ToString(), parentNode, TrendServerEntity.EntityTypeName, new TrendServerEntity(server["ProjectName"].Value.ToString())
                               {
                                   // Uses the same field layout as the report pass, with fallbacks
                                   // from DefaultEntityValues.TrendServer.
                                   Name = server["Name"].Value.ToString(),
                                   Cluster = server["Cluster"].Value.ToString(),
                                   Comment = server["Comment"].Value.ToString(),
                                   LegacyPort = server["Port"].Value.ToString().GetDefaultIfEmptyOrNull(DefaultEntityValues.TrendServer.LegacyPort),
                                   NetworkAddress = server["NetAddr"] != null ? server["NetAddr"].Value.ToString().GetTrimmedSortedStringByToken(",") : null,
                                   ServerPort = server["PfPort"].Value.ToString().GetDefaultIfEmptyOrNull(DefaultEntityValues.TrendServer.ServerPort),
                                   ServerMode = server["Mode"].Value.ToString().GetDefaultIfEmptyOrNull(DefaultEntityValues.TrendServer.ServerMode)
                               }, server));

            const string serverEwsRepository = "ewssrv";
            system.GetRepository(serverEwsRepository)
                .GetAllEntities(projectList, out servers)
                .Check();
            children.AddRange(from server in servers
                              where childSelector(server)
                              select new ServerNode(dbProvider.HierarchyProvider, nodeInfoProvider, server["Name"].Value.ToString(), parentNode, EwsServerEntity.EntityTypeName, new EwsServerEntity(server["ProjectName"].Value.ToString())
                              {
                                  // No Cluster is read here. Cert and CtApiAddr are copied as they
                                  // are, with no fallback. Only ServerPort gets a default, from
                                  // DefaultEntityValues.EwsServer.
                                  Name = server["Name"].Value.ToString(),
                                  Comment = server["Comment"].Value.ToString(),
                                  NetworkAddress = server["NetAddr"] != null ? server["NetAddr"].Value.ToString().GetTrimmedSortedStringByToken(",") : null,
                                  ServerPort = server["Port"].Value.ToString().GetDefaultIfEmptyOrNull(DefaultEntityValues.EwsServer.ServerPort),
                                  Certificate = server["Cert"].Value.ToString(),
                                  CtApiAddress = server["CtApiAddr"].Value.ToString()
                              }, server));

            const string serverOpcRepository = "opcsrv";
            system.GetRepository(serverOpcRepository)
                .GetAllEntities(projectList, out servers)
                .Check();
            children.AddRange(from server in servers
                              where childSelector(server)
                              select new ServerNode(dbProvider.HierarchyProvider, nodeInfoProvider, server["Name"].Value.ToString(), parentNode, OpcServerEntity.EntityTypeName, new OpcServerEntity(server["ProjectName"].Value.ToString())
                              {
                                  // Neither Cluster nor a port is read here. Each of the seven
                                  // mode and flag fields falls back to its own
                                  // DefaultEntityValues.OpcServer value.
                                  Name = server["Name"].Value.ToString(),
                                  Comment = server["Comment"].Value.ToString(),
                                  NetworkAddress = server["NetAddr"] != null ? server["NetAddr"].Value.ToString().GetTrimmedSortedStringByToken(",") : null,
                                  CtrlMode = server["CtrlMode"].Value.ToString().GetDefaultIfEmptyOrNull(DefaultEntityValues.OpcServer.CtrlMode),
                                  Field = server["Field"].Value.ToString().GetDefaultIfEmptyOrNull(DefaultEntityValues.OpcServer.Field),
                                  Hierarchy = server["Hierarchy"].Value.ToString().GetDefaultIfEmptyOrNull(DefaultEntityValues.OpcServer.Hierarchy),
                                  Override = server["Override"].Value.ToString().GetDefaultIfEmptyOrNull(DefaultEntityValues.OpcServer.Override),
                                  OverrideMode = server["OvrdMode"].Value.ToString().GetDefaultIfEmptyOrNull(DefaultEntityValues.OpcServer.OverrideMode),
                                  Status = server["Status"].Value.ToString().GetDefaultIfEmptyOrNull(DefaultEntityValues.OpcServer.Status),
                                  Valid = server["Valid"].Value.ToString().GetDefaultIfEmptyOrNull(DefaultEntityValues.OpcServer.Valid),
                              }, server));
            // When the selector rejects everything, or the repositories hold no entities for the
            // listed projects, the list is returned empty rather than null.
            return children;
        }

        /// <summary>
        /// Runs for every entity change the system raises after GetChildren has subscribed, not
        /// only changes in the projects read above.
        /// </summary>
        private void EntityChanged(object sender, EntityChangedEventArgs args)
        {
            // The repository names are matched ignoring case, so these uppercase names match the
            // lowercase ones read in GetChildren. A change in any other repository is ignored.
            if (string.Equals(args.RepositoryRef, "ALMSRV", StringComparison.OrdinalIgnoreCase) 
                || string.Equals(args.RepositoryRef, "SCANNER", StringComparison.OrdinalIgnoreCase)
                || string.Equals(args.RepositoryRef, "REPSRV", StringComparison.OrdinalIgnoreCase)
                || string.Equals(args.RepositoryRef, "TRNSRV", StringComparison.OrdinalIgnoreCase)
                || string.Equals(args.RepositoryRef, "EWSSRV", StringComparison.OrdinalIgnoreCase)
                || string.Equals(args.RepositoryRef, "OPCSRV", StringComparison.OrdinalIgnoreCase))
            {
                // The handler does not look at which project or entity changed. It flags every
                // root project node instead of trying to find the affected one.
                var projectNodes = GetRootProjectsNodes();
                foreach (var projectNode in projectNodes)
                {
                    // Only sets the flag here; nothing in this handler rebuilds children.
                    projectNode.AreNodesDirty = true;
                }
            }
        }
    }
}
