using System;
using System.IO;
using System.Reflection;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MemoCourses.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Backup_DatabasePage : ContentPage
    {
        public string DB_PATH;
        MemoCourses.Models.Parametre parametres;
        System.Collections.ObjectModel.ObservableCollection<MemoCourses.Models.Parametre> DB_ParametreList = new System.Collections.ObjectModel.ObservableCollection<MemoCourses.Models.Parametre>();
        MemoCourses.ViewModels.ReadAllParametreList dbparametre = new MemoCourses.ViewModels.ReadAllParametreList();

        public Backup_DatabasePage()
        {
            InitializeComponent();
        }

        // Cliquez sur le bouton Restaurer la base de données d'initialisation
        void btnRestoreInit_Clicked(System.Object sender, System.EventArgs e)
        {
            // CopyDB_Init is async void and is not awaited, so this binding context is set as soon
            // as the confirmation dialog opens, before any restore has happened.
            CopyDB_Init(App.DatabaseName);
            BindingContext = new MemoCourses.ViewModels.ChangeLanguageViewModel();
        }

        // Restaurer la base de données d'initialisation
        public async void CopyDB_Init(string filename)   // Paramètre : Nom de la base de données enregistrée dans App.cs
        {
            // Attention, la sauvegarde est supprimée si vous continuez.
            if (await DisplayAlert(
               MemoCourses.Resx.AppResources.Attention,
               MemoCourses.Resx.AppResources.Backup_DatabasePage_SL01,
               MemoCourses.Resx.AppResources.Oui,
               MemoCourses.Resx.AppResources.Non))
            {
                // The language is read from the current database before its file is deleted;
                // afterwards only the shipped copy's values remain. With an empty parameter list,
                // index 0 throws here, outside the try block, and no failure message is shown.
                DB_ParametreList = dbparametre.GetAllParametre();
                parametres = DB_ParametreList[0];

                // Mémorisez les paramètres linguistiques.
                String ls_column_isofr = parametres.Language;

                // OpenManifestResourceStream ne permet de lire que la base de données du même assembly.
                string resourceName = Assembly.GetExecutingAssembly().GetManifestResourceNames().First(s => s.Contains(filename));
                // The resource is located by substring match on the file name, so First throws
                // when no embedded resource name contains it, again before the try block.
                Stream stream_reader = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
                var localStorageDirectory = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                string localFilename = Path.Combine(localStorageDirectory, filename);

                // S'il existe, supprimez la base de données d'origine.
                if (File.Exists(localFilename))
                {
                    // The pooled connections are closed first, or they keep writing to the
                    // deleted file.
                    SQLite.SQLiteAsyncConnection.ResetPool();
                    // The current database file is deleted before the copy starts, so if the copy
                    // fails, no local database is left.
                    File.Delete(localFilename);
                }

                // Création d'une base de données d'initialisation
                try
                {
                    // Disposing the reader also disposes the manifest stream it wraps.
                    using (BinaryReader br = new BinaryReader(stream_reader))
                    {
                        using (BinaryWriter bw = new BinaryWriter(new FileStream(localFilename, FileMode.Create)))
                        {
                            byte[] buffer = new byte[2048];

                            int length;
                            // Read may return fewer bytes than the buffer holds, so only length
                            // bytes are written each pass; a return of 0 ends the stream.
                            while ((length = br.Read(buffer, 0, buffer.Length)) > 0)
                            {
                                bw.Write(buffer, 0, length);
                            }
                            bw.Close();
                        }
                    }

                    // Enregistrer les paramètres linguistiques
                    parametres = dbparametre.GetAllParametre()[0];
                    parametres.Language = ls_column_isofr;
                    // The saved language is written back into the restored database, so the chosen
                    // display language survives the restore.
                    await App.Database.SaveParametreAsync(parametres);

                    // La restauration de la base de données d'initialisation est terminée
                    await DisplayAlert(
                        MemoCourses.Resx.AppResources.Information,
                        MemoCourses.Resx.AppResources.Backup_DatabasePage_SL02,
                        "OK");

                    // Réactualiser la page
                    Application.Current.MainPage.Dispatcher.BeginInvokeOnMainThread(() =>
                    {
                        // Replacing MainPage on the main thread rebuilds the main screen over the
                        // restored data.
                        Application.Current.MainPage = new MainPage();
                    });
                }
                catch
                {
                    // Échec de la restauration de la base de données d'initialisation
                    await DisplayAlert(
                        MemoCourses.Resx.AppResources.Attention,
                        MemoCourses.Resx.AppResources.Backup_DatabasePage_SL03,
                        "OK");
                }
            }
        }
    }
}
