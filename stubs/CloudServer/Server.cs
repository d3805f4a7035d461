// The cloud stand-in: the web host on loopback; each route hands its request to the part that answers it.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace CloudServer
{
    /// <summary>
    /// One running cloud stand-in: the cloud API (/Api/io), the update API (/Api/CheckAppUpdate) with the
    /// file it offers (/Download/…), IP location (/json, as ip-api.com) and current weather
    /// (/data/2.5/weather, as OpenWeatherMap), and each UAP code's database backup (/Api/DbBackup?uap=…:
    /// POST the file to keep it, GET to fetch it back). Start it on a loopback URL ("http://127.0.0.1:0" takes a
    /// free port, which Url then names); Dispose stops it.
    /// </summary>
    public sealed class Server : IDisposable
    {
        public const string DefaultUrl = "http://127.0.0.1:5080";
        readonly WebApplication app;

        public string Url { get; private set; }
        public Accounts Accounts { get; } = new Accounts();
        public Updates Updates { get; } = new Updates();
        public Relay Relay { get; private set; }
        /// <summary>The last database file backed up for each UAP code.</summary>
        public ConcurrentDictionary<string, byte[]> Backups { get; } = new ConcurrentDictionary<string, byte[]>();

        Server(WebApplication app)
        {
            this.app = app;
        }

        /// <summary>relay: where the NetMQ relay listens ("tcp://127.0.0.1:*" a free port; Relay.Address names it).</summary>
        public static Server Start(string url = DefaultUrl, string relay = "tcp://127.0.0.1:*")
        {
            var uri = new Uri(url);
            if (!uri.IsLoopback)
                throw new ArgumentException("The cloud stand-in listens on loopback only, not on " + url);
            var builder = WebApplication.CreateSlimBuilder();
            builder.Logging.ClearProviders();
            var server = new Server(builder.Build());
            var app = server.app;
            app.Urls.Add(url);
            app.MapPost("/Api/io", async (HttpRequest req) => Reply(server.Accounts.Answer(await Value(req), req.Scheme + "://" + req.Host)));
            app.MapGet("/Firmware/{name}", (string name) =>
                server.Accounts.FirmwareFile(name) is byte[] file ? Results.File(file, "application/octet-stream") : Results.NotFound());
            app.MapPost("/Api/CheckAppUpdate", async (HttpRequest req) =>
                Reply(server.Updates.Answer(await Value(req), req.Scheme + "://" + req.Host)));
            app.MapGet("/Download/{*name}", (string name) =>
                server.Updates.FileFor(name) is string file
                    ? Results.File(file, "application/vnd.android.package-archive", enableRangeProcessing: true)
                    : Results.NotFound());
            app.MapPost("/Api/DbBackup", async (HttpRequest req, string uap) =>
            {
                var file = new MemoryStream();
                await req.Body.CopyToAsync(file);
                server.Backups[uap] = file.ToArray();
                return Results.Ok();
            });
            app.MapGet("/Api/DbBackup", (string uap) =>
                server.Backups.TryGetValue(uap, out byte[] file) ? Results.Bytes(file, "application/vnd.sqlite3") : Results.NotFound());
            app.MapGet("/json", (HttpContext ctx) => Results.Content(Outside.IpLocation(ctx.Connection.RemoteIpAddress), "application/json"));
            app.MapGet("/data/2.5/weather", (HttpRequest req) => Outside.Weather(req.Query["lat"], req.Query["lon"], req.Query["units"]));
            app.StartAsync().GetAwaiter().GetResult();
            server.Relay = CloudServer.Relay.Start(relay);
            server.Relay.Unaddressed = server.Accounts.FromDevice;
            server.Url = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
            return server;
        }

        /// <summary>The one form field, "value", that both APIs post; null when absent.</summary>
        static async Task<string> Value(HttpRequest req)
        {
            return req.HasFormContentType ? (string)(await req.ReadFormAsync())["value"] : null;
        }

        /// <summary>An encrypted answer is the whole body; a request that can't be read gets 400.</summary>
        static IResult Reply(string encrypted)
        {
            return encrypted == null ? Results.BadRequest() : Results.Text(encrypted);
        }

        /// <summary>Returns once Ctrl+C or SIGTERM has stopped the server.</summary>
        public void WaitForShutdown()
        {
            app.WaitForShutdown();
        }

        public void Dispose()
        {
            Relay?.Dispose();
            app.StopAsync().GetAwaiter().GetResult();
            ((IDisposable)app).Dispose();
        }
    }
}
