using System;
using System.IO;
using System.Security;
using Microsoft.Win32;

namespace JaldeMex.ConfigBrowseProvider.Utilities
{
    /// <summary>
    /// Where the power add-on tools are installed. Each folder is the InstallPath value of the
    /// tool's key under HKLM\Software\JaldeMex\PowerSCADA, empty when the tool is not installed.
    /// The factory reads them while it is built, so they never throw.
    /// </summary>
    public static class PowerScadaUtilities
    {
        public static string ConfigurationUtilityPath
        {
            get { return GetInstallFolder("ConfigurationUtility"); }
        }

        public static string LiveViewTemplateEditorPath
        {
            get { return GetInstallFolder("TemplateEditor"); }
        }

        public static string DeviceProfileEditorPath
        {
            get { return GetInstallFolder("ProfileEditor"); }
        }

        public static string CurrentLoggedOnUser
        {
            get { return Environment.UserName; }
        }

        private static string GetInstallFolder(string tool)
        {
            try
            {
                using (var key = Registry.LocalMachine.OpenSubKey(@"Software\JaldeMex\PowerSCADA\" + tool))
                {
                    return (key == null ? null : key.GetValue("InstallPath") as string) ?? string.Empty;
                }
            }
            catch (Exception e) when (e is SecurityException || e is UnauthorizedAccessException || e is IOException)
            {
                return string.Empty;
            }
        }
    }
}
