// Stand-in for the web worklist server that the web plug-in (Cyrinor.Plugin.WebApp, through Cyrinor.Tools's Rest.cs) talks to,
// another program that is not part of this tree. A small local HTTP server on 127.0.0.1 answering the two
// calls the client makes:
//   POST <url>orders  JSON {Department, AcquiringDeviceID, Modality} -> 200 and a JSON array of orders
//                     (the worklist it keeps: orders whose Department and Modality are unset or match)
//   POST <url>ecg     multipart/form-data, file field "recording_file" -> 201, the file stored in the
//                     upload folder
// Both check HTTP Basic credentials; wrong or missing ones get 403 Forbidden.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Cyrinor.Stubs.WebServer
{
    public sealed class WorklistServer : IAsyncDisposable
    {
        private readonly string _username;
        private readonly string _password;
        private readonly List<JsonObject> _orders;
        private readonly string _uploadFolder;
        private WebApplication _app;

        /// <param name="worklistFile">JSON array of orders: the worklist fields plus optional Department and Modality</param>
        public WorklistServer(string username, string password, string worklistFile, string uploadFolder)
        {
            _username = username;
            _password = password;
            _orders = JsonNode.Parse(File.ReadAllText(worklistFile)).AsArray().Select(o => o.AsObject()).ToList();
            _uploadFolder = uploadFolder;
            Directory.CreateDirectory(uploadFolder);
        }

        /// <summary>Starts listening; returns the base URL ("http://127.0.0.1:port/").</summary>
        public async Task<string> StartAsync(string url = "http://127.0.0.1:0")
        {
            WebApplicationBuilder builder = WebApplication.CreateSlimBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls(url);
            _app = builder.Build();
            _app.MapPost("/orders", Orders);
            _app.MapPost("/ecg", Ecg);
            await _app.StartAsync();
            string address = _app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
            return address.TrimEnd('/') + "/";
        }

        private bool Authorized(HttpRequest request)
        {
            string header = request.Headers.Authorization;
            if (header == null || !header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase)) { return false; }
            string credentials;
            try { credentials = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim())); }
            catch (FormatException) { return false; }
            return credentials == _username + ":" + _password;
        }

        private async Task<IResult> Orders(HttpRequest request)
        {
            if (!Authorized(request)) { return Results.StatusCode(StatusCodes.Status403Forbidden); }
            JsonObject query;
            try { query = (await JsonNode.ParseAsync(request.Body))?.AsObject(); }
            catch (JsonException) { return Results.BadRequest(); }
            if (query == null) { return Results.BadRequest(); }
            string department = (string)query["Department"];
            string modality = (string)query["Modality"];
            List<JsonObject> orders;
            lock (_orders)
            {
                orders = _orders.Where(o => Matches(o, "Department", department) && Matches(o, "Modality", modality)).ToList();
            }
            return Results.Text(new JsonArray(orders.Select(o => o.DeepClone()).ToArray()).ToJsonString(), "application/json");
        }

        private static bool Matches(JsonObject order, string field, string value)
        {
            string own = (string)order[field];
            return String.IsNullOrEmpty(own) || own == value;
        }

        private async Task<IResult> Ecg(HttpRequest request)
        {
            if (!Authorized(request)) { return Results.StatusCode(StatusCodes.Status403Forbidden); }
            if (!request.HasFormContentType) { return Results.BadRequest(); }
            IFormFile file = (await request.ReadFormAsync()).Files["recording_file"];
            if (file == null || file.Length == 0) { return Results.BadRequest(); }
            string name = DateTime.UtcNow.ToString("yyyyMMddHHmmssfff") + "_" + Guid.NewGuid().ToString("N") + "_" + Path.GetFileName(file.FileName);
            using (FileStream stream = File.Create(Path.Combine(_uploadFolder, name)))
            {
                await file.CopyToAsync(stream);
            }
            return Results.StatusCode(StatusCodes.Status201Created);
        }

        public async ValueTask DisposeAsync()
        {
            if (_app != null) { await _app.DisposeAsync(); _app = null; }
        }
    }
}
