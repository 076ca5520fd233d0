// Stand-in for the configuration IDE's browse contracts (JaldeMex.CitectIDE.Asb.*) and the
// editor's I/O device browse record: the plain types the plug-in implements or hands back.
using System.Collections.Generic;
using JaldeMex.CitectIDE.Asb.Core.Model;
using JaldeMex.CitectIDE.Asb.Web.CommonV1;

namespace JaldeMex
{
    /// <summary>
    /// Record the editor fills when it browses the data sources of an I/O device.
    /// </summary>
    public class IODeviceBrowseRec
    {
    }
}

namespace JaldeMex.CitectIDE.Asb.Core.Model
{
    public interface IFilterOptions
    {
    }
}

namespace JaldeMex.CitectIDE.Asb.Web.CommonV1
{
    public class Node
    {
        public ulong Id { get; set; }
        public string Name { get; set; }
        public object Entity { get; set; }
        public string EntityType { get; set; }
        public object DynamicEntity { get; set; }
        public IList<Node> Children { get; set; } = new List<Node>();
    }

    public class Hierarchy
    {
        public string Name { get; set; }
        public string Namespace { get; set; }
        public Node RootNode { get; set; }
    }

    public class EntityDefinition
    {
        public string Name { get; set; }
    }
}

namespace JaldeMex.CitectIDE.Asb.Browse.ProviderV1
{
    public interface IBrowseProvider
    {
        IReadOnlyCollection<EntityDefinition> GetEntityDefinitions();
        IReadOnlyCollection<object> GetEntities(string entityTypeName, IFilterOptions filterOptions);
        object GetEntity(string entityTypeName, string id);
        string CreateEntity(string entityTypeName, object requestEntity);
        bool ReplaceEntity(string entityTypeName, object requestEntity);
        bool ReplaceEntity(string entityTypeName, string id, object requestEntity);
        string CreateFileEntity(string entityTypeName, string tempFileName, string fileName);
        bool DeleteEntity(string entityTypeName, string id);
        string GetFileUploadLocation(string entityTypeName);
        IReadOnlyCollection<Hierarchy> GetHierarchies();
        Node GetNode(ulong id, bool fillUserData, bool allDescendants);
        object GetNodeDetail(ulong id, bool fillUserData);
    }
}
