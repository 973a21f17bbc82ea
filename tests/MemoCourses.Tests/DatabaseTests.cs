/*
 * Exercises MemoCoursesDatabase on files in fresh temp folders: one test checks what save and
 * delete return, and another copies each bundled database out of the assembly and checks its
 * tables and settings row.
 */
using System;
using System.IO;
using System.Linq;
using MemoCourses.Models;
using MemoCourses.ViewModels;
using Xunit;

namespace MemoCourses.Tests
{
    public class DatabaseTests
    {
        /// <summary>
        /// A unique folder per call keeps tests from sharing a database file.
        /// </summary>
        static string TempFile(string name)
        {
            var dir = Path.Combine(Path.GetTempPath(), "memocourses-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return Path.Combine(dir, name);
        }

        [Fact]
        public void SaveInsertsNewRowsUpdatesStoredOnesAndDeleteRemovesByKey()
        {
            var db = new MemoCoursesDatabase(TempFile("save.db3"));
            var liste = new ListeAchats { NomListe = "Maison" };
            Assert.Equal(1, db.SaveListeAchatsAsync(liste).Result);
            Assert.NotEqual(0, liste.ID);

            liste.NomListe = "Bureau";
            Assert.Equal(1, db.SaveListeAchatsAsync(liste).Result);
            Assert.Equal("Bureau", Assert.Single(db.GetListeAchatsAsync().Result).NomListe);

            // A non-zero ID with no stored row gives 0: the save updates by key and inserts
            // nothing.
            Assert.Equal(0, db.SaveListeAchatsAsync(new ListeAchats { ID = 99, NomListe = "Absente" }).Result);
            // Deletion works by key alone, here on a fresh object that carries only the ID.
            Assert.Equal(1, db.DeleteListeAchatsAsync(new ListeAchats { ID = liste.ID }).Result);
            Assert.Empty(db.GetListeAchatsAsync().Result);
        }

        [Theory]
        [InlineData("MemoCourses.db3")]
        [InlineData("MemoCourses_IT.db3")]
        [InlineData("MemoCourses_EN.db3")]
        public void BundledDatabaseHasTheTablesAndOneSettingsRowWithNoLanguage(string name)
        {
            var assembly = typeof(MemoCoursesDatabase).Assembly;
            var path = TempFile(name);
            // The resource is found by its name ending in "." plus the file name, then copied to a
            // file so SQLite can open it.
            using (var resource = assembly.GetManifestResourceStream(assembly.GetManifestResourceNames().First(s => s.EndsWith("." + name))))
            using (var file = File.Create(path))
                resource.CopyTo(file);

            var conn = new SQLite.SQLiteConnection(path);
            // SQLite's internal tables are left out; names are compared in ordinal order.
            var tables = conn.Query<Table>("select name as Name from sqlite_master where type = 'table' and name not like 'sqlite_%'").Select(t => t.Name);
            Assert.Equal(new[] { "ArtPanier", "Article", "Categorie", "Categotri", "Destinataire", "HistPaniers", "HistPrix", "ListeAchats", "Panier", "Parametre", "Unit" }, tables.OrderBy(t => t, StringComparer.Ordinal));
            conn.Close();

            var parametre = Assert.Single(new MemoCoursesDatabase(path).GetParamAsync().Result);
            Assert.Equal("", parametre.Language);
        }

        /// <summary>
        /// Receives the query's Name column.
        /// </summary>
        class Table { public string Name { get; set; } }
    }
}
