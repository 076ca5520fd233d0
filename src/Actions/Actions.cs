/*
 * Defines the commands the browse provider can run; each class implements IAction with a
 * Definition (an action Id plus declared parameters) and an Execute that reports through an out
 * result and a bool return. Each project command expects its first parameter to be an IEntity and
 * takes the project name from that entity's PROJECTNAME field before calling nodeStore.Explorer or
 * nodeStore.ScadaSystem. InitializeAction keeps a static flag shared by all instances, so only the
 * first call in the process does its work. The two classes with static definitions return one
 * shared object, while the others build a new definition on each get.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using JaldeMex.Asb.Operate.ProviderV1;
using JaldeMex.ConfigBrowseProvider.Interfaces;
using JaldeMex.ConfigBrowseProvider.NodeProviders;
using JaldeMex.SCADASystem;

namespace JaldeMex.ConfigBrowseProvider.Actions
{
	class ShowProjectProperties : IAction
	{
		public ActionDefinition Definition
		{
			get
			{
				return new ActionDefinition
				{
					Id = "Project.ShowProjectProperties",
					Parameters = new[] {new ActionParameterDefinition {Name = "ActiveProject"}}
				};
			}
		}

		public bool Execute(INodeStore nodeStore, IReadOnlyCollection<object> parameters, out object result)
		{
			// The first parameter must be an IEntity; an empty collection makes ElementAt throw,
			// and a PROJECTNAME field with a null Value makes ToString throw.
			var entity = (IEntity)parameters.ElementAt(0);

			nodeStore.Explorer.ShowProjectProperties(entity["PROJECTNAME"].Value.ToString());

			result = true;

			return true;
		}
	}

	class PrepareWebDeploymentAction : IAction
	{
		public ActionDefinition Definition
		{
			get
			{
				return new ActionDefinition
				{
					Id = "Project.WebDeploymentPreparation",
					Parameters = new List<ActionParameterDefinition> {new ActionParameterDefinition {Name = "ActiveProject"}}
				};
			}
		}

		public bool Execute(INodeStore nodeStore, IReadOnlyCollection<object> parameters, out object result)
		{
			var entity = (IEntity)parameters.ElementAt(0);

			// Only Win32Exception is turned into a false result and return; any other exception
			// from WebDeployment reaches the caller.
			try
			{
				result = nodeStore.Explorer.WebDeployment(entity["PROJECTNAME"].Value.ToString());
			}
			catch (Win32Exception)
			{
				result = false;
				return false;
			}	

			// The explorer's return becomes both the out value and the return value, so it must be
			// a boxed bool for this cast to succeed.
			return (bool)result;
		}
	}

	class RemoveProjectAction : IAction
	{
		public ActionDefinition Definition
		{
			get
			{
				return new ActionDefinition
				{
					Id = "Project.RemoveProject",
					Parameters = new[] {new ActionParameterDefinition {Name = "ActiveProject"}}
				};
			}
		}

		public bool Execute(INodeStore nodeStore, IReadOnlyCollection<object> parameters, out object result)
		{
			var entity = (IEntity)parameters.ElementAt(0);

			// The project is removed only when RequestRemoveProject returns true; the name is read
			// again from the same entity for the removal call.
			if (nodeStore.Explorer.RequestRemoveProject(entity["PROJECTNAME"].Value.ToString()))
			{
				var error = nodeStore.ScadaSystem.RemoveProject(entity["PROJECTNAME"].Value.ToString());

				// Refresh runs after every removal attempt, whatever the error code, so the tree
				// reflects the repository even when removal fails.
				nodeStore.Explorer.Refresh();

				result = error.Message;
				// The out result carries the error message, but the action counts as successful
				// only for ErrorCode.NoError.
				return error.ErrorCode == ErrorCode.NoError;
			}

			// A declined request is not an error: the result is an empty string and the return is
			// true.
			result = "";

			return true;
		}
	}

	class RemoveProjectLinkAction : IAction
	{
		public ActionDefinition Definition
		{
			get
			{
				return new ActionDefinition
				{
					Id = "Project.RemoveProjectLink",
					Parameters = new[] {new ActionParameterDefinition {Name = "ActiveProject"}}
				};
			}
		}

		public bool Execute(INodeStore nodeStore, IReadOnlyCollection<object> parameters, out object result)
		{
			var entity = (IEntity)parameters.ElementAt(0);

			result = nodeStore.Explorer.RemoveProjectLink(
				entity["PROJECTNAME"].Value.ToString());

			return (bool)result;
		}
	}

	public class InitializeAction : IAction
	{
		private static readonly ActionDefinition ActionDefinition = new ActionDefinition
		{
			Id = "ConfigBrowseProvider.Initialize",
			Group = string.Empty,
			Order = 10,
			Name = "Initialize",
			Description = "Initializes the ConfigBrowseProvider",
			Parameters =
				new[]
				{
					new ActionParameterDefinition
					{
						Name = "WindowHandle"
					}
				}
		};

		/// <summary>
		/// Static, so one flag covers every InitializeAction instance for the life of the process.
		/// </summary>
		private static bool isInitialized;

		public ActionDefinition Definition
		{
			get { return ActionDefinition; }
		}

		public bool Execute(INodeStore nodeStore, IReadOnlyCollection<object> parameters, out object result)
		{
			result = false;
			if (isInitialized)
			{
				return false;
			}

			// The flag is set before the cast and the store call, so if either throws, later calls
			// still return false without retrying.
			isInitialized = true;

			// The first parameter must be a boxed IntPtr; its decimal string goes into a process
			// environment variable before the store is initialized with the same handle, and
			// nodeStore must be a ConfigNodeStore or the cast throws.
			var windowHandle = (IntPtr) parameters.First();

			//Environment variable to set the parent window handle.
			Environment.SetEnvironmentVariable("CITECTPARENTHWND", windowHandle.ToString());

			((ConfigNodeStore) nodeStore).Initialize(windowHandle);
			
			result = true;
			return true;
		}
	}

    class RunCitect32Action : IAction
	{
		public ActionDefinition Definition
		{
			get
			{
				return new ActionDefinition
				{
					Id = "Config.Run",
					Parameters = new ActionParameterDefinition[] { }
				};
			}
		}

		public bool Execute(INodeStore nodeStore, IReadOnlyCollection<object> parameters, out object result)
		{
			nodeStore.Explorer.RunProject();

			result = true;

			return true;
		}
	}

	public class SetActiveProjectAction : IAction
	{
		private static readonly ActionDefinition actionDefinition = new ActionDefinition
		{
			Id = "Project.SetActive",
			Group = string.Empty,
			Order = 10,

			Parameters =
				new[]
				{
					new ActionParameterDefinition
					{
						Name = "ProjectName"
					}
				}
		};

		public ActionDefinition Definition
		{
			get { return actionDefinition; }
		}

		public bool Execute(INodeStore nodeStore, IReadOnlyCollection<object> parameters, out object result)
		{
			// Although the declared parameter is named ProjectName, the value is cast to IEntity
			// and the name comes from its PROJECTNAME field.
			var entity = (IEntity) parameters.ElementAt(0);

			var projectName = entity["PROJECTNAME"].Value.ToString();

			result = nodeStore.Explorer.SetActiveProject(projectName);

			return (bool)result;
		}
	}

    internal class ExportTagsAction : IAction
    {
        public ActionDefinition Definition
        {
            get
            {
                return new ActionDefinition
                {
                    Id = "Config.ExportTags"
                };
            }
        }

        public bool Execute(INodeStore nodeStore, IReadOnlyCollection<object> parameters, out object result)
        {
            nodeStore.Explorer.ExportTags();

            result = true;

            return true;
        }
    }

    internal class ImportTagsAction : IAction
    {
        public ActionDefinition Definition
        {
            get
            {
                return new ActionDefinition
                {
                    Id = "Config.ImportTags",
                    Parameters = new ActionParameterDefinition[] { }
                };
            }
        }

        public bool Execute(INodeStore nodeStore, IReadOnlyCollection<object> parameters, out object result)
        {
            nodeStore.Explorer.ImportTags();

            result = true;

            return true;
        }
    }

    internal class RefreshLinkedTagsAction : IAction
    {
        public ActionDefinition Definition
        {
            get
            {
                return new ActionDefinition
                {
                    Id = "Config.RefreshTags",
                    Parameters = new ActionParameterDefinition[] { }
                };
            }
        }

        public bool Execute(INodeStore nodeStore, IReadOnlyCollection<object> parameters, out object result)
        {
            nodeStore.Explorer.RefreshLinkedTags();

            result = true;

            return true;
        }
    }
}
