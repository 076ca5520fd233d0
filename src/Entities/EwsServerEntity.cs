
/*
 * EWS server entity that passes the EWSSRV.DBF file name to its base and adds certificate and
 * CtApiAddress as plain strings.
 */
namespace JaldeMex.ConfigBrowseProvider.Entities
{
    public class EwsServerEntity : ServerEntity
    {
        public EwsServerEntity(string projectName)
            : base(projectName, "EWSSRV.DBF")
        {
        }

        public static string EntityTypeName
        {
            get { return "Vjc.Config.EwsServerEntity"; }
        }

        public string Certificate { get; set; }

        public string CtApiAddress { get; set; }
    }
}
