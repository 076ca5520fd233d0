using System.Linq;
using JaldeMex.CitectIDE.Asb.Web.CommonV1;

namespace JaldeMex.ConfigBrowseProvider.Utilities
{
    /// <summary>
    /// Copies of hierarchies and nodes handed to the host, so it never holds the stored nodes.
    /// </summary>
    public static class NodeExtensions
    {
        public static Hierarchy CopyWithoutChildren(this Hierarchy hierarchy)
        {
            return new Hierarchy
            {
                Name = hierarchy.Name,
                Namespace = hierarchy.Namespace,
                RootNode = hierarchy.RootNode.CopyWithoutChildren()
            };
        }

        /// <summary>
        /// A copy whose children are copies without children; null for null.
        /// </summary>
        public static Node CopyWithDirectChildren(this Node node)
        {
            if (node == null)
            {
                return null;
            }

            var copy = node.CopyWithoutChildren();
            copy.Children = node.Children.Select(CopyWithoutChildren).ToList();
            return copy;
        }

        private static Node CopyWithoutChildren(this Node node)
        {
            return new Node
            {
                Id = node.Id,
                Name = node.Name,
                Entity = node.Entity,
                EntityType = node.EntityType,
                DynamicEntity = node.DynamicEntity
            };
        }
    }
}
