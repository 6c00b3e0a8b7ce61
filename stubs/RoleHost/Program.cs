// Stands in for Azure's role host and IIS: starts the web role and serves SmsAuthService over SOAP.
using System.Diagnostics;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using SoapCore;

namespace WCFServiceWebRoleSmsAuth.RoleHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            // A false OnStart exits with code 1 here, where Azure stops the role instance.
            if (!new WebRole().OnStart())
            {
                return 1;
            }

            Trace.AutoFlush = true;
            WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
            builder.Logging.AddTraceSource(new SourceSwitch("WCFServiceWebRoleSmsAuth", "Verbose"), new AzureLocalStorageTraceListener());
            builder.Services.AddSoapCore();
            builder.Services.AddSingleton<ISmsAuthService, SmsAuthService>();
            WebApplication app = builder.Build();
            ((IApplicationBuilder)app).UseSoapEndpoint<ISmsAuthService>("/SmsAuthService.svc", new SoapEncoderOptions(), SoapSerializer.DataContractSerializer);
            app.Run();
            return 0;
        }
    }
}
