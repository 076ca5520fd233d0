using System;

namespace JaldeMex.ConfigBrowseProvider.Interfaces
{
	/// <summary>
	/// interface for timestamping an etnity, useful for inidicating to the provider code that the nodes need to refreshed
	/// </summary>
	public interface ITimestampedEntity : JaldeMex.Asb.Core.IEntity
	{
		/// <summary>
		/// date and time the action was last performed
		/// </summary>
		DateTimeOffset LastModified { get; set; }
	}
}
