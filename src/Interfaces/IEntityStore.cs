/*
 * Lists entity definitions and uses the Try pattern to look up the store for an entity type by
 * name.
 */
using System.Collections.Generic;

using JaldeMex.CitectIDE.Asb.Web.CommonV1;

namespace JaldeMex.ConfigBrowseProvider.Interfaces
{
	public interface IEntityStore
	{
		IReadOnlyCollection<EntityDefinition> GetDefinitions();

		bool TryGetEntityTypeStore(string entityTypeName, out IEntityTypeStore entityTypeStore);
	}
}
