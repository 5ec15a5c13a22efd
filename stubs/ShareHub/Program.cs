// Stands in for the remote share service (SignalR hub) that 014's ShareSignalRClient joins at
// {url}/signalr/v1 and that ValUE's share ports and ShareFollowerService use.
// Start: dotnet ShareHub.dll --urls https://localhost:5002
// (https uses the ASP.NET Core development certificate: dotnet dev-certs https --trust).
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;

namespace ShareHub
{
    public static class Program
    {
        public const string DefaultAddress = "https://localhost:5002";

        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            if (builder.Configuration["urls"] == null)
            {
                builder.WebHost.UseUrls(DefaultAddress);
            }

            builder.Services.AddSignalR();
            builder.Services.AddSingleton<ShareSessions>();

            var app = builder.Build();
            // ShareSignalRApi: $"{url}/signalr/v{ApiVersion}" with ApiVersion 1.
            app.MapHub<ShareExchangeHub>("/signalr/v1");
            return app;
        }

        public static void Main(string[] args) => Build(args).Run();
    }
}
