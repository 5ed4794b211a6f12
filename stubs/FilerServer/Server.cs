// stubs/FilerServer: stand-in for the filing server the app names (SEI_SERVER_URL), which cannot be
// had. It serves under /filer/ what the app posts; its filer accounts, each with its document's
// cover page, come from filers.json beside it, and every answer is computed from them and from
// what was posted. Mail is not sent: it is logged and kept in Outbox.
// Start: dotnet run --project stubs/FilerServer -- --urls http://127.0.0.1:5080
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Writer;

namespace FilerServer
{
    public class Filer
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public int Positions { get; set; }
        public int DocumentId { get; set; }
        /// <summary>The cover page: its fields keep the kinds (text or true/false) the data file gives them.</summary>
        public JsonObject Document { get; set; }
        /// <summary>The app's clock when the draft was last created; null before.</summary>
        public string DraftCreated { get; set; }
        /// <summary>The e-filing's signature, date and notification e-mail; null before.</summary>
        public JsonObject Efiling { get; set; }
    }

    public static class Server
    {
        public static List<Filer> Filers;
        public static readonly List<string> Outbox = new List<string>();

        public static void Main(string[] args) => Start(args).Run();

        /// <summary>Loads the filers afresh from the data file, with an empty outbox.</summary>
        public static void Load()
        {
            using (var data = typeof(Server).Assembly.GetManifestResourceStream("filers.json"))
                Filers = JsonSerializer.Deserialize<List<Filer>>(data);
            Outbox.Clear();
        }

        /// <summary>Loads the filers and builds the server; the caller runs it.</summary>
        public static WebApplication Start(string[] args)
        {
            Load();
            var builder = WebApplication.CreateBuilder(args);
            builder.Services.ConfigureHttpJsonOptions(options => options.SerializerOptions.PropertyNamingPolicy = null);
            var app = builder.Build();
            var documents = app.MapGroup("/filer/SEI/Documents");

            documents.MapPost("SEI_Initialization", async (HttpRequest request) =>
            {
                var form = await request.ReadFormAsync();
                var filer = Find(form["UserName"], form["Password"]);
                return filer == null ? Refused("The e-mail or password is not correct.")
                    : Results.Json(new { IsValid = true, Message = "", PositionCount = filer.Positions, filer.DocumentId });
            });

            documents.MapPost("SEI_NeedPassword", async (HttpRequest request) =>
            {
                var userName = (string)(await request.ReadFormAsync())["UserName"];
                var filer = Filers.FirstOrDefault(f => string.Equals(f.UserName, userName, StringComparison.OrdinalIgnoreCase));
                if (filer == null)
                    return Refused("No filer has the e-mail " + userName + ".");
                var mail = $"To {filer.UserName}: your Form 700 password is {filer.Password}";
                Outbox.Add(mail);
                app.Logger.LogInformation("Mail sent. {Mail}", mail);
                return Results.Json(new { IsValid = true, Message = "Your password was sent to " + filer.UserName + "." });
            });

            // Each document request checks the login and the document, does its work, then
            // answers the whole document.
            void MapDocumentPost(string path, Action<Filer, IFormCollection> work) =>
                documents.MapPost(path, async (HttpRequest request) =>
                {
                    var form = await request.ReadFormAsync();
                    var filer = FindDocument(form);
                    if (filer == null)
                        return Refused("The login or the document is not valid.");
                    work(filer, form);
                    return Answer(filer);
                });

            // Saves only the cover-page fields sent.
            MapDocumentPost("SEI_CoverPageDataEntry", (filer, form) =>
            {
                foreach (var field in form.Where(f => filer.Document.ContainsKey(f.Key)))
                    filer.Document[field.Key] = filer.Document[field.Key]?.GetValueKind() is JsonValueKind.True or JsonValueKind.False
                        ? JsonValue.Create(bool.Parse(field.Value)) : JsonValue.Create((string)field.Value);
            });

            MapDocumentPost("SEI_CreateDraft", (filer, form) => filer.DraftCreated = form["SystemTime"]);

            MapDocumentPost("SEI_Efile", (filer, form) => filer.Efiling = new JsonObject
            {
                ["EfileSignature"] = (string)form["EfileSignature"],
                ["EfileSignatureDate"] = (string)form["EfileSignatureDate"],
                ["EfileNotificationEmail"] = (string)form["EfileNotificationEmail"],
            });

            // The draft as a PDF of the document's fields, for the filer named in the headers.
            documents.MapGet("SEI_ViewDraft/{documentId}", (HttpRequest request, int documentId) =>
            {
                var filer = Find(request.Headers["FilerUserName"], request.Headers["FilerPassword"]);
                if (filer == null || filer.DocumentId != documentId)
                    return Results.Unauthorized();
                var pdf = new PdfDocumentBuilder();
                var font = pdf.AddStandard14Font(Standard14Font.Helvetica);
                var page = pdf.AddPage(PageSize.Letter);
                var lines = new[] { $"Form 700 Cover Page - Draft of document {documentId}" }
                    .Concat(filer.Document.Select(field => $"{field.Key}: {field.Value}"));
                var y = 750;
                foreach (var line in lines)
                {
                    page.AddText(line, 10, new PdfPoint(50, y), font);
                    y -= 14;
                }
                return Results.File(pdf.Build(), "application/pdf");
            });
            return app;
        }

        static Filer Find(string userName, string password) =>
            Filers.FirstOrDefault(f => string.Equals(f.UserName, userName, StringComparison.OrdinalIgnoreCase) && f.Password == password);

        static Filer FindDocument(IFormCollection form)
        {
            var filer = Find(form["UserName"], form["Password"]);
            return filer != null && form["DocumentId"] == filer.DocumentId.ToString() ? filer : null;
        }

        static IResult Refused(string message) => Results.Json(new { IsValid = false, Message = message });

        static IResult Answer(Filer filer)
        {
            var answer = filer.Document.DeepClone().AsObject();
            answer["IsValid"] = true;
            answer["Message"] = "";
            return Results.Json(answer);
        }
    }
}
