/*
 * Records a synchronisation row for a client through App.Database when the list has no entry for
 * that client. GetAllSynchDateTimes appends one blank entry to the instance's in-memory collection
 * and returns it. CreateSynchDatime reads that collection from a fresh instance before deciding
 * what to save.
 */
using System;
using System.Linq;

using System.Collections.ObjectModel;
using MemoCourses.Models;

namespace MemoCourses.ViewModels
{
    class SynchDatimeList
    {
        /// <summary>
        /// Starts empty and grows by one blank entry each time GetAllSynchDateTimes is called;
        /// nothing else fills it.
        /// </summary>
        ObservableCollection<SynchDatime> _DB_SynchDatimeList = new ObservableCollection<SynchDatime>();

        //createDB synchdatime
        public async void CreateSynchDatime(int ClientID)
        {
            // Being async void, callers cannot await the save or catch its exceptions.
            var db_SynchDatime = new SynchDatimeList();
            ObservableCollection<SynchDatime> DB_SynchDatimeList = db_SynchDatime.GetAllSynchDateTimes();

            var count = DB_SynchDatimeList.Count();
            var client = DB_SynchDatimeList.Where(x => x.ClientID == ClientID).FirstOrDefault();

            if (count == 0)
            {

                SynchDatime synchDatime = new SynchDatime();
                synchDatime.ClientID = ClientID;
                synchDatime.SynchType = null;
                // new DateTime() is DateTime.MinValue, which is 1 January 0001.
                synchDatime.DateSynch = new DateTime();

                await App.Database.SaveSynchDateTimeAsync(synchDatime);
            }
            else if (count > 0)
            {
                if (client == null)
                {
                    SynchDatime synchDatime1 = new SynchDatime();
                    synchDatime1.ClientID = ClientID;
                    synchDatime1.SynchType = null;
                    // A client not yet listed gets a null SynchType and a DateSynch of 1 January
                    // 1900.
                    synchDatime1.DateSynch = new DateTime(1900,1,1);

                    await App.Database.SaveSynchDateTimeAsync(synchDatime1);
                }

            }
        }

        //GetAll
        public ObservableCollection<SynchDatime> GetAllSynchDateTimes()
        {
            var SelectQuery = (from note in _DB_SynchDatimeList
                               select new SynchDatime
                               {
                                   ID = note.ID,
                                   ClientID = note.ClientID,
                                   DateSynch = note.DateSynch,
                                   SynchType = note.SynchType,
                               }).ToList();

            // Each call appends this blank entry (ID and ClientID 0, default DateSynch, null
            // SynchType). It then returns the live collection itself.
            SynchDatime SynchDatimeAllEntry = new SynchDatime();

            //ajoute tout
            _DB_SynchDatimeList.Add(SynchDatimeAllEntry);

            return _DB_SynchDatimeList;
        }
    }
}
