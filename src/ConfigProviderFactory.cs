/*
 * Builds the factory that hands out browse and operate providers for the configuration
 * environment, all backed by one ini file, node store, entity store and request queue. The
 * constructor resolves the ini path, creates the shared stores and worker queue, and then
 * assembles a fixed array of actions. Some of these actions launch external executables, with
 * arguments built from the ini path and with install locations read from the registry. Each
 * OpenConnection call returns a new provider that reuses this shared state, and the finalizer
 * disposes the queue and node store.
 */
namespace JaldeMex.ConfigBrowseProvider
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;
    using CitectIDE.Asb.Browse.ProviderV1;
    using Asb.Operate.ProviderV1;
    using Common.CitectRegistry;
    using Common.FileWatcher;
    using Common.IniFile;
    using Common.RequestQueue;
    using Interfaces;
    using Microsoft.Win32;
    using JaldeMex.SCADASystem;
    using Utilities;
    using Actions;

    /// <summary>
    /// Implements the connection factory interface twice, so one instance serves as the source of
    /// both browse and operate providers.
    /// </summary>
    public class ConfigProviderFactory : Asb.Core.IRepositoryConnectionFactory<IBrowseProvider>, Asb.Core.IRepositoryConnectionFactory<IOperateProvider>
    {
        /// <summary>
        /// Created once in the constructor as a ConfigNodeStore; the finalizer relies on that
        /// concrete type when it casts to dispose it.
        /// </summary>
        private readonly INodeStore nodeStore;
        private readonly IEntityStore entityStore;
        /// <summary>
        /// The parsed ini file shared by the node store, many launch actions and the folder
        /// lookups, so every consumer sees the same configuration.
        /// </summary>
        private readonly IIniFile iniFile;
        /// <summary>
        /// Built once as an array in the constructor and handed unchanged to every operate
        /// provider.
        /// </summary>
        private readonly IReadOnlyCollection<IAction> actions;
        /// <summary>
        /// One queue for the factory's lifetime, passed to every browse and operate provider it
        /// creates.
        /// </summary>
        private readonly RequestQueue requestQueue;
        /// <summary>
        /// Passed into the node store's file watcher factory so that file watching for this factory
        /// is kept in this one store.
        /// </summary>
        private readonly FolderWatcherStore folderWatcherStore;

        /// <summary>
        /// A null iniPath means the path is looked up in the registry; an explicit path skips that
        /// lookup.
        /// </summary>
        public ConfigProviderFactory(string iniPath = null)
        {
            if (iniPath == null)
            {
                // A CitectInstallationException from the registry lookup is swallowed, so iniPath
                // stays null and construction continues with a null path passed to CitectIniFile.
                try
                {
                    iniPath = CitectRegistry.GetIniPath("8.0");
                }
                catch (CitectInstallationException)
                {
                }
            }

            // Created before the stores so that it exists for the finalizer and for every provider
            // handed out later.
            this.requestQueue = new RequestQueue("ConfigProvider.WorkerThread");
            this.folderWatcherStore = new FolderWatcherStore();

            // The ini file is parsed once here, and its Path is used below to build the
            // command-line arguments, so those arguments reflect the path as resolved by
            // CitectIniFile.
            this.iniFile = new CitectIniFile(iniPath).IniFile;
            // The node store reads from the same ini instance and gets its file watchers through
            // the factory's folder watcher store.
            this.nodeStore = new ConfigNodeStore(this.iniFile, new FileWatcherFactory(this.folderWatcherStore));
            this.entityStore = new ConfigEntityStore();

            // Builds the "/I" switch followed by the quoted ini path, so a path p gives /I"p";
            // this form is reused by several launch actions below, with " -N" appended for the
            // runtime manager.
            var iniPathArgument = string.Format(CultureInfo.InvariantCulture, "/I\"{0}\"", this.iniFile.Path);
            // The quoted ini path alone is passed to the migration tool.
            var quotedIniPath = string.Format(CultureInfo.InvariantCulture, "\"{0}\"", this.iniFile.Path);

            string licenseServerUrl;
            TryGetLicenseServerUrl(out licenseServerUrl);

            // The result is ignored here as well; licenseManagerPath stays null if any registry
            // step fails, and it is passed to the launch action as it is.
            string licenseManagerPath;
            TryGetLicenseManagerPath(out licenseManagerPath);

            // Actions are grouped into several arrays and concatenated in a fixed order, starting
            // with the set-active-project action, then materialized once with ToArray so the same
            // instances are shared by every operate provider.
            this.actions = Enumerable.Repeat<IAction>(new SetActiveProjectAction(), 1)

                // Project Tree Actions
                .Concat(new IAction[]
                    {
                        new AddNewProjectAction(),
                        new AddProjectLinkAction(),
                        new LinkProjectTreeAction(),
                        new RemoveProjectAction(),
                        new RemoveProjectLinkAction(),
                        new UnlinkProjectTreeAction(),
                        new CopyProjectAction(),
                        new BackupProjectAction(),
                        new RestoreProjectAction(),
                        new PackAction(),
                        new PackWithIncludesAction(),
                        new PrepareWebDeploymentAction(),
                        new LaunchSetupWizardAction("Project"),
                        new ShowProjectProperties(),
                        new PrepareWebDeploymentAction(),
                        new PrepareAsbDeploymentAction(),
                        new LaunchSetupWizardAction("Config")
                    })
                .Concat(new IAction[]
                    {
                        new LaunchCitectAppAction(
                            new ActionDefinition { Parameters = new ActionParameterDefinition[0], Id = "Project.ComputerSetupEditor" },
                            nodeStore.IniFile,
                            "ComputerSetupEditor.exe",
                            string.Format(CultureInfo.InvariantCulture, "-I\"{0}\"", nodeStore.IniFile.Path)),
                        new LaunchCitectAppAction(
                            new ActionDefinition { Id = "Project.MigrationTool", Parameters = new[] { new ActionParameterDefinition { Name = "Project Name Parameter" } } },
                            this.iniFile,
                            "Citect.CitectSCADA.Migration.exe",
                            quotedIniPath),
                        new CompileProjectAction(),
                        new RunCitect32Action(),
                        new LaunchCitectAppAction(
                            new ActionDefinition { Parameters = new ActionParameterDefinition[0], Id = "Config.RuntimeManager" },
                            this.iniFile,
                            "RuntimeManager.exe",
                            iniPathArgument + " -N")
                    })
                .Concat(new IAction[]
                    {
                        new LaunchProfileWizardAction(),
                        new LaunchHelpAction(),
                        new InitializeAction(),
                        new EditReportAction(),
                        new GoToCicodeAction(),
                        new GoToGraphicAction(),
                        new ClearEditorCacheAction(),
                        new BrowseDataSourcesAction(),
                        new OnSetDatabaseTypeAction(),
                        new OptionsAction(),
                        new FindAndReplaceAction(),
                        new FindAndReplaceStatusAction(),
                        new FindAndReplaceViewChangedAction()
                    })
                .Concat(new IAction[]
                    {
                        new LaunchCitectAppAction(
                            new ActionDefinition { Parameters = new ActionParameterDefinition[0], Id = "Config.GraphicsBuilder" },
                            this.iniFile,
                            "CtDraw32.exe",
                            iniPathArgument),
                        new LaunchCitectAppAction(
                            new ActionDefinition { Parameters = new ActionParameterDefinition[0], Id = "Config.CicodeEditor" },
                            this.iniFile,
                            "CtCicode.exe",
                            iniPathArgument),
                        new LaunchExternalAppAction(
                            new ActionDefinition { Parameters = new ActionParameterDefinition[0], Id = "License.LaunchLicenseManager" },
                            licenseManagerPath,
                            "FloatingLicenseManager.exe",
                            string.Empty),
                        new LaunchCitectAppAction(
                            new ActionDefinition { Parameters = new ActionParameterDefinition[0], Id = "License.LaunchLicenseServer" },
                            nodeStore.IniFile,
                            licenseServerUrl,
                            string.Empty),
                        new LaunchCitectAppAction(
                            new ActionDefinition { Parameters = new ActionParameterDefinition[0], Id = "License.LaunchSentinelKeyUpdate" },
                            nodeStore.IniFile,
                            "CiUSAFE.exe",
                            string.Empty),
                        new LaunchCitectAppAction(
                            new ActionDefinition { Parameters = new ActionParameterDefinition[0], Id = "Config.EquipmentEditor" },
                            this.iniFile,
                            "MELSALIO.Scada.EquipmentEditor.exe",
                            iniPathArgument),
                        new ImportTagsAction(),
                        new ExportTagsAction(),
                        new RefreshLinkedTagsAction(),
                        new RefreshAllLinkedTagsAction(),
                        new NewDeviceAction(),
                        new EquipGenAction(),
                        new ShowAboutDialogAction(),
                        new OpenFolderAction(
                            new ActionDefinition { Parameters = new ActionParameterDefinition[0], Id = "Config.OpenDataFolder" },
                            () => this.iniFile.GetString("CTEDIT", "Data", string.Empty)),
                        new OpenFolderAction(
                            new ActionDefinition { Parameters = new ActionParameterDefinition[0], Id = "Config.OpenLogsFolder" },
                            () => this.iniFile.GetString("CTEDIT", "Logs", string.Empty)),
                        new OpenFolderAction(
                            new ActionDefinition { Parameters = new ActionParameterDefinition[0], Id = "Config.OpenConfigFolder" },
                            () => this.iniFile.GetString("CTEDIT", "Config", string.Empty)),
                        new LaunchCitectAppAction(
                            new ActionDefinition { Parameters = new ActionParameterDefinition[0], Id = "Config.RuntimeManager" },
                            this.iniFile,
                            "RuntimeManager.exe",
                            iniPathArgument + " -N"),
                        new LaunchCitectAppAction(
                            new ActionDefinition { Parameters = new[] 
                                {
                                    new ActionParameterDefinition
                                        {
                                            DisplayName = "PROJECTNAME" 
                                        },
                                    new ActionParameterDefinition
                                        {
                                            DisplayName = "NAME"
                                        }
                                },
                                Id = "Config.ComputerSetupEditor"
                            },
                            this.iniFile,
                            "ComputerSetupEditor.exe",
                            null),
                        new LaunchConfiguratorAction(new ActionDefinition { Parameters = new ActionParameterDefinition[0], Id = "Config.Configurator" }),
                        new AddNewComputerAction()
                    })
                .Concat(new IAction[]
                    {
                        new LaunchExternalAppAction(
                            new ActionDefinition { Parameters = new ActionParameterDefinition[0], Id = "PowerSCADA.DeviceManager" },
                            this.iniFile.GetString("CTEDIT", "BIN", string.Empty),
                            "ProfileAutomationUtility.exe",
                            string.Empty),
                        new LaunchExternalAppAction(
                            new ActionDefinition { Parameters = new ActionParameterDefinition[0], Id = "PowerSCADA.QuickStartWizard" },
                            this.iniFile.GetString("CTEDIT", "BIN", string.Empty),
                            "RapidDeploymentWizard.exe",
                            string.Empty),
                        new LaunchCitectAppAction(
                            new ActionDefinition { Parameters = new ActionParameterDefinition[0], Id = "PowerSCADA.OneLineConfigUtility" },
                            this.iniFile,
                            "OneLineConfig.exe",
                            iniPathArgument),
                        new LaunchExternalAppAction(
                            new ActionDefinition { Parameters = new ActionParameterDefinition[0], Id = "PowerSCADA.MigrationTool" },
                            this.iniFile.GetString("CTEDIT", "BIN", string.Empty),
                            "PSEMigrationUtility.exe",
                            string.Empty),
                        new LaunchExternalAppAction(
                            new ActionDefinition { Parameters = new ActionParameterDefinition[0], Id = "PowerSCADA.ConfifgurationUtility" },
                            PowerScadaUtilities.ConfigurationUtilityPath,
                            "Configurator.exe",
                            string.Empty),
                        new LaunchExternalAppAction(
                            new ActionDefinition { Parameters = new ActionParameterDefinition[0], Id = "PowerSCADA.TemplateEditor" },
                            PowerScadaUtilities.LiveViewTemplateEditorPath,
                            "TemplateEditor.exe",
                            string.Format("user:{0}", PowerScadaUtilities.CurrentLoggedOnUser)),
                        new LaunchExternalAppAction(
                            new ActionDefinition { Parameters = new ActionParameterDefinition[0], Id = "PowerSCADA.DeviceProfileEditor" },
                            PowerScadaUtilities.DeviceProfileEditorPath,
                            "ProfileEditor.exe",
                            string.Empty),
                    })
                .ToArray();
        }

        /// <summary>
        /// Finalizer only, with no IDisposable; the queue and node store are released when the
        /// garbage collector finalizes the factory.
        /// </summary>
        ~ConfigProviderFactory()
        {
            // The null checks cover a constructor that threw before these readonly fields were
            // assigned, because the finalizer still runs on such a partly built object.
            if (this.requestQueue != null)
            {
                this.requestQueue.Dispose();
            }

            if (this.nodeStore != null)
            {
                ((ConfigNodeStore)this.nodeStore).Dispose();
            }
        }
        
        /// <summary>
        /// Public implicit implementation for the browse interface; each call builds a new provider
        /// over the shared stores and queue.
        /// </summary>
        public IBrowseProvider OpenConnection()
        {
            return new ConfigBrowseProvider(this.nodeStore, this.entityStore, this.requestQueue);
        }

        /// <summary>
        /// Explicit implementation, so callers get an operate provider only through an
        /// IRepositoryConnectionFactory&lt;IOperateProvider&gt; reference; it shares the action
        /// array, node store and queue.
        /// </summary>
        IOperateProvider Asb.Core.IRepositoryConnectionFactory<IOperateProvider>.OpenConnection()
        {
            return new ConfigOperateProvider(this.actions, this.nodeStore, this.requestQueue);
        }

        /// <summary>
        /// Walks three registry levels under HKLM (the product key, then the determinant\Install
        /// subkey, then its Path value) and returns false, with path left null or empty, at the
        /// first missing or empty step.
        /// </summary>
        private static bool TryGetLicenseManagerPath(out string path)
        {
            path = null;

            // RegistryView.Default uses the view that matches the bitness of the running process.
            var hklmView = RegistryView.Default;
            var hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, hklmView);

            const string floatingLicenseManagerRegEntryPath = @"Software\JaldeMex\Floating License Manager";
            var floatingLicenseManagerRegEntrykey = hklm.OpenSubKey(floatingLicenseManagerRegEntryPath);
            if (floatingLicenseManagerRegEntrykey == null)
            {
                return false;
            }

            // When the value is absent, GetValue supplies the "01.60" default; a value that is not
            // a string becomes null through the as cast and returns false.
            var determinant = floatingLicenseManagerRegEntrykey.GetValue("determinant", "01.60") as string;
            if (string.IsNullOrEmpty(determinant))
            {
                return false;
            }

            // The determinant names a subkey under the product key, so "01.60" leads to the subkey
            // "01.60\Install".
            var installationFolderRegEntryPath = determinant + @"\Install";
            var installationFolderRegEntrykey = floatingLicenseManagerRegEntrykey.OpenSubKey(installationFolderRegEntryPath);
            if (installationFolderRegEntrykey == null)
            {
                return false;
            }

            // If Path is absent the empty default gives false, but the out parameter keeps the
            // empty string rather than null.
            path = installationFolderRegEntrykey.GetValue("Path", string.Empty) as string;
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Always produces a url, using the default host and port unless the license server's XML
        /// configuration file supplies a port, and returns true only when that port was parsed.
        /// </summary>
        private static bool TryGetLicenseServerUrl(out string url)
        {
            var isFound = false;
            const string defaultHost = "http://localhost";
            // The default port is used when the registry key, the config value, the webServer
            // element or the port attribute is missing.
            var port = 8090;

            var hklmView = RegistryView.Default;
            var hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, hklmView);

            const string licenseServerRegEntryPath = @"Software\FNPlm\License Server\lmadminZallanex";
            var licenseServerRegEntrykey = hklm.OpenSubKey(licenseServerRegEntryPath);
            if (licenseServerRegEntrykey != null)
            {
                // The registry value holds the path of the server's XML configuration file.
                var configurationFile = licenseServerRegEntrykey.GetValue("config", string.Empty) as string;
                if (!string.IsNullOrEmpty(configurationFile))
                {
                    var configurationXml = File.ReadAllText(configurationFile);
                    // XElement.Parse makes the document root the current element, so webServer
                    // must be a direct child of the root to be found.
                    var configurationXDocument = XElement.Parse(configurationXml);
                    var webServerXElement = configurationXDocument.Element("webServer");

                    if (webServerXElement != null)
                    {
                        var portAttribute = webServerXElement.Attribute("port");

                        if (portAttribute != null)
                        {
                            // On a failed parse Int32.TryParse sets port to 0, so an unparsable
                            // attribute gives a url ending in ":0" instead of the default port.
                            if (Int32.TryParse(portAttribute.Value, out port))
                            {
                                isFound = true;
                            }
                        }
                    }
                }
            }

            url = string.Format(CultureInfo.InvariantCulture, "{0}:{1}", defaultHost, port);

            return isFound;
        }
    }
}
