
/*
 * OPC server entity bound to OPCSRV.DBF that adds control mode, field, hierarchy, override,
 * override mode, status and validity columns to the shared server columns, each kept as a string.
 */
namespace JaldeMex.ConfigBrowseProvider.Entities
{
    public class OpcServerEntity : ServerEntity
    {
        public OpcServerEntity(string projectName)
            : base(projectName, "OPCSRV.DBF")
        {
        }

        public static string EntityTypeName
        {
            get { return "Vjc.Config.OpcServerEntity"; }
        }

        public string CtrlMode { get; set; }
        public string Field { get; set; }
        public string Hierarchy { get; set; }
        public string Override { get; set; }
        public string OverrideMode { get; set; }
        public string Status { get; set; }
        public string Valid { get; set; }
    }
}
