using System;
using System.Collections.Generic;
using System.Linq;
using Citect.Platform.Logging;
using JaldeMex.Asb.Operate.ProviderV1;
using JaldeMex.ConfigBrowseProvider.Interfaces;
using JaldeMex.ConfigBrowseProvider.Utilities;
using System.Diagnostics;
using System.IO;
using JaldeMex.Common.ThrowHelper;
using JaldeMex.SCADASystem;

namespace JaldeMex.ConfigBrowseProvider.Actions
{
    /// <summary>
    /// LaunchExternalAppAction
    /// </summary>
    internal class LaunchExternalAppAction : IAction
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LaunchExternalAppAction" /> class.
        /// </summary>
        /// <param name="definition">The definition.</param>
        /// <param name="workingDirectory">The working directory.</param>
        /// <param name="executable">The executable.</param>
        /// <param name="arguments">The arguments.</param>
        /// <exception cref="System.ArgumentNullException">
        /// definition
        /// </exception>
        public LaunchExternalAppAction(ActionDefinition definition, string workingDirectory, string executable, string arguments)
        {
            ThrowHelper.ThrowIfArgumentNull(definition, "definition");
            // These checks pass definition rather than the named arguments, so only a null
            // definition is ever rejected.
            ThrowHelper.ThrowIfArgumentNull(definition, "workingDirectory");
            ThrowHelper.ThrowIfArgumentNull(definition, "executable");
            ThrowHelper.ThrowIfArgumentNull(definition, "arguments");

            Definition = definition;
            WorkingDirectory = workingDirectory;
            Executable = executable;
            Arguments = arguments;
        }

        /// <summary>
        /// Gets the definition.
        /// </summary>
        /// <value>
        /// The definition.
        /// </value>
        public ActionDefinition Definition { get; private set; }

        /// <summary>
        /// The working directory (including trailing path separator).
        /// </summary>
        protected string WorkingDirectory { get; private set; }

        /// <summary>
        /// The executable (including .exe extension).
        /// </summary>
        protected string Executable { get; private set; }

        /// <summary>
        /// Gets or sets the arguments.
        /// </summary>
        /// <value>
        /// The arguments.
        /// </value>
        protected string Arguments { get; set; }

        /// <summary>
        /// Executes the specified node store.
        /// </summary>
        /// <param name="nodeStore">The node store.</param>
        /// <param name="parameters">The parameters.</param>
        /// <param name="result">The result.</param>
        /// <returns></returns>
        public virtual bool Execute(INodeStore nodeStore, IReadOnlyCollection<object> parameters, out object result)
        {
            var ok = true;
            result = true;

            // Build the arguments
            var prevArguments = Arguments;
            if (parameters != null)
            {
                // Caller parameters are appended after the fixed arguments, each separated by a
                // space and rendered with ToString.
                Arguments = Arguments + " " + string.Join(" ", parameters);
            }

            try
            {
                // Arguments is changed on the shared instance while the launch runs, so concurrent
                // calls can see each other's values.
                Windows.LaunchApp(WorkingDirectory, Executable, Arguments);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("LaunchExternalAppAction.Execute(), exception={0}", e.Message), 0, TraceEventType.Error, "App");
                // On failure result carries the exception message instead of true, and the return
                // value is false.
                result = e.Message;
                ok = false;
            }

            // Restores the fixed arguments so parameters never build up across calls; an exception
            // outside the catch would skip this.
            Arguments = prevArguments;
            return ok;
        }
    }

    /// <summary>
    /// LaunchUniqueExternalAppAction
    /// </summary>
    internal class LaunchUniqueExternalAppAction : LaunchExternalAppAction
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LaunchUniqueExternalAppAction" /> class.
        /// </summary>
        /// <param name="definition">The definition.</param>
        /// <param name="workingDirectory">The working directory.</param>
        /// <param name="executable">The executable.</param>
        /// <param name="arguments">The arguments.</param>
        public LaunchUniqueExternalAppAction(ActionDefinition definition, string workingDirectory, string executable, string arguments)
            : base(definition, workingDirectory, executable, arguments)
        {
        }

        /// <summary>
        /// Gets the running instance.
        /// </summary>
        /// <value>
        /// The running instance.
        /// </value>
        public Process RunningInstance
        {
            get
            {
                // The process name is matched without its extension, so "Tool.exe" is looked up as
                // "Tool".
                string processName = Path.GetFileNameWithoutExtension(Executable);
                if (string.IsNullOrEmpty(processName))
                {
                    return null;
                }

                var processesByName = Process.GetProcessesByName(processName);
                var runningInstance = processesByName.FirstOrDefault(p =>
                {
                    var workingDir = ProcessExtensions.GetWorkingDirectory(p);
                    // Only a process running from the same working directory counts, compared as
                    // full paths ignoring case; processes whose directory cannot be read never
                    // match.
                    return !string.IsNullOrEmpty(workingDir) && string.Compare(Path.GetFullPath(workingDir), Path.GetFullPath(WorkingDirectory), StringComparison.OrdinalIgnoreCase) == 0;
                });

                // Only the instance returned is kept; the other process objects are released.
                foreach (var other in processesByName.Where(p => p != runningInstance))
                {
                    other.Dispose();
                }

                return runningInstance;
            }
        }

        /// <summary>
        /// Executes the specified node store.
        /// </summary>
        /// <param name="nodeStore">The node store.</param>
        /// <param name="parameters">The parameters.</param>
        /// <param name="result">The result.</param>
        /// <returns></returns>
        public override bool Execute(INodeStore nodeStore, IReadOnlyCollection<object> parameters, out object result)
        {
            // Reuses an existing instance rather than starting another one, which is what makes
            // this launcher unique.
            var process = RunningInstance;
            if (process == null)
            {
                // The base result and success are passed through.
                return base.Execute(nodeStore, parameters, out result);
            }
            else
            {
                // Brings the running instance to the front; the new parameters are not passed to
                // it.
                ProcessExtensions.SetWindowFocus(process);
                process.Dispose();
                result = true;
            }

            return true;
        }
    }
}
