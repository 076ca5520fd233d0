/*
 * Runs actions that launch external programs and reads back the line the launched program logged.
 * ToolLine points the STANDIN_TOOL_LOG environment variable at a new file, runs the action, then
 * polls until the file appears, because the action returns before the launched program writes. The
 * last two tests run tools the sample lacks and check the failing status.
 */
using System;
using System.IO;
using System.Threading;
using Xunit;

namespace JaldeMex.ConfigBrowseProvider.Tests
{
    /// <summary>
    /// The launch actions as the factory builds them; the sample's stand-in tool appends the line
    /// it prints to $STANDIN_TOOL_LOG.
    /// </summary>
    [Collection("Sample")]
    public class LaunchActionTests
    {
        private readonly SampleFixture sample;

        public LaunchActionTests(SampleFixture sample)
        {
            this.sample = sample;
        }

        /// <summary>
        /// The line the started tool wrote.
        /// </summary>
        private string ToolLine(string id, params object[] parameters)
        {
            // A fresh file name per call keeps a line from an earlier launch from being read.
            var log = Path.Combine(sample.Folder, Guid.NewGuid().ToString("N") + ".log");
            Environment.SetEnvironmentVariable("STANDIN_TOOL_LOG", log);
            var status = sample.Execute(id, parameters);
            Assert.True(status.Success, status.Result.ToString());
            // Polls up to 100 times at 100 ms, about ten seconds, then waits once more so the
            // write can finish. If the file never appears, ReadAllText throws.
            for (var wait = 0; wait < 100 && !File.Exists(log); wait++)
            {
                Thread.Sleep(100);
            }

            Thread.Sleep(100);
            return File.ReadAllText(log).TrimEnd('\n');
        }

        [Fact]
        public void BinToolStartsFromBinWithItsFixedAndAppendedArguments()
        {
            var bin = Path.Combine(sample.Folder, "Bin");
            // The line shows the program name, the Bin folder it started in, the ini path as fixed
            // argument and the appended "Plant".
            Assert.Equal("Citect.CitectSCADA.Migration.exe in " + bin + ": " + sample.IniPath + " Plant", ToolLine("Project.MigrationTool", "Plant"));
        }

        [Fact]
        public void OpenFolderShowsTheIniFolderInTheFileExplorer()
        {
            // Only the end is compared: the line closes with the Logs folder beside the ini.
            Assert.EndsWith(": " + Path.Combine(sample.Folder, "Logs"), ToolLine("Config.OpenLogsFolder"));
        }

        [Fact]
        public void UniqueLauncherFailsWithTheMessageWhenTheToolIsMissing()
        {
            // The action starts but fails; the result is a message string whose text is not
            // checked.
            var status = sample.Execute("Config.Configurator");
            Assert.False(status.Success);
            Assert.IsType<string>(status.Result);
        }

        [Fact]
        public void MissingToolGivesFalseAndTheMessage()
        {
            var status = sample.Execute("PowerSCADA.DeviceProfileEditor");
            Assert.False(status.Success);
            Assert.Equal("Cannot find the specified file", status.Result);
        }
    }
}
