namespace JaldeMex.ConfigBrowseProvider.Interfaces
{
	/// <summary>
	/// IEntity interface, implement this to extends a class be an entity
	/// </summary>
	public interface IEntityProvider
	{
		/// <summary>
		/// Get the cached entity, or retrieve if not already
		/// </summary>
		/// <returns></returns>
		object GetEntity();

		/// <summary>
		/// Inicates whethere the cached entity is out of date.
		/// </summary>
		/// <returns></returns>
		bool IsEntityDirty { get; set; }
	}
}
