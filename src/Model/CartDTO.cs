/*
 * One tested cart as GetTestedCarts returns it, with its frame number, RFID tag and last test
 * date.
 */
using System;

namespace Meltevio.PRIDANIA.Model.Client.DTO
{
    public class CartDTO
    {
        public int Oid { get; set; }

        public DateTime DateLastTested { get; set; }

        public string FrameNumber { get; set; }

        public string RFIDTag { get; set; }
    }
}
