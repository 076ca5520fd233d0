// Stand-in for the SCADA configuration system (JaldeMex.SCADASystem) and its form file reader
// (JaldeMex.FrmModel.Reader). It reads the project list (MASTER.DBF in the user folder) and each
// project's tables (<PATH>/<REPOSITORY>.DBF, dBase III files); changes are kept in memory for the
// life of the process. It needs no entity definitions, so those are left empty.
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using JaldeMex.FrmModel.Reader;

namespace JaldeMex.FrmModel.Reader
{
    /// <summary>
    /// Holds the form file open, so a missing form file fails as it would for real.
    /// </summary>
    public class FrmReader : IDisposable
    {
        private readonly Stream stream;

        public FrmReader(string path, Encoding encoding)
        {
            stream = File.OpenRead(path);
        }

        public void Dispose()
        {
            stream.Dispose();
        }
    }
}

namespace JaldeMex.SCADASystem
{
    public enum ErrorCode
    {
        None = 0,
        NoError = None,
        Success = None,
        Failure = 1
    }

    public interface IError
    {
        ErrorCode ErrorCode { get; }
        string Message { get; }
    }

    public class SCADASystemException : Exception
    {
        public SCADASystemException(string message) : base(message)
        {
        }
    }

    public static class ErrorExtensions
    {
        public static void Check(this IError error)
        {
            if (error.ErrorCode != ErrorCode.None)
            {
                throw new SCADASystemException(error.Message);
            }
        }
    }

    public interface IEntityDefinition
    {
    }

    public class CitectRepositoryDefinitionFactory
    {
        public CitectRepositoryDefinitionFactory(FrmReader reader, XDocument extensions, string schemaPath)
        {
        }

        public IEnumerable<IEntityDefinition> CreateEntityDefinitions()
        {
            return new IEntityDefinition[0];
        }
    }

    public class CitectTransactionLogger
    {
        public CitectTransactionLogger(string folder, int count, IEnumerable<IEntityDefinition> definitions)
        {
        }
    }

    public interface IField
    {
        object Value { get; }
    }

    public interface IEntity
    {
        /// <summary>
        /// The field of that name, ignoring case; a field the record lacks reads as empty text.
        /// </summary>
        IField this[string name] { get; }

        string EntityDefinitionRef { get; }
    }

    public interface IProjectTree
    {
        string ProjectName { get; }

        /// <summary>
        /// The project, then each included project's traversal.
        /// </summary>
        IEnumerable<IProjectTree> DepthFirstTraversal();
    }

    public interface IRepository
    {
        IError GetAllEntities(IEnumerable<string> projectNames, out IReadOnlyCollection<IEntity> records);

        IError GetAllEntities(out IReadOnlyCollection<IEntity> records);
    }

    public interface IBulkUpdate
    {
        string ProjectName { get; }
        string RepositoryRef { get; }
        IEnumerable<IDictionary<string, string>> Records { get; }
    }

    public class BulkUpdate : IBulkUpdate
    {
        public string ProjectName { get; set; }
        public string RepositoryRef { get; set; }
        public IEnumerable<IDictionary<string, string>> Records { get; set; }
    }

    public class EntityChangedEventArgs : EventArgs
    {
        public EntityChangedEventArgs(string repositoryRef)
        {
            RepositoryRef = repositoryRef;
        }

        public string RepositoryRef { get; private set; }
    }

    public interface ISystem
    {
        event EventHandler<EntityChangedEventArgs> EntityChangedEvent;

        IError GetProjects(out IEntityDefinition definition, out IReadOnlyCollection<IEntity> records);
        IError GetProjectTrees(out IReadOnlyCollection<IProjectTree> trees);
        IRepository GetRepository(string repositoryName);

        /// <summary>
        /// Adds the update's records to its project's table; the flag is not used by the stand-in.
        /// </summary>
        IError UpdateEntities(IBulkUpdate update, bool option);

        IError RemoveProject(string projectName);
        IError LinkProjectTree(string projectName);
        IError UnlinkProjectTree(string projectName);
        void RegisterTransactionProcessor(CitectTransactionLogger transactionProcessor);
    }

    public static class SystemFactory
    {
        public static ISystem CreateSystem(string userFolder, IEnumerable<IEntityDefinition> definitions, string binFolder, string configFolder, Encoding encoding, IEnumerable<string> specialProjects)
        {
            return new ScadaSystem(userFolder, encoding);
        }
    }

    internal class Error : IError
    {
        public Error(ErrorCode errorCode, string message)
        {
            ErrorCode = errorCode;
            Message = message;
        }

        public ErrorCode ErrorCode { get; private set; }
        public string Message { get; private set; }

        public override string ToString()
        {
            return Message.Length == 0 ? ErrorCode.ToString() : ErrorCode + ": " + Message;
        }

        public static IError Ok(string message = "")
        {
            return new Error(ErrorCode.None, message);
        }

        public static IError UnknownProject(string projectName)
        {
            return new Error(ErrorCode.Failure, "Unknown project: " + projectName);
        }
    }

    internal class Field : IField
    {
        public Field(string value)
        {
            Value = value;
        }

        public object Value { get; private set; }
    }

    internal class Record : DynamicObject, IEntity
    {
        private readonly IDictionary<string, string> fields;

        public Record(string repository, IDictionary<string, string> fields)
        {
            EntityDefinitionRef = repository;
            this.fields = new Dictionary<string, string>(fields, StringComparer.OrdinalIgnoreCase);
        }

        public string EntityDefinitionRef { get; private set; }

        public IField this[string name]
        {
            get
            {
                string value;
                return new Field(fields.TryGetValue(name, out value) ? value : string.Empty);
            }
        }

        public override IEnumerable<string> GetDynamicMemberNames()
        {
            return fields.Keys;
        }

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            string value;
            var found = fields.TryGetValue(binder.Name, out value);
            result = value;
            return found;
        }
    }

    internal class ProjectTree : IProjectTree
    {
        public ProjectTree(string projectName, IEnumerable<IProjectTree> children)
        {
            ProjectName = projectName;
            Children = children.ToList();
        }

        public string ProjectName { get; private set; }
        public IReadOnlyCollection<IProjectTree> Children { get; private set; }

        public IEnumerable<IProjectTree> DepthFirstTraversal()
        {
            return new[] { this }.Concat(Children.SelectMany(child => child.DepthFirstTraversal()));
        }
    }

    internal class ScadaSystem : ISystem
    {
        private readonly string userFolder;
        private readonly Encoding encoding;
        private readonly Dictionary<string, List<IEntity>> tables = new Dictionary<string, List<IEntity>>(StringComparer.OrdinalIgnoreCase);
        private List<IEntity> projects;
        private CitectTransactionLogger transactionProcessor;

        public ScadaSystem(string userFolder, Encoding encoding)
        {
            this.userFolder = userFolder;
            this.encoding = encoding;
        }

        public event EventHandler<EntityChangedEventArgs> EntityChangedEvent;

        private List<IEntity> Projects
        {
            get
            {
                return projects ?? (projects = DbfFile.Read(Path.Combine(userFolder, "MASTER.DBF"), encoding)
                    .Select(row => (IEntity)new Record("ProjectRepository", new Dictionary<string, string>
                    {
                        { "ProjectName", row["NAME"] },
                        { "Title", row["TITLE"] },
                        { "Path", Path.GetFullPath(Path.Combine(userFolder, row["PATH"])) },
                        { "Status", row["STATUS"] }
                    }))
                    .ToList());
            }
        }

        public IError GetProjects(out IEntityDefinition definition, out IReadOnlyCollection<IEntity> records)
        {
            definition = null;
            records = Projects.ToList();
            return Error.Ok();
        }

        public IError GetProjectTrees(out IReadOnlyCollection<IProjectTree> trees)
        {
            trees = Projects.Select(project => BuildTree(project, new string[0])).ToList();
            return Error.Ok();
        }

        public IRepository GetRepository(string repositoryName)
        {
            return new Repository(this, repositoryName);
        }

        public IError UpdateEntities(IBulkUpdate update, bool option)
        {
            if (update == null)
            {
                return new Error(ErrorCode.Failure, "No update given.");
            }

            var project = FindProject(update.ProjectName);
            if (project == null)
            {
                return Error.UnknownProject(update.ProjectName);
            }

            Table(project, update.RepositoryRef).AddRange(update.Records.Select(fields => WithProjectName(update.RepositoryRef, fields, project)));
            RaiseEntityChanged(update.RepositoryRef);
            return Error.Ok();
        }

        public IError RemoveProject(string projectName)
        {
            var project = FindProject(projectName);
            if (project == null)
            {
                return Error.UnknownProject(projectName);
            }

            Projects.Remove(project);
            RaiseEntityChanged("ProjectRepository");
            return Error.Ok("Project removed: " + projectName);
        }

        public IError LinkProjectTree(string projectName)
        {
            return FindProject(projectName) == null ? Error.UnknownProject(projectName) : Error.Ok();
        }

        public IError UnlinkProjectTree(string projectName)
        {
            return LinkProjectTree(projectName);
        }

        public void RegisterTransactionProcessor(CitectTransactionLogger transactionProcessor)
        {
            this.transactionProcessor = transactionProcessor;
        }

        private IEntity FindProject(string projectName)
        {
            return Projects.FirstOrDefault(project => string.Equals(project["ProjectName"].Value.ToString(), projectName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The project's table, read on first use.
        /// </summary>
        private List<IEntity> Table(IEntity project, string repositoryName)
        {
            var key = project["ProjectName"].Value + "\n" + repositoryName;
            List<IEntity> table;
            if (!tables.TryGetValue(key, out table))
            {
                var path = Path.Combine(project["Path"].Value.ToString(), repositoryName.ToUpperInvariant() + ".DBF");
                tables[key] = table = DbfFile.Read(path, encoding).Select(row => WithProjectName(repositoryName, row, project)).ToList();
            }

            return table;
        }

        private static IEntity WithProjectName(string repositoryName, IDictionary<string, string> fields, IEntity project)
        {
            return new Record(repositoryName, new Dictionary<string, string>(fields) { ["ProjectName"] = project["ProjectName"].Value.ToString() });
        }

        /// <summary>
        /// The project with its includes as children, recursively; a project already on the path is
        /// left out, as is an include naming no known project.
        /// </summary>
        private IProjectTree BuildTree(IEntity project, IEnumerable<string> path)
        {
            var projectName = project["ProjectName"].Value.ToString();
            var pathHere = path.Concat(new[] { projectName }).ToList();
            var includes = Table(project, "include")
                .Select(include => FindProject(include["Name"].Value.ToString()))
                .Where(included => included != null && !pathHere.Contains(included["ProjectName"].Value.ToString(), StringComparer.OrdinalIgnoreCase));
            return new ProjectTree(projectName, includes.Select(included => BuildTree(included, pathHere)));
        }

        private void RaiseEntityChanged(string repositoryRef)
        {
            var handler = EntityChangedEvent;
            if (handler != null)
            {
                handler(this, new EntityChangedEventArgs(repositoryRef));
            }
        }

        private class Repository : IRepository
        {
            private readonly ScadaSystem system;
            private readonly string name;

            public Repository(ScadaSystem system, string name)
            {
                this.system = system;
                this.name = name;
            }

            public IError GetAllEntities(IEnumerable<string> projectNames, out IReadOnlyCollection<IEntity> records)
            {
                var all = new List<IEntity>();
                records = all;
                foreach (var projectName in projectNames)
                {
                    var project = system.FindProject(projectName);
                    if (project == null)
                    {
                        records = new IEntity[0];
                        return Error.UnknownProject(projectName);
                    }

                    all.AddRange(system.Table(project, name));
                }

                return Error.Ok();
            }

            public IError GetAllEntities(out IReadOnlyCollection<IEntity> records)
            {
                return GetAllEntities(system.Projects.Select(project => project["ProjectName"].Value.ToString()).ToList(), out records);
            }
        }
    }

    /// <summary>
    /// Reads a dBase III table: a header, 32-byte field descriptors ended by 0x0D, then fixed-width
    /// records, each led by a deletion flag. A missing file is an empty table.
    /// </summary>
    internal static class DbfFile
    {
        public static List<Dictionary<string, string>> Read(string path, Encoding encoding)
        {
            var rows = new List<Dictionary<string, string>>();
            if (!File.Exists(path))
            {
                return rows;
            }

            var bytes = File.ReadAllBytes(path);
            var recordCount = BitConverter.ToInt32(bytes, 4);
            var headerLength = BitConverter.ToInt16(bytes, 8);
            var recordLength = BitConverter.ToInt16(bytes, 10);
            var fields = new List<Tuple<string, int>>();
            for (var at = 32; bytes[at] != 0x0D; at += 32)
            {
                fields.Add(Tuple.Create(Encoding.ASCII.GetString(bytes, at, 11).Split('\0')[0], (int)bytes[at + 16]));
            }

            for (var record = 0; record < recordCount; record++)
            {
                var at = headerLength + record * recordLength;
                if (bytes[at] == '*')
                {
                    continue;
                }

                at++;
                var row = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (var field in fields)
                {
                    row[field.Item1] = encoding.GetString(bytes, at, field.Item2).Trim();
                    at += field.Item2;
                }

                rows.Add(row);
            }

            return rows;
        }
    }
}
