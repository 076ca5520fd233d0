/*
 * Actions that point the editor at a line in a source file or at an element on a graphics page,
 * plus an external-app launcher whose folder comes from an INI file and a help action. Each
 * Execute reads its arguments by position, in the order its definition lists them.
 */
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Asb.Operate.ProviderV1;
using JaldeMex.Common.IniFile;
using JaldeMex.ConfigBrowseProvider.Interfaces;

namespace JaldeMex.ConfigBrowseProvider
{
    internal class GoToCicodeAction : IAction
    {
        private static readonly ActionDefinition actionDefinition = new ActionDefinition
        {
            Id = "Config.GoToCicode",
            Name = string.Empty,
            Description = string.Empty,
            Parameters = new[]
            {
                new ActionParameterDefinition {Name = "CicodeFilePath"},
                new ActionParameterDefinition {Name = "LineNumber"},
            }
        };

        public ActionDefinition Definition { get { return actionDefinition; } }

        public bool Execute(INodeStore nodeStore, IReadOnlyCollection<object> parameters, out object result)
        {
            var paramArray = parameters.ToList();

            // The first value must be a string and the second a boxed int; a boxed value of any
            // other numeric type fails the unboxing cast.
            var cicodeFile = (string)paramArray[0];
            var lineNumber = (int)paramArray[1];

            nodeStore.Editor.GoToCicode(cicodeFile, lineNumber);

            result = true;
            return true;
        }
    }

    internal class GoToGraphicAction : IAction
    {
        /// <summary>
        /// One definition is shared by all instances, and its five parameter names give the order
        /// in which Execute reads its values.
        /// </summary>
        private static readonly ActionDefinition ActionDefinition = new ActionDefinition
        {
            Id = "Config.GoToGraphic",
            Name = string.Empty,
            Description = string.Empty,
            Parameters = new[]
            {
                new ActionParameterDefinition {Name = "PageName"},
                new ActionParameterDefinition {Name = "RepositoryName"},
                new ActionParameterDefinition {Name = "ProjectName"},
                new ActionParameterDefinition {Name = "FieldName"},
                new ActionParameterDefinition {Name = "AnimationNumber"}
            }
        };

        public ActionDefinition Definition { get { return ActionDefinition; } }

        public bool Execute(INodeStore nodeStore, IReadOnlyCollection<object> parameters, out object result)
        {
            var paramArray = parameters.ToList();

            var pageName = (string)paramArray[0];
            var repoName = (string)paramArray[1];
            var projectName = (string)paramArray[2];
            var fieldName = (string)paramArray[3];
            // The fifth value must be a boxed short, since unboxing needs the exact type; a boxed
            // int such as 3 would throw an InvalidCastException here.
            var animationNumber = (short)paramArray[4];

            nodeStore.Editor.GoToGraphic(pageName, repoName, projectName, fieldName, animationNumber);

            result = true;
            return true;
        }
    }
}

namespace JaldeMex.ConfigBrowseProvider.Actions
{
    internal class LaunchCitectAppAction : LaunchExternalAppAction
    {
        public LaunchCitectAppAction(ActionDefinition definition, IIniFile iniFile, string executable, string arguments)
            : base(definition, iniFile.GetString("CTEDIT", "BIN", string.Empty), executable, arguments)
        {
        }
    }

    internal class LaunchHelpAction : IAction
    {
        public ActionDefinition Definition
        {
            get
            {
                return new ActionDefinition
                {
                    Id = "Global.Help",
                    Parameters = new ActionParameterDefinition[0]
                };
            }
        }

        /// <summary>
        /// Execute makes no call into the node store and reports success with a result of true.
        /// </summary>
        public bool Execute(INodeStore nodeStore, IReadOnlyCollection<object> parameters, out object result)
        {
            result = true;
            return true;
        }
    }
}
