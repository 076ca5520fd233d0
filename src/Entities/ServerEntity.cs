
/*
 * Shared base for the server entities: each subclass supplies its own table file name, and this
 * class adds the common columns, such as name, cluster, ports, network address and mode, as
 * strings.
 */
namespace JaldeMex.ConfigBrowseProvider.Entities
{
    public class ServerEntity : Entity
    {
        public ServerEntity(string projectName, string dbfFileName)
            : base(projectName, dbfFileName)
        {
        }

        public string Comment { get; set; }
        public string Cluster { get; set; }
        public string ServerPort { get; set; }
        public string NetworkAddress { get; set; }
        public string LegacyPort { get; set; }
        public string ServerMode { get; set; }
        public string Name { get; set; }
    }
}
