// Stand-in for the host IDE's explorer and editor windows (CtExplorerWrapper, CtEditorWrapper).
// The host itself is not rebuilt: each call the actions make writes one line naming the method and
// its arguments to standard output and succeeds; queries print nothing and answer no.
using System;
using System.IO;
using System.Text;
using JaldeMex.Common.IniFile;

namespace JaldeMex.SCADASystem
{
    public class ProjectProperties
    {
        public bool IsCompiled { get; set; }
        public string Description { get; set; }
        public string MajorRevision { get; set; }
        public string MinorRevision { get; set; }
        public string Privilege { get; set; }
        public string Date { get; set; }
        public string Time { get; set; }
    }

    public interface IProjectStore
    {
        bool GetProjectProperties(string projectPath, out ProjectProperties projectProperties);
        void ShowProjectProperties(string projectName);
        bool WebDeployment(string projectName);
        bool RequestRemoveProject(string projectName);
        void Refresh();
        bool RemoveProjectLink(string projectName);
        void RunProject();
        bool SetActiveProject(string projectName);
        void ExportTags();
        void ImportTags();
        void RefreshLinkedTags();
        void LaunchSetupWizard();
        void LaunchProfileWizard();
        bool AsbDeployment(string projectName, string targetFolder);
        void CreateNewProject();
        void AddNewProjectLink();
        void CompileProject();
        void BackupProject(string projectName);
        void CopyProject(string projectName);
        void RestoreProject(string projectName);
        void ShowAboutDialog();
    }

    public interface ITools
    {
        void DeviceWizard(string projectName, string projectPath);
        void SetOptions();
        void Pack(string projectName, string projectPath, bool withIncludes);
        void GoToCicode(string cicodeFile, int lineNumber);
        void GoToGraphic(string pageName, string repositoryName, string projectName, string fieldName, short animationNumber);
        void GoToReport(string reportFile, int lineNumber);
        void ClearEditorCache(string formTitle);
        void FindAndReplace(string mode, string currentView);
        bool IsFindAndReplaceActive();
        void BrowseDataSources(IODeviceBrowseRec ioDevice);
        bool TryGetDefaultIoDeviceExternalLinkSettings(IODeviceBrowseRec ioDevice);
        void RefreshAllWhenRequired();
        void OnCurrentViewChanged(string viewName);
        void EquipGen();
    }

    public class CtExplorerWrapper : IProjectStore, IDisposable
    {
        private readonly string iniPath;

        public CtExplorerWrapper(IntPtr windowHandle, string iniPath, Encoding encoding)
        {
            this.iniPath = iniPath;
        }

        internal static bool PrintCall(string window, string method, params object[] arguments)
        {
            Console.WriteLine("{0}.{1}({2})", window, method, string.Join(", ", arguments));
            return true;
        }

        private static bool Print(string method, params object[] arguments)
        {
            return PrintCall("Explorer", method, arguments);
        }

        public IntPtr BlockWaitInitialise()
        {
            return IntPtr.Zero;
        }

        public bool GetProjectProperties(string projectPath, out ProjectProperties projectProperties)
        {
            projectProperties = null;
            return false;
        }

        public void ShowProjectProperties(string projectName) { Print(nameof(ShowProjectProperties), projectName); }
        public bool WebDeployment(string projectName) { return Print(nameof(WebDeployment), projectName); }
        public bool RequestRemoveProject(string projectName) { return Print(nameof(RequestRemoveProject), projectName); }
        public void Refresh() { Print(nameof(Refresh)); }
        public bool RemoveProjectLink(string projectName) { return Print(nameof(RemoveProjectLink), projectName); }
        public void RunProject() { Print(nameof(RunProject)); }
        public bool SetActiveProject(string projectName) { return Print(nameof(SetActiveProject), projectName); }
        public void ExportTags() { Print(nameof(ExportTags)); }
        public void ImportTags() { Print(nameof(ImportTags)); }
        public void RefreshLinkedTags() { Print(nameof(RefreshLinkedTags)); }
        public void LaunchSetupWizard() { Print(nameof(LaunchSetupWizard)); }
        public void LaunchProfileWizard() { Print(nameof(LaunchProfileWizard)); }
        public void CreateNewProject() { Print(nameof(CreateNewProject)); }
        public void AddNewProjectLink() { Print(nameof(AddNewProjectLink)); }
        public void CompileProject() { Print(nameof(CompileProject)); }
        public void BackupProject(string projectName) { Print(nameof(BackupProject), projectName); }
        public void CopyProject(string projectName) { Print(nameof(CopyProject), projectName); }
        public void RestoreProject(string projectName) { Print(nameof(RestoreProject), projectName); }
        public void ShowAboutDialog() { Print(nameof(ShowAboutDialog)); }

        /// <summary>
        /// Exports the project (the ini's User folder, then the project name) into the target
        /// folder; false when the project folder is missing.
        /// </summary>
        public bool AsbDeployment(string projectName, string targetFolder)
        {
            Print(nameof(AsbDeployment), projectName, targetFolder);
            var projectFolder = Path.Combine(new CitectIniFile(iniPath).IniFile.GetString("CtEdit", "User", string.Empty), projectName);
            if (!Directory.Exists(projectFolder))
            {
                return false;
            }

            foreach (var file in Directory.GetFiles(projectFolder, "*", SearchOption.AllDirectories))
            {
                var target = Path.Combine(targetFolder, file.Substring(projectFolder.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target, true);
            }

            return true;
        }

        public void Dispose()
        {
        }
    }

    public class CtEditorWrapper : ITools, IDisposable
    {
        public CtEditorWrapper(IntPtr windowHandle, Encoding encoding)
        {
        }

        private static bool Print(string method, params object[] arguments)
        {
            return CtExplorerWrapper.PrintCall("Editor", method, arguments);
        }

        public void BlockWaitInitialise(IntPtr initialisePacket)
        {
        }

        public bool IsFindAndReplaceActive()
        {
            return false;
        }

        public void DeviceWizard(string projectName, string projectPath) { Print(nameof(DeviceWizard), projectName, projectPath); }
        public void SetOptions() { Print(nameof(SetOptions)); }
        public void Pack(string projectName, string projectPath, bool withIncludes) { Print(nameof(Pack), projectName, projectPath, withIncludes); }
        public void GoToCicode(string cicodeFile, int lineNumber) { Print(nameof(GoToCicode), cicodeFile, lineNumber); }
        public void GoToGraphic(string pageName, string repositoryName, string projectName, string fieldName, short animationNumber) { Print(nameof(GoToGraphic), pageName, repositoryName, projectName, fieldName, animationNumber); }
        public void GoToReport(string reportFile, int lineNumber) { Print(nameof(GoToReport), reportFile, lineNumber); }
        public void ClearEditorCache(string formTitle) { Print(nameof(ClearEditorCache), formTitle); }
        public void FindAndReplace(string mode, string currentView) { Print(nameof(FindAndReplace), mode, currentView); }
        public void BrowseDataSources(IODeviceBrowseRec ioDevice) { Print(nameof(BrowseDataSources), ioDevice); }
        public bool TryGetDefaultIoDeviceExternalLinkSettings(IODeviceBrowseRec ioDevice) { return Print(nameof(TryGetDefaultIoDeviceExternalLinkSettings), ioDevice); }
        public void RefreshAllWhenRequired() { Print(nameof(RefreshAllWhenRequired)); }
        public void OnCurrentViewChanged(string viewName) { Print(nameof(OnCurrentViewChanged), viewName); }
        public void EquipGen() { Print(nameof(EquipGen)); }

        public void Dispose()
        {
        }
    }
}
