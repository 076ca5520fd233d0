
/*
 * Report server entity bound to REPSRV.DBF that adds nothing to the shared server columns beyond
 * its type name.
 */
namespace JaldeMex.ConfigBrowseProvider.Entities
{
    public class ReportServerEntity : ServerEntity
    {
        public ReportServerEntity(string projectName)
            : base(projectName, "REPSRV.DBF")
        {
        }

        public static string EntityTypeName
        {
            get { return "Vjc.Config.ReportServerEntity"; }
        }
    }
}
