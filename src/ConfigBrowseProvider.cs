/*
 * Serves browse requests by reading entity definitions and entities from an entity store, and
 * hierarchies and nodes from a node store. Hierarchy and node reads are wrapped in delegates,
 * queued on the request queue and waited on synchronously with no cancellation. Results are passed
 * back through copy helpers, or through Clone when a node's entity supports it, rather than as the
 * stored objects. Entity lookups are scoped to the last database path recorded in the node store's
 * INI file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using JaldeMex.CitectIDE.Asb.Browse.ProviderV1;
using JaldeMex.CitectIDE.Asb.Web.CommonV1;
using JaldeMex.CitectIDE.Asb.Core.Model;
using JaldeMex.ConfigBrowseProvider.Interfaces;
using System.Threading;
using JaldeMex.ConfigBrowseProvider.Utilities;
using JaldeMex.Common.RequestQueue;

namespace JaldeMex.ConfigBrowseProvider
{
    internal class ConfigBrowseProvider : IBrowseProvider, IDisposable
    {
        /// <summary>
        /// Source of hierarchies, nodes and the INI file; only read inside queued requests, except
        /// for the INI lookup in GetEntities.
        /// </summary>
        private readonly INodeStore _nodeStore;

        private readonly IEntityStore _entityStore;

        /// <summary>
        /// Every hierarchy and node read below goes through this queue, and the caller blocks until
        /// its delegate has run.
        /// </summary>
        private readonly IRequestQueue _requestQueue;

        public ConfigBrowseProvider(INodeStore nodeStore, IEntityStore entityStore, IRequestQueue requestQueue)
        {
            _nodeStore = nodeStore;
            _entityStore = entityStore;
            _requestQueue = requestQueue;
        }

        #region IBrowseProvider Methods and Properties

        public IReadOnlyCollection<EntityDefinition> GetEntityDefinitions()
        {
            return _entityStore.GetDefinitions();
        }

        public IReadOnlyCollection<object> GetEntities(string entityTypeName, IFilterOptions filterOptions)
        {
            // An unknown entity type name yields an empty array rather than an exception.
            if (!_entityStore.TryGetEntityTypeStore(entityTypeName, out IEntityTypeStore entityTypeStore))
            {
                return new object[0];
            }

            // Reads the LASTDATABASEPATH key of the CtEdit section; a missing key gives the null
            // default, and that also returns an empty array.
            string databasePath = _nodeStore.IniFile.GetString("CtEdit", "LASTDATABASEPATH", null);
            if (databasePath == null)
            {
                return new object[0];
            }

            // The path is passed as a one-element array, and ToArray materializes the sequence so
            // the caller gets finished results rather than a lazy query.
            return entityTypeStore.GetEntities(new string[] { databasePath }).ToArray();
        }

        public object GetEntity(string entityTypeName, string id)
        {
            throw new NotImplementedException();
        }

        public object CreateEntity(string entityTypeName, object requestEntity)
        {
            throw new NotImplementedException();
        }

        public bool ReplaceEntity(string entityTypeName, object requestEntity)
        {
            throw new NotImplementedException();
        }

        public bool ReplaceEntity(string entityTypeName, string id, object requestEntity)
        {
            throw new NotImplementedException();
        }

        public string CreateFileEntity(string entityTypeName, string tempFileName, string fileName)
        {
            throw new NotImplementedException();
        }

        public bool DeleteEntity(string entityTypeName, string id)
        {
            throw new NotImplementedException();
        }

        public string GetFileUploadLocation(string entityTypeName)
        {
            throw new NotImplementedException();
        }

        string IBrowseProvider.CreateEntity(string entityTypeName, object requestEntity)
        {
            throw new NotImplementedException();
        }

        public IReadOnlyCollection<Hierarchy> GetHierarchies()
        {
            // Hierarchies is enumerated inside the delegate so the read runs as a queued request;
            // CancellationToken.None means the wait lasts until the request completes.
            return _requestQueue.QueueRequestAndWait(
                () => _nodeStore
                    .Hierarchies
                    .Select(x => x.Hierarchy.CopyWithoutChildren())
                    .ToArray(),
                CancellationToken.None);
        }

        public Node GetNode(ulong id, bool fillUserData, bool allDescendants)
        {
            // allDescendants is forwarded to the node store, which refreshes dirty children before
            // the copy is made.
            return _requestQueue.QueueRequestAndWait(
                () => _nodeStore.GetNode(id, allDescendants).CopyWithDirectChildren(),
                CancellationToken.None);
        }

        public object GetNodeDetail(ulong id, bool fillUserData)
        {
            // The explicit object type argument lets the lambda's three returns (null, a clone, or
            // the stored entity) share one result type.
            return _requestQueue.QueueRequestAndWait<object>(
                () =>
                {
                    Node node = _nodeStore.GetNode(id, false);
                    // An unknown id returns null to the caller instead of throwing.
                    if (node == null)
                    {
                        return null;
                    }

                    // Entities that implement ICloneable are returned as clones; any other entity
                    // is returned as the stored instance itself.
                    if (node.Entity is ICloneable cloneableEntity)
                    {
                        return cloneableEntity.Clone();
                    }
                    return node.Entity;
                },
                CancellationToken.None);
        }

        #endregion

        #region IDisposable Support

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        #endregion
    }
}
