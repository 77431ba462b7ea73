/*
 * Keeps a local XPO database in step with a central server reached over WCF with a
 * BasicHttpBinding whose address comes from app settings. Two endless loops, each suited to its
 * own thread, pull tested carts into the local KRCart table and push passed-cart records back out.
 * The import loop keeps its progress in a LocalSettings row, so a restart continues from the last
 * stored central Oid. Two one-shot helpers read the newest test date for an RFID tag and record a
 * gate pass. Every call opens its own Session.
 */
using DevExpress.Xpo;
using Meltevio.PRIDANIA.Model;
using Meltevio.PRIDANIA.Model.Client;
using Meltevio.PRIDANIA.Model.Client.DTO;
using Meltevio.PRIDANIA.Model.Client.local;
using Meltevio.PRIDANIA.Transport.Services;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.ServiceModel;
using System.Threading;

namespace Meltevio.KR.DbConnector
{
    public static class DBSyncer
    {
        /// <summary>
        /// Never returns. Each pass builds a fresh binding, session and channel, so a broken
        /// connection is not reused on the next pass.
        /// </summary>
        public static void GetCartsFromCentralDB()
        {
            while (true)
            {
                try
                {
                    BasicHttpBinding binding = new BasicHttpBinding();

                    // These 25-second limits cap how long a single pass can hang on a server that
                    // does not answer.
                    binding.OpenTimeout = new TimeSpan(0, 0, 25);
                    binding.CloseTimeout = new TimeSpan(0, 0, 25);
                    binding.SendTimeout = new TimeSpan(0, 0, 25);

                    using Session instance = new Session();
                    instance.ConnectionString = ConfigurationManager.AppSettings["ConnectionString"];

                    // The first LocalSettings row holds the import cursor. When no row exists, one
                    // is created with cursor 0, so the first request starts from Oid 0.
                    var settings = instance.Query<LocalSettings>().FirstOrDefault();
                    if (settings == null)
                    {
                        settings = new LocalSettings(instance)
                        {
                            LastImportedCart = 0,
                            LastImportedDate = DateTime.Now
                        };
                        settings.Save();
                    }

                    EndpointAddress address = new EndpointAddress("http://" + ConfigurationManager.AppSettings["ServerAddress"] + ":" + ConfigurationManager.AppSettings["ServerPort"]);
                    IServerTransportService serverService = ChannelFactory<IServerTransportService>.CreateChannel(binding, address);
                    using var channel = (IClientChannel)serverService;

                    // The stored central Oid of the last imported cart is the starting point of
                    // the request.
                    List<CartDTO> carts = serverService.GetTestedCarts(settings.LastImportedCart);

                    if (carts.Count > 0)
                    {
                        foreach (var item in carts)
                        {
                            KRCart cart = new KRCart(instance)
                            {
                                DateLastTested = item.DateLastTested,
                                FrameNumber = item.FrameNumber,
                                RFIDTag = item.RFIDTag,
                                CentralOid = item.Oid
                            };
                            cart.Save();
                        }
                        // The cursor becomes the Oid of the list's final element. For example,
                        // carts 5, 6 and 9 store 9, which is sent on the next pass.
                        settings.LastImportedCart = carts.Last().Oid;
                        settings.Save();
                    }

                    // A successful pass waits 10 seconds. Any exception instead waits 1 second and
                    // the loop retries.
                    Thread.Sleep(10000);
                }
                catch (Exception)
                {
                    Thread.Sleep(1000);
                }
            }
        }

        public static void PushPassedCartsCentralDB()
        {
            while (true)
            {
                try
                {
                    BasicHttpBinding binding = new BasicHttpBinding();

                    binding.OpenTimeout = new TimeSpan(0, 0, 25);
                    binding.CloseTimeout = new TimeSpan(0, 0, 25);
                    binding.SendTimeout = new TimeSpan(0, 0, 25);

                    using Session instance = new Session();
                    instance.ConnectionString = "XpoProvider=MSSqlServerCE;data source=C:\\Meltevio\\KR\\DB\\local.sdf;";

                    // A null list and an empty list both skip the server call entirely.
                    List<CartPassedDTO> list = DBHelper.GetCartsPassedForSending(20, instance);
                    if (list != null)
                    {
                        if (list.Count > 0)
                        {
                            EndpointAddress address = new EndpointAddress("http://" + ConfigurationManager.AppSettings["ServerAddress"] + ":" + ConfigurationManager.AppSettings["ServerPort"]);
                            IServerTransportService serverService = ChannelFactory<IServerTransportService>.CreateChannel(binding, address);
                            using var channel = (IClientChannel)serverService;

                            bool result = serverService.PushCartsPassed(list, "gateName");
                            Thread.Sleep(1000);
                            if (result)
                            {
                                // Records are marked as sent only when the server returns true. On
                                // false they are left as they were.
                                DBHelper.MarkCartsPassedAsSent(list, instance);
                            }
                        }
                    }

                    // A pass waits 60 seconds, or 120 seconds after any exception.
                    Thread.Sleep(60000);
                }
                catch (Exception)
                {
                    Thread.Sleep(120000);
                }
            }
        }

        public static DateTime? GetLastCheckedDate(string RFIDTag)
        {
            using Session instance = new Session();
            instance.ConnectionString = "XpoProvider=MSSqlServerCE;data source=C:\\Meltevio\\KR\\DB\\local.sdf;";

            // When a tag has several local rows, the one with the highest Oid decides the date.
            var result = instance.Query<KRCart>().OrderByDescending(x => x.Oid).FirstOrDefault(x => x.RFIDTag == RFIDTag);
            if (result != null)
            {
                return result.DateLastTested;
            }
            else
            {
                // Null means no imported cart carries this tag.
                return null;
            }
        }

        public static void WriteCarPassedToLocalDB(string rfidTag, string gateName, string result)
        {
            using Session instance = new Session();
            instance.ConnectionString = "XpoProvider=MSSqlServerCE;data source=C:\\Meltevio\\KR\\DB\\local.sdf;";

            // A new GUID gives each pass its own identifier apart from the local Oid. Uploaded
            // starts false.
            var cartPassed = new CartPassed(instance)
            {
                RFIDTag = rfidTag,
                DatePassed = DateTime.Now,
                Result = result,
                Uid = Guid.NewGuid().ToString(),
                Uploaded = false
            };
            cartPassed.Save();
        }
    }
}
