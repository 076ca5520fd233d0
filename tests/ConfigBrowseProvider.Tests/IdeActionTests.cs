/*
 * Runs the operate provider's actions that forward to the explorer and editor, comparing the line
 * each writes to console output and the status result. AssertCall captures that output through the
 * fixture's Execute overload, which also asserts that the action started. Theories cover project
 * actions given the project record, actions with no parameters, and editor actions handed plain
 * values. Facts cover device-record parameters, the listed action ids, and the start states
 * returned for unknown ids and wrong parameter counts.
 */
using System.IO;
using System.Linq;
using JaldeMex.Asb.Operate.ProviderV1;
using Xunit;

namespace JaldeMex.ConfigBrowseProvider.Tests
{
    /// <summary>
    /// The actions that hand on to the host's explorer and editor: each reaches the stand-in with
    /// the arguments the host gave, as the line the stand-in writes shows.
    /// </summary>
    [Collection("Sample")]
    public class IdeActionTests
    {
        private readonly SampleFixture sample;

        public IdeActionTests(SampleFixture sample)
        {
            this.sample = sample;
        }

        /// <summary>
        /// Compares the whole captured output, with trailing newlines trimmed, so an action that
        /// writes nothing must expect an empty string, as Global.Help does.
        /// </summary>
        private void AssertCall(string expectedLine, object expectedResult, string id, params object[] parameters)
        {
            string output;
            var status = sample.Execute(out output, id, parameters);
            Assert.Equal(expectedLine, output);
            Assert.Equal(expectedResult, status.Result);
        }

        [Theory]
        [InlineData("Project.SetActive", "Explorer.SetActiveProject(Plant)")]
        [InlineData("Project.RemoveProjectLink", "Explorer.RemoveProjectLink(Plant)")]
        [InlineData("Project.CopyProject", "Explorer.CopyProject(Plant)")]
        [InlineData("Project.BackupProject", "Explorer.BackupProject(Plant)")]
        [InlineData("Project.RestoreProject", "Explorer.RestoreProject(Plant)")]
        [InlineData("Project.WebDeploymentPreparation", "Explorer.WebDeployment(Plant)")]
        [InlineData("Project.ShowProjectProperties", "Explorer.ShowProjectProperties(Plant)")]
        [InlineData("Project.Pack", "Editor.Pack(Plant, {Plant}/, False)")]
        [InlineData("Project.PackWithIncludes", "Editor.Pack(Plant, {Plant}/, True)")]
        [InlineData("Config.NewDevice", "Editor.DeviceWizard(Plant, {Plant}/)")]
        public void ProjectActionsNameTheProject(string id, string expectedLine)
        {
            // "{Plant}" in an expected line becomes the copied sample's User/Plant folder, so
            // Project.Pack expects "Editor.Pack(Plant, <folder>/User/Plant/, False)".
            var plantFolder = Path.Combine(sample.Folder, "User", "Plant");
            // The project record comes from the Projects tree, the same object the host would
            // pass.
            AssertCall(expectedLine.Replace("{Plant}", plantFolder), true, id, sample.Project("Plant"));
        }

        [Theory]
        [InlineData("Project.AddNewProject", "Explorer.CreateNewProject()")]
        [InlineData("Project.AddProjectLink", "Explorer.AddNewProjectLink()")]
        [InlineData("Project.ComputerSetupWizard", "Explorer.LaunchSetupWizard()")]
        [InlineData("Config.ComputerSetupWizard", "Explorer.LaunchSetupWizard()")]
        [InlineData("Config.Compile", "Explorer.CompileProject()")]
        [InlineData("Config.Run", "Explorer.RunProject()")]
        [InlineData("Config.ProfileWizard", "Explorer.LaunchProfileWizard()")]
        [InlineData("Config.ImportTags", "Explorer.ImportTags()")]
        [InlineData("Config.ExportTags", "Explorer.ExportTags()")]
        [InlineData("Config.RefreshTags", "Explorer.RefreshLinkedTags()")]
        [InlineData("Config.ShowAboutDialog", "Explorer.ShowAboutDialog()")]
        [InlineData("Config.Options", "Editor.SetOptions()")]
        [InlineData("Config.RefreshAllTags", "Editor.RefreshAllWhenRequired()")]
        [InlineData("Config.EquipGen", "Editor.EquipGen()")]
        [InlineData("Global.Help", "")]
        public void ActionsWithoutParametersCallTheIde(string id, string expectedLine)
        {
            // With no arguments params gives an empty array. An action that declared parameters
            // would return InvalidParameters here, and Execute's assertion would fail.
            AssertCall(expectedLine, true, id);
        }

        /// <summary>
        /// Values arrive boxed in their own types: GoToCicode gets an int line number and
        /// GoToGraphic a short. EditReport gets only the file name, and its line shows -1.
        /// </summary>
        [Theory]
        [InlineData("Config.EditReport", "Editor.GoToReport(report.rpt, -1)", "report.rpt")]
        [InlineData("Config.GoToCicode", "Editor.GoToCicode(pumps.ci, 12)", "pumps.ci", 12)]
        [InlineData("Config.GoToGraphic", "Editor.GoToGraphic(Page1, Pages, Plant, Field1, 3)", "Page1", "Pages", "Plant", "Field1", (short)3)]
        [InlineData("Config.ClearEditorCache", "Editor.ClearEditorCache(Variable Tags)", "Variable Tags")]
        [InlineData("Config.FindAndReplace", "Editor.FindAndReplace(Replace, Tags)", "Replace", "Tags")]
        [InlineData("Config.FindAndReplaceViewChanged", "Editor.OnCurrentViewChanged(Tags)", "Tags")]
        public void EditorActionsHandOnTheirValues(string id, string expectedLine, params object[] parameters)
        {
            AssertCall(expectedLine, true, id, parameters);
        }

        [Fact]
        public void DeviceActionsTakeADeviceRecordOrNone()
        {
            // The line names the record's type, showing that the editor call received the
            // IODeviceBrowseRec object itself.
            AssertCall("Editor.BrowseDataSources(JaldeMex.IODeviceBrowseRec)", true, "Config.BrowseDataSources", new IODeviceBrowseRec());
            AssertCall("Editor.TryGetDefaultIoDeviceExternalLinkSettings(JaldeMex.IODeviceBrowseRec)", true, "Config.OnSetDatabaseType", new IODeviceBrowseRec());
            // A parameter that is not a device record still starts the action, but nothing is
            // written and the result is false.
            AssertCall(string.Empty, false, "Config.OnSetDatabaseType", "not a device");
            // Wrapping null in an array passes one null parameter; a bare null would become the
            // params array itself. The null device gives empty values in the wizard line.
            AssertCall("Editor.DeviceWizard(, )", true, "Config.NewDevice", new object[] { null });
            AssertCall(string.Empty, false, "Config.FindAndReplaceStatus");
        }

        [Fact]
        public void ActionsAreListedAndUnknownIdsOrWrongParameterCountsAreRefused()
        {
            // Ids come in the provider's declared order, so the first is Project.SetActive; 63 is
            // the count declared.
            var ids = sample.Operate.GetActionDefinitions().Select(d => d.Id).ToList();
            Assert.Equal(63, ids.Count);
            Assert.Equal("Project.SetActive", ids[0]);
            Assert.Contains("PowerSCADA.DeviceProfileEditor", ids);

            OperationStatus status;
            // ExecuteAction is called directly because sample.Execute asserts ActionSucceeded.
            Assert.Equal(OperationStartState.ActionNotFound, sample.Operate.ExecuteAction("Config.Unknown", new object[0], out status));
            // BackupProject needs the project record, so an empty array is refused. Compile takes
            // none, so one extra value is refused too.
            Assert.Equal(OperationStartState.InvalidParameters, sample.Operate.ExecuteAction("Project.BackupProject", new object[0], out status));
            Assert.Equal(OperationStartState.InvalidParameters, sample.Operate.ExecuteAction("Config.Compile", new object[] { "extra" }, out status));
            // A null parameter array is accepted for an action that takes no parameters.
            Assert.Equal(OperationStartState.ActionSucceeded, sample.Operate.ExecuteAction("Config.ExportTags", null, out status));
        }
    }
}
