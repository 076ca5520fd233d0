// Stand-in for the maker's common libraries (JaldeMex.Common.*, Citect.Platform.Logging):
// small working replacements written from the plug-in's calls.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading;

namespace JaldeMex.Common.ThrowHelper
{
    public static class ThrowHelper
    {
        public static void ThrowIfArgumentNull(object value, string name)
        {
            if (value == null)
            {
                throw new ArgumentNullException(name);
            }
        }
    }
}

namespace JaldeMex.Common.IniFile
{
    public interface IIniFile
    {
        string Path { get; }

        string GetString(string section, string key, string defaultValue);
    }

    /// <summary>
    /// Reads an ini file once; sections and keys ignore case, and a missing file or key gives the
    /// default.
    /// </summary>
    public class CitectIniFile : IIniFile
    {
        private readonly Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public CitectIniFile(string path)
        {
            Path = path;
            if (path == null || !File.Exists(path))
            {
                return;
            }

            var section = string.Empty;
            foreach (var rawLine in File.ReadAllLines(path))
            {
                var line = rawLine.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    section = line.Substring(1, line.Length - 2).Trim();
                }
                else if (line.Length > 0 && !line.StartsWith(";") && line.Contains("="))
                {
                    var separator = line.IndexOf('=');
                    values[section + "\n" + line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Trim();
                }
            }
        }

        public IIniFile IniFile
        {
            get { return this; }
        }

        public string Path { get; private set; }

        public string GetString(string section, string key, string defaultValue)
        {
            string value;
            return values.TryGetValue(section + "\n" + key, out value) ? value : defaultValue;
        }
    }
}

namespace JaldeMex.Common.RequestQueue
{
    public interface IRequestQueue
    {
        T QueueRequestAndWait<T>(Func<T> request, CancellationToken cancellationToken);
    }

    /// <summary>
    /// One named worker thread runs the requests in the order they were queued.
    /// </summary>
    public class RequestQueue : IRequestQueue, IDisposable
    {
        private readonly BlockingCollection<Action> requests = new BlockingCollection<Action>();

        public RequestQueue(string threadName)
        {
            var thread = new Thread(() =>
            {
                foreach (var request in requests.GetConsumingEnumerable())
                {
                    request();
                }
            }) { Name = threadName, IsBackground = true };
            thread.Start();
        }

        public T QueueRequestAndWait<T>(Func<T> request, CancellationToken cancellationToken)
        {
            T value = default(T);
            ExceptionDispatchInfo failure = null;
            using (var done = new ManualResetEventSlim())
            {
                requests.Add(() =>
                {
                    try
                    {
                        value = request();
                    }
                    catch (Exception e)
                    {
                        failure = ExceptionDispatchInfo.Capture(e);
                    }
                    done.Set();
                }, cancellationToken);
                done.Wait(cancellationToken);
            }

            if (failure != null)
            {
                failure.Throw();
            }

            return value;
        }

        public void Dispose()
        {
            requests.CompleteAdding();
        }
    }
}

namespace JaldeMex.Common.FileWatcher
{
    public interface IWatcher : IDisposable
    {
        event FileSystemEventHandler Changed;
        event FileSystemEventHandler Created;
        event FileSystemEventHandler Deleted;
        event FileSystemEventHandler Renamed;
    }

    public interface IFileWatcherFactory
    {
    }

    public class FolderWatcherStore
    {
    }

    public class FileWatcherFactory : IFileWatcherFactory
    {
        public FileWatcherFactory(FolderWatcherStore folderWatcherStore)
        {
        }
    }
}

namespace JaldeMex.Common.Language
{
    public enum CodePageType
    {
        AnsiCodePage,
        OemCodePage
    }

    public class EncodingHelper
    {
        /// <summary>
        /// The current culture's ANSI or OEM code page; Encoding.Default when the runtime lacks it.
        /// </summary>
        public Encoding GetEncodingForSystemLocale(CodePageType codePageType)
        {
            var textInfo = CultureInfo.CurrentCulture.TextInfo;
            try
            {
                return Encoding.GetEncoding(codePageType == CodePageType.OemCodePage ? textInfo.OEMCodePage : textInfo.ANSICodePage);
            }
            catch (Exception e) when (e is ArgumentException || e is NotSupportedException)
            {
                return Encoding.Default;
            }
        }
    }
}

namespace JaldeMex.Common.AssemblyResolver
{
    public static class AssemblyResolver
    {
        public static string ProgramFilesX86
        {
            get { return Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86); }
        }
    }
}

namespace JaldeMex.Common.CitectRegistry
{
    public class CitectInstallationException : Exception
    {
        public CitectInstallationException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// Plain stand-in: no installation of the SCADA product is registered on this machine.
    /// </summary>
    public static class CitectRegistry
    {
        public static string GetIniPath(string version)
        {
            throw new CitectInstallationException("No installation of version " + version + " is registered.");
        }

        /// <summary>
        /// The folder this library runs from, where the plug-in is installed.
        /// </summary>
        public static string GetBinFolder(string version)
        {
            return Path.GetDirectoryName(typeof(CitectRegistry).Assembly.Location);
        }

        public static IEnumerable<string> BuildSpecialProjectsList(string version)
        {
            return new string[0];
        }
    }
}

namespace Citect.Platform.Logging
{
    public static class Logger
    {
        public static void Write(string message, int priority, TraceEventType severity, string category)
        {
            Console.Error.WriteLine("{0} [{1}] {2}", severity, category, message);
        }
    }
}
