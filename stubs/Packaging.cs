// Stand-in for the maker's deployment package library (JaldeMex.IO.Packaging): writes one zip
// package holding a metadata entry and the added files.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Xml.Linq;

namespace JaldeMex.IO.Packaging
{
    public class AsbPackageMetadata
    {
        private readonly List<string> tags = new List<string>();

        public AsbPackageMetadata(string name, Version version, string description, string vendor, string productId)
        {
            Name = name;
            Version = version;
            Description = description;
            Vendor = vendor;
            ProductId = productId;
        }

        public string Name { get; private set; }
        public Version Version { get; private set; }
        public string Description { get; private set; }
        public string Vendor { get; private set; }
        public string ProductId { get; private set; }

        public void AddTag(string tag)
        {
            tags.Add(tag);
        }

        internal XElement ToXml()
        {
            return new XElement("package",
                new XElement("name", Name),
                new XElement("version", Version),
                new XElement("description", Description),
                new XElement("vendor", Vendor),
                new XElement("productId", ProductId),
                new XElement("tags", string.Join(",", tags)));
        }
    }

    public class AsbPackageBuilder
    {
        private readonly AsbPackageMetadata metadata;
        private readonly List<Tuple<string, string>> files = new List<Tuple<string, string>>();

        public AsbPackageBuilder(AsbPackageMetadata metadata)
        {
            this.metadata = metadata;
        }

        /// <summary>
        /// The file's content is read when the package is generated.
        /// </summary>
        public void AddFile(string path, string contentType, string partName)
        {
            files.Add(Tuple.Create(path, partName));
        }

        /// <summary>
        /// Writes NAME_VERSION.vjc into the target folder and returns its path.
        /// </summary>
        public string Generate(string targetFolder)
        {
            var packagePath = Path.Combine(targetFolder, string.Format("{0}_{1}.vjc", metadata.Name, metadata.Version));
            File.Delete(packagePath);
            using (var package = ZipFile.Open(packagePath, ZipArchiveMode.Create))
            {
                using (var writer = new StreamWriter(package.CreateEntry("metadata.xml").Open()))
                {
                    writer.Write(metadata.ToXml().ToString());
                }

                foreach (var file in files)
                {
                    package.CreateEntryFromFile(file.Item1, file.Item2);
                }
            }

            return packagePath;
        }
    }
}
