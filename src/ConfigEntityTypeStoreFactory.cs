/*
 * Builds one read-only store per entity type, and each store turns the records of a project table
 * into entities of that type. The factory lists the types and, for some, the columns their
 * properties are read from, which each store merges over its two shared mappings. GetEntities is
 * lazy: for each project folder it makes a template entity to learn the table file, the string
 * properties to fill and the matching nested defaults class, then reads the table through DbfTable
 * and builds one entity per record.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JaldeMex.CitectIDE.Asb.Web.CommonV1;
using JaldeMex.Common.Language;
using JaldeMex.ConfigBrowseProvider.Entities;
using JaldeMex.ConfigBrowseProvider.Interfaces;
using JaldeMex.ConfigBrowseProvider.Utilities;

namespace JaldeMex.ConfigBrowseProvider
{
    /// <summary>
    /// Creates a store for each entity class built from a project name. ConfigEntityStore finds
    /// this factory by reflection.
    /// </summary>
    public class ConfigEntityTypeStoreFactory : IEntityTypeStoreFactory
    {
        /// <summary>
        /// A property with no pair keeps its own name as the column name, so ClusterEntity and
        /// ComputerEntity use only the two shared mappings, while IOServerEntity's ServerPort reads
        /// the Port column.
        /// </summary>
        public IEnumerable<IEntityTypeStore> CreateEntityTypeStores()
        {
            // Where a property's column has another name, the pairs name the column the child
            // providers read for it.
            return new IEntityTypeStore[]
            {
                new ConfigEntityTypeStore(ClusterEntity.EntityTypeName, project => new ClusterEntity(project)),
                new ConfigEntityTypeStore(ComputerEntity.EntityTypeName, project => new ComputerEntity(project)),
                new ConfigEntityTypeStore(NetworkAddressEntity.EntityTypeName, project => new NetworkAddressEntity(project)),
                new ConfigEntityTypeStore(AlarmServerEntity.EntityTypeName, project => new AlarmServerEntity(project), "ServerPort=PubPort", "LegacyPort=Port", "ExtendedMemory=ExtMem"),
                new ConfigEntityTypeStore(IOServerEntity.EntityTypeName, project => new IOServerEntity(project), "ServerPort=Port", "LegacyPort=PeerPort"),
                new ConfigEntityTypeStore(ReportServerEntity.EntityTypeName, project => new ReportServerEntity(project), "ServerPort=PfPort", "LegacyPort=Port"),
                new ConfigEntityTypeStore(TrendServerEntity.EntityTypeName, project => new TrendServerEntity(project), "ServerPort=PfPort", "LegacyPort=Port"),
                new ConfigEntityTypeStore(EwsServerEntity.EntityTypeName, project => new EwsServerEntity(project), "ServerPort=Port", "Certificate=Cert", "CtApiAddress=CtApiAddr"),
                new ConfigEntityTypeStore(OpcServerEntity.EntityTypeName, project => new OpcServerEntity(project), "OverrideMode=OvrdMode"),
                new ConfigEntityTypeStore(IODeviceEntity.EntityTypeName, project => new IODeviceEntity(project), "Address=Addr", "BackgroundPoll=BgPoll", "BackgroundPollRate=BgPollRate", "PersistFrequency=PersFreq", "PersistPath=PersPath", "RemoteWrite=RemoteWrit", "StalePeriod=StalePerio")
            };
        }
    }

    /// <summary>
    /// Reads the entities of one type from the table their entity names (DbfFileName) in each
    /// project folder, one entity a record. Entities cannot be added, read by id, changed or
    /// deleted.
    /// </summary>
    internal class ConfigEntityTypeStore : IEntityTypeStore
    {
        /// <summary>
        /// Called with the project name once per project for the template and again for every
        /// record, so each yielded entity is a new object.
        /// </summary>
        private readonly Func<string, Entity> create;
        /// <summary>
        /// Shared by every store. The constructor writes the pairs through the indexer, so a pair
        /// naming NetworkAddress or ServerMode replaces the shared column.
        /// </summary>
        private readonly Dictionary<string, string> columns = new Dictionary<string, string>
        {
            { "NetworkAddress", "NetAddr" },
            { "ServerMode", "Mode" }
        };

        /// <summary>
        /// Each extra argument must be "Property=Column". One without '=' has no pair[1] and throws
        /// IndexOutOfRangeException, and a property listed twice keeps its last column.
        /// </summary>
        public ConfigEntityTypeStore(string entityTypeName, Func<string, Entity> create, params string[] propertyColumns)
        {
            Definition = new EntityDefinition { Name = entityTypeName };
            this.create = create;
            foreach (var pair in propertyColumns.Select(x => x.Split('=')))
            {
                columns[pair[0]] = pair[1];
            }
        }

        public EntityDefinition Definition { get; private set; }

        /// <summary>
        /// The project name is the folder's name. Each property takes its column's value, or, when
        /// that is empty, the default DefaultEntityValues gives for it.
        /// </summary>
        public IEnumerable<object> GetEntities(IEnumerable<string> projectPaths)
        {
            // Record text is decoded with the ANSI code page of the current culture, as
            // EncodingHelper picks it.
            var encoding = new EncodingHelper().GetEncodingForSystemLocale(CodePageType.AnsiCodePage);
            foreach (var projectPath in projectPaths)
            {
                // Trailing separators are removed first, since GetFileName of "C:\Projects\Demo\"
                // is empty while "C:\Projects\Demo" gives "Demo".
                var projectName = Path.GetFileName(projectPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
                var template = create(projectName);
                // AlarmServerEntity looks up a public nested type AlarmServer. Replace removes
                // every "Entity" in the class name, and when no such type exists defaults stays
                // null and every default is the empty string.
                var defaults = typeof(DefaultEntityValues).GetNestedType(template.GetType().Name.Replace("Entity", string.Empty));
                // Writable string properties are filled unless Entity itself declares them, so
                // properties of the concrete class and of any class between it and Entity are
                // read.
                var properties = template.GetType().GetProperties().Where(p => p.DeclaringType != typeof(Entity) && p.PropertyType == typeof(string) && p.CanWrite).ToList();
                // The table is not opened until the sequence is enumerated, and a missing table
                // file yields no entities for that project.
                foreach (var record in DbfTable.Read(Path.Combine(projectPath, template.DbfFileName), encoding))
                {
                    var entity = create(projectName);
                    foreach (var property in properties)
                    {
                        string column, value;
                        // The record's keys ignore case, so the column name only has to match in
                        // letters. A column absent from the table leaves value null.
                        record.TryGetValue(columns.TryGetValue(property.Name, out column) ? column : property.Name, out value);
                        // A default is a public static field named like the property. Its value is
                        // cast to string, so a field of another type throws InvalidCastException.
                        var defaultValue = defaults == null ? null : defaults.GetField(property.Name);
                        // A column with text keeps it. An empty or missing column takes the
                        // field's value, or the empty string when there is no field.
                        property.SetValue(entity, value.GetDefaultIfEmptyOrNull(defaultValue == null ? string.Empty : (string)defaultValue.GetValue(null)));
                    }

                    yield return entity;
                }
            }
        }

        /// <summary>
        /// Add, Read, Update and Delete each throw NotSupportedException, so callers can only
        /// enumerate entities through GetEntities.
        /// </summary>
        public string Add(object item)
        {
            throw new NotSupportedException();
        }

        public object Read(string id)
        {
            throw new NotSupportedException();
        }

        public bool Update(string id, object item)
        {
            throw new NotSupportedException();
        }

        public bool Delete(string id)
        {
            throw new NotSupportedException();
        }
    }
}
