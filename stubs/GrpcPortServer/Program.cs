// Stands in for the remote https port server that 014's ServerClientFactory maps https:// to
// (GrpcServerClient; default https://localhost:5001). TordeNo serves only tcp, so this serves the
// TordeNoGrpc service and hands each call on to a TordeNo over tcp with 014's TcpServerClient.
// Start: dotnet GrpcPortServer.dll --urls https://localhost:5001 --tordeno tcp://127.0.0.1:11000
// (https uses the ASP.NET Core development certificate: dotnet dev-certs https --trust).
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Privito.Communication.Server;
using Privito.Communication.Server.Tcp;

namespace GrpcPortServer
{
    public static class Program
    {
        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            if (builder.Configuration["urls"] == null)
            {
                builder.WebHost.UseUrls(ServerAddress.DEFAULT_ADDRESS_HTTPS);
            }

            var tordeNo = new TcpServerClient(new ServerAddress(builder.Configuration["tordeno"] ?? ServerAddress.DEFAULT_ADDRESS_TCP));
            builder.Services.AddSingleton<IServerClient>(tordeNo);
            // The TordeNo's error texts reach the client in the call's status.
            builder.Services.AddGrpc(options => options.EnableDetailedErrors = true);

            var app = builder.Build();
            app.MapGrpcService<TordeNoGrpcRelay>();
            app.Lifetime.ApplicationStopped.Register(tordeNo.Close);
            return app;
        }

        public static void Main(string[] args) => Build(args).Run();
    }
}
