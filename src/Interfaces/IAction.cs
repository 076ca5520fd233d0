using System.Collections.Generic;

using JaldeMex.Asb.Operate.ProviderV1;

namespace JaldeMex.ConfigBrowseProvider.Interfaces
{
	/// <summary>
	/// Interface that defines an action
	/// </summary>
	public interface IAction
	{
		#region Methods

		/// <summary>
		/// Executes an action
		/// </summary>
		/// <param name="nodeStore">Store holding the provider information the action works with</param>
		/// <param name="parameters">An array action parameters in the order defined by their parent Action definition</param>
		/// <param name="result">Contains the action output data, if any</param>
		/// <returns>True if the script action executed successfully. False if the script action executed with errors.</returns>
		bool Execute(INodeStore nodeStore, IReadOnlyCollection<object> parameters, out object result);


		/// <summary>
		/// Definition of the action type
		/// </summary>
		ActionDefinition Definition { get; }
		#endregion
	}
}
