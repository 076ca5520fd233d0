// The host example: opens the plug-in's connections as the configuration IDE does, runs one
// action when asked, then prints what the plug-in offers.
// Usage: ConfigHost INI [ACTION [ARG...]]
//   ARG: project:NAME (that project's record), int:N, short:N, device: (a new device browse
//   record), computer:PROJECT:NAME (a bulk update adding that computer); anything else is text.
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex;
using JaldeMex.Asb.Core;
using JaldeMex.Asb.Operate.ProviderV1;
using JaldeMex.CitectIDE.Asb.Browse.ProviderV1;
using JaldeMex.CitectIDE.Asb.Web.CommonV1;
using JaldeMex.ConfigBrowseProvider;
using JaldeMex.SCADASystem;
using Newtonsoft.Json;

namespace ConfigHost
{
    internal static class Program
    {
        /// <summary>
        /// Returns 2 without an ini path; otherwise 0, unless a call throws.
        /// </summary>
        private static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("Usage: ConfigHost INI [ACTION [ARG...]]");
                return 2;
            }

            var factory = new ConfigProviderFactory(args[0]);
            // The Operate connection is opened and initialised with a zero window handle before
            // the browse connection is opened. The status of this call is not read, and the
            // requested action overwrites it.
            var operate = ((IRepositoryConnectionFactory<IOperateProvider>)factory).OpenConnection();
            OperationStatus status;
            operate.ExecuteAction("ConfigBrowseProvider.Initialize", new object[] { IntPtr.Zero }, out status);
            var browse = ((IRepositoryConnectionFactory<IBrowseProvider>)factory).OpenConnection();

            // Single throws unless exactly one hierarchy is named "Projects". All descendants are
            // asked for, and its children are the projects that ToParameter looks up by name.
            var projects = browse.GetNode(browse.GetHierarchies().Single(h => h.Name == "Projects").RootNode.Id, false, true);
            if (args.Length > 1)
            {
                // Arguments after the action name become its parameters in order, so "int:5
                // short:3" gives an int 5 and a short 3.
                var parameters = args.Skip(2).Select(arg => ToParameter(arg, projects)).ToArray();
                // state tells whether the action was found and took the parameters, and status
                // holds its success and result.
                var state = operate.ExecuteAction(args[1], parameters, out status);
                Console.WriteLine("{0}: {1}, success: {2}, result: {3}", args[1], state, status.Success, status.Result);
            }

            foreach (var hierarchy in browse.GetHierarchies())
            {
                Console.WriteLine("Hierarchy " + hierarchy.Name);
                PrintChildren(browse, hierarchy.RootNode.Id, "  ");
            }

            foreach (var definition in browse.GetEntityDefinitions())
            {
                Console.WriteLine("Entity definition " + definition.Name);
                // A null filter asks for every entity of the type, and each entity is printed as
                // JSON.
                foreach (var entity in browse.GetEntities(definition.Name, null))
                {
                    Console.WriteLine("  " + JsonConvert.SerializeObject(entity));
                }
            }

            Console.WriteLine("Actions: " + string.Join(", ", operate.GetActionDefinitions().Select(d => d.Id)));
            return 0;
        }

        private static object ToParameter(string arg, Node projects)
        {
            // The string is split at the first colon only, so "computer:Demo:PC1" gives the kind
            // "computer" and the value "Demo:PC1". Without a colon the value is null.
            var kind = arg.Split(new[] { ':' }, 2);
            var value = kind.Length > 1 ? kind[1] : null;
            switch (kind[0])
            {
                case "project":
                    // The first project with that exact name, or null when none matches.
                    return projects.Children.Where(p => p.Name == value).Select(p => p.DynamicEntity).FirstOrDefault();
                case "int":
                    // int and short need a number after the colon, since Parse throws on null or
                    // on text that is not a number.
                    return int.Parse(value);
                case "short":
                    return short.Parse(value);
                case "device":
                    return new IODeviceBrowseRec();
                case "computer":
                    // "Demo:PC1" gives project Demo and a computer record named PC1. A value
                    // without a second colon throws IndexOutOfRangeException.
                    var names = value.Split(':');
                    return new BulkUpdate
                    {
                        ProjectName = names[0],
                        RepositoryRef = "computer",
                        Records = new[] { new Dictionary<string, string> { { "Name", names[1] } } }
                    };
                default:
                    // The whole argument is passed on unchanged, so "abc:def" stays "abc:def".
                    return arg;
            }
        }

        /// <summary>
        /// Each level is fetched without descendants and the method recurses into each child, so
        /// the indent grows by two spaces per level.
        /// </summary>
        private static void PrintChildren(IBrowseProvider browse, ulong id, string indent)
        {
            foreach (var child in browse.GetNode(id, false, false).Children)
            {
                Console.WriteLine("{0}{1} ({2})", indent, child.Name, child.EntityType);
                PrintChildren(browse, child.Id, indent + "  ");
            }
        }
    }
}
