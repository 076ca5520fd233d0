
namespace JaldeMex.ConfigBrowseProvider.Entities
{
    /// <summary>
    /// This server kind is stored in TRNSRV.DBF and adds no fields.
    /// </summary>
    public class TrendServerEntity : ServerEntity
    {
        public TrendServerEntity(string projectName)
            : base(projectName, "TRNSRV.DBF")
        {
        }

        public static string EntityTypeName
        {
            get { return "Vjc.Config.TrendServerEntity"; }
        }
    }
}
