/*
 * Holds the entity and summary types used by the provider. Entity carries a project name and a DBF
 * file name, both set only through the protected constructor, plus settable Id and RowVersion
 * values. ComputerEntity binds that file name to COMPUTER.DBF. The two JSON model classes nest
 * inside each other and serialize under short property keys.
 */
using System;
using JaldeMex.Asb.Core;
using System.Collections.ObjectModel;
using Newtonsoft.Json;

namespace JaldeMex.ConfigBrowseProvider.Entities
{
    public class Entity : IEntity, ICloneable
    {
        #region Constructors and Destructors

        /// <summary>
        /// The parameterless constructor leaves ProjectName and DbfFileName null, because only the
        /// protected constructor can set them.
        /// </summary>
        public Entity()
        {
        }

        protected Entity(string projectName, string dbfFileName)
        {
            ProjectName = projectName;
            DbfFileName = dbfFileName;
        }

        #endregion

        #region Public Properties

        public string ProjectName { get; private set; }
        public string DbfFileName { get; private set; }
        public string Id { get; set; }
        public string RowVersion { get; set; }

        #endregion

        #region Public Methods and Operators

        public object Clone()
        {
            // MemberwiseClone makes a shallow copy, so the copy shares any reference-type members;
            // the string members are immutable, so either copy can be reassigned without affecting
            // the other.
            return MemberwiseClone();
        }

        #endregion
    }

    public class ComputerEntity : Entity
    {
        #region Constructors and Destructors

        public ComputerEntity(string projectName) : base(projectName, "COMPUTER.DBF")
        {
        }

        #endregion

        #region Public Properties

        public static string EntityTypeName
        {
            get { return "Vjc.Config.ComputerEntity"; }
        }

        public string Name { get; set; }
        public string Comment { get; set; }

        #endregion
    }

    public class ProjectCollection
    {
        /// <summary>
        /// The JSON keys are abbreviated, so serialized data uses p and ds instead of the property
        /// names.
        /// </summary>
        [JsonProperty(PropertyName = "p")]
        public ObservableCollection<ProjectSummaryDetailsModel> Projects { get; set; }

        [JsonProperty(PropertyName = "ds")]
        public string Description { get; set; }
    }

    public class ProjectSummaryDetailsModel
    {
        [JsonProperty(PropertyName = "n")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "v")]
        public string Version { get; set; }

        [JsonProperty(PropertyName = "d")]
        public string Date { get; set; }

        [JsonProperty(PropertyName = "ci")]
        public string CreatedIn { get; set; }

        /// <summary>
        /// Each summary can hold a nested collection of summaries, so a serialized tree can go any
        /// number of levels deep.
        /// </summary>
        [JsonProperty(PropertyName = "ps")]
        public ProjectCollection ProjectCollection { get; set; }        
    }
}
