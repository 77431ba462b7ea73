/*
 * Integration tests run against a stub central server. The static constructor wipes the local
 * database file, writes a two-cart CSV, starts the server on port 8733 and waits until it listens.
 * One test imports carts and checks lookups by tag; the other records two passages, pushes them,
 * and checks the server received them in order with none left unsent.
 */
using CentralServer;
using DevExpress.Xpo;
using Meltevio.PRIDANIA.Model;
using Meltevio.PRIDANIA.Model.Client.local;
using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using Xunit;

namespace Meltevio.KR.DbConnector.Tests
{
    // One class: the tests share DBSyncer's data file.
    public class DBSyncerTests
    {
        private static readonly Session Local = new Session { ConnectionString = "data source=C:\\Meltevio\\KR\\DB\\local.sdf" };

        static DBSyncerTests()
        {
            File.Delete("C:\\Meltevio\\KR\\DB\\local.sdf");
            File.WriteAllText("carts.csv", "1;F;import-1;2026-01-02\n2;F;import-2;2026-03-04");
            // Off the test's thread, where Mono's ServiceHost.Open would leave a transaction.
            new Thread(() => ServerTransportService.Main(new[] { "8733", "carts.csv" })) { IsBackground = true }.Start();
            WaitFor(() => IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners().Any(x => x.Port == 8733));
        }

        [Fact]
        public void ImportedCartsAreLookedUpByTheirLastRow()
        {
            // A stale row for import-2 dated May 6; the test expects the lookup to give the
            // imported March 4 date, so the row stored later must win.
            new KRCart(Local) { RFIDTag = "import-2", DateLastTested = new DateTime(2026, 5, 6) }.Save();
            new Thread(DBSyncer.GetCartsFromCentralDB) { IsBackground = true }.Start();
            WaitFor(() => Local.Query<LocalSettings>().Any(x => x.LastImportedCart > 0));

            Assert.Equal(2, Local.Query<LocalSettings>().Single().LastImportedCart);
            Assert.Equal(new DateTime(2026, 1, 2), DBSyncer.GetLastCheckedDate("import-1"));
            Assert.Equal(new DateTime(2026, 3, 4), DBSyncer.GetLastCheckedDate("import-2"));
            Assert.Null(DBSyncer.GetLastCheckedDate("unknown"));
        }

        [Fact]
        public void RecordedPassagesArePushedOldestFirstAndMarkedSent()
        {
            DBSyncer.WriteCarPassedToLocalDB("push", "gate", "1");
            DBSyncer.WriteCarPassedToLocalDB("push", "gate", "2");
            // Built as tag + position + Uid to match Unsent's tag + Result + Uid, since the
            // results written were "1" and "2", e.g. "push1" followed by the first Uid.
            string[] passages = Local.Query<CartPassed>().Select((x, i) => x.RFIDTag + (i + 1) + x.Uid).ToArray();
            // With count 1, only the first row in Oid order, the oldest passage, comes back.
            Assert.Equal(passages.Take(1), Unsent(1));

            new Thread(DBSyncer.PushPassedCartsCentralDB) { IsBackground = true }.Start();
            WaitFor(() => Unsent(20).Length == 0);
            Assert.Equal(passages, ServerTransportService.Received.Select(x => x.RFIDTag + x.Result + x.Uid));
            Assert.Empty(Unsent(20));
        }

        private static string[] Unsent(int count)
        {
            return DBHelper.GetCartsPassedForSending(count, Local).Select(x => x.RFIDTag + x.Result + x.Uid).ToArray();
        }

        private static void WaitFor(Func<bool> condition)
        {
            // Polls every 100 ms up to 300 times, about 30 seconds, then returns without failing;
            // the asserts that follow report a timeout.
            for (int i = 0; i < 300 && !condition(); i++)
            {
                Thread.Sleep(100);
            }
        }
    }
}
