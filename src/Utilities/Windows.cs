using System.Diagnostics;
using System.IO;

namespace JaldeMex.ConfigBrowseProvider.Utilities
{
    public static class Windows
    {
        /// <summary>
        /// Starts the executable that stands in the working directory, or, when no such file is
        /// there, the name as given (a program on the path, or a document or URL handed to the
        /// shell). Throws when nothing can be started.
        /// </summary>
        public static void LaunchApp(string workingDirectory, string executable, string arguments)
        {
            var startInfo = new ProcessStartInfo(executable, arguments ?? string.Empty) { UseShellExecute = true };
            if (!string.IsNullOrEmpty(workingDirectory))
            {
                var path = Path.Combine(workingDirectory, executable);
                if (File.Exists(path))
                {
                    startInfo.FileName = path;
                }

                startInfo.WorkingDirectory = workingDirectory;
            }

            Process.Start(startInfo);
        }
    }
}
