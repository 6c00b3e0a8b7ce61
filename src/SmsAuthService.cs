/*
 * Produces numeric one-time codes through a WCF service and sets up Azure diagnostics for the
 * role. The time-based operation turns the current UTC time into a 30-second step count and passes
 * it to the counter-based operation. That operation signs the counter with HMAC-SHA1 and shortens
 * the hash to a fixed number of decimal digits. At startup the web role registers the trace
 * listener's local log directory so its files are transferred every minute.
 */
using System;
using System.ServiceModel;
using System.Text;
using System.Threading.Tasks;
using System.Diagnostics;
using Microsoft.WindowsAzure.Diagnostics;
using Microsoft.WindowsAzure.ServiceRuntime;
using System.IO;
using Microsoft.WindowsAzure;
using System.Security.Cryptography;

namespace WCFServiceWebRoleSmsAuth
{
    public class AzureLocalStorageTraceListener : XmlWriterTraceListener
    {
        public AzureLocalStorageTraceListener()
            : base(Path.Combine(AzureLocalStorageTraceListener.GetLogDirectory().Path, "WCFServiceWebRoleSmsAuth.svclog"))
        {
        }

        public static DirectoryConfiguration GetLogDirectory()
        {
            // Get directory for local storage resource
            string wadTraceFilesContainer = "wad-tracefiles";
            string wadTraceFilesLocalResourceName = "WCFServiceWebRoleSmsAuth.svclog";
            DirectoryConfiguration directory = new DirectoryConfiguration();
            directory.Container = wadTraceFilesContainer;
            directory.DirectoryQuotaInMB = 10;
            // The directory's root comes from a local resource in the role environment that has
            // the same name as the log file.
            directory.Path = RoleEnvironment.GetLocalResource(wadTraceFilesLocalResourceName).RootPath;
            return directory;
        }
    }

    public class WebRole : RoleEntryPoint
    {
        #region Overrides

        public override bool OnStart()
        {
            DiagnosticMonitorConfiguration config = DiagnosticMonitor.GetDefaultInitialConfiguration();
            config.Directories.ScheduledTransferPeriod = TimeSpan.FromMinutes(1.0);
            config.Directories.DataSources.Add(AzureLocalStorageTraceListener.GetLogDirectory());
            DiagnosticMonitor.Start("Microsoft.WindowsAzure.Plugins.Diagnostics.ConnectionString", config);
            return base.OnStart();
        }

        #endregion
    }

    [ServiceContract]
    public interface ISmsAuthService
    {
        [OperationContract]
        Task<string> CalculateCodeWithIterationNumber(string secretKey, long iterationNumber, int digits = 6);

        [OperationContract]
        Task<string> CalculateCodeWithTime(string secretKey);
    }

    public class SmsAuthService : ISmsAuthService
    {
        public async Task<string> CalculateCodeWithIterationNumber(string secretKey, long iterationNumber, int digits = 6)
        {
            return await Task.Run(() =>
            {
                byte[] counter = BitConverter.GetBytes(iterationNumber);

                // The counter is hashed as 8 big-endian bytes, so little-endian hosts reverse the
                // bytes.
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(counter);

                byte[] key = Encoding.ASCII.GetBytes(secretKey);

                HMACSHA1 hmac = new HMACSHA1(key, true);
                byte[] hash = hmac.ComputeHash(counter);
                // The low 4 bits give an offset of 0 to 15, so offset+3 stays within the 20-byte
                // SHA-1 hash.
                int offset = hash[hash.Length - 1] & 0xf;
                // Masking the top byte with 0x7f clears the sign bit, so the remainder below is
                // never negative.
                int binary = ((hash[offset] & 0x7f) << 24) | ((hash[offset+1] & 0xff) << 16) | ((hash[offset+2] & 0xff) << 8) | (hash[offset+3] & 0xff);
                int otp = binary % (int)Math.Pow(10, digits);
                // A format of zeros pads the code to the full width, so 42 with 6 digits becomes
                // "000042".
                return otp.ToString(new String('0', digits));
            });
        }

        public async Task<string> CalculateCodeWithTime(string secretKey)
        {
            DateTime epochStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            TimeSpan cur_time = DateTime.UtcNow - epochStart;
            // Integer division gives a 30-second step, so at 59 seconds the step is 1.
            long timeStep = (long)cur_time.TotalSeconds / 30;

            return await CalculateCodeWithIterationNumber(secretKey, timeStep);
        }

    }
}
