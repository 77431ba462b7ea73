/*
 * Works the local upload queue in two steps. GetCartsPassedForSending copies up to count unsent
 * passages into DTOs; once those are sent, MarkCartsPassedAsSent flags the rows whose Uid is in
 * that list, so the next fetch skips them.
 */
using DevExpress.Xpo;
using Meltevio.PRIDANIA.Model.Client.DTO;
using Meltevio.PRIDANIA.Model.Client.local;
using System.Collections.Generic;
using System.Linq;

namespace Meltevio.PRIDANIA.Model
{
    public static class DBHelper
    {
        public static List<CartPassedDTO> GetCartsPassedForSending(int count, Session session)
        {
            return session.Query<CartPassed>().Where(x => !x.Uploaded).Take(count).Select(x => new CartPassedDTO { RFIDTag = x.RFIDTag, DatePassed = x.DatePassed, Result = x.Result, Uid = x.Uid }).ToList();
        }

        public static void MarkCartsPassedAsSent(List<CartPassedDTO> list, Session session)
        {
            // Rows are matched by Uid alone, so rows sharing a Uid are all marked, and an empty
            // list marks nothing.
            foreach (var cartPassed in session.Query<CartPassed>().Where(x => list.Any(y => y.Uid == x.Uid)).ToList())
            {
                cartPassed.Uploaded = true;
                cartPassed.Save();
            }
        }
    }
}
