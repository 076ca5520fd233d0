/*
 * Runs actions that change the project tables or build a deployment package, and checks their
 * effect through the browse trees, captured console output and the package contents. Computer
 * builds the BulkUpdate that AddNewComputer takes. The deployment test opens the returned zip,
 * parses metadata.xml and opens the project export nested inside it. Failing cases use a project
 * name the sample lacks.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;
using JaldeMex.ConfigBrowseProvider.Actions;
using JaldeMex.ConfigBrowseProvider.Entities;
using JaldeMex.SCADASystem;
using Xunit;

namespace JaldeMex.ConfigBrowseProvider.Tests
{
    /// <summary>
    /// The actions that change the project tables or build a deployment package. Changes go to
    /// the sample's spare projects, which no other test reads whole.
    /// </summary>
    [Collection("Sample")]
    public class ProjectChangeTests
    {
        private readonly SampleFixture sample;

        public ProjectChangeTests(SampleFixture sample)
        {
            this.sample = sample;
        }

        private static BulkUpdate Computer(string projectName, string computerName)
        {
            // RepositoryRef names the table the rows go to; each dictionary in Records is one row
            // keyed by field name.
            return new BulkUpdate
            {
                ProjectName = projectName,
                RepositoryRef = "computer",
                Records = new[] { new Dictionary<string, string> { { "Name", computerName }, { "Comment", "Added" } } }
            };
        }

        [Fact]
        public void AddNewComputerAddsItToTheProjectsTopology()
        {
            Assert.Equal(true, sample.Execute("Topology.AddNewComputer", Computer("Spare", "NewPC")).Result);
            // Tree gives one name per line, so the new computer appears as a node in the Spare
            // project's generic topology.
            Assert.Contains("NewPC\n", sample.Tree(sample.TopNode("TopologyGenericProjectBased", "Spare").Id));

            // An unknown project still starts the action and reports success, but the result is
            // false.
            var unknown = sample.Execute("Topology.AddNewComputer", Computer("Unknown", "NewPC"));
            Assert.True(unknown.Success);
            Assert.Equal(false, unknown.Result);
        }

        [Fact]
        public void RemoveProjectAsksTheExplorerAndTakesTheProjectOffTheList()
        {
            string output;
            var status = sample.Execute(out output, "Project.RemoveProject", sample.Project("Retired"));
            // The removal request comes first and the refresh after it, each on its own line of
            // the captured output.
            Assert.Equal("Explorer.RequestRemoveProject(Retired)\nExplorer.Refresh()", output);
            Assert.Equal("Project removed: Retired", status.Result);
            // The Projects tree is read again, so the removal shows without reopening the
            // provider.
            Assert.DoesNotContain("Retired", sample.Tree(sample.Root("Projects")));
        }

        [Fact]
        public void LinkAndUnlinkProjectTreeGiveTheSystemsAnswerAndRefresh()
        {
            string output;
            // LinkProjectTree takes the project name as a string, while UnlinkProjectTree takes
            // the project record.
            Assert.True(sample.Execute(out output, "Project.LinkProjectTree", "Plant").Success);
            Assert.Equal("Explorer.Refresh()", output);
            Assert.False(sample.Execute("Project.LinkProjectTree", "Unknown").Success);
            Assert.Equal(true, sample.Execute(out output, "Project.UnlinkProjectTree", sample.Project("Plant")).Result);
            Assert.Equal("Explorer.Refresh()", output);
        }

        [Fact]
        public void AsbDeploymentPackagesTheExportedProjectWithItsDetailsAndProfiles()
        {
            // The host fills in the declared default version.
            var defaultVersion = sample.Operate.GetActionDefinitions().Single(d => d.Id == "Project.AsbDeploymentPreparation").Parameters.Last().DefaultValue;
            var status = sample.Execute("Project.AsbDeploymentPreparation", "Plant", "Plant for the field", defaultVersion);
            Assert.True(status.Success);
            // The result is the path of the package file, which is a zip.
            using (var package = ZipFile.OpenRead((string)status.Result))
            {
                XElement metadata;
                using (var stream = package.GetEntry("metadata.xml").Open())
                {
                    metadata = XElement.Load(stream);
                }

                Assert.Equal("1.0", metadata.Element("version").Value);
                Assert.Equal("p=Operator:Engineer", metadata.Element("tags").Value);
                // The description element holds JSON parsed into a ProjectCollection. It lists
                // Shared beside Plant, in that order.
                var details = metadata.Element("description").Value.ParseJson<ProjectCollection>();
                Assert.Equal("Plant for the field", details.Description);
                Assert.Equal(new[] { "Plant", "Shared" }, details.Projects.Select(p => p.Name));

                // The project export is itself a zip stored as an entry and is read straight from
                // that entry's stream.
                using (var export = new ZipArchive(package.GetEntry("CITECT.PROJECT.8.0").Open()))
                {
                    Assert.Contains(export.Entries, e => e.Name == "UNITS.DBF");
                }
            }

            // No version packages as the declared default, and a single number as that number.0.
            Assert.EndsWith("Plant_1.0.vjc", (string)sample.Execute("Project.AsbDeploymentPreparation", "Plant", string.Empty, null).Result);
            // The file name ends with the project name, an underscore and the version, e.g. "2"
            // gives Plant_2.0.vjc.
            Assert.EndsWith("Plant_2.0.vjc", (string)sample.Execute("Project.AsbDeploymentPreparation", "Plant", string.Empty, "2").Result);

            // An unknown project fails with an empty string in place of a path.
            var unknown = sample.Execute("Project.AsbDeploymentPreparation", "Unknown", string.Empty, "1.0");
            Assert.False(unknown.Success);
            Assert.Equal(string.Empty, unknown.Result);
        }
    }
}
