/*
 * Runs a console gate: two background threads run DBSyncer's sync loops while the main thread
 * reads tags from standard input. For each tag it prints the last test date or "never tested",
 * then records the passage with "gate" and that same text as its result.
 */
using Meltevio.KR.DbConnector;
using System;
using System.Threading;

namespace Example
{
    public static class Program
    {
        public static void Main()
        {
            new Thread(DBSyncer.GetCartsFromCentralDB) { IsBackground = true }.Start();
            new Thread(DBSyncer.PushPassedCartsCentralDB) { IsBackground = true }.Start();
            string tag;
            // ReadLine gives null at end of input, which ends the loop and the program.
            while ((tag = Console.ReadLine()) != null)
            {
                DateTime? tested = DBSyncer.GetLastCheckedDate(tag);
                string result = tested == null ? "never tested" : "last tested " + tested;
                Console.WriteLine(tag + " " + result);
                DBSyncer.WriteCarPassedToLocalDB(tag, "gate", result);
            }
            // The sync loops catch Mono's abort at exit and wait: end at once.
            Environment.Exit(0);
        }
    }
}
