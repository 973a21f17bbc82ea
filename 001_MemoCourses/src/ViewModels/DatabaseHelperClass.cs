/*
 * Reads and writes the app's SQLite tables through sqlite-net, with one short-lived connection per
 * call. Every method opens a connection on App.DB_PATH, sets a busy timeout, does its work, and
 * disposes the connection when its using block ends. No connection or state is shared between
 * calls, so they can run in any order. Each ReadAll method loads a whole table into a new
 * ObservableCollection, or returns null if anything throws. Writes run inside RunInTransaction.
 * The single-row updates first check that a row with the object's ID exists, while the bulk
 * updates change one column on every row of a table.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using MemoCourses.Models;
using SQLite;

namespace MemoCourses.ViewModels
{
    /// <summary>
    /// Holds no fields, so an instance can be created wherever it is needed and its methods called
    /// in any order.
    /// </summary>
    class DatabaseHelperClass
    {
        #region Unit
        /// <summary>
        /// Returns every Unit row. An empty table gives an empty collection, while any failure,
        /// such as the connection not opening, gives null, so callers must handle both cases.
        /// </summary>
        public ObservableCollection<Unit> ReadAllUnit()
        {
            try
            {
                // The using block disposes the connection even on the early return below, closing
                // it before the collection reaches the caller.
                using (var conn = new SQLiteConnection(App.DB_PATH))
                {
                    // TimeSpan(0, 0, 90) is hours, minutes, seconds, so a call waits up to 90
                    // seconds on a locked database before sqlite-net fails with an error.
                    conn.BusyTimeout = new TimeSpan(0, 0, 90);
                    // ToList runs the query now, while the connection is still open; a deferred
                    // query would only run after the connection was disposed. The collection holds
                    // those rows in memory, so later edits to it do not reach the database.
                    return new ObservableCollection<Unit>(conn.Table<Unit>().ToList());
                }
            }
            catch (Exception ex)
            {
                // Only the read methods catch exceptions; the insert, update and delete methods
                // below let failures reach their caller.
                return null;
            }
        }
        #endregion

        #region ListeAchats
        /// <summary>
        /// Same pattern as ReadAllUnit, for the ListeAchats table: all rows, an empty collection
        /// for an empty table, null on any failure.
        /// </summary>
        public ObservableCollection<ListeAchats> ReadAllListeAchats()
        {
            try
            {
                using (var conn = new SQLiteConnection(App.DB_PATH))
                {
                    conn.BusyTimeout = new TimeSpan(0, 0, 90);
                    return new ObservableCollection<ListeAchats>(conn.Table<ListeAchats>().ToList());
                }
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        #endregion

        #region Categories
        /// <summary>
        /// Same read pattern for Categorie; note that Categotri below is a separate type with its
        /// own table.
        /// </summary>
        public ObservableCollection<Categorie> ReadAllCategorie()
        {
            try
            {
                using (var conn = new SQLiteConnection(App.DB_PATH))
                {
                    conn.BusyTimeout = new TimeSpan(0, 0, 90);
                    return new ObservableCollection<Categorie>(conn.Table<Categorie>().ToList());
                }
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        #endregion

        #region Categotri
        public ObservableCollection<Categotri> ReadAllCategotri()
        {
            try
            {
                using (var conn = new SQLiteConnection(App.DB_PATH))
                {
                    conn.BusyTimeout = new TimeSpan(0, 0, 90);
                    return new ObservableCollection<Categotri>(conn.Table<Categotri>().ToList());
                }
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        #endregion

        #region Articles
        public ObservableCollection<Article> ReadAllArticle()
        {
            try
            {
                using (var conn = new SQLiteConnection(App.DB_PATH))
                {
                    conn.BusyTimeout = new TimeSpan(0, 0, 90);
                    return new ObservableCollection<Article>(conn.Table<Article>().ToList());
                }
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        #endregion

        #region Paniers
        public ObservableCollection<Panier> ReadAllPanier()
        {
            try
            {
                using (var conn = new SQLiteConnection(App.DB_PATH))
                {
                    conn.BusyTimeout = new TimeSpan(0, 0, 90);
                    return new ObservableCollection<Panier>(conn.Table<Panier>().ToList());
                }
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        #endregion

        #region ArtPanier
        public ObservableCollection<ArtPanier> ReadAllArtPanier()
        {
            try
            {
                using (var conn = new SQLiteConnection(App.DB_PATH))
                {
                    conn.BusyTimeout = new TimeSpan(0, 0, 90);
                    return new ObservableCollection<ArtPanier>(conn.Table<ArtPanier>().ToList());
                }
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        #endregion

        #region Parametre
        public ObservableCollection<Parametre> ReadAllParametre()
        {
            try
            {
                using (var conn = new SQLiteConnection(App.DB_PATH))
                {
                    conn.BusyTimeout = new TimeSpan(0, 0, 90);
                    return new ObservableCollection<Parametre>(conn.Table<Parametre>().ToList());
                }
            }
            catch (Exception ex)
            {
                return null;
            }
        }
        #endregion

        #region HistPrix
        public ObservableCollection<HistPrix> ReadAllHistPrix()
        {
            try
            {
                using (var conn = new SQLiteConnection(App.DB_PATH))
                {
                    conn.BusyTimeout = new TimeSpan(0, 0, 90);
                    return new ObservableCollection<HistPrix>(conn.Table<HistPrix>().ToList());
                }
            }
            catch (Exception ex)
            {
                return null;
            }
        }
        #endregion
        #region Insert ArtPanier
        /// <summary>
        /// Adds one ArtPanier row. The Insert and Delete overloads in this class are chosen by the
        /// argument's type.
        /// </summary>
        public void Insert(ArtPanier objArtPanier)
        {
            using (var conn = new SQLiteConnection(App.DB_PATH))
            {
                conn.BusyTimeout = new TimeSpan(0, 0, 90);
                // RunInTransaction commits when the action returns, and rolls back and rethrows if
                // it throws, so a failed insert leaves the table as it was.
                conn.RunInTransaction(() =>
                {
                    // sqlite-net writes the object's mapped columns; if the table's key is
                    // auto-increment, the new key is set back on the object after the insert.
                    conn.Insert(objArtPanier);
                });
            }

        }
        #endregion
        #region Insert HistPrix
        public void Insert(HistPrix objHistPrix)
        {
            using (var conn = new SQLiteConnection(App.DB_PATH))
            {
                conn.BusyTimeout = new TimeSpan(0, 0, 90);
                conn.RunInTransaction(() =>
                {
                    conn.Insert(objHistPrix);
                });
            }

        }
        #endregion
        #region Delete HistPrix
        /// <summary>
        /// Deletes by the object's primary key without first checking that the row exists; a
        /// missing row simply deletes nothing.
        /// </summary>
        public void Delete(HistPrix objHistPrix)
        {
            using (var conn = new SQLiteConnection(App.DB_PATH))
            {
                conn.BusyTimeout = new TimeSpan(0, 0, 90);
                conn.RunInTransaction(() =>
                {
                    conn.Delete(objHistPrix);
                });
            }

        }
        #endregion
        #region UPDATE ArtPanier
        /// <summary>
        /// Rewrites an existing ArtPanier row from objArtPanier, or does nothing when no row has
        /// its ID, so this method never creates a row.
        /// </summary>
        public void UpdateArtPanier(ArtPanier objArtPanier)
        {
            using (var conn = new SQLiteConnection(App.DB_PATH))
            {
                conn.BusyTimeout = new TimeSpan(0, 0, 90);
                // The lookup matches the Id column against the object's ID property. Only whether
                // a row comes back matters; the old values themselves are not used.
                var old = conn.Query<ArtPanier>("select * from ArtPanier where Id = ?", objArtPanier.ID).FirstOrDefault();
                if (old != null)
                {
                    conn.RunInTransaction(() =>
                    {
                        // Update writes every mapped column by primary key, so any property left
                        // unset on objArtPanier overwrites the stored value.
                        conn.Update(objArtPanier);

                    });
                }
            }
        }
        #endregion
        #region Update all item ColorChkBox
        /// <summary>
        /// Sets ColorChkBox to the same value on every ArtPanier row, since the statement has no
        /// WHERE clause.
        /// </summary>
        public void ChangeColorChkBoxArtPanier(string newColorChkBoxValue)
        {

            using (var conn = new SQLiteConnection(App.DB_PATH))
            {
                conn.BusyTimeout = new TimeSpan(0, 0, 90);
                conn.RunInTransaction(() =>
                {
                    // The value is bound to the ? placeholder as a parameter rather than pasted
                    // into the SQL text.
                    conn.Execute("UPDATE ArtPanier SET ColorChkBox = ?", newColorChkBoxValue);

                });
            }

        }
        #endregion
        #region Update all item Note
        /// <summary>
        /// Overwrites the Note of every ArtPanier row with newNote; no row is skipped.
        /// </summary>
        public void UpdateAllItemArtPanier(string newNote)
        {

            using (var conn = new SQLiteConnection(App.DB_PATH))
            {
                conn.BusyTimeout = new TimeSpan(0, 0, 90);
                conn.RunInTransaction(() =>
                {
                    conn.Execute("UPDATE ArtPanier SET Note = ?", newNote);

                });
            }

        }
        #endregion
        #region Update all item ColorChkBox
        /// <summary>
        /// The same bulk change as ChangeColorChkBoxArtPanier, applied to every row of the Panier
        /// table instead.
        /// </summary>
        public void ChangeColorChkBoxPanier(string newColorChkBoxValue)
        {

            using (var conn = new SQLiteConnection(App.DB_PATH))
            {
                conn.BusyTimeout = new TimeSpan(0, 0, 90);
                conn.RunInTransaction(() =>
                {
                    conn.Execute("UPDATE Panier SET ColorChkBox = ?", newColorChkBoxValue);

                });
            }

        }
        #endregion
        #region UPDATE Categotri
        /// <summary>
        /// Like UpdateArtPanier, for Categotri: only an existing row with the same ID is rewritten.
        /// </summary>
        public void UpdateCategotri(Categotri objCategotri)
        {
            using (var conn = new SQLiteConnection(App.DB_PATH))
            {
                conn.BusyTimeout = new TimeSpan(0, 0, 90);
                var old = conn.Query<Categotri>("select * from Categotri where Id = ?", objCategotri.ID).FirstOrDefault();
                if (old != null)
                {
                    conn.RunInTransaction(() =>
                    {
                        conn.Update(objCategotri);

                    });
                }
            }
        }
        #endregion
        #region UPDATE Parameters
        /// <summary>
        /// Saves a changed Parametre row. A Parametre whose ID is not in the table is dropped
        /// without any error.
        /// </summary>
        public void UpdateParam(Parametre objParam)
        {
            using (var conn = new SQLiteConnection(App.DB_PATH))
            {
                conn.BusyTimeout = new TimeSpan(0, 0, 90);
                var old = conn.Query<Parametre>("select * from Parametre where Id = ?", objParam.ID).FirstOrDefault();
                if (old != null)
                {
                    conn.RunInTransaction(() =>
                    {
                        conn.Update(objParam);

                    });
                }
            }
        }
        #endregion
        #region UPDATE HistPrix
        /// <summary>
        /// The same check-then-update as the other Update methods, for HistPrix.
        /// </summary>
        public void UpdateHistPrix(HistPrix objHistPrix)
        {
            using (var conn = new SQLiteConnection(App.DB_PATH))
            {
                conn.BusyTimeout = new TimeSpan(0, 0, 90);
                var old = conn.Query<HistPrix>("select * from HistPrix where Id = ?", objHistPrix.ID).FirstOrDefault();
                if (old != null)
                {
                    conn.RunInTransaction(() =>
                    {
                        conn.Update(objHistPrix);

                    });
                }
            }
        }
        #endregion

        #region Destinataires
        /// <summary>
        /// Reads all Destinataire rows, returning null on failure like the other ReadAll methods.
        /// </summary>
        public ObservableCollection<Destinataire> ReadAllDestinataire()
        {
            try
            {
                using (var conn = new SQLiteConnection(App.DB_PATH))
                {
                    conn.BusyTimeout = new TimeSpan(0, 0, 90);
                    return new ObservableCollection<Destinataire>(conn.Table<Destinataire>().ToList());
                }
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        #endregion

        #region HistPaniers
        public ObservableCollection<HistPaniers> ReadAllHistPaniers()
        {
            try
            {
                using (var conn = new SQLiteConnection(App.DB_PATH))
                {
                    conn.BusyTimeout = new TimeSpan(0, 0, 90);
                    return new ObservableCollection<HistPaniers>(conn.Table<HistPaniers>().ToList());
                }
            }
            catch (Exception ex)
            {
                return null;
            }
        }
        #endregion
        #region Insert HistPaniers
        /// <summary>
        /// Insert overload for HistPaniers, with the same transaction handling as the ArtPanier
        /// insert.
        /// </summary>
        public void Insert(HistPaniers objHistPaniers)
        {
            using (var conn = new SQLiteConnection(App.DB_PATH))
            {
                conn.BusyTimeout = new TimeSpan(0, 0, 90);
                conn.RunInTransaction(() =>
                {
                    conn.Insert(objHistPaniers);
                });
            }

        }
        #endregion
        #region UPDATE HistPaniers
        /// <summary>
        /// Check-then-update for HistPaniers: a missing ID leaves the table untouched.
        /// </summary>
        public void UpdateHistPaniers(HistPaniers objHistPaniers)
        {
            using (var conn = new SQLiteConnection(App.DB_PATH))
            {
                conn.BusyTimeout = new TimeSpan(0, 0, 90);
                var old = conn.Query<HistPaniers>("select * from HistPaniers where Id = ?", objHistPaniers.ID).FirstOrDefault();
                if (old != null)
                {
                    conn.RunInTransaction(() =>
                    {
                        conn.Update(objHistPaniers);

                    });
                }
            }
        }
        #endregion
        #region Delete HistPaniers
        /// <summary>
        /// Delete overload for HistPaniers, removing by primary key like Delete(HistPrix).
        /// </summary>
        public void Delete(HistPaniers objHistPaniers)
        {
            using (var conn = new SQLiteConnection(App.DB_PATH))
            {
                conn.BusyTimeout = new TimeSpan(0, 0, 90);
                conn.RunInTransaction(() =>
                {
                    conn.Delete(objHistPaniers);
                });
            }

        }
        #endregion
    }
}
