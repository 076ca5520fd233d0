/*
 * Checks the entity side of the browse provider opened by the shared sample: which entity
 * definitions it lists and in what order, and what the alarm server and I/O device entities carry,
 * both where the sample gives column values and where defaults apply. A second test expects no
 * entities for an unknown type name. It also builds a separate provider on an ini without a
 * database path and expects none from that either.
 */
using System.IO;
using System.Linq;
using JaldeMex.Asb.Core;
using JaldeMex.CitectIDE.Asb.Browse.ProviderV1;
using JaldeMex.ConfigBrowseProvider.Entities;
using Xunit;

namespace JaldeMex.ConfigBrowseProvider.Tests
{
    /// <summary>
    /// Tests in the "Sample" collection share one SampleFixture instance, so the provider is copied
    /// and initialized once for all of them.
    /// </summary>
    [Collection("Sample")]
    public class EntityTests
    {
        private readonly SampleFixture sample;

        public EntityTests(SampleFixture sample)
        {
            this.sample = sample;
        }

        [Fact]
        public void EntitiesOfTheLastDatabasePathTakeTheirColumnsOrTheDefaults()
        {
            // Each short name is wrapped into a full name, e.g. "Cluster" becomes
            // "Vjc.Config.ClusterEntity". Assert.Equal on sequences compares order as well as
            // content.
            Assert.Equal(
                new[] { "Cluster", "Computer", "NetworkAddress", "AlarmServer", "IOServer", "ReportServer", "TrendServer", "EwsServer", "OpcServer", "IODevice" }.Select(x => "Vjc.Config." + x + "Entity"),
                sample.Browse.GetEntityDefinitions().Select(d => d.Name));

            var alarmServers = sample.Browse.GetEntities(AlarmServerEntity.EntityTypeName, null).Cast<AlarmServerEntity>().ToList();
            Assert.Equal(new[] { "Alarm1", "Alarm2" }, alarmServers.Select(s => s.Name));
            Assert.All(alarmServers, s => Assert.Equal("Plant", s.ProjectName));

            // The first alarm server is expected to show the default values and the second its own
            // column values. Only the first is also checked for network address and cluster.
            var withDefaults = alarmServers[0];
            Assert.Equal(new[] { "Primary", "2080", "2076", "5482", "FALSE", "Addr1", "Cluster1" }, new[] { withDefaults.ServerMode, withDefaults.ServerPort, withDefaults.LegacyPort, withDefaults.DbPort, withDefaults.ExtendedMemory, withDefaults.NetworkAddress, withDefaults.Cluster });
            var withValues = alarmServers[1];
            Assert.Equal(new[] { "Standby", "2180", "2176", "5500", "TRUE" }, new[] { withValues.ServerMode, withValues.ServerPort, withValues.LegacyPort, withValues.DbPort, withValues.ExtendedMemory });

            var device = sample.Browse.GetEntities(IODeviceEntity.EntityTypeName, null).Cast<IODeviceEntity>().First();
            Assert.Equal(new[] { "Dev1", "IO1", "1", "Primary", "FALSE" }, new[] { device.Name, device.Server, device.Address, device.Mode, device.Memory });
        }

        [Fact]
        public void UnknownTypesAndAnIniWithoutDatabasePathGiveNoEntities()
        {
            Assert.Empty(sample.Browse.GetEntities("Vjc.Config.UnknownEntity", null));

            var iniPath = Path.Combine(sample.Folder, "without-database-path.ini");
            // The CtEdit section holds only a User key, so the provider built on this ini has no
            // database path to read.
            File.WriteAllText(iniPath, "[CtEdit]\nUser=" + Path.Combine(sample.Folder, "User") + "\n");
            // The factory serves both browse and operate connections, so the cast picks which
            // OpenConnection is called.
            var browse = ((IRepositoryConnectionFactory<IBrowseProvider>)new ConfigProviderFactory(iniPath)).OpenConnection();
            Assert.Empty(browse.GetEntities(ClusterEntity.EntityTypeName, null));
        }
    }
}
