/*
 * Builds the I/O device nodes under a project node. It resolves the project tree named like the
 * base project node, ignoring case, and flattens it depth-first into a list of project names. It
 * loads every entity from the units repository for those projects, keeps those that pass the
 * dbProvider.Where predicate, and wraps each in an IoDeviceNode whose IODeviceEntity copies the
 * record's fields as strings. Like the cluster provider, it holds one subscription to the entity
 * changed event and marks the root project nodes dirty after a units change. Unlike that provider,
 * it adds no empty-named node and sets no ContextualNodes.
 */
using System.Collections.Generic;
using System.Linq;
using JaldeMex.CitectIDE.Asb.Web.CommonV1;
using JaldeMex.Common.ThrowHelper;
using JaldeMex.ConfigBrowseProvider.Entities;
using JaldeMex.ConfigBrowseProvider.Interfaces;
using JaldeMex.ConfigBrowseProvider.NodeProviders;
using JaldeMex.ConfigBrowseProvider.Utilities;
using JaldeMex.SCADASystem;

namespace JaldeMex.ConfigBrowseProvider.ChildProviders
{
    public class IoDeviceChild : BaseChild
    {
        public IoDeviceChild() { }

        public IoDeviceChild(INodeStore root) : base(root) { }

        public override IReadOnlyCollection<Node> GetChildren(INodeInfoProvider nodeInfoProvider, IDbProvider dbProvider)
        {
            ThrowHelper.ThrowIfArgumentNull(nodeInfoProvider, "nodeInfoProvider");
            ThrowHelper.ThrowIfArgumentNull(dbProvider, "iDbProvider");

            var retVal = new List<Node>();
            // The predicate decides which devices belong under this node; the same selector is
            // applied to each device loaded for the whole project tree.
            var childSelector = dbProvider.Where;
            var parentNode = dbProvider.BaseProjectNode;

            var rootNodeStore = (INodeStore)nodeInfoProvider;

            IReadOnlyCollection<IProjectTree> projectTrees;
            rootNodeStore.ScadaSystem.GetProjectTrees(out projectTrees);

            // The search covers the base project and every project reached in its tree, so devices
            // defined in included projects are listed too; First throws if no tree name matches.
            var projectsInProject =
                projectTrees.First(x => x.ProjectName.Equals(parentNode.Name, System.StringComparison.OrdinalIgnoreCase))
                    .DepthFirstTraversal()
                    .Select(x => x.ProjectName)
                    .ToList();


            IReadOnlyCollection<IEntity> ioDevices;
            rootNodeStore.ScadaSystem.GetRepository("units")
                            .GetAllEntities(projectsInProject, out ioDevices)
                            .Check();

            // Removed before it is added, so repeated calls keep one subscription to the event.
            rootNodeStore.ScadaSystem.EntityChangedEvent -= EntityChanged;
            rootNodeStore.ScadaSystem.EntityChangedEvent += EntityChanged;

            // Every key is read through Value.ToString(), so each listed field must exist with a
            // non-null Value or building the node throws. Several keys differ from the property
            // names: RemoteWrit feeds RemoteWrite, StalePerio feeds StalePeriod, and PersFreq and
            // PersPath feed PersistFrequency and PersistPath. Renaming a property must leave its
            // key unchanged. Only Memory and Mode are passed through GetDefaultIfEmptyOrNull with
            // the IODevice defaults; every other field keeps the stored string.
            retVal.AddRange(ioDevices.Where(ioDevice => childSelector(ioDevice))
                                .Select(ioDevice => new IoDeviceNode(dbProvider.HierarchyProvider, nodeInfoProvider,
                    ioDevice["Name"].Value.ToString(), parentNode, IODeviceEntity.EntityTypeName,
                        new IODeviceEntity(ioDevice["ProjectName"].Value.ToString())
                        {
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
                        }, ioDevice)));

            return retVal;
        }

        private void EntityChanged(object sender, EntityChangedEventArgs args)
        {
            // Matches the repository name used for loading, ignoring case.
            if (string.Equals(args.RepositoryRef, "UNITS", System.StringComparison.OrdinalIgnoreCase))
            {
                var nodes = GetRootProjectsNodes();
                foreach (var node in nodes)
                {
                    node.AreNodesDirty = true;
                }
            }
        }
    }
}
