/*
 * Local record of import progress; the tests expect a single row whose LastImportedCart equals the
 * highest imported Oid.
 */
using DevExpress.Xpo;
using System;

namespace Meltevio.PRIDANIA.Model.Client.local
{
    public class LocalSettings : XPObject
    {
        public LocalSettings(Session session) : base(session)
        {
        }

        public int LastImportedCart { get; set; }

        public DateTime LastImportedDate { get; set; }
    }
}
