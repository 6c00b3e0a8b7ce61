// Stands in for Azure's role runtime and diagnostics, which exist only in Azure.
using System;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.WindowsAzure.ServiceRuntime
{
    public class RoleEntryPoint
    {
        public virtual bool OnStart()
        {
            return true;
        }
    }

    public class LocalResource
    {
        public string RootPath { get; set; }
    }

    public static class RoleEnvironment
    {
        public static LocalResource GetLocalResource(string localResourceName)
        {
            // Creates a folder under the temp path, unlike Azure, which returns the local storage
            // declared for the role.
            return new LocalResource { RootPath = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), localResourceName)).FullName };
        }
    }
}

namespace Microsoft.WindowsAzure.Diagnostics
{
    public class DirectoryConfiguration
    {
        public string Container { get; set; }
        public int DirectoryQuotaInMB { get; set; }
        public string Path { get; set; }
    }

    public class DirectoriesBufferConfiguration
    {
        public TimeSpan ScheduledTransferPeriod { get; set; }
        public List<DirectoryConfiguration> DataSources { get; } = new List<DirectoryConfiguration>();
    }

    public class DiagnosticMonitorConfiguration
    {
        public DirectoriesBufferConfiguration Directories { get; } = new DirectoriesBufferConfiguration();
    }

    public static class DiagnosticMonitor
    {
        public static DiagnosticMonitorConfiguration GetDefaultInitialConfiguration()
        {
            return new DiagnosticMonitorConfiguration();
        }

        /// <summary>
        /// Does nothing here, while Azure starts the diagnostics monitor.
        /// </summary>
        public static void Start(string connectionStringSettingName, DiagnosticMonitorConfiguration configuration)
        {
        }
    }
}
