// Stand-in for the central server.
using Meltevio.PRIDANIA.Model.Client.DTO;
using Meltevio.PRIDANIA.Transport.Services;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;

namespace CentralServer
{
    public class ServerTransportService : IServerTransportService
    {
        public static readonly ConcurrentQueue<CartPassedDTO> Received = new ConcurrentQueue<CartPassedDTO>();

        private static string file;

        // Takes the port and a carts file, a line each: Oid;FrameNumber;RFIDTag;DateLastTested.
        public static void Main(string[] args)
        {
            file = args[1];
            var host = new ServiceHost(typeof(ServerTransportService));
            host.AddServiceEndpoint(typeof(IServerTransportService), new BasicHttpBinding(), "http://localhost:" + args[0]);
            host.Open();
            Thread.Sleep(Timeout.Infinite);
        }

        public List<CartDTO> GetTestedCarts(int lastImportedCart)
        {
            var carts = File.ReadAllLines(file).Select(line => line.Split(';')).Select(cart => new CartDTO { Oid = int.Parse(cart[0]), FrameNumber = cart[1], RFIDTag = cart[2], DateLastTested = DateTime.Parse(cart[3]) });
            return carts.Where(cart => cart.Oid > lastImportedCart).OrderBy(cart => cart.Oid).ToList();
        }

        public bool PushCartsPassed(List<CartPassedDTO> cartsPassed, string gateName)
        {
            foreach (var cart in cartsPassed)
            {
                Console.WriteLine(gateName + ": " + cart.RFIDTag + ", " + cart.Result + ", " + cart.Uid);
                Received.Enqueue(cart);
            }
            return true;
        }
    }
}
