/*
 * One recorded passage of a tag through a gate, kept in the local database. Uploaded stays false
 * until MarkCartsPassedAsSent sets it, and only rows still false are picked for sending.
 */
using DevExpress.Xpo;
using System;

namespace Meltevio.PRIDANIA.Model.Client.local
{
    public class CartPassed : XPObject
    {
        public CartPassed(Session session) : base(session)
        {
        }

        public string RFIDTag { get; set; }

        public DateTime DatePassed { get; set; }

        public string Result { get; set; }

        public string Uid { get; set; }

        public bool Uploaded { get; set; }
    }
}
