
/*
 * Cluster entity that passes the CLUSTER.DBF file name to its base and holds a cluster's name and
 * comment as strings.
 */
namespace JaldeMex.ConfigBrowseProvider.Entities
{
    public class ClusterEntity : Entity
    {
        public ClusterEntity(string projectName) : base(projectName, "CLUSTER.DBF")
        {
        }

        public static string EntityTypeName
        {
            get { return "Vjc.Config.ClusterEntity"; }
        }

        public string Comment { get; set; }
        public string Name { get; set; }
    }
}
