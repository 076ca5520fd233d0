/*
 * Maps each node type to the child providers used to expand it and an optional child selector,
 * filled by the subclass constructors. GetChildProvider returns a new array in list order, and
 * both lookups throw KeyNotFoundException for a type that was never registered.
 */
using System;
using System.Collections.Generic;
using JaldeMex.CitectIDE.Asb.Web.CommonV1;
using JaldeMex.ConfigBrowseProvider.Interfaces;

namespace JaldeMex.ConfigBrowseProvider.HierarchyProviders
{
    public abstract class BaseHierarchy : IHierarchyProvider
    {
        public Hierarchy Hierarchy { get; set; }

        protected Dictionary<Type, Tuple<List<IChildProvider>, ChildSelector>> ChildProviders =
                new Dictionary<Type, Tuple<List<IChildProvider>, ChildSelector>>();

        public IChildProvider[] GetChildProvider(Type type)
        {
            return this.ChildProviders[type].Item1.ToArray();
        }

        public ChildSelector ParentChildRelationship(Type type)
        {
            return this.ChildProviders[type].Item2;
        }
    }
}
