
/*
 * I/O server entity bound to SCANNER.DBF that adds nothing to the shared server columns beyond its
 * type name.
 */
namespace JaldeMex.ConfigBrowseProvider.Entities
{
    public class IOServerEntity : ServerEntity
    {
        public IOServerEntity(string projectName)
            : base(projectName, "SCANNER.DBF")
        {
        }

        public static string EntityTypeName
        {
            get { return "Vjc.Config.IOServerEntity"; }
        }
    }
}
