/*
 * Checks the deployment helpers that describe projects and package files. These copy a
 * ProjectCollection through JSON and XML, read profile names from a package file's tags, flatten
 * nested includes into a list of unique names, and build project details from a node tree. Every
 * input is built in memory with the Project helper and plain Node and entity objects, and the
 * class takes no fixture.
 */
using System.Collections.ObjectModel;
using System.Linq;
using JaldeMex.Asb.Deployment.Core.Model;
using JaldeMex.CitectIDE.Asb.Web.CommonV1;
using JaldeMex.ConfigBrowseProvider.Actions;
using JaldeMex.ConfigBrowseProvider.Entities;
using Xunit;

namespace JaldeMex.ConfigBrowseProvider.Tests
{
    public class DeploymentExtensionTests
    {
        /// <summary>
        /// Builds a project model with version 1.2 whose ProjectCollection holds the given
        /// includes, so nested calls give a tree of includes.
        /// </summary>
        private static ProjectSummaryDetailsModel Project(string name, params ProjectSummaryDetailsModel[] includes)
        {
            return new ProjectSummaryDetailsModel
            {
                Name = name,
                Version = "1.2",
                ProjectCollection = new ProjectCollection { Projects = new ObservableCollection<ProjectSummaryDetailsModel>(includes) }
            };
        }

        [Fact]
        public void ProjectDetailsRoundTripThroughJsonAndXml()
        {
            var details = new ProjectCollection { Description = "d", Projects = new ObservableCollection<ProjectSummaryDetailsModel> { Project("Plant", Project("Shared")) } };

            // The JSON copy and the XML copy must each keep the description, the nested include
            // and the version.
            foreach (var copy in new[] { details.WriteJson().ParseJson<ProjectCollection>(), details.WriteXml().ParseXml<ProjectCollection>() })
            {
                Assert.Equal("d", copy.Description);
                Assert.Equal("Shared", copy.Projects.Single().ProjectCollection.Projects.Single().Name);
                Assert.Equal("1.2", copy.Projects.Single().Version);
            }

            // Input that does not parse gives null rather than an exception, in both formats.
            Assert.Null("not json".ParseJson<ProjectCollection>());
            Assert.Null("<not xml".ParseXml<ProjectCollection>());
        }

        [Fact]
        public void ProfileNamesAreReadFromTheProfileTag()
        {
            // Tags are separated by commas, and the one starting with p= lists profile names
            // separated by colons, here Operator and Engineer. With no such tag the result is
            // null.
            Assert.Equal(new[] { "Operator", "Engineer" }, new PackageFileEntity { Tags = "x,p=Operator:Engineer" }.GetProfileNames());
            Assert.Null(new PackageFileEntity { Tags = "x,y" }.GetProfileNames());
        }

        [Fact]
        public void EnforceUniquenessFlattensAndDropsNamesRepeatedInAnotherCase()
        {
            var details = new ProjectCollection
            {
                Projects = new ObservableCollection<ProjectSummaryDetailsModel> { Project("Plant", Project("Shared", Project("PLANT")), Project("shared")) }
            };

            // Traced: Plant holds Shared and shared, and Shared holds PLANT. PLANT and shared
            // repeat earlier names in another case, so only Plant and Shared remain, in the order
            // first met.
            Assert.Equal(new[] { "Plant", "Shared" }, details.EnforceUniqueness().Projects.Select(p => p.Name));
        }

        [Fact]
        public void CreateProjectDetailsSkipsNodesThatAreNotProjects()
        {
            var project = new Node { Entity = new ProjectEntity { Name = "Plant", MajorVersion = "2", MinorVersion = "1" } };
            project.Children.Add(new Node { Entity = new ProjectEntity { Name = "Shared" } });
            project.Children.Add(new Node { Entity = new ClusterEntity("Plant") });

            var details = project.CreateProjectDetails();
            // The version joins the major and minor parts with a dot, so 2 and 1 give 2.1. The
            // ClusterEntity child is skipped, which leaves Shared as the only include.
            Assert.Equal("2.1", details.Version);
            Assert.Equal(new[] { "Shared" }, details.ProjectCollection.Projects.Select(p => p.Name));
            // After flattening, the main details give Plant followed by Shared.
            Assert.Equal(new[] { "Plant", "Shared" }, project.CreateMainProjectDetails().EnforceUniqueness().Projects.Select(p => p.Name));
            // A node whose entity is not a project gives null.
            Assert.Null(new Node { Entity = new ClusterEntity("Plant") }.CreateProjectDetails());
        }
    }
}
