/*
 * A cart row kept in the local database. Its Oid is the local key given on first Save; CentralOid
 * is a separate field.
 */
using DevExpress.Xpo;
using System;

namespace Meltevio.PRIDANIA.Model.Client.local
{
    public class KRCart : XPObject
    {
        public KRCart(Session session) : base(session)
        {
        }

        public DateTime DateLastTested { get; set; }

        public string FrameNumber { get; set; }

        public string RFIDTag { get; set; }

        public int CentralOid { get; set; }
    }
}
