/*
 * Shared base for the UI tests. A static constructor runs once per process: it moves the app's
 * data directory into a temporary folder, picks a free loopback port, exports the server address,
 * routes activity output into a shared list and starts the filing server. Each test's constructor
 * then reloads the server data, clears that list and deletes the local database file, so every
 * test starts from the same state. Helpers drive the device with text commands and read views of
 * the top activity by id. Parallel runs are disabled because the server, output list and database
 * file are shared by the whole process.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Android.App;
using Android.Widget;
using FilerServer;
using Microsoft.AspNetCore.Builder;
using Stubs;
using SeiMobile.Core;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SeiMobile.Tests
{
    /// <summary>
    /// Runs the app on the stand-in device (stubs/Device) against the filing-server stand-in, both
    /// started once in this process; each test starts with a fresh local database and server data.
    /// </summary>
    public abstract class AppTest
    {
        /// <summary>
        /// Collects every line the activities write, such as toasts and opened intents; appends
        /// take a lock on the list itself.
        /// </summary>
        protected static readonly List<string> Output = new List<string>();
        static readonly string Url;
        static WebApplication server;

        static AppTest()
        {
            // XDG_DATA_HOME sets where .NET places local application data on Unix, so the database
            // lands in a new empty temp folder.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory().FullName);
            // Port 0 lets the OS choose a free port; the listener is stopped again so the server
            // can bind that same port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Environment.SetEnvironmentVariable("SEI_SERVER_URL", Url + "/filer/");
            Activity.Output = line => { lock (Output) Output.Add(line); };
            StartServer();
        }

        protected AppTest()
        {
            // Server data is reset first, then output is cleared, then the database file is
            // removed so the next launch recreates it; File.Delete does nothing if the file is
            // absent.
            Server.Load();
            Output.Clear();
            File.Delete(Database.DatabaseFilePath);
        }

        static void StartServer()
        {
            server = Server.Start(new[] { "--urls", Url, "--Logging:LogLevel:Default=Warning" });
            server.StartAsync().Wait();
        }

        /// <summary>
        /// Stops the server only while the action runs and restarts it even if the action throws,
        /// so later tests still find a server.
        /// </summary>
        protected static void WithoutServer(Action action)
        {
            server.StopAsync().Wait();
            try { action(); }
            finally { StartServer(); }
        }

        /// <summary>
        /// Tests read and write this first filer's Document, Efiling and Password directly, both to
        /// seed server state and to check it.
        /// </summary>
        protected static Filer Jane => Server.Filers[0];

        protected static void Do(params string[] commands)
        {
            foreach (var command in commands)
                Device.Run(command);
        }

        protected static void LogIn(string email = "jane.filer@example.org", string password = "form700")
        {
            Device.Launch(false);
            Do("type etCoverPageEmail " + email, "type etCoverPagePassword " + password, "click btnCoverPageLogin");
        }

        /// <summary>Logs Jane in and goes on through the given number of cover-page screens unchanged.</summary>
        protected static void LogInAndPass(int screens)
        {
            LogIn();
            // Submit buttons in screen order; Take keeps the first N, so 2 passes name and address
            // and stops on jurisdiction.
            foreach (var button in new[] { "btnCoverPageName_Submit", "btnCoverPageAddress_Submit", "btnCoverPageJurisdiction_Submit",
                "btnCoverPageStatementType_Submit", "btnCoverPageOffice_Submit" }.Take(screens))
                Do("click " + button);
        }

        protected static string Screen => Activity.Top?.GetType().Name;

        /// <summary>
        /// Single throws when no view, or more than one, has the id; the as-cast gives null for a
        /// view of another type.
        /// </summary>
        protected static T View<T>(string id) where T : class =>
            Activity.Top.ContentView.Descendants.Single(v => v.IdName == id) as T;

        protected static string Text(string id) => View<TextView>(id).Text;

        protected static string Error(string id) => View<TextView>(id).Error;

        protected static LocalData Local()
        {
            // Opens its own connection and disposes it once the record has been read.
            using (var db = new Database(Database.DatabaseFilePath))
                return db.GetLocalData();
        }
    }
}
