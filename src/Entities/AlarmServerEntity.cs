
/*
 * Alarm server entity that passes the ALMSRV.DBF file name to its base and adds database port and
 * extended memory as strings.
 */
namespace JaldeMex.ConfigBrowseProvider.Entities
{
    public class AlarmServerEntity : ServerEntity
    {
        public AlarmServerEntity(string projectName)
            : base(projectName, "ALMSRV.DBF")
        {
        }

        public static string EntityTypeName
        {
            get { return "Vjc.Config.AlarmServerEntity"; }
        }

        public string DbPort { get; set; }
        public string ExtendedMemory { get; set; }
    }
}
