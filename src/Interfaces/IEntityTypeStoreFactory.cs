using System.Collections.Generic;

namespace JaldeMex.ConfigBrowseProvider.Interfaces
{
	/// <summary>
	/// class that defines the creation functionality for storage subsystem
	/// </summary>
	public interface IEntityTypeStoreFactory
	{
		/// <summary>
		/// returns all the available storage types
		/// </summary>
		/// <returns></returns>
		IEnumerable<IEntityTypeStore> CreateEntityTypeStores();
	}
}
