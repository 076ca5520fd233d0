/*
 * Action classes that start external tools and editor wizards. Each one pairs an ActionDefinition
 * (an Id plus ordered, named parameters) with an Execute that takes the node store and positional
 * parameters, sets result and returns success. The wizard actions forward to the node store's
 * Explorer or Editor and always report true. The configurator action only supplies a folder and an
 * executable to its base class.
 */
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Asb.Operate.ProviderV1;
using JaldeMex.Common.AssemblyResolver;
using JaldeMex.Common.IniFile;
using JaldeMex.ConfigBrowseProvider.Interfaces;
using JaldeMex.SCADASystem;

namespace JaldeMex.ConfigBrowseProvider.Actions
{
    internal class LaunchConfiguratorAction : LaunchUniqueExternalAppAction
    {
        /// <summary>
        /// Passes a fixed executable under the 32-bit Program Files tree with null arguments;
        /// starting the process is left to the base class.
        /// </summary>
        public LaunchConfiguratorAction(ActionDefinition definition)
            : base(definition, AssemblyResolver.ProgramFilesX86 + @"\Common Files\ArchestrA", "Configurator.exe", null)
        {
        }
    }

    internal class LaunchSetupWizardAction : IAction
    {
        public LaunchSetupWizardAction(string actionMenuLocation)
        {
            // The Id is built from the caller's menu location, so a location of "Config" gives
            // "Config.ComputerSetupWizard".
            Definition = new ActionDefinition
            {
                Parameters = new ActionParameterDefinition[0],
                Id = string.Format("{0}.ComputerSetupWizard", actionMenuLocation)
            };
        }

        public ActionDefinition Definition { get; set; }
        public bool Execute(INodeStore nodeStore, IReadOnlyCollection<object> parameters, out object result)
        {
            nodeStore.Explorer.LaunchSetupWizard();
            result = true;
            return true;
        }
    }

    internal class NewDeviceAction : IAction
    {
        public ActionDefinition Definition
        {
            get
            {
                // A new definition is built on every read; Execute reads its one parameter by
                // position.
                return new ActionDefinition
                {
                    Id = "Config.NewDevice",
                    Parameters = new[]
                    {
                        new ActionParameterDefinition {Name = "ActiveProject"},
                    }
                };
            }
        }

        public bool Execute(INodeStore nodeStore, IReadOnlyCollection<object> parameters, out object result)
        {
            // The first parameter must be an IEntity or null. A null project opens the device
            // wizard with an empty name and path instead of failing, and a project path such as
            // "Proj" is passed as "Proj" plus the directory separator.
            var project = (IEntity)parameters.ElementAt(0);

            if (project != null)
            {
                nodeStore.Editor.DeviceWizard(project["PROJECTNAME"].Value.ToString(), project["Path"].Value.ToString()+System.IO.Path.DirectorySeparatorChar );
                result = true;
            }
            else
            {
                nodeStore.Editor.DeviceWizard(string.Empty, string.Empty);
                result = true;
            }
            return true;
        }
    }

    internal class LaunchProfileWizardAction : IAction
    {
        /// <summary>
        /// One definition is shared by all instances, unlike NewDeviceAction, which builds a new
        /// one on each read.
        /// </summary>
        private static readonly ActionDefinition ActionDefinition = new ActionDefinition
        {
            Parameters = new ActionParameterDefinition[0],
            Id = "Config.ProfileWizard"
        };

        public ActionDefinition Definition { get { return ActionDefinition; } }

        public bool Execute(INodeStore nodeStore, IReadOnlyCollection<object> parameters, out object result)
        {
            nodeStore.Explorer.LaunchProfileWizard();
            result = true;
            return true;
        }
    }
}
