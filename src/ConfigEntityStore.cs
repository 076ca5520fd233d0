/*
 * Discovers, at construction, every concrete class in its own assembly that implements
 * IEntityTypeStoreFactory, and gathers the entity type stores each factory produces into one
 * dictionary keyed by definition name. GetDefinitions and TryGetEntityTypeStore then only read
 * that dictionary, so the set of entity types is fixed for the life of the instance.
 */
using JaldeMex.CitectIDE.Asb.Web.CommonV1;
using JaldeMex.ConfigBrowseProvider.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace JaldeMex.ConfigBrowseProvider
{
    internal class ConfigEntityStore : IEntityStore
    {
        private readonly IDictionary<string, IEntityTypeStore> _entityTypeStores = new Dictionary<string, IEntityTypeStore>();

        public ConfigEntityStore()
        {
            // Only non-abstract classes are kept, because Activator.CreateInstance below needs a
            // public parameterless constructor and cannot instantiate abstract types or
            // interfaces.
            var factoryTypes = typeof(ConfigEntityStore).Assembly.GetTypes().Where(x => typeof(IEntityTypeStoreFactory).IsAssignableFrom(x) && x.IsClass && !x.IsAbstract);
            foreach (var factoryType in factoryTypes)
            {
                var factory = (IEntityTypeStoreFactory)Activator.CreateInstance(factoryType);
                var entityTypeStores = factory.CreateEntityTypeStores();
                foreach (var entityTypeStore in entityTypeStores)
                {
                    // Add throws ArgumentException when two stores share a definition name, so
                    // names must be unique across all factories; keys use the default
                    // case-sensitive comparer.
                    _entityTypeStores.Add(entityTypeStore.Definition.Name, entityTypeStore);
                }
            }
        }

        public IReadOnlyCollection<EntityDefinition> GetDefinitions()
        {
            return _entityTypeStores.Values.Select(a => a.Definition).ToArray();
        }

        public bool TryGetEntityTypeStore(string entityTypeName, out IEntityTypeStore entityTypeStore)
        {
            return _entityTypeStores.TryGetValue(entityTypeName, out entityTypeStore);
        }
    }
}
