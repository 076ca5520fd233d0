/*
 * Builds the environment that every test in the "Sample" collection shares. It walks up from the
 * test output folder to stubs/sample, copies that tree into a new temporary folder, writes the
 * copy's path into the ini wherever @SAMPLE@ appears, and puts the copy's Bin folder first on
 * PATH. It then opens an operate connection, runs ConfigBrowseProvider.Initialize through it, and
 * only then opens the browse connection and reads the Projects root. Execute, Root, TopNode,
 * Project and Tree are the helpers the tests call, and Dispose deletes the copy.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JaldeMex.Asb.Core;
using JaldeMex.Asb.Operate.ProviderV1;
using JaldeMex.CitectIDE.Asb.Browse.ProviderV1;
using JaldeMex.CitectIDE.Asb.Web.CommonV1;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace JaldeMex.ConfigBrowseProvider.Tests
{
    /// <summary>
    /// A copy of the sample installation in a temporary folder, with an ini naming its real
    /// folders, and one plug-in initialized on it as the host does.
    /// </summary>
    public class SampleFixture : IDisposable
    {
        public SampleFixture()
        {
            var sample = AppDomain.CurrentDomain.BaseDirectory;
            // Climbs one folder at a time. If no ancestor holds stubs/sample, GetDirectoryName
            // reaches null at the root and Path.Combine throws.
            while (!Directory.Exists(Path.Combine(sample, "stubs", "sample")))
            {
                sample = Path.GetDirectoryName(sample);
            }

            // A GUID in the name keeps each run's copy separate.
            Folder = Path.Combine(Path.GetTempPath(), "ConfigBrowseProvider.Tests." + Guid.NewGuid().ToString("N"));
            Copy(Path.Combine(sample, "stubs", "sample"), Folder);
            IniPath = Path.Combine(Folder, "sample.ini");
            File.WriteAllText(IniPath, File.ReadAllText(IniPath).Replace("@SAMPLE@", Folder));
            // This changes PATH for the whole test process, so programs the launch actions start
            // are also looked up in the copy's Bin.
            Environment.SetEnvironmentVariable("PATH", Path.Combine(Folder, "Bin") + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));

            Factory = new ConfigProviderFactory(IniPath);
            Operate = ((IRepositoryConnectionFactory<IOperateProvider>)Factory).OpenConnection();
            // Initialization goes through the operate connection, with IntPtr.Zero as its only
            // parameter, before the browse connection is opened.
            Assert.True(Execute("ConfigBrowseProvider.Initialize", IntPtr.Zero).Success);
            Browse = ((IRepositoryConnectionFactory<IBrowseProvider>)Factory).OpenConnection();
            Browse.GetNode(Root("Projects"), false, true);
        }

        public string Folder { get; private set; }
        public string IniPath { get; private set; }
        public ConfigProviderFactory Factory { get; private set; }
        public IOperateProvider Operate { get; private set; }
        public IBrowseProvider Browse { get; private set; }

        public OperationStatus Execute(string id, params object[] parameters)
        {
            OperationStatus status;
            // Asserts only that the action started; whether the action itself succeeded is left in
            // the returned status.
            Assert.Equal(OperationStartState.ActionSucceeded, Operate.ExecuteAction(id, parameters, out status));
            return status;
        }

        /// <summary>
        /// Executes the action, giving what it wrote to standard output.
        /// </summary>
        public OperationStatus Execute(out string output, string id, params object[] parameters)
        {
            // Console output is redirected for this call only. The finally block restores it and
            // sets the out value even when the action throws.
            var original = Console.Out;
            var writer = new StringWriter();
            Console.SetOut(writer);
            try
            {
                return Execute(id, parameters);
            }
            finally
            {
                Console.SetOut(original);
                // Trailing newlines are trimmed, so a single written line compares without its
                // line end, and several lines keep their inner newlines.
                output = writer.ToString().TrimEnd('\n');
            }
        }

        public ulong Root(string hierarchy)
        {
            // Single throws unless exactly one hierarchy has the name.
            return Browse.GetHierarchies().Single(h => h.Name == hierarchy).RootNode.Id;
        }

        /// <summary>
        /// The node of that name under the hierarchy's root.
        /// </summary>
        public Node TopNode(string hierarchy, string name)
        {
            return Browse.GetNode(Root(hierarchy), false, false).Children.Single(n => n.Name == name);
        }

        /// <summary>
        /// The project's record, as the host passes it to the actions.
        /// </summary>
        public object Project(string name)
        {
            return TopNode("Projects", name).DynamicEntity;
        }

        /// <summary>
        /// The subtree below the node, one line a node, indented by depth.
        /// </summary>
        public string Tree(ulong id, string indent = "")
        {
            // Recursive: each child gives its own line, then its subtree indented two more spaces.
            // E.g. A with child B gives "A\n  B\n"; a node with no children gives an empty string.
            return string.Concat(Browse.GetNode(id, false, false).Children.Select(child =>
                indent + child.Name + "\n" + Tree(child.Id, indent + "  ")));
        }

        public void Dispose()
        {
            // Deletes the whole copied tree, including logs and packages the tests wrote into it.
            Directory.Delete(Folder, true);
        }

        /// <summary>
        /// Copies the files, then each subfolder recursively. The target is new, so File.Copy never
        /// meets an existing file.
        /// </summary>
        private static void Copy(string source, string target)
        {
            Directory.CreateDirectory(target);
            foreach (var file in Directory.GetFiles(source))
            {
                File.Copy(file, Path.Combine(target, Path.GetFileName(file)));
            }

            foreach (var folder in Directory.GetDirectories(source))
            {
                Copy(folder, Path.Combine(target, Path.GetFileName(folder)));
            }
        }
    }

    /// <summary>
    /// Ties the "Sample" name to one SampleFixture, created before the collection's first test and
    /// disposed after its last.
    /// </summary>
    [CollectionDefinition("Sample")]
    public class SampleCollection : ICollectionFixture<SampleFixture>
    {
    }
}
