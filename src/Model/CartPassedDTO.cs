/*
 * The wire copy of a CartPassed without the Uploaded flag; its Uid is what later marks the local
 * row as sent.
 */
using System;

namespace Meltevio.PRIDANIA.Model.Client.DTO
{
    public class CartPassedDTO
    {
        public string RFIDTag { get; set; }

        public DateTime DatePassed { get; set; }

        public string Result { get; set; }

        public string Uid { get; set; }
    }
}
