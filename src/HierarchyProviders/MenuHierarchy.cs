/*
 * Defines the menu browse hierarchy, in which a menus node lists MenuChild entries and each menu
 * node is a leaf.
 */
namespace JaldeMex.ConfigBrowseProvider.HierarchyProviders
{
    using Interfaces;
    using NodeProviders;
    using JaldeMex.ConfigBrowseProvider.ChildProviders;
    using System.Collections.Generic;
    using System;

    public class MenuHierarchy : BaseHierarchy
    {
        public MenuHierarchy()
        {
            // Maps a node type to its child providers plus an optional selector; null here means
            // no selector is registered.
            this.ChildProviders.Add(
               typeof(MenusNode),
               new Tuple<List<IChildProvider>, ChildSelector>(new List<IChildProvider> { new MenuChild() }, null));

            // NoChild makes menu nodes terminal.
            this.ChildProviders.Add(
               typeof(MenuNode),
               new Tuple<List<IChildProvider>, ChildSelector>(new List<IChildProvider> { new NoChild() }, null));
        }
    }
}
