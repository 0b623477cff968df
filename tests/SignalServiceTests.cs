/*
 * Runs SignalService in the test process over WCF and drives it through a client channel, and
 * xUnit shares one SignalServiceHostFixture among all tests of SignalServiceTests, so they also
 * share one database. The fixture sets DataDirectory to a fresh temp directory, finds a free
 * loopback port, opens the host there through Program.Open and builds a BasicHttpBinding channel
 * to it. Dispose closes the factory and the host and then deletes the directory. The tests cover
 * database creation, storing and reading a line, refusing a blank description, the admin row
 * limit, and cleaning and dropping the database, partly by querying SignalContext directly.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using WcfSignalService;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Runs the host on a free loopback port with a fresh database file.
    /// </summary>
    public class SignalServiceHostFixture : IDisposable
    {
        public const string Password = "ADMIN_PASSWORD_PLACEHOLDER";
        private readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly ServiceHost host;
        private readonly ChannelFactory<ISignalService> factory;

        public SignalServiceHostFixture()
        {
            Directory.CreateDirectory(dir);
            // DataDirectory in the AppDomain data is the value that ADO.NET and Entity Framework
            // substitute for |DataDirectory| in connection strings, so it is set before the host
            // opens.
            AppDomain.CurrentDomain.SetData("DataDirectory", dir);
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // Binding to port 0 lets the operating system pick a free port, which is read back
            // here and released so the host can bind it.
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var address = new Uri($"http://localhost:{port}/SignalService");
            host = SignalServiceHost.Program.Open(address);
            factory = new ChannelFactory<ISignalService>(new BasicHttpBinding(), new EndpointAddress(address));
            Service = factory.CreateChannel();
        }

        public ISignalService Service { get; }

        public void Dispose()
        {
            // The client factory is closed before the host it talks to, and the directory is
            // deleted only after both are closed.
            factory.Close();
            host.Close();
            Directory.Delete(dir, true);
        }
    }

    public class SignalServiceTests : IClassFixture<SignalServiceHostFixture>
    {
        private readonly ISignalService service;

        public SignalServiceTests(SignalServiceHostFixture fixture)
        {
            service = fixture.Service;
        }

        private static DataPack Pack(string description, string message)
        {
            return new DataPack { PackDescription = description, Message = message, Data = 2, DateTimeTicks = 42, IsReturned = true };
        }

        /// <summary>
        /// Reads the database directly through a new SignalContext rather than through the service,
        /// counting packs that are attached to no line.
        /// </summary>
        private static int PacksWithoutLine()
        {
            using (var context = new SignalContext())
            {
                return context.DataPacks.Count(p => p.LineDataSet == null);
            }
        }

        [Fact]
        public void ServiceKeepsThePacksOfEachLine()
        {
            Assert.Equal("DbCreated", service.TestConnection());

            Assert.True(service.AddData(Pack("1-Speed", "fast"), 1));

            Assert.Contains("1-Speed", service.GetLines());
            var entry = Assert.Single(service.GetLineData("1-Speed"));
            // Each entry of GetLineData is text holding "Name: value" pairs, so each field is
            // checked as a substring.
            foreach (var field in new[] { "Message: fast", "PackDescription: 1-Speed", "IsReturned: True", "Data: 2", "DateTimeTicks: 42", "LineDescription: 1-Speed" })
            {
                Assert.Contains(field, entry);
            }
            Assert.Contains(entry, service.GetData("1-Speed"));
        }

        [Fact]
        public void AddDataRefusesBlankDescription()
        {
            Assert.False(service.AddData(Pack(" ", "lost"), 1));
        }

        [Fact]
        public void LineKeepsNewestPacksUpToTheAdminLimit()
        {
            service.SetDbLimit(SignalServiceHostFixture.Password, 2);
            foreach (var message in new[] { "one", "two", "three" })
            {
                service.AddData(Pack("2-Path", message), int.MaxValue);
            }
            // The wrong password is expected to leave the limit at 2. After one, two and three,
            // the line holds two and three; adding four pushes out two, which leaves three and
            // four.
            service.SetDbLimit("wrong", 5);
            service.AddData(Pack("2-Path", "four"), int.MaxValue);

            var lineData = service.GetLineData("2-Path");
            Assert.Equal(2, lineData.Length);
            Assert.Contains("Message: three", lineData[0]);
            Assert.Contains("Message: four", lineData[1]);
            // Packs over the limit leave the table too.
            Assert.Equal(0, PacksWithoutLine());
        }

        [Fact]
        public void CleanDbEmptiesLinesAndDropDbLeavesNone()
        {
            service.AddData(Pack("3-Fuel", "full"), 1);

            // CleanDb is expected to keep the line name but remove every pack, including packs
            // attached to no line.
            service.CleanDb(SignalServiceHostFixture.Password);
            Assert.Contains("3-Fuel", service.GetLines());
            Assert.Empty(service.GetLineData("3-Fuel"));
            Assert.Equal(0, PacksWithoutLine());

            service.DropDb(SignalServiceHostFixture.Password);
            // After DropDb, GetLines is expected to report no lines at all.
            Assert.Empty(service.GetLines());
        }
    }
}
