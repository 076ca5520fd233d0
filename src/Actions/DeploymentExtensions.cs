using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using Newtonsoft.Json;
using JaldeMex.Asb.Deployment.Core.Model;
using JaldeMex.ConfigBrowseProvider.Entities;
using JaldeMex.CitectIDE.Asb.Web.CommonV1;

namespace JaldeMex.ConfigBrowseProvider.Actions
{
    /// <summary>
    /// Class of Extension Methods for handling serialization/deserialization of Project Details.
    /// </summary>
    public static class DeploymentExtensions
    {
        /// <summary>
        /// Tags in a package are comma separated, so profile names themselves must not contain a
        /// comma.
        /// </summary>
        private static readonly char[] tagsDelims = { ',' };
        /// <summary>
        /// Marks the tag holding profile names; AddProfileNames writes it and GetProfileNames finds
        /// it, so both must keep the same prefix.
        /// </summary>
        private const string ProfilesPrefix = "p=";
        /// <summary>
        /// Profile names within the one tag are colon separated, for example "p=Alarms:Trends".
        /// </summary>
        private const string ProfileDelims = ":";

        /// <summary>
        /// Adds the profile names.
        /// </summary>
        /// <param name="asbPackageMetadata">The asb package metadata.</param>
        /// <param name="projectPath">The project path.</param>
        public static void AddProfileNames(this JaldeMex.IO.Packaging.AsbPackageMetadata asbPackageMetadata, string projectPath)
        {
            // Any failure, such as a missing profile.xml or malformed XML, is swallowed, so the
            // package simply gets no profile tag.
            try
            {
                // For each project directory, add (in metadata.tags) an entry for each profile
                using (var reader = XmlReader.Create(Path.Combine(projectPath, "profile.xml")))
                {
                    var projectProfileXDoc = XDocument.Load(reader);
                    // Every element named "name" at any depth counts as a profile name, not only
                    // those directly under a profile element.
                    var profileNames = from element in projectProfileXDoc.Descendants("name")
                                       select element.Value;

                    var descriptions = profileNames as string[] ?? profileNames.ToArray();
                    // No tag is added when there are no names, so readers must treat a missing tag
                    // as having no profiles.
                    if (descriptions.Any())
                    {
                        var tagValue = ProfilesPrefix + string.Join(ProfileDelims,
                                                                      descriptions);
                        asbPackageMetadata.AddTag(tagValue);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Gets the profile names.
        /// </summary>
        /// <param name="packageFileEntity">The package file entity.</param>
        /// <returns></returns>
        public static IEnumerable<string> GetProfileNames(this PackageFileEntity packageFileEntity)
        {
            IEnumerable<string> profileNames = null;
            // A null Tags value throws here; a tag list with no "p=" entry returns null rather
            // than an empty sequence.
            var split = packageFileEntity.Tags.Split(tagsDelims);
            // Only the first tag starting with the prefix is used; any later ones are ignored.
            var profiles = split.FirstOrDefault(s => s.StartsWith(ProfilesPrefix));
            if (!string.IsNullOrEmpty(profiles))
            {
                // Strips "p=" and splits on colons, so "p=A:B" yields A and B, and "p=" alone
                // yields a single empty name.
                profileNames = profiles.Remove(0, ProfilesPrefix.Length).
                    Split(ProfileDelims.ToCharArray());
            }
            return profileNames;
        }

        /// <summary>
        /// Returns the specified object defined by an XML string
        /// </summary>
        /// <typeparam name="T">The type of result to return</typeparam>
        /// <param name="xmlData">The XML string.</param>
        /// <returns>The deserialized object</returns>
        public static T ParseXml<T>(this string xmlData) where T : class
        {
            // Any parse failure returns null, so callers cannot tell bad XML from an input that
            // legitimately yields null.
            try
            {
                var stream = new MemoryStream();
                var writer = new StreamWriter(stream);
                // Trimming removes leading whitespace, which a document conformance reader would
                // reject before the XML declaration.
                writer.Write(xmlData.Trim());
                writer.Flush();
                // The stream must be rewound after writing, or the reader starts at the end and
                // finds no content.
                stream.Position = 0;
                var reader = XmlReader.Create(stream, new XmlReaderSettings { ConformanceLevel = ConformanceLevel.Document });
                return new XmlSerializer(typeof(T)).Deserialize(reader) as T;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the specified object defined by a JSON string
        /// </summary>
        /// <typeparam name="T">The type of result to return</typeparam>
        /// <param name="jsonData">The JSON string.</param>
        /// <returns>The deserialized object</returns>
        public static T ParseJson<T>(this string jsonData) where T : class
        {
            try
            {
                // A deserialization failure yields null instead of an exception, the same
                // convention ParseXml follows.
                return JsonConvert.DeserializeObject<T>(jsonData);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Fills the specified object instance to be XML.
        /// </summary>
        /// <param name="thisObject">The this object.</param>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static string WriteXml<T>(this T thisObject) where T : class
        {
            var stream = new MemoryStream();
            var serializer = new XmlSerializer(typeof(T));
            var writer = new XmlTextWriter(stream, Encoding.UTF8);
            serializer.Serialize(writer, thisObject);

            // We just want to read from the contents of the stream
            stream.Position = 0;
            var reader = new StreamReader(stream);
            var result = reader.ReadToEnd();

            // Closing the writer also closes the stream, so it must come after ReadToEnd.
            writer.Close();
            return result;
        }

        /// <summary>
        /// Writes the json.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="thisObject">The this object.</param>
        /// <returns></returns>
        public static string WriteJson<T>(this T thisObject) where T : class
        {
            try
            {
                return JsonConvert.SerializeObject(thisObject);
            }
            catch
            {
                // A serialization failure returns an empty string rather than throwing.
                return string.Empty;
            }
        }

        /// <summary>
        /// Extension method to create the Project Details for the current system.
        /// </summary>
        /// <param name="rootNode">The root node returned from IScadaSystem.GetProjectTree().</param>
        /// <returns></returns>
        public static ProjectCollection CreateMainProjectDetails(this Node rootNode)
        {
            // Wraps the root in a single-element collection; a non-project root produces a null
            // entry in it.
            var project = new ProjectCollection
            {
                Projects =
                    new ObservableCollection<ProjectSummaryDetailsModel>
                    {
                        CreateProjectDetails(rootNode)
                    }
            };

            return project;
        }

        /// <summary>
        ///  Extension Method to return a ProjectSummaryDetailsModel
        /// </summary>
        /// <param name="node">The node.</param>
        /// <returns></returns>
        public static ProjectSummaryDetailsModel CreateProjectDetails(this Node node)
        {
            ProjectSummaryDetailsModel result = null;

            // Nodes that are not projects return null, and their whole subtree is skipped.
            if (node.Entity is ProjectEntity)
            {
                var entity = node.Entity as ProjectEntity;

                // It is a Project node so we need to create a full Project Summary Details Model
                result = new ProjectSummaryDetailsModel
                {
                    Name = entity.Name,
                    Version = string.Format("{0}.{1}", entity.MajorVersion, entity.MinorVersion),
                    Date = entity.Date,
                    ProjectCollection = new ProjectCollection()
                };

                // A leaf gets a null Projects list rather than an empty one, and consumers must
                // allow for that.
                result.ProjectCollection.Projects = node.Children.Any() ? new ObservableCollection<ProjectSummaryDetailsModel>() : null;

                foreach (var childNode in node.Children.Where(x => x.Entity is ProjectEntity))
                {
                    if (result.ProjectCollection.Projects != null)
                        result.ProjectCollection.Projects.Add(CreateProjectDetails(childNode));
                }
            }

            return result;
        }

        /// <summary>
        /// Fills a HierarchicalProjectCollection Object from a ProjectCollection Object
        ///     ensuring that only unique projects names are included.
        /// </summary>
        /// <param name="projectList">The project list.</param>
        /// <param name="hierarchicalProjectCollection">The hierarchical project list.</param>
        /// <returns></returns>
        public static void Add(
            this ObservableCollection<ProjectSummaryDetailsModel> projectList, ProjectCollection hierarchicalProjectCollection)
        {
            // A null collection or null Projects list, such as a leaf from CreateProjectDetails,
            // ends the recursion.
            if (hierarchicalProjectCollection != null && hierarchicalProjectCollection.Projects != null)
            {
                foreach (var project in hierarchicalProjectCollection.Projects)
                {
                    // Only if the name of this project does not already exist
                    if (!projectList.Contains(project, new ProjectCollectionProjectCompare()))
                    {
                        // ensure new project has its own child collection
                        var projectCollection = new ProjectSummaryDetailsModel
                        {
                            Name = project.Name,
                            Version = project.Version,
                            Date = project.Date,
                            ProjectCollection = new ProjectCollection()
                        };

                        projectList.Add(projectCollection);

                        // Recurse down the hierarchy
                        Add(projectList, project.ProjectCollection);
                    }
                }
            }
        }


        /// <summary>
        /// Removes repeated Project names from just within the collection.
        /// </summary>
        /// <param name="hierarchicalProjectCollection">The hierarchical project collection.</param>
        /// <returns></returns>
        public static ProjectCollection EnforceUniqueness(this ProjectCollection hierarchicalProjectCollection)
        {
            var compressed = new ProjectCollection
                {
                    Projects = new ObservableCollection<ProjectSummaryDetailsModel>()
                };

            // Routes through the Add extension, which flattens the hierarchy and drops repeated
            // names, so the result is flat.
            compressed.Projects.Add(hierarchicalProjectCollection);
            return compressed;
        }
    }

    internal class ProjectCollectionProjectCompare : IEqualityComparer<ProjectSummaryDetailsModel>
    {
        public bool Equals(ProjectSummaryDetailsModel x, ProjectSummaryDetailsModel y)
        {
            // The comparison ignores case, so equal names in different case compare equal.
            return 0 == string.Compare(x.Name, y.Name, StringComparison.OrdinalIgnoreCase);
        }

        public int GetHashCode(ProjectSummaryDetailsModel project)
        {
            // This hash is case-sensitive while Equals is not, so hashed lookups can miss names
            // that differ only in case; Contains with a comparer still works.
            return project.Name.GetHashCode();
        }
    }
}
