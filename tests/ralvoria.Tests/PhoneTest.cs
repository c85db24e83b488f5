using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Hosting;
using Server;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ralvoria.Tests
{
    /// <summary>
    /// Each test runs the app from its start on the phone stand-in, with a phone data folder of its
    /// own, against a fresh server stand-in on a loopback port that the app's setting names.
    /// </summary>
    public abstract class PhoneTest : IDisposable
    {
        static readonly int Port = FreePort();

        protected readonly string data = Directory.CreateTempSubdirectory("ralvoria-phone-").FullName;
        WebApplication server;
        readonly List<string> queries = new List<string>();

        static PhoneTest() => Environment.SetEnvironmentVariable("RALVORIA_SERVER", $"http://127.0.0.1:{Port}");

        protected PhoneTest()
        {
            StartServer();
            Restart();
        }

        protected Phone.Phone Phone { get; private set; }

        protected static string ServerRoot => $"http://127.0.0.1:{Port}";

        protected void StartServer()
        {
            server = SchoolServer.Build(new[] { "--urls", ServerRoot });
            server.Use((context, next) =>
            {
                lock (queries)
                    queries.Add(Uri.UnescapeDataString(context.Request.QueryString.Value));
                return next();
            });
            server.Start();
        }

        protected void StopServer()
        {
            server.StopAsync().Wait();
            server.DisposeAsync().AsTask().Wait();
            server = null;
        }

        /// <summary>
        /// Starts the app anew on the same phone, as after the phone is switched off and on.
        /// </summary>
        protected string Restart()
        {
            Phone?.Stop();
            Phone = new Phone.Phone(data, TextWriter.Null);
            Phone.Start();
            return Phone.Screen();
        }

        /// <summary>
        /// Carries out the commands in order and returns the screen after the last one.
        /// </summary>
        protected string Do(params string[] commands)
        {
            foreach (var command in commands)
                Phone.Do(command);
            return Phone.Screen();
        }

        protected string LogIn(string email = "jane.doe@example.com", string password = "jane123") =>
            Do("type txt_username " + email, "type txt_password " + password, "tap Login");

        /// <summary>
        /// What the server serves at an address the app names.
        /// </summary>
        protected static string Fetch(string address)
        {
            using var client = new System.Net.Http.HttpClient();
            return client.GetStringAsync(address).Result;
        }

        /// <summary>
        /// Fails when any address the app called so far, as server and proxy logs keep it, holds one of these texts.
        /// </summary>
        protected void AssertNoAddressHolds(params string[] secrets)
        {
            lock (queries)
                Assert.DoesNotContain(queries, q => secrets.Any(q.Contains));
        }

        protected string OpenFromMenu(string entry) => Do("menu", "tap " + entry);

        public void Dispose()
        {
            if (server != null)
                StopServer();
            Directory.Delete(data, true);
        }

        static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
