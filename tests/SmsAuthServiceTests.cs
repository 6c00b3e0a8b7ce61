/*
 * Checks SmsAuthService's one-time codes, WebRole startup and the trace listener's log output
 * through their public members. The counter cases pin exact codes for fixed counters and digit
 * counts. The time case accepts either of two adjacent steps, so it still passes when a step
 * boundary falls between reading the clock and computing the code. The listener case writes a
 * unique message and searches the log file for it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Xunit;

namespace WCFServiceWebRoleSmsAuth.Tests
{
    public class SmsAuthServiceTests
    {
        const string SecretKey = "12345678901234567890";

        [Theory]
        [InlineData(0, 6, "755224")]
        [InlineData(37037036, 8, "07081804")]
        public async Task CalculatesHotp(long iterationNumber, int digits, string code)
        {
            Assert.Equal(code, await new SmsAuthService().CalculateCodeWithIterationNumber(SecretKey, iterationNumber, digits));
        }

        [Fact]
        public async Task CalculatesTotpOfCurrentStep()
        {
            SmsAuthService service = new SmsAuthService();
            // Counts whole 30-second steps since the Unix epoch, so 95 seconds gives step 3.
            long step = DateTimeOffset.UtcNow.ToUnixTimeSeconds() / 30;
            Assert.Contains(await service.CalculateCodeWithTime(SecretKey), new[] { await service.CalculateCodeWithIterationNumber(SecretKey, step), await service.CalculateCodeWithIterationNumber(SecretKey, step + 1) });
        }

        [Fact]
        public void WebRoleStarts()
        {
            Assert.True(new WebRole().OnStart());
        }

        [Fact]
        public void TraceListenerWritesToLocalStorage()
        {
            string message = Guid.NewGuid().ToString();
            using (AzureLocalStorageTraceListener listener = new AzureLocalStorageTraceListener())
            {
                listener.TraceEvent(null, "test", TraceEventType.Information, 1, message);
            }
            // The message must appear inside an ApplicationData element of the .svclog file in the
            // listener's log directory.
            Assert.Contains("<ApplicationData>" + message + "</ApplicationData>", File.ReadAllText(Path.Combine(AzureLocalStorageTraceListener.GetLogDirectory().Path, "WCFServiceWebRoleSmsAuth.svclog")));
        }
    }
}
