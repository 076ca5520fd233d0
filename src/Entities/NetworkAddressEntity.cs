
/*
 * Network address entity that passes the NETADDR.DBF file name to its base and holds name,
 * address, computer and comment as strings.
 */
namespace JaldeMex.ConfigBrowseProvider.Entities
{
    public class NetworkAddressEntity : Entity
    {
        public NetworkAddressEntity(string projectName)
            : base(projectName, "NETADDR.DBF")
        {
        }

        public static string EntityTypeName
        {
            get { return "Vjc.Config.NetworkAddressEntity"; }
        }

        public string Comment { get; set; }
        public string Address { get; set; }
        public string Name { get; set; }
        public string Computer { get; set; }
    }
}
