
/*
 * I/O device entity that passes the UNITS.DBF file name and the project name to its base and
 * otherwise only holds settings. Nothing here reads or writes them, so filling and saving the
 * values is up to the code that uses the entity. EntityTypeName is static, so the type identifier
 * can be read without creating an instance.
 */
namespace JaldeMex.ConfigBrowseProvider.Entities
{
    public class IODeviceEntity : Entity
    {
        public IODeviceEntity(string projectName) : base(projectName, "UNITS.DBF")
        {
        }

        public static string EntityTypeName
        {
            get { return "Vjc.Config.IODeviceEntity"; }
        }

        /// <summary>
        /// Every column is kept as a string with no conversion or checks, so numbers, flags and
        /// times such as Port, CacheTime, Priority or ReadOnly must be parsed by whoever reads
        /// them, and an empty or null value passes through unchanged.
        /// </summary>
        public string Server { get; set; }
        public string Name { get; set; }
        public string Number { get; set; }
        public string Address { get; set; }
        public string Protocol { get; set; }
        public string Port { get; set; }
        public string Mode { get; set; }
        public string LogWrite { get; set; }
        public string LogRead { get; set; }
        public string Cache { get; set; }
        public string CacheTime { get; set; }
        public string Comment { get; set; }
        public string ProtocolId { get; set; }
        public string ExternDb { get; set; }
        public string DriverId { get; set; }
        public string ConnString { get; set; }
        public string Refresh { get; set; }
        public string TagPrefix { get; set; }
        public string LastUpdate { get; set; }
        public string Remote { get; set; }
        public string RemoteWrite { get; set; }
        public string Time { get; set; }
        public string Period { get; set; }
        public string Phone { get; set; }
        public string Linked { get; set; }
        public string CallerId { get; set; }
        public string OnConnect { get; set; }
        public string OnHangUp { get; set; }
        public string OnBrowse { get; set; }
        public string LiveUpdate { get; set; }
        public string LastVarMod { get; set; }
        public string Memory { get; set; }
        public string Persist { get; set; }
        public string TagGen { get; set; }
        public string TagGenTemp { get; set; }
        public string Priority { get; set; }
        public string BackgroundPoll { get; set; }
        public string BackgroundPollRate { get; set; }
        public string PersistFrequency { get; set; }
        public string PersistPath { get; set; }
        public string MinUpdate { get; set; }
        public string StalePeriod { get; set; }
        public string ReadOnly { get; set; }
    }
}
