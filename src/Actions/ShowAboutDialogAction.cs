using System;
using System.Collections.Generic;

using JaldeMex.Asb.Operate.ProviderV1;
using JaldeMex.ConfigBrowseProvider.Interfaces;

namespace JaldeMex.ConfigBrowseProvider.Actions
{
	/// <summary>
	/// Implementes the show About Dialog
	/// </summary>
	class ShowAboutDialogAction : IAction
	{
		#region Public Fields

		/// <summary>
		/// the action definition for show about dialog
		/// </summary>
		private static readonly ActionDefinition ActionDefinition = new ActionDefinition
		{
			Id = "Config.ShowAboutDialog",
			Name = String.Empty,
			Description = String.Empty,
			Parameters = new ActionParameterDefinition[] { },
		};

		/// <summary>
		/// Definition of the action that displays the about dialo
		/// </summary>
		public ActionDefinition Definition { get { return ActionDefinition; } }

		#endregion

		#region Public Override Methods

		/// <summary>
		/// Implement the about menu
		/// </summary>
		/// <param name="nodeStore">store that provides the explorer</param>
		/// <param name="parameters">parameters from Action Properties</param>
		/// <param name="result">Display any result</param>
		/// <returns></returns>
		public bool Execute( INodeStore nodeStore, IReadOnlyCollection<object> parameters, out object result )
		{
			// Throws if nodeStore or its Explorer is null; no parameters are read.
			nodeStore.Explorer.ShowAboutDialog();

			// Always reports success with result true, since the dialog call returns nothing to
			// check.
			result = true;
			return true;
		}
		#endregion
    }
}
