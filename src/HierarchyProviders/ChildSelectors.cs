/*
 * Defines ChildSelector delegates that decide whether a candidate entity belongs under a given
 * parent node of a browse hierarchy. Each one reads a property of the candidate through dynamic
 * binding (Cluster, NetAddr, Server or Computer) and compares it with the parent's Name, ignoring
 * case. A missing property is treated as an empty string, so such entities fall under the parent
 * with an empty name. The cluster and network address selectors also branch on the parent's
 * ContextualNodes: a null list means the client side, one node accepts everything, and with more
 * nodes the empty-named parent collects entities claimed by no other node.
 */
using Citect.Platform.Logging;
using JaldeMex.CitectIDE.Asb.Web.CommonV1;
using JaldeMex.ConfigBrowseProvider.Interfaces;
using JaldeMex.ConfigBrowseProvider.NodeProviders;
using JaldeMex.ConfigBrowseProvider.Utilities;
using JaldeMex.SCADASystem;
using System;
using System.Dynamic;
using System.Linq;

namespace JaldeMex.ConfigBrowseProvider.HierarchyProviders
{
    internal static class ChildSelectors
    {
        #region Child selectors.

        internal static ChildSelector ClusterNodeChildSelector = new ChildSelector((candidateChild, clusterNodeParent) => 
            {
                var clusterNodeContextualNodes = clusterNodeParent.ContextualNodes;

                if (clusterNodeContextualNodes == null)
                {
                    // Checking the member names first avoids a binder failure on entities without
                    // a Cluster member; the cast assumes every candidate is a DynamicObject.
                    var isClusteredEntity = ((DynamicObject)candidateChild).GetDynamicMemberNames().Contains("Cluster", StringComparer.OrdinalIgnoreCase);
                    var candidateClusterName = !isClusteredEntity ? string.Empty : (string)((dynamic)candidateChild).Cluster;
                    return 0 == string.Compare(candidateClusterName, clusterNodeParent.Name, StringComparison.OrdinalIgnoreCase);
                }
                else
                {
                    var isClusteredEntity = ((DynamicObject)candidateChild).GetDynamicMemberNames().Contains("Cluster", StringComparer.OrdinalIgnoreCase);
                    var candidateClusterName = !isClusteredEntity ? string.Empty : (string)((dynamic)candidateChild).Cluster;
                    if (clusterNodeContextualNodes.Count == 1)
                    {
                        // With a single contextual node there is nothing to partition, so every
                        // candidate is accepted.
                        return true;
                    }
                    else if (clusterNodeContextualNodes.Count == 2)
                    {
                        // A named parent also takes unclustered entities whose definition ref
                        // starts with ALMSRV, SCANNER, REPSRV or TRNSRV; e.g. cluster "" with ref
                        // "AlmSrv1" upper-cases to "ALMSRV1" and is accepted.
                        if (clusterNodeParent.Name != string.Empty && ((candidateClusterName == string.Empty && (((IEntity)candidateChild).EntityDefinitionRef.ToUpperInvariant().StartsWith("ALMSRV") || ((IEntity)candidateChild).EntityDefinitionRef.ToUpperInvariant().StartsWith("SCANNER") || ((IEntity)candidateChild).EntityDefinitionRef.ToUpperInvariant().StartsWith("REPSRV") || ((IEntity)candidateChild).EntityDefinitionRef.ToUpperInvariant().StartsWith("TRNSRV"))) || 0 == string.Compare(candidateClusterName, clusterNodeParent.Name, StringComparison.OrdinalIgnoreCase)))
                        {
                            return true;
                        }
                        else if (clusterNodeParent.Name == string.Empty)
                        {
                            // The empty-named parent takes entities whose cluster differs from the
                            // first contextual node's name, plus EWSSRV and OPCSRV definitions
                            // regardless of cluster.
                            if (candidateClusterName != string.Empty && 0 != string.Compare(clusterNodeContextualNodes[0].Name, candidateClusterName, StringComparison.OrdinalIgnoreCase))
                            {
                                return true;
                            }

                            return ((IEntity)candidateChild).EntityDefinitionRef.ToUpperInvariant().StartsWith("EWSSRV") || ((IEntity)candidateChild).EntityDefinitionRef.ToUpperInvariant().StartsWith("OPCSRV");
                        }
                        else
                        {
                            return 0 == string.Compare(candidateClusterName, clusterNodeParent.Name, StringComparison.OrdinalIgnoreCase);
                        }
                    }

                    // With three or more nodes, e.g. "A", "B", "" and cluster "C", "C" matches no
                    // node, so the entity lands under the empty-named parent.
                    if (clusterNodeParent.Name == string.Empty && candidateClusterName != string.Empty && clusterNodeContextualNodes.All(contextualNode => string.Compare(contextualNode.Name, candidateClusterName, StringComparison.OrdinalIgnoreCase) != 0))
                    {
                        return true;
                    }

                    // Otherwise an exact case-insensitive match is needed, so unclustered entities
                    // match only an empty-named parent.
                    return 0 == string.Compare(candidateClusterName, clusterNodeParent.Name, StringComparison.OrdinalIgnoreCase);
                }
            });

        internal static ChildSelector NetworkAddressNodeChildSelector = new ChildSelector((candidateChild, networkAddressNodeParent) =>
        {
            string networkAddressesAsString;
            try
            {
                // An entity without a NetAddr member raises RuntimeBinderException, caught below
                // and treated as having no addresses.
                networkAddressesAsString = (string)((dynamic)candidateChild).NetAddr;
            }
            catch (Microsoft.CSharp.RuntimeBinder.RuntimeBinderException)
            {
                networkAddressesAsString = string.Empty;
            }
            var networkAddresses = networkAddressesAsString.GetTrimmedStringHashSetByToken(",");
            var networkAddressNodeContextualNodes = networkAddressNodeParent.ContextualNodes;

            // Client side.
            if (networkAddressNodeContextualNodes == null)
            {
                // On the client side an entity with no addresses belongs only to a parent whose
                // name is null or empty.
                return networkAddresses.Contains(networkAddressNodeParent.Name, StringComparer.OrdinalIgnoreCase) || (!networkAddresses.Any() && string.IsNullOrEmpty(networkAddressNodeParent.Name));
            }

            // Server side.
            if (networkAddressNodeContextualNodes.Count == 1)
            {
                return true;
            }
            else if (networkAddressNodeContextualNodes.Count == 2)
            {
                if (networkAddressNodeParent.Name != string.Empty)
                {
                    // Two nodes, named parent: entities with an empty NetAddr are accepted along
                    // with those listing the parent's name.
                    return networkAddressesAsString == string.Empty || networkAddresses.Contains(networkAddressNodeParent.Name, StringComparer.OrdinalIgnoreCase);
                }
                else
                {
                    // The empty-named parent keeps only entities that have addresses, none of them
                    // being the first contextual node's name.
                    if (networkAddressesAsString != string.Empty && !(networkAddresses.Contains(networkAddressNodeContextualNodes[0].Name, StringComparer.OrdinalIgnoreCase)))
                    {
                        return true;
                    }

                    return false;
                }
            }

            // This tests the raw NetAddr string, not the set, so only an exactly empty value
            // reaches this branch.
            if (networkAddressesAsString == string.Empty && networkAddressNodeParent.Name == string.Empty)
            {
                return true;
            }

            if (networkAddressNodeParent.Name == string.Empty && networkAddressesAsString != string.Empty)
            {
                // Addresses that match no contextual node place the entity under the empty-named
                // parent.
                if (networkAddressNodeContextualNodes.All(contextualNode => !networkAddresses.Contains(contextualNode.Name, StringComparer.OrdinalIgnoreCase)))
                {
                    return true;
                }
            }

            return networkAddresses.Contains(networkAddressNodeParent.Name, StringComparer.OrdinalIgnoreCase);
        });

        internal static ChildSelector ServerNodeChildSelector = new ChildSelector((candidateChild, serverNodeParent) =>
        {
            string serverName;
            try
            {
                // A missing Server member yields an empty name; a null value compares below the
                // empty string, so it matches no parent.
                serverName = (string)((dynamic)candidateChild).Server;
            }
            catch (Microsoft.CSharp.RuntimeBinder.RuntimeBinderException)
            {
                serverName = string.Empty;
            }
            return 0 == string.Compare(serverName, serverNodeParent.Name, StringComparison.OrdinalIgnoreCase);
        });

        internal static ChildSelector ComputerNodeChildSelector = new ChildSelector((candidateChild, computerNodeParent) => 
        {
            string computerName;
            try
            {
                // Same rule as Server: a missing Computer member becomes empty and matches only an
                // empty-named parent.
                computerName = (string)((dynamic)candidateChild).Computer;
            }
            catch(Microsoft.CSharp.RuntimeBinder.RuntimeBinderException)
            {
                computerName = string.Empty;
            }
            return 0 == string.Compare(computerName, computerNodeParent.Name, StringComparison.OrdinalIgnoreCase);
        });
        #endregion
    }
}
