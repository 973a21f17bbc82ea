/*
 * Holds one synchronisation record: its row ID, client ID, date and sync type.
 */
using System;

namespace MemoCourses.Models
{
    public class SynchDatime
    {
        public int ID { get; set; }
        public int ClientID { get; set; }
        public DateTime DateSynch { get; set; }
        public string SynchType { get; set; }

    }
}
