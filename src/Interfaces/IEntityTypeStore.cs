using System.Collections.Generic;

using JaldeMex.CitectIDE.Asb.Web.CommonV1;

namespace JaldeMex.ConfigBrowseProvider.Interfaces
{
	/// <summary>
	/// Defines the behaviours associated with a storage type
	/// </summary>
	public interface IEntityTypeStore
	{
		/// <summary>
		/// Describes the entity type this store handles.
		/// </summary>
		EntityDefinition Definition { get; }

		/// <summary>
		/// Returns a list of the enties for a project
		/// </summary>
		/// <param name="projectPaths"></param>
		/// <returns>collection of entities</returns>
		IEnumerable<object> GetEntities(IEnumerable<string> projectPaths);

		/// <summary>
		/// Stores the item and returns its new id.
		/// </summary>
		string Add(object item);

		/// <summary>
		/// Reads an entity by the id that Add returned.
		/// </summary>
		object Read(string id);

		/// <summary>
		/// Returns false when the item could not be updated.
		/// </summary>
		bool Update(string id, object item);

		bool Delete(string id);
	}
}
