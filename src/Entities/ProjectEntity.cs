using JaldeMex.ConfigBrowseProvider.Interfaces;
using JaldeMex.Common.ThrowHelper;
using JaldeMex.SCADASystem;

namespace JaldeMex.ConfigBrowseProvider.Entities
{
    public class ProjectEntity : Entity
    {
        /// <summary>
        /// Every property keeps its default, so IsCompiled and IsTopLevelProject are false and the
        /// strings are null.
        /// </summary>
        public ProjectEntity()
        { }

        /// <summary>
        /// The provider must also be an INodeStore or construction throws. The project must supply
        /// ProjectName, Title, Path and Status.
        /// </summary>
        public ProjectEntity(INodeInfoProvider nodeInfoProvider, IEntity project) : base(project["ProjectName"].Value.ToString(), "MASTER.DBF")
        {
			var nodeStore = nodeInfoProvider as INodeStore;
			ThrowHelper.ThrowIfArgumentNull(nodeStore, "nodeStore");

            //A project is only compiled when it was explicitly compiled after creation / the last update of the project.
            //To check this, we'll get the project properties and check if they're all empty.
            ProjectProperties projectProperties;
            // If Explorer is null or the lookup fails, IsCompiled stays false and the copied
            // properties stay null.
            if (nodeStore.Explorer != null && nodeStore.Explorer.GetProjectProperties(project["Path"].Value.ToString(), out projectProperties))
            {
                IsCompiled = projectProperties.IsCompiled;
                //Only when the project file contains explicit entries, we'll set these properties. We don't want default / inherited values.
                Description = projectProperties.Description;
                MajorVersion = projectProperties.MajorRevision;
                MinorVersion = projectProperties.MinorRevision;
                Privilege = projectProperties.Privilege;
                Date = projectProperties.Date;
                Time = projectProperties.Time;
            }

            // Id is set after the property lookup, and this constructor always leaves it empty.
            Id = string.Empty;
            Name = project["ProjectName"].Value.ToString();
            Title = project["Title"].Value.ToString();
            Path = project["Path"].Value.ToString();
            Status = project["Status"].Value.ToString();
            IsTopLevelProject = true; //WebProjects can only contain the top level projects
        }

        public static string EntityTypeName
        {
            get { return "Vjc.Config.ProjectEntity"; }
        }

        public bool IsCompiled { get; set; }
        public bool IsTopLevelProject { get; set; }

        //Actual entity values are set here.
        public string Name { get; set; }
        public string Description { get; set; }
        public string Title { get; set; }
        public string Path { get; set; }
        public string MajorVersion { get; set; }
        public string MinorVersion { get; set; }
        public string Date { get; set; }
        public string Time { get; set; }

        public string Privilege { get; set; }
        public string Status { get; set; }
    }
}
