/*
 * Wraps one asynchronous SQLite connection over a single database file and gives the stored model
 * types read-all, read-by-ID, save and delete operations, with a few types having only save, or
 * save and delete. The constructor must finish first, since it creates the tables that the other
 * methods query. Every other method returns the library's task without awaiting it, so callers
 * await the result and see any database error there. Save chooses between insert and update from
 * the object's ID alone, and each method passes the library's row count or row object back
 * unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SQLite;
using MemoCourses.Models;

namespace MemoCourses.ViewModels
{
    public class MemoCoursesDatabase
    {
        /// <summary>
        /// Set once in the constructor and shared by every method, so all reads and writes go to
        /// the file named by dbPath.
        /// </summary>
        readonly SQLiteAsyncConnection _database;

        /// <summary>
        /// sqlite-net's default open flags create the file at dbPath when it does not exist yet.
        /// </summary>
        public MemoCoursesDatabase(string dbPath)
        {
            _database = new SQLiteAsyncConnection(dbPath);
            // Each Wait blocks the constructing thread until that table exists, so the object is
            // ready as soon as construction returns. CreateTableAsync keeps an existing table's
            // rows and adds newly declared columns. A failure here leaves the constructor as an
            // AggregateException.
            _database.CreateTableAsync<Unit>().Wait();
            _database.CreateTableAsync<ListeAchats>().Wait();
            _database.CreateTableAsync<Categorie>().Wait();
            _database.CreateTableAsync<Article>().Wait();
            _database.CreateTableAsync<Panier>().Wait();
            _database.CreateTableAsync<ArtPanier>().Wait();
            _database.CreateTableAsync<Categotri>().Wait();
            _database.CreateTableAsync<Destinataire>().Wait();
            _database.CreateTableAsync<Parametre>().Wait();
            _database.CreateTableAsync<HistPrix>().Wait();
            _database.CreateTableAsync<HistPaniers>().Wait();
        }

        //MemoCourses table Unit
        public Task<List<Unit>> GetUnitAsync()
        {
            // Reads the whole Unit table into a list; an empty table gives an empty list, not
            // null.
            return _database.Table<Unit>().ToListAsync();
        }

        /// <summary>
        /// The Where filter runs as SQL, and FirstOrDefaultAsync yields null when no row matches,
        /// for example GetUnitAsync(42) on a table without ID 42.
        /// </summary>
        public Task<Unit> GetUnitAsync(int id)
        {
            return _database.Table<Unit>()
                .Where(i => i.ID == id)
                .FirstOrDefaultAsync();
        }

        /// <summary>
        /// The ID is the only signal: 0 means the object is not stored yet, and any other value
        /// means it is. The task yields the row count, normally 1.
        /// </summary>
        public Task<int> SaveUnitAsync(Unit unit)
        {
            if (unit.ID != 0)
            {
                // An update whose ID matches no row changes nothing and yields 0.
                return _database.UpdateAsync(unit);
            }
            else
            {
                return _database.InsertAsync(unit);
            }
        }

        /// <summary>
        /// Deletes the row whose primary key equals unit.ID; the task yields 1 if a row was
        /// removed, 0 if none matched.
        /// </summary>
        public Task<int> DeleteUnitAsync(Unit unit)
        {
            return _database.DeleteAsync(unit);
        }

        //MemoCourses table Liste Achat
        public Task<List<ListeAchats>> GetListeAchatsAsync()
        {
            return _database.Table<ListeAchats>().ToListAsync();
        }

        /// <summary>
        /// Gives null rather than throwing when the ID is absent, so callers must check the result
        /// before using it.
        /// </summary>
        public Task<ListeAchats> GetListeAchatsAsync(int id)
        {
            return _database.Table<ListeAchats>()
                .Where(i => i.ID == id)
                .FirstOrDefaultAsync();
        }

        /// <summary>
        /// A ListeAchats built fresh with ID 0 is inserted; one read back through the getters keeps
        /// its ID and is updated instead.
        /// </summary>
        public Task<int> SaveListeAchatsAsync(ListeAchats listeachats)
        {
            if (listeachats.ID != 0)
            {
                return _database.UpdateAsync(listeachats);
            }
            else
            {
                return _database.InsertAsync(listeachats);
            }
        }

        public Task<int> DeleteListeAchatsAsync(ListeAchats listeachats)
        {
            return _database.DeleteAsync(listeachats);
        }

        //MemoCourses table Categorie
        public Task<List<Categorie>> GetCategorieAsync()
        {
            return _database.Table<Categorie>().ToListAsync();
        }

        public Task<Categorie> GetCategorieAsync(int id)
        {
            return _database.Table<Categorie>()
                .Where(i => i.ID == id)
                .FirstOrDefaultAsync();
        }

        /// <summary>
        /// An object whose ID was set by hand to a value not in the table goes to UpdateAsync and
        /// is not inserted, so the call yields 0.
        /// </summary>
        public Task<int> SaveCategorieAsync(Categorie categorie)
        {
            if (categorie.ID != 0)
            {
                return _database.UpdateAsync(categorie);
            }
            else
            {
                return _database.InsertAsync(categorie);
            }
        }

        public Task<int> DeleteCategorieAsync(Categorie categorie)
        {
            return _database.DeleteAsync(categorie);
        }

        //MemoCourses table Categorisation
        public Task<List<Categotri>> GetCategotriAsync()
        {
            return _database.Table<Categotri>().ToListAsync();
        }

        /// <summary>
        /// Same lookup by key as for the other tables; a missing Categotri row yields null.
        /// </summary>
        public Task<Categotri> GetCategotriAsync(int id)
        {
            return _database.Table<Categotri>()
                .Where(i => i.ID == id)
                .FirstOrDefaultAsync();
        }

        /// <summary>
        /// Categotri rows follow the same ID rule: 0 inserts, any other value updates.
        /// </summary>
        public Task<int> SaveCategotriAsync(Categotri categotri)
        {
            if (categotri.ID != 0)
            {
                return _database.UpdateAsync(categotri);
            }
            else
            {
                return _database.InsertAsync(categotri);
            }
        }

        public Task<int> DeleteCategotriAsync(Categotri categotri)
        {
            return _database.DeleteAsync(categotri);
        }

        //MemoCourses table Article
        public Task<List<Article>> GetArticleAsync()
        {
            return _database.Table<Article>().ToListAsync();
        }

        /// <summary>
        /// A missing Article ID yields null, not an exception.
        /// </summary>
        public Task<Article> GetArticleAsync(int id)
        {
            return _database.Table<Article>()
                .Where(i => i.ID == id)
                .FirstOrDefaultAsync();
        }

        /// <summary>
        /// The same Article object sent twice with ID 0 is inserted each time.
        /// </summary>
        public Task<int> SaveArticleAsync(Article article)
        {
            if (article.ID != 0)
            {
                return _database.UpdateAsync(article);
            }
            else
            {
                return _database.InsertAsync(article);
            }
        }

        public Task<int> DeleteArticleAsync(Article article)
        {
            return _database.DeleteAsync(article);
        }

        //MemoCourses table Panier
        public Task<List<Panier>> GetPanierAsync()
        {
            return _database.Table<Panier>().ToListAsync();
        }

        public Task<Panier> GetPanierAsync(int id)
        {
            return _database.Table<Panier>()
                .Where(i => i.ID == id)
                .FirstOrDefaultAsync();
        }

        /// <summary>
        /// Baskets are saved with the same insert-or-update choice, and the returned count tells
        /// whether a row was written.
        /// </summary>
        public Task<int> SavePanierAsync(Panier panier)
        {
            if (panier.ID != 0)
            {
                return _database.UpdateAsync(panier);
            }
            else
            {
                return _database.InsertAsync(panier);
            }
        }

        /// <summary>
        /// Deletes by primary key only; other field values on the passed Panier are not compared.
        /// </summary>
        public Task<int> DeletePanierAsync(Panier panier)
        {
            return _database.DeleteAsync(panier);
        }

        //MemoCourses table ArtPanier
        public Task<List<ArtPanier>> GetArtPanierAsync()
        {
            return _database.Table<ArtPanier>().ToListAsync();
        }

        public Task<ArtPanier> GetArtPanierAsync(int id)
        {
            return _database.Table<ArtPanier>()
                .Where(i => i.ID == id)
                .FirstOrDefaultAsync();
        }

        /// <summary>
        /// ArtPanier rows follow the same rule, keyed only on their ID.
        /// </summary>
        public Task<int> SaveArtPanierAsync(ArtPanier artpanier)
        {
            if (artpanier.ID != 0)
            {
                return _database.UpdateAsync(artpanier);
            }
            else
            {
                return _database.InsertAsync(artpanier);
            }
        }

        public Task<int> DeleteArtPanierAsync(ArtPanier artpanier)
        {
            return _database.DeleteAsync(artpanier);
        }

        //MemoCourses table Destinataire
        public Task<List<Destinataire>> GetDestAsync()
        {
            return _database.Table<Destinataire>().ToListAsync();
        }

        /// <summary>
        /// The getters for Destinataire carry the shorter Dest name but read the Destinataire
        /// table.
        /// </summary>
        public Task<Destinataire> GetDestAsync(int id)
        {
            return _database.Table<Destinataire>()
                .Where(i => i.ID == id)
                .FirstOrDefaultAsync();
        }

        /// <summary>
        /// A zero ID inserts a new Destinataire; a nonzero ID rewrites the stored row with every
        /// field of the object.
        /// </summary>
        public Task<int> SaveDestAsync(Destinataire destinataire)
        {
            if (destinataire.ID != 0)
            {
                return _database.UpdateAsync(destinataire);
            }
            else
            {
                return _database.InsertAsync(destinataire);
            }
        }

        public Task<int> DeleteDestAsync(Destinataire destinataire)
        {
            return _database.DeleteAsync(destinataire);
        }

        //MemoCourses table Parametre
        public Task<List<Parametre>> GetParamAsync()
        {
            return _database.Table<Parametre>().ToListAsync();
        }

        /// <summary>
        /// Parametre rows are looked up by ID like the others, with null when absent.
        /// </summary>
        public Task<Parametre> GetParamAsync(int id)
        {
            return _database.Table<Parametre>()
                .Where(i => i.ID == id)
                .FirstOrDefaultAsync();
        }

        /// <summary>
        /// Updating a Parametre overwrites all of its columns with the object's current values.
        /// </summary>
        public Task<int> SaveParametreAsync(Parametre parametre)
        {
            if (parametre.ID != 0)
            {
                return _database.UpdateAsync(parametre);
            }
            else
            {
                return _database.InsertAsync(parametre);
            }
        }

        public Task<int> DeleteParametreAsync(Parametre parametre)
        {
            return _database.DeleteAsync(parametre);
        }

        //MemoCourses table Histo prix
        public Task<List<HistPrix>> GetHistPrixAsync()
        {
            return _database.Table<HistPrix>().ToListAsync();
        }

        public Task<HistPrix> GetHistPrixAsync(int id)
        {
            return _database.Table<HistPrix>()
                .Where(i => i.ID == id)
                .FirstOrDefaultAsync();
        }

        /// <summary>
        /// Price history rows use the same ID rule: 0 inserts a new entry, and any other value
        /// rewrites an existing one.
        /// </summary>
        public Task<int> SaveHistPrixAsync(HistPrix histprix)
        {
            if (histprix.ID != 0)
            {
                return _database.UpdateAsync(histprix);
            }
            else
            {
                return _database.InsertAsync(histprix);
            }
        }

        public Task<int> DeleteHistPrixAsync(HistPrix histprix)
        {
            return _database.DeleteAsync(histprix);
        }

        /// <summary>
        /// HistPaniers can be saved or deleted here.
        /// </summary>
        public Task<int> SaveHistPaniersAsync(HistPaniers histpaniers)
        {
            if (histpaniers.ID != 0)
            {
                return _database.UpdateAsync(histpaniers);
            }
            else
            {
                return _database.InsertAsync(histpaniers);
            }
        }
        public Task<int> DeleteHistPaniersAsync(HistPaniers histpaniers)
        {
            return _database.DeleteAsync(histpaniers);
        }

        /// <summary>
        /// Same insert-or-update choice for SynchDatime objects, keyed only on their ID.
        /// </summary>
        public Task<int> SaveSynchDateTimeAsync(SynchDatime synchdatime)
        {
            if (synchdatime.ID != 0)
            {
                return _database.UpdateAsync(synchdatime);
            }
            else
            {
                return _database.InsertAsync(synchdatime);
            }
        }
    }
}
