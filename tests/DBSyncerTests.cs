using DevExpress.Xpo;
using Meltevio.PRIDANIA.Model;
using Meltevio.PRIDANIA.Model.Client.DTO;
using Meltevio.PRIDANIA.Model.Client.local;
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Meltevio.KR.DbConnector.Tests
{
    // One class: every test shares the one data file that DBSyncer names.
    public class DBSyncerTests
    {
        private const string DataFile = "C:\\Meltevio\\KR\\DB\\local.sdf";

        private static readonly Session Local = new Session { ConnectionString = "data source=" + DataFile };

        static DBSyncerTests()
        {
            File.Delete(DataFile);
        }

        [Fact]
        public void PassagesAreSelectedOldestFirstUntilMarkedSent()
        {
            string tag = Guid.NewGuid().ToString();
            DBSyncer.WriteCarPassedToLocalDB(tag, "gate", "1");
            DBSyncer.WriteCarPassedToLocalDB(tag, "gate", "2");
            DBSyncer.WriteCarPassedToLocalDB(tag, "gate", "3");
            var uids = Uids(tag);

            var sending = DBHelper.GetCartsPassedForSending(2, Local);
            Assert.Equal(new[] { tag + " 1 " + uids[0], tag + " 2 " + uids[1] }, sending.Select(Describe));
            DBHelper.MarkCartsPassedAsSent(sending, Local);
            Assert.Equal(new[] { tag + " 3 " + uids[2] }, DBHelper.GetCartsPassedForSending(2, Local).Select(Describe));
        }

        [Fact]
        public void LastCheckedDateIsTheNewestRowsOrNullForAnUnknownTag()
        {
            string tag = Guid.NewGuid().ToString();
            new KRCart(Local) { RFIDTag = tag, DateLastTested = new DateTime(2026, 1, 2) }.Save();
            new KRCart(Local) { RFIDTag = tag, DateLastTested = new DateTime(2026, 3, 4, 5, 6, 7) }.Save();

            Assert.Equal(new DateTime(2026, 3, 4, 5, 6, 7), DBSyncer.GetLastCheckedDate(tag));
            Assert.Null(DBSyncer.GetLastCheckedDate("unknown"));
        }

        private static string[] Uids(string tag)
        {
            return Local.Query<CartPassed>().Where(x => x.RFIDTag == tag).Select(x => x.Uid).ToArray();
        }

        private static string Describe(CartPassedDTO cartPassed)
        {
            return cartPassed.RFIDTag + " " + cartPassed.Result + " " + cartPassed.Uid;
        }
    }
}
