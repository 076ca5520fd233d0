/*
 * Builds, in one batch, the children shown under a project: computers with their network addresses
 * and servers, and clusters with their servers. GetChildren resolves the base project and the
 * projects reachable from it. It reads each of ten repositories once for all of those projects,
 * then matches the cached entities to parents in memory through the ChildSelectors predicates.
 * Every level ends with one extra node that has an empty name. Once the tree is built, every node
 * is marked clean and EntityChanged is subscribed. From then on, a change in any of the ten
 * repositories marks the root project nodes dirty instead of rebuilding anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.CitectIDE.Asb.Web.CommonV1;
using JaldeMex.Common.ThrowHelper;
using JaldeMex.ConfigBrowseProvider.Entities;
using static JaldeMex.ConfigBrowseProvider.HierarchyProviders.ChildSelectors;
using JaldeMex.ConfigBrowseProvider.Interfaces;
using JaldeMex.ConfigBrowseProvider.NodeProviders;
using JaldeMex.ConfigBrowseProvider.Utilities;
using JaldeMex.SCADASystem;

namespace JaldeMex.ConfigBrowseProvider.ChildProviders
{
    /// <summary>
    /// Child provider that builds the computer and cluster branches from one read per repository
    /// instead of a query per parent node; everything else in the class supports the dirty-flag
    /// life cycle of the nodes it returns.
    /// </summary>
    public class OnePassChild : BaseChild
    {
        /// <summary>
        /// Repository names whose change events invalidate this tree. They are the same ten
        /// repositories GetChildren reads, written in upper case; EntityChanged compares them
        /// ignoring case, so they still match the lower-case names passed to GetRepository.
        /// </summary>
        private readonly IEnumerable<string> repositories;

        /// <summary>
        /// This overload passes no node store to the base and does not fill repositories; only the
        /// node-store overload below sets that list.
        /// </summary>
        public OnePassChild()
        {
        }

        /// <summary>
        /// Hands the node store to BaseChild and fills the repository list consulted by
        /// EntityChanged.
        /// </summary>
        public OnePassChild(INodeStore nodeStore) : base(nodeStore)
        {
            // Ten names, one per GetRepository call in GetChildren; adding a repository there
            // without adding it here means its changes never mark the tree dirty.
            repositories = new List<string>
                               {
                                     "ALMSRV"
                                   , "CLUSTER"
                                   , "COMPUTER"
                                   , "EWSSRV"
                                   , "UNITS"
                                   , "NETADDR"
                                   , "OPCSRV"
                                   , "REPSRV"
                                   , "TRNSRV"
                                   , "SCANNER"
                               };
        }

        /// <summary>
        /// Gets the children of the node(s) we need from the CAN database in one pass instead of many passes we use everywhere else.
        /// </summary>
        /// <param name="nodeInfoProvider">The node info provider.</param>
        /// <param name="dbProvider">The db provider.</param>
        public override IReadOnlyCollection<Node> GetChildren(INodeInfoProvider nodeInfoProvider, IDbProvider dbProvider)
        {
            // Both arguments are checked before anything is read, so a null argument fails here
            // rather than partway through building the tree.
            ThrowHelper.ThrowIfArgumentNull(nodeInfoProvider, "nodeInfoProvider");
            ThrowHelper.ThrowIfArgumentNull(dbProvider, "dbProvider");

            List<Node> nodes = new List<Node>();

            // This project node is passed as the project argument to every node constructed below,
            // including the empty-named ones.
            ProjectNode projectNode = dbProvider.BaseProjectNode;
            ISystem scadaSystem = nodeInfoProvider.ScadaSystem;

            IReadOnlyCollection<IProjectTree> projects;
            // Fills projects through the out parameter; the collection is searched on the next
            // line for the tree that belongs to the base project.
            scadaSystem.GetProjectTrees(out projects);


            // First throws if no project tree has a name equal to the base project node's name,
            // compared ordinally and ignoring case. The matched tree is flattened by depth-first
            // traversal into project names, so every entity query below covers the base project
            // plus each project reachable from it in that tree.
            List<string> orderedProjectNames = projects.First(x => x.ProjectName.Equals(projectNode.Name, StringComparison.OrdinalIgnoreCase)).DepthFirstTraversal().Select(x => x.ProjectName).ToList();


            IReadOnlyCollection<IEntity> computers;
            // Each repository is read once for all the listed projects and the result is passed to
            // Check. The ten collections are then reused for every computer, address, cluster and
            // scanner below instead of being queried per node.
            scadaSystem.GetRepository("computer").GetAllEntities(orderedProjectNames, out computers).Check();

            IReadOnlyCollection<IEntity> clusters;
            scadaSystem.GetRepository("cluster").GetAllEntities(orderedProjectNames, out clusters).Check();

            IReadOnlyCollection<IEntity> networkAddresses;
            scadaSystem.GetRepository("netaddr").GetAllEntities(orderedProjectNames, out networkAddresses).Check();

            IReadOnlyCollection<IEntity> alarmServers;
            scadaSystem.GetRepository("almsrv").GetAllEntities(orderedProjectNames, out alarmServers).Check();

            IReadOnlyCollection<IEntity> scanners;
            scadaSystem.GetRepository("scanner").GetAllEntities(orderedProjectNames, out scanners).Check();

            IReadOnlyCollection<IEntity> reportServers;
            scadaSystem.GetRepository("repsrv").GetAllEntities(orderedProjectNames, out reportServers).Check();

            IReadOnlyCollection<IEntity> trendServers;
            scadaSystem.GetRepository("trnsrv").GetAllEntities(orderedProjectNames, out trendServers).Check();

            IReadOnlyCollection<IEntity> ewsServers;
            scadaSystem.GetRepository("ewssrv").GetAllEntities(orderedProjectNames, out ewsServers).Check();

            IReadOnlyCollection<IEntity> opcServers;
            scadaSystem.GetRepository("opcsrv").GetAllEntities(orderedProjectNames, out opcServers).Check();

            IReadOnlyCollection<IEntity> ioDevices;
            scadaSystem.GetRepository("units").GetAllEntities(orderedProjectNames, out ioDevices).Check();

            // One ComputerNode per computer entity, named from its Name field, with Name, Comment
            // and the entity's ProjectName copied into a ComputerEntity; the raw entity is kept as
            // the last argument.
            List<ComputerNode> computerChildren = computers.Select(computer => new ComputerNode(dbProvider.HierarchyProvider, nodeInfoProvider, computer["Name"].Value.ToString(), projectNode, ComputerEntity.EntityTypeName,
                new ComputerEntity(computer["ProjectName"].Value.ToString()) { Name = computer["Name"].Value.ToString(), Comment = computer["Comment"].Value.ToString() }, computer)).ToList();
            //this is needed for the 'Expando' Ball
            computerChildren.Add(new ComputerNode(dbProvider.HierarchyProvider, nodeInfoProvider, string.Empty, projectNode, ComputerEntity.EntityTypeName, new ComputerEntity(string.Empty), null));

            // Runs for every computer including the empty-named one appended above, so that node
            // also gets network address children if ComputerNodeChildSelector matches any address
            // to it.
            foreach (ComputerNode computerNode in computerChildren)
            {
                // Two lists are kept per computer: the addresses that belong to this computer
                // become its children, while every address of the project set becomes the
                // contextual list shared by those children.
                List<NetworkAddressNode> networkAddressNodeChildren = new List<NetworkAddressNode>();
                List<Node> networkContextNodes = new List<Node>();
                // Only addresses for which ComputerNodeChildSelector returns true for this
                // computer become its children.
                networkAddressNodeChildren.AddRange
                (
                    from networkAddress in networkAddresses
                    where ComputerNodeChildSelector.Invoke(networkAddress, computerNode)
                    select new NetworkAddressNode(dbProvider.HierarchyProvider, nodeInfoProvider, networkAddress["Name"].Value.ToString(), projectNode, NetworkAddressEntity.EntityTypeName,
                        new NetworkAddressEntity(networkAddress["ProjectName"].Value.ToString())
                        {
                              // The address entity copies Comment, Address, Name and Computer as
                              // strings straight from the fields of the same names, with no
                              // defaults applied.
                              Comment = networkAddress["Comment"].Value.ToString()
                            , Address = networkAddress["Address"].Value.ToString()
                            , Name = networkAddress["Name"].Value.ToString()
                            , Computer = networkAddress["Computer"].Value.ToString()
                        }, networkAddress)
                    );
                // No filter here: a fresh node is built for every network address. With three
                // computers and five addresses this creates fifteen context nodes, separate
                // instances from the child nodes above.
                networkContextNodes.AddRange( 
                    from networkAddress in networkAddresses
                    select new NetworkAddressNode(dbProvider.HierarchyProvider, nodeInfoProvider, networkAddress["Name"].Value.ToString(), projectNode, NetworkAddressEntity.EntityTypeName,
                        new NetworkAddressEntity(networkAddress["ProjectName"].Value.ToString())
                        {
                              Comment = networkAddress["Comment"].Value.ToString()
                            , Address = networkAddress["Address"].Value.ToString()
                            , Name = networkAddress["Name"].Value.ToString()
                            , Computer = networkAddress["Computer"].Value.ToString()
                        }, networkAddress)
                    );
                // An empty-named address with a null raw entity is appended to the children,
                // matching the pattern used for computers and clusters.
                networkAddressNodeChildren.Add
                (
                    new NetworkAddressNode( dbProvider.HierarchyProvider
                                            , nodeInfoProvider
                                            , string.Empty
                                            , projectNode
                                            , NetworkAddressEntity.EntityTypeName
                                            , new NetworkAddressEntity(string.Empty), null)
                );
                // A separate empty-named instance is appended to the context list, so the two
                // lists never share a node object.
                networkContextNodes.Add
                (
                    new NetworkAddressNode( dbProvider.HierarchyProvider
                                            , nodeInfoProvider
                                            , string.Empty
                                            , projectNode
                                            , NetworkAddressEntity.EntityTypeName
                                            , new NetworkAddressEntity(string.Empty), null)
                );
                // Includes the empty-named address just added, which is matched against the
                // servers like any other address.
                foreach (NetworkAddressNode networkAddressNodeChild in networkAddressNodeChildren)
                {
                    // Every address child of this computer receives the same list instance; a
                    // change to it through one address is visible through all of them.
                    networkAddressNodeChild.ContextualNodes = networkContextNodes;
                    List<Node> serverNodeChildren = new List<Node>();

                    //Alarm server
                    serverNodeChildren.AddRange
                    (
                        from server in alarmServers
                        where NetworkAddressNodeChildSelector.Invoke(server, networkAddressNodeChild)
                        select new ServerNode(dbProvider.HierarchyProvider, nodeInfoProvider, server["Name"].Value.ToString(), projectNode, AlarmServerEntity.EntityTypeName
                            , new AlarmServerEntity(server["ProjectName"].Value.ToString())
                            {
                                // For alarm servers LegacyPort reads the Port field and ServerPort
                                // reads PubPort. Port, mode, database port and extended memory go
                                // through GetDefaultIfEmptyOrNull with the AlarmServer entries of
                                // DefaultEntityValues. NetAddr is only read when the indexer
                                // returns non-null, and is normalized by
                                // GetTrimmedSortedStringByToken with a comma token.
                                Name = server["Name"].Value.ToString(),
                                Cluster = server["Cluster"].Value.ToString(),
                                Comment = server["Comment"].Value.ToString(),
                                LegacyPort = server["Port"].Value.ToString().GetDefaultIfEmptyOrNull(DefaultEntityValues.AlarmServer.LegacyPort),
                                NetworkAddress = server["NetAddr"] != null ? server["NetAddr"].Value.ToString().GetTrimmedSortedStringByToken(",") : null,
                                ServerMode = server["Mode"].Value.ToString().GetDefaultIfEmptyOrNull(DefaultEntityValues.AlarmServer.ServerMode),
                                ServerPort = server["PubPort"].Value.ToString().GetDefaultIfEmptyOrNull(DefaultEntityValues.AlarmServer.ServerPort),
                                DbPort = server["DbPort"].Value.ToString().GetDefaultIfEmptyOrNull(DefaultEntityValues.AlarmServer.DbPort),
                                ExtendedMemory = server["ExtMem"].Value.ToString().GetDefaultIfEmptyOrNull(DefaultEntityValues.AlarmServer.ExtendedMemory)
                            }
                        , server)
                    );

                    //scanners
                    List<ServerNode> scannerNodes =
                    (
                        from server in scanners
                        where NetworkAddressNodeChildSelector.Invoke(server, networkAddressNodeChild)
                        select new ServerNode(dbProvider.HierarchyProvider, nodeInfoProvider, server["Name"].Value.ToString(), projectNode, IOServerEntity.EntityTypeName
                            , new IOServerEntity(server["ProjectName"].Value.ToString())
                            {
                                // For scanners the mapping is the other way round from alarm
                                // servers: ServerPort reads Port and LegacyPort reads PeerPort,
                                // with IOServer defaults. Unlike the other server kinds, the
                                // node's last argument here is null instead of the raw entity.
                                Name = server["Name"].Value.ToString(),
                                Cluster = server["Cluster"].Value.ToString(),
                                Comment = server["Comment"].Value.ToString(),
                                ServerPort = server["Port"].Value.ToString().GetDefaultIfEmptyOrNull(DefaultEntityValues.IOServer.ServerPort),
                                LegacyPort = server["PeerPort"].Value.ToString().GetDefaultIfEmptyOrNull(DefaultEntityValues.IOServer.LegacyPort),
                                NetworkAddress = server["NetAddr"] != null ? server["NetAddr"].Value.ToString().GetTrimmedSortedStringByToken(",") : null
                            }
                        , null)
                    ).ToList();

                    // Each scanner under this address gets the IO devices for which
                    // ServerNodeChildSelector matches it. ToList<Node> materializes the query so
                    // Children holds a concrete List of Node.
                    foreach (ServerNode serverNode in scannerNodes)
                    {
                        serverNode.Children =
                        (
                            from ioDevice in ioDevices
                            where ServerNodeChildSelector.Invoke(ioDevice, serverNode)
                            select new IoDeviceNode(dbProvider.HierarchyProvider, nodeInfoProvider, ioDevice["Name"].Value.ToString(), projectNode, IODeviceEntity.EntityTypeName,
                                new IODeviceEntity(ioDevice["ProjectName"].Value.ToString())
                                {
                                    // Device fields are copied as strings, and only Memory and
                                    // Mode fall back to DefaultEntityValues.IODevice. Several keys
                                    // differ from their property names: Address reads Addr,
                                    // PersistFrequency reads PersFreq, RemoteWrite reads
                                    // RemoteWrit and StalePeriod reads StalePerio. A renamed
                                    // column must change the key, not the property.
                                    Address = ioDevice["Addr"].Value.ToString(),
                                    BackgroundPoll = ioDevice["BgPoll"].Value.ToString(),
                                    BackgroundPollRate = ioDevice["BgPollRate"].Value.ToString(),
                                    Cache = ioDevice["Cache"].Value.ToString(),
                                    CacheTime = ioDevice["CacheTime"].Value.ToString(),
                                    CallerId = ioDevice["CallerId"].Value.ToString(),
                                    Comment = ioDevice["Comment"].Value.ToString(),
                                    ConnString = ioDevice["ConnString"].Value.ToString(),
                                    DriverId = ioDevice["DriverId"].Value.ToString(),
                                    ExternDb = ioDevice["ExternDb"].Value.ToString(),
                                    LastUpdate = ioDevice["LastUpdate"].Value.ToString(),
                                    LastVarMod = ioDevice["LastVarMod"].Value.ToString(),
                                    Linked = ioDevice["Linked"].Value.ToString(),
                                    LiveUpdate = ioDevice["LiveUpdate"].Value.ToString(),
                                    LogRead = ioDevice["LogRead"].Value.ToString(),
                                    LogWrite = ioDevice["LogWrite"].Value.ToString(),
                                    Memory = ioDevice["Memory"].Value.ToString().GetDefaultIfEmptyOrNull(DefaultEntityValues.IODevice.Memory),
                                    MinUpdate = ioDevice["MinUpdate"].Value.ToString(),
                                    Mode = ioDevice["Mode"].Value.ToString().GetDefaultIfEmptyOrNull(DefaultEntityValues.IODevice.Mode),
                                    Name = ioDevice["Name"].Value.ToString(),
                                    Number = ioDevice["Number"].Value.ToString(),
                                    OnBrowse = ioDevice["OnBrowse"].Value.ToString(),
                                    OnConnect = ioDevice["OnConnect"].Value.ToString(),
                                    OnHangUp = ioDevice["OnHangUp"].Value.ToString(),
                                    Period = ioDevice["Period"].Value.ToString(),
                                    Persist = ioDevice["Persist"].Value.ToString(),
                                    PersistFrequency = ioDevice["PersFreq"].Value.ToString(),
                                    PersistPath = ioDevice["PersPath"].Value.ToString(),
                                    Phone = ioDevice["Phone"].Value.ToString(),
                                    Port = ioDevice["Port"].Value.ToString(),
                                    Priority = ioDevice["Priority"].Value.ToString(),
                                    Protocol = ioDevice["Protocol"].Value.ToString(),
                                    ProtocolId = ioDevice["ProtocolId"].Value.ToString(),
                                    ReadOnly = ioDevice["ReadOnly"].Value.ToString(),
                                    Refresh = ioDevice["Refresh"].Value.ToString(),
                                    Remote = ioDevice["Remote"].Value.ToString(),
                                    RemoteWrite = ioDevice["RemoteWrit"].Value.ToString(),
                                    Server = ioDevice["Server"].Value.ToString(),
                                    StalePeriod = ioDevice["StalePerio"].Value.ToString(),
                                    TagGen = ioDevice["TagGen"].Value.ToString(),
                                    TagGenTemp = ioDevice["TagGenTemp"].Value.ToString(),
                                    TagPrefix = ioDevice["TagPrefix"].Value.ToString(),
                                    Time = ioDevice["Time"].Value.ToString()
                                }, ioDevice)
                        ).ToList<Node>();
                    }

                    // Scanners are added only after their IO device children are set, and they
                    // land after the alarm servers in the children list.
                    serverNodeChildren.AddRange(scannerNodes);

                    //Report server
                    serverNodeChildren.AddRange
                    (
                        from server in reportServers
                        where NetworkAddressNodeChildSelector.Invoke(server, networkAddressNodeChild)
                        select new ServerNode(dbProvider.HierarchyProvider, nodeInfoProvider, server["Name"].Value.ToString(), projectNode, ReportServerEntity.EntityTypeName
                            , new ReportServerEntity(server["ProjectName"].Value.ToString())
                            {
                                // Report servers also take LegacyPort from Port, but ServerPort
                                // comes from PfPort, with ReportServer defaults for port and mode.
                                Name = server["Name"].Value.ToString(),
                                Cluster = server["Cluster"].Value.ToString(),
                                Comment = server["Comment"].Value.ToString(),
                                LegacyPort = server["Port"].Value.ToString().GetDefaultIfEmptyOrNull(DefaultEntityValues.ReportServer.LegacyPort),
                                NetworkAddress = server["NetAddr"] != null ? server["NetAddr"].Value.ToString().GetTrimmedSortedStringByToken(",") : null,
                                ServerPort = server["PfPort"].Value.ToString().GetDefaultIfEmptyOrNull(DefaultEntityValues.ReportServer.ServerPort),
                                ServerMode = server["Mode"].Value.ToString().GetDefaultIfEmptyOrNull(DefaultEntityValues.ReportServer.ServerMode),
                            }
                        , server)
                    );

                    //Trend server
                    serverNodeChildren.AddRange
                    (
                        from server in trendServers
                        where NetworkAddressNodeChildSelector.Invoke(server, networkAddressNodeChild)
                        select new ServerNode(dbProvider.HierarchyProvider, nodeInfoProvider, server["Name"].Value.ToString(), projectNode, TrendServerEntity.EntityTypeName
                            , new TrendServerEntity(server["ProjectName"].Value.ToString())
                            {
                                // Trend servers use the same field layout as report servers, with
                                // PfPort as ServerPort and Port as LegacyPort, and take their
                                // defaults from TrendServer.
                                Name = server["Name"].Value.ToString(),
                                Cluster = server["Cluster"].Value.ToString(),
                                Comment = server["Comment"].Value.ToString(),
                                LegacyPort = server["Port"].Value.ToString().GetDefaultIfEmptyOrNull(DefaultEntityValues.TrendServer.LegacyPort),
                                NetworkAddress = server["NetAddr"] != null ? server["NetAddr"].Value.ToString().GetTrimmedSortedStringByToken(",") : null,
                                ServerPort = server["PfPort"].Value.ToString().GetDefaultIfEmptyOrNull(DefaultEntityValues.TrendServer.ServerPort),
                                ServerMode = server["Mode"].Value.ToString().GetDefaultIfEmptyOrNull(DefaultEntityValues.TrendServer.ServerMode),
                            }
                        , server)
                    );

                    //EWS server
                    serverNodeChildren.AddRange
                    (
                        from server in ewsServers
                        where NetworkAddressNodeChildSelector.Invoke(server, networkAddressNodeChild)
                        select new ServerNode(dbProvider.HierarchyProvider, nodeInfoProvider, server["Name"].Value.ToString(), projectNode, EwsServerEntity.EntityTypeName
                            , new EwsServerEntity(server["ProjectName"].Value.ToString())
                            {
                                // EWS servers carry no Cluster field. ServerPort reads Port with
                                // an EwsServer default, while Cert and CtApiAddr are copied with
                                // no default.
                                Name = server["Name"].Value.ToString(),
                                Comment = server["Comment"].Value.ToString(),
                                NetworkAddress = server["NetAddr"] != null ? server["NetAddr"].Value.ToString().GetTrimmedSortedStringByToken(",") : null,
                                ServerPort = server["Port"].Value.ToString().GetDefaultIfEmptyOrNull(DefaultEntityValues.EwsServer.ServerPort),
                                Certificate = server["Cert"].Value.ToString(),
                                CtApiAddress = server["CtApiAddr"].Value.ToString(),
                            }
                        , server)
                    );

                    //OPC server
                    serverNodeChildren.AddRange
                    (
                        from server in opcServers
                        where NetworkAddressNodeChildSelector.Invoke(server, networkAddressNodeChild)
                        select new ServerNode(dbProvider.HierarchyProvider, nodeInfoProvider, server["Name"].Value.ToString(), projectNode, OpcServerEntity.EntityTypeName
                            , new OpcServerEntity(server["ProjectName"].Value.ToString())
                            { 
                                // OPC servers have no cluster or port fields; every mode and flag
                                // field except Name, Comment and NetAddr falls back to its
                                // DefaultEntityValues.OpcServer entry when empty.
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
                            }
                        , server)
                    );

                    // The address's children are replaced, not merged, with the servers matched in
                    // this iteration.
                    networkAddressNodeChild.Children = serverNodeChildren;
                }

                // ToList<Node> copies the typed list into a List of Node, since Children is typed
                // on the base Node.
                computerNode.Children = networkAddressNodeChildren.ToList<Node>();
            }
            // Computers, including the trailing empty-named one, come first in the returned list.
            nodes.AddRange(computerChildren);

            // One ClusterNode per cluster entity, named from its Name field, with Comment and Name
            // copied into a ClusterEntity and the raw entity kept as the last argument.
            List<ClusterNode> clusterChildren = clusters.Select(cluster => new ClusterNode(dbProvider.HierarchyProvider, nodeInfoProvider, cluster["Name"].Value.ToString(), projectNode, ClusterEntity.EntityTypeName,
                new ClusterEntity(cluster["ProjectName"].Value.ToString()) { Comment = cluster["Comment"].Value.ToString(), Name = cluster["Name"].Value.ToString() }, cluster)).ToList();
            //this is needed for the 'Expando' Ball
            clusterChildren.Add(new ClusterNode(dbProvider.HierarchyProvider, nodeInfoProvider, string.Empty, projectNode, ClusterEntity.EntityTypeName, new ClusterEntity(string.Empty), null));

            // The cluster branch repeats the server matching of the address branch, using
            // ClusterNodeChildSelector. A server that belongs to both an address and a cluster
            // therefore appears twice in the tree, as two separate node instances.
            foreach (ClusterNode clusterNode in clusterChildren)
            {
                // Each cluster gets its own copy of the full cluster list, which includes itself
                // and the empty-named cluster. Network addresses, by contrast, share one list per
                // computer.
                clusterNode.ContextualNodes= clusterChildren.ToList<Node>();

                List<Node> serverNodeChildren = new List<Node>();

                //Alarm server
                serverNodeChildren.AddRange
                (
                    from server in alarmServers
                    where ClusterNodeChildSelector.Invoke(server, clusterNode)
                    select new ServerNode(dbProvider.HierarchyProvider, nodeInfoProvider, server["Name"].Value.ToString(), projectNode, AlarmServerEntity.EntityTypeName
                        , new AlarmServerEntity(server["ProjectName"].Value.ToString())
                        {
                            Name = server["Name"].Value.ToString(),
                            Cluster = server["Cluster"].Value.ToString(),
                            Comment = server["Comment"].Value.ToString(),
                            LegacyPort = server["Port"].Value.ToString().GetDefaultIfEmptyOrNull(DefaultEntityValues.AlarmServer.LegacyPort),
                            NetworkAddress = server["NetAddr"] != null ? server["NetAddr"].Value.ToString().GetTrimmedSortedStringByToken(",") : null,
                            ServerMode = server["Mode"].Value.ToString().GetDefaultIfEmptyOrNull(DefaultEntityValues.AlarmServer.ServerMode),
                            ServerPort = server["PubPort"].Value.ToString().GetDefaultIfEmptyOrNull(DefaultEntityValues.AlarmServer.ServerPort),
                            DbPort = server["DbPort"].Value.ToString().GetDefaultIfEmptyOrNull(DefaultEntityValues.AlarmServer.DbPort),
                            ExtendedMemory = server["ExtMem"].Value.ToString().GetDefaultIfEmptyOrNull(DefaultEntityValues.AlarmServer.ExtendedMemory),
                        }
                        , server)
                );

                //scanners
                List<ServerNode> scannerNodes =
                (
                    from server in scanners
                    where ClusterNodeChildSelector.Invoke(server, clusterNode)
                    select new ServerNode(dbProvider.HierarchyProvider, nodeInfoProvider, server["Name"].Value.ToString(), projectNode, IOServerEntity.EntityTypeName
                        , new IOServerEntity(server["ProjectName"].Value.ToString())
                        {
                            // Same scanner mapping as under addresses: Port as ServerPort,
                            // PeerPort as LegacyPort, and null as the last constructor argument.
                            Name = server["Name"].Value.ToString(),
                            Cluster = server["Cluster"].Value.ToString(),
                            Comment = server["Comment"].Value.ToString(),
                            ServerPort = server["Port"].Value.ToString().GetDefaultIfEmptyOrNull(DefaultEntityValues.IOServer.ServerPort),
                            LegacyPort = server["PeerPort"].Value.ToString().GetDefaultIfEmptyOrNull(DefaultEntityValues.IOServer.LegacyPort),
                            NetworkAddress = server["NetAddr"] != null ? server["NetAddr"].Value.ToString().GetTrimmedSortedStringByToken(",") : null
                        }
                        , null)
                ).ToList();

                // IO devices are matched to scanners by ServerNodeChildSelector independently of
                // the parent cluster, so a device listed here can also appear under the same
                // scanner's address branch.
                foreach (ServerNode serverNode in scannerNodes)
                {
                    serverNode.Children =
                    (
                        from ioDevice in ioDevices
                        where ServerNodeChildSelector.Invoke(ioDevice, serverNode)
                        select new IoDeviceNode(dbProvider.HierarchyProvider, nodeInfoProvider, ioDevice["Name"].Value.ToString(), projectNode, IODeviceEntity.EntityTypeName,
                            new IODeviceEntity(ioDevice["ProjectName"].Value.ToString())
                            {
                                // Same device mapping as the address branch, with the same
                                // shortened keys and defaults only for Memory and Mode.
                                Address = ioDevice["Addr"].Value.ToString(),
                                BackgroundPoll = ioDevice["BgPoll"].Value.ToString(),
                                BackgroundPollRate = ioDevice["BgPollRate"].Value.ToString(),
                                Cache = ioDevice["Cache"].Value.ToString(),
                                CacheTime = ioDevice["CacheTime"].Value.ToString(),
                                CallerId = ioDevice["CallerId"].Value.ToString(),
                                Comment = ioDevice["Comment"].Value.ToString(),
                                ConnString = ioDevice["ConnString"].Value.ToString(),
                                DriverId = ioDevice["DriverId"].Value.ToString(),
                                ExternDb = ioDevice["ExternDb"].Value.ToString(),
                                LastUpdate = ioDevice["LastUpdate"].Value.ToString(),
                                LastVarMod = ioDevice["LastVarMod"].Value.ToString(),
                                Linked = ioDevice["Linked"].Value.ToString(),
                                LiveUpdate = ioDevice["LiveUpdate"].Value.ToString(),
                                LogRead = ioDevice["LogRead"].Value.ToString(),
                                LogWrite = ioDevice["LogWrite"].Value.ToString(),
                                Memory = ioDevice["Memory"].Value.ToString().GetDefaultIfEmptyOrNull(DefaultEntityValues.IODevice.Memory),
                                MinUpdate = ioDevice["MinUpdate"].Value.ToString(),
                                Mode = ioDevice["Mode"].Value.ToString().GetDefaultIfEmptyOrNull(DefaultEntityValues.IODevice.Mode),
                                Name = ioDevice["Name"].Value.ToString(),
                                Number = ioDevice["Number"].Value.ToString(),
                                OnBrowse = ioDevice["OnBrowse"].Value.ToString(),
                                OnConnect = ioDevice["OnConnect"].Value.ToString(),
                                OnHangUp = ioDevice["OnHangUp"].Value.ToString(),
                                Period = ioDevice["Period"].Value.ToString(),
                                Persist = ioDevice["Persist"].Value.ToString(),
                                PersistFrequency = ioDevice["PersFreq"].Value.ToString(),
                                PersistPath = ioDevice["PersPath"].Value.ToString(),
                                Phone = ioDevice["Phone"].Value.ToString(),
                                Port = ioDevice["Port"].Value.ToString(),
                                Priority = ioDevice["Priority"].Value.ToString(),
                                Protocol = ioDevice["Protocol"].Value.ToString(),
                                ProtocolId = ioDevice["ProtocolId"].Value.ToString(),
                                ReadOnly = ioDevice["ReadOnly"].Value.ToString(),
                                Refresh = ioDevice["Refresh"].Value.ToString(),
                                Remote = ioDevice["Remote"].Value.ToString(),
                                RemoteWrite = ioDevice["RemoteWrit"].Value.ToString(),
                                Server = ioDevice["Server"].Value.ToString(),
                                StalePeriod = ioDevice["StalePerio"].Value.ToString(),
                                TagGen = ioDevice["TagGen"].Value.ToString(),
                                TagGenTemp = ioDevice["TagGenTemp"].Value.ToString(),
                                TagPrefix = ioDevice["TagPrefix"].Value.ToString(),
                                Time = ioDevice["Time"].Value.ToString()
                            }, ioDevice)
                    ).ToList<Node>();
                }

                // Keeps the same child order as the address branch: alarm servers, then scanners,
                // then the remaining kinds.
                serverNodeChildren.AddRange(scannerNodes);

                //Report server
                serverNodeChildren.AddRange
                (
                    from server in reportServers
                    where ClusterNodeChildSelector.Invoke(server, clusterNode)
                    select new ServerNode(dbProvider.HierarchyProvider, nodeInfoProvider, server["Name"].Value.ToString(), projectNode, ReportServerEntity.EntityTypeName
                        , new ReportServerEntity(server["ProjectName"].Value.ToString())
                        {
                            // Report servers map Port to LegacyPort and PfPort to ServerPort, with
                            // ReportServer defaults.
                            Name = server["Name"].Value.ToString(),
                            Cluster = server["Cluster"].Value.ToString(),
                            Comment = server["Comment"].Value.ToString(),
                            LegacyPort = server["Port"].Value.ToString().GetDefaultIfEmptyOrNull(DefaultEntityValues.ReportServer.LegacyPort),
                            NetworkAddress = server["NetAddr"] != null ? server["NetAddr"].Value.ToString().GetTrimmedSortedStringByToken(",") : null,
                            ServerPort = server["PfPort"].Value.ToString().GetDefaultIfEmptyOrNull(DefaultEntityValues.ReportServer.ServerPort),
                            ServerMode = server["Mode"].Value.ToString().GetDefaultIfEmptyOrNull(DefaultEntityValues.ReportServer.ServerMode),
                        }
                        , server)
                );

                //Trend server
                serverNodeChildren.AddRange
                (
                    from server in trendServers
                    where ClusterNodeChildSelector.Invoke(server, clusterNode)
                    select new ServerNode(dbProvider.HierarchyProvider, nodeInfoProvider, server["Name"].Value.ToString(), projectNode, TrendServerEntity.EntityTypeName
                        , new TrendServerEntity(server["ProjectName"].Value.ToString())
                        {
                            // Trend servers map the same fields as report servers, using
                            // TrendServer defaults.
                            Name = server["Name"].Value.ToString(),
                            Cluster = server["Cluster"].Value.ToString(),
                            Comment = server["Comment"].Value.ToString(),
                            LegacyPort = server["Port"].Value.ToString().GetDefaultIfEmptyOrNull(DefaultEntityValues.TrendServer.LegacyPort),
                            NetworkAddress = server["NetAddr"] != null ? server["NetAddr"].Value.ToString().GetTrimmedSortedStringByToken(",") : null,
                            ServerPort = server["PfPort"].Value.ToString().GetDefaultIfEmptyOrNull(DefaultEntityValues.TrendServer.ServerPort),
                            ServerMode = server["Mode"].Value.ToString().GetDefaultIfEmptyOrNull(DefaultEntityValues.TrendServer.ServerMode),
                        }
                        , server)
                );

                //EWS server
                serverNodeChildren.AddRange
                (
                    from server in ewsServers
                    where ClusterNodeChildSelector.Invoke(server, clusterNode)
                    select new ServerNode(dbProvider.HierarchyProvider, nodeInfoProvider, server["Name"].Value.ToString(), projectNode, EwsServerEntity.EntityTypeName
                        , new EwsServerEntity(server["ProjectName"].Value.ToString())
                        {
                            // EWS servers have no Cluster field copied; ServerPort comes from Port
                            // with an EwsServer default.
                            Name = server["Name"].Value.ToString(),
                            Comment = server["Comment"].Value.ToString(),
                            NetworkAddress = server["NetAddr"] != null ? server["NetAddr"].Value.ToString().GetTrimmedSortedStringByToken(",") : null,
                            ServerPort = server["Port"].Value.ToString().GetDefaultIfEmptyOrNull(DefaultEntityValues.EwsServer.ServerPort),
                            Certificate = server["Cert"].Value.ToString(),
                            CtApiAddress = server["CtApiAddr"].Value.ToString(),
                        }
                        , server)
                );

                //OPC server
                serverNodeChildren.AddRange
                (
                    from server in opcServers
                    where ClusterNodeChildSelector.Invoke(server, clusterNode)
                    select new ServerNode(dbProvider.HierarchyProvider, nodeInfoProvider, server["Name"].Value.ToString(), projectNode, OpcServerEntity.EntityTypeName
                        , new OpcServerEntity(server["ProjectName"].Value.ToString())
                        { 
                            // OPC server mode and flag fields fall back to
                            // DefaultEntityValues.OpcServer entries when empty.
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
                        }
                        , server)
                );

                // As with addresses, the cluster's children are replaced by the servers matched in
                // this iteration.
                clusterNode.Children = serverNodeChildren;
            }

            // Clusters follow the computers, so the result reads: computers, empty computer,
            // clusters, empty cluster.
            nodes.AddRange(clusterChildren);

            // Everything just built is marked clean, so the tree starts out current and only a
            // later EntityChanged call marks it dirty.
            SetChildNodesDirty(nodes, false);

            // The handler is attached only after the tree is built and marked clean, so a change
            // reported during this pass does not reach a tree that is still being filled in. It is
            // removed first, so repeated calls keep one subscription.
            scadaSystem.EntityChangedEvent -= EntityChanged;
            scadaSystem.EntityChangedEvent += EntityChanged;

            // The List is returned as an IReadOnlyCollection; the nodes inside stay mutable and
            // are the ones EntityChanged later flags.
            return nodes;
        }

        /// <summary>
        /// Walks the tree recursively through Children, so for this tree it reaches computer,
        /// address, server and IO device levels. Nodes held only in ContextualNodes are not
        /// visited. Each node is cast to BaseNode, which throws InvalidCastException for any Node
        /// that is not one.
        /// </summary>
        private void SetChildNodesDirty(IEnumerable<Node> nodesToSet, bool dirty)
        {
            foreach (Node node in nodesToSet)
            {
                ((BaseNode)node).AreNodesDirty = dirty;

                // Leaves are skipped when Children is null or empty, so a node's flag is set
                // before its descendants are visited.
                if (node.Children != null && node.Children.Any())
                {
                    SetChildNodesDirty(node.Children, dirty);
                }
            }
        }

        /// <summary>
        /// Runs on every EntityChangedEvent from the SCADA system after GetChildren has subscribed.
        /// It does not rebuild the tree; it only marks the root project nodes and their descendants
        /// dirty so a later read knows the data is stale.
        /// </summary>
        private void EntityChanged(object sender, EntityChangedEventArgs args)
        {
            // The match ignores case, so an event whose RepositoryRef is netaddr matches NETADDR
            // in the list. Changes to any repository not listed are ignored.
            if (repositories.Contains(args.RepositoryRef, StringComparer.OrdinalIgnoreCase))
            {
                // Marks dirty the nodes from GetRootProjectsNodes rather than the local result
                // list, so the flag reaches the project roots as well as everything beneath them.
                SetChildNodesDirty(GetRootProjectsNodes(), true);
            }
        }
    }
}
