/*
 * Actions for the project and configuration menus: opening a folder in the Windows shell, setting
 * editor options, packing a project and building a deployment package. PrepareAsbDeploymentAction
 * is the main flow. It matches its parameters to the declared names, finds the project node in the
 * "Projects" hierarchy and has the Explorer export the project into a temporary staging folder. It
 * then adds project details as JSON, with a version label read from ctVersion.xml, zips the folder
 * and wraps it with package metadata. Its result is the package path, and it returns true only
 * when that file exists.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Newtonsoft.Json;
using JaldeMex.Asb.Operate.ProviderV1;
using JaldeMex.CitectIDE.Asb.Web.CommonV1;
using JaldeMex.Common.ThrowHelper;
using JaldeMex.ConfigBrowseProvider.Entities;
using JaldeMex.ConfigBrowseProvider.HierarchyProviders;
using JaldeMex.ConfigBrowseProvider.Interfaces;
using JaldeMex.ConfigBrowseProvider.Utilities;
using JaldeMex.SCADASystem;

namespace JaldeMex.ConfigBrowseProvider.Actions
{
    internal class OpenFolderAction : IAction
    {
        /// <summary>
        /// Invoked on every Execute, so the folder can differ between runs.
        /// </summary>
        private readonly Func<string> getFolderPathFunc;

        public OpenFolderAction(ActionDefinition definition, Func<string> getFolderPathFunc)
        {
            ThrowHelper.ThrowIfArgumentNull(definition, "definition");
            ThrowHelper.ThrowIfArgumentNull(getFolderPathFunc, "getFolderPathFunc");

            Definition = definition;
            this.getFolderPathFunc = getFolderPathFunc;
        }

        public ActionDefinition Definition { get; private set; }
        public bool Execute(INodeStore nodeStore, IReadOnlyCollection<object> parameters, out object result)
        {
            // Explorer.exe is started from the Windows folder, and the target path is wrapped in
            // quotes so a path with spaces stays one argument.
            var explorer = Environment.GetFolderPath(Environment.SpecialFolder.Windows);
            Windows.LaunchApp(explorer, @"Explorer.exe", string.Format("\"{0}\"", getFolderPathFunc.Invoke()));
            result = true;
            return true;
        }
    }

    internal class OptionsAction : IAction
    {
        public ActionDefinition Definition
        {
            get
            {
                return new ActionDefinition
                {
                    Id = "Config.Options",
                    Parameters = new ActionParameterDefinition[0]
                };
            }
        }

        public bool Execute(INodeStore nodeStore, IReadOnlyCollection<object> parameters, out object result)
        {
            nodeStore.Editor.SetOptions();
            result = true;
            return true;
        }
    }

    internal class PackWithIncludesAction : IAction
    {
        public ActionDefinition Definition
        {
            get
            {
                return new ActionDefinition
                {
                    Id = "Project.PackWithIncludes",
                    Parameters = new[]
                    {
                        new ActionParameterDefinition {Name = "ActiveProject"},
                    }
                };
            }
        }

        public bool Execute(INodeStore nodeStore, IReadOnlyCollection<object> parameters, out object result)
        {
            var project = (IEntity)parameters.ElementAt(0);

            // This differs from PackAction only in passing true as Pack's last argument; the
            // project path gets a trailing directory separator.
            nodeStore.Editor.Pack(project["PROJECTNAME"].Value.ToString(), project["Path"].Value.ToString() + System.IO.Path.DirectorySeparatorChar, true);
            result = true;
            return true;
        }
    }

    internal class PackAction : IAction
    {
        public ActionDefinition Definition
        {
            get
            {
                return new ActionDefinition
                {
                    Id = "Project.Pack",
                    Parameters = new[]
                    {
                        new ActionParameterDefinition {Name = "ActiveProject"},
                    }
                };
            }
        }

        public bool Execute(INodeStore nodeStore, IReadOnlyCollection<object> parameters, out object result)
        {
            var project = (IEntity)parameters.ElementAt(0);

            nodeStore.Editor.Pack(project["PROJECTNAME"].Value.ToString(), project["Path"].Value.ToString() + System.IO.Path.DirectorySeparatorChar, false);
            result = true;
            return true;
        }
    }

    internal class PrepareAsbDeploymentAction : IAction
    {
        private const string DescriptionParameter = "Description";
        private const string VersionParameter = "Version";
        /// <summary>
        /// Serves as the declared default for the Version parameter and as the fallback when an
        /// empty version reaches Execute.
        /// </summary>
        private const string DefaultVersion = "1.0";

        public ActionDefinition Definition
        {
            get
            {
                return new ActionDefinition
                {
                    Id = "Project.AsbDeploymentPreparation",
                    Parameters = new[]
                    {
                        new ActionParameterDefinition {Name = "ActiveProject"},
                        new ActionParameterDefinition {Name = DescriptionParameter, DefaultValue = ""},
                        new ActionParameterDefinition {Name = VersionParameter, DefaultValue = DefaultVersion}
                    }
                };
            }
        }

        public bool Execute(INodeStore nodeStore, IReadOnlyCollection<object> parameters, out object result)
        {
            var projectname = string.Empty;
            var description = string.Empty;
            var version = string.Empty;

            // Values are matched to names only when the counts agree; otherwise all three stay
            // empty and the project lookup below searches for an empty name.
            if (Definition.Parameters.Count == parameters.Count)
            {
                // Zip pairs each declared name with the value in the same position, so callers
                // must pass values in the definition's order: project name, description, version.
                // Each value must be a string or null for the casts that follow.
                var tuples = Definition.Parameters.Zip(parameters, (defParam, param) => Tuple.Create(defParam.Name, param)).ToArray();
                projectname = (string)(tuples.Where(p => p.Item1 == "ActiveProject").Select(p => p.Item2).FirstOrDefault() ?? projectname);
                description = (string)(tuples.Where(p => p.Item1 == DescriptionParameter).Select(p => p.Item2).FirstOrDefault() ?? description);
                // A null value keeps the previous empty string; it takes the declared default below.
                version = (string)(tuples.Where(p => p.Item1 == VersionParameter).Select(p => p.Item2).FirstOrDefault() ?? version);
            }

            var success = false;
            var vjcPackagePath = string.Empty;

            // First throws when no hierarchy is named "Projects"; the as-cast gives null when it
            // is not a ProjectHierarchy, and the action then returns false with an empty result.
            var projectHierarchy = nodeStore.Hierarchies.First(h => h.Hierarchy.Name == "Projects") as ProjectHierarchy;

            if (projectHierarchy != null)
            {
                // Only direct children of the root whose entity is a ProjectEntity are searched,
                // compared by exact node name.
                var projectNode = projectHierarchy.Hierarchy.RootNode.Children.FirstOrDefault(x => x.Entity is ProjectEntity && projectname == x.Name);
                var projectEntity = projectNode != null ? projectNode.Entity as ProjectEntity : null;

                if (projectEntity != null)
                {
                    // The Explorer exports into this staging folder, and CreateVjcPackage deletes
                    // it afterwards.
                    var tempFolder = Path.Combine(Path.GetTempPath(), "asbdeploy");
                    if (nodeStore.Explorer.AsbDeployment(projectname, tempFolder))
                    {
                        // A null collection from EnforceUniqueness is replaced by an empty one so
                        // the description can still be set.
                        var projectDetails = projectNode.CreateMainProjectDetails().EnforceUniqueness() ?? new ProjectCollection();
                        projectDetails.Description = description;
                        var currentProjectDetail = projectDetails.Projects.SingleOrDefault(x => x.Name.Equals(projectNode.Name));
                        if (currentProjectDetail != null)
                        {
                            // Only this project's entry gets the version label; SingleOrDefault
                            // requires at most one entry with that name.
                            currentProjectDetail.CreatedIn = GetCtVersionLabel();
                        }

                        // A version needs at least major.minor: an empty one takes the declared
                        // default, and a single number such as "2" is read as "2.0".
                        if (!version.Contains(".")) version = string.IsNullOrEmpty(version) ? DefaultVersion : version + ".0";
                        // The details go into the package metadata as JSON, and the finished
                        // package is written to the system temp folder.
                        vjcPackagePath = CreateVjcPackage(tempFolder, projectEntity.Path, projectname, projectDetails.WriteJson(), new Version(version), Path.GetTempPath());
                        // Success means the path returned by the builder names a file that now
                        // exists.
                        success = File.Exists(vjcPackagePath);
                    }
                }
            }

            result = vjcPackagePath;
            return success;
        }

        /// <summary>
        /// Builds metadata from the name, version and JSON description and lets it collect profile
        /// names from the project folder. It then zips the staging folder into one temporary file,
        /// attaches that file to the builder and returns the path Generate reports.
        /// </summary>
        private static string CreateVjcPackage(string tempFolder, string projectFolder, string projectName, string projectDescription, Version version, string packageTargetDirectory)
        {
            var metadata = new JaldeMex.IO.Packaging.AsbPackageMetadata(projectName, version, projectDescription, "MELSALIO", "CITECT.PROJECT.8.0");
            metadata.AddProfileNames(projectFolder);

            var packageBuilder = new JaldeMex.IO.Packaging.AsbPackageBuilder(metadata);

            var file = Path.GetTempFileName();

            try
            {
                // GetTempFileName creates an empty file, and ZipFile.CreateFromDirectory fails if
                // the target already exists, so the file is deleted and only its unique name is
                // reused.
                File.Delete(file);
                // No compression is applied and the staging folder's own name is left out, so
                // entries sit at the root of the zip.
                System.IO.Compression.ZipFile.CreateFromDirectory(tempFolder,
                                                                  file,
                                                                  System.IO.Compression.CompressionLevel.NoCompression,
                                                                  false);

                packageBuilder.AddFile(file, "application/zip", "CITECT.PROJECT.8.0");

                return packageBuilder.Generate(packageTargetDirectory);
            }
            finally
            {
                // The intermediate zip and the staging folder are removed once Generate has
                // finished or failed, so nothing is left for a later package.
                File.Delete(file);
                Directory.Delete(tempFolder, true);
            }
        }

        /// <summary>
        /// Reads ctVersion.xml from the registered bin folder and returns the product and label
        /// joined by a space. For example, product "P" with label "7.1" gives "P 7.1", and an empty
        /// label falls back to "P 8.0". A missing or unloadable file, or an empty product, gives an
        /// empty string.
        /// </summary>
        private static string GetCtVersionLabel()
        {
            string citectBin = JaldeMex.Common.CitectRegistry.CitectRegistry.GetBinFolder("8.0");
            string ctVersionInfoFileName = Path.Combine(citectBin, "ctVersion.xml");

            // File exists?
            if (File.Exists(ctVersionInfoFileName))
            {
                // Load and signed XML
                var ctVersionInfo = GetCtVersionInfoFromSignedXmlFile(ctVersionInfoFileName);
                if (ctVersionInfo == null)
                {
                    return string.Empty;
                }

                // Get product name
                string product = GetProduct(ctVersionInfo);
                if (String.IsNullOrEmpty(product))
                {
                    return string.Empty;
                }

                string label = GetLabel(ctVersionInfo);
                if (String.IsNullOrEmpty(label))
                {
                    return string.Format("{0} {1}", product, "8.0");
                }
                else
                {
                    return string.Format("{0} {1}", product, label);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns null when the file cannot be loaded.
        /// </summary>
        private static XElement GetCtVersionInfoFromSignedXmlFile(string fileName)
        {
            System.Xml.XmlDocument myXmlDoc = new System.Xml.XmlDocument();
            // Setting XmlResolver to null keeps the document from resolving external resources
            // while loading.
            myXmlDoc.XmlResolver = null;
            try
            {
                myXmlDoc.Load(fileName);
            }
            catch (Exception)
            {
                return null;
            }

            System.Xml.XmlNodeList list = myXmlDoc.GetElementsByTagName("Signature");
            // With exactly one Signature element, the content is taken from its last child. Its
            // inner XML is wrapped in an Object element so several sibling elements still parse
            // under one root.
            if (1 == list.Count)
            {
                System.Xml.XmlNode ctVersionInfoNode = list[0].LastChild;

                return XDocument.Parse("<Object>" + ctVersionInfoNode.InnerXml + "</Object>").Root;
            }

            //if no signature available load the XML with XElement
            return XElement.Load(fileName);
        }

        private static string GetProduct(XElement ctVersionInfo)
        {
            // SingleOrDefault gives null when no BRAND element exists and throws when there are
            // several; a missing BRAND or PRODUCT yields an empty string.
            var brand = ctVersionInfo.Descendants("BRAND").SingleOrDefault();

            if (brand != null)
            {
                var product = brand.Descendants("PRODUCT").SingleOrDefault();

                if (product != null)
                {
                    return product.Value;
                }
            }

            return string.Empty;
        }

        private static string GetLabel(XElement ctVersionInfo)
        {
            // Mirrors GetProduct with BUILD and LABEL; Descendants searches at any depth, not only
            // direct children.
            var build = ctVersionInfo.Descendants("BUILD").SingleOrDefault();

            if (build != null)
            {
                var label = build.Descendants("LABEL").SingleOrDefault();

                if (label != null)
                {
                    return label.Value;
                }
            }

            return string.Empty;
        }
    }
}
