using System;
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MemoCourses.Views
{
    /// <summary>
    /// Backup tab: copies the current database file to a local Backup folder and back.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Backup_LocalPage : ContentPage
    {
        string backupFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Backup");

        public Backup_LocalPage()
        {
            InitializeComponent();
        }

        async void btnLocalBackup_Clicked(object sender, EventArgs e)
        {
            actvIndic.IsRunning = true;
            CopyDBToBackupFolder(App.DatabaseName);
            await DisplayAlert(MemoCourses.Resx.AppResources.Information, MemoCourses.Resx.AppResources.Backup_BackupPage_SL01, "OK");
        }

        void btnLocalRestore_Clicked(object sender, EventArgs e)
        {
            RestoreDBToLAD(App.DatabaseName);
        }

        /// <summary>
        /// Copies the database into a Backup subfolder, replacing any earlier copy. If the source
        /// file does not exist, nothing is copied, but the busy indicator is still stopped.
        /// </summary>
        public void CopyDBToBackupFolder(string dbName)
        {

            backupFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Backup");
            if (!Directory.Exists(backupFolder))
            {
                Directory.CreateDirectory(backupFolder);
            }
            string sourcedb = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), dbName));
            string localdb = Path.Combine(backupFolder, dbName);

            if (File.Exists(sourcedb))
            {
                // The old copy is deleted first because File.Copy without overwrite throws when
                // the target exists.
                if (File.Exists(localdb))
                    File.Delete(localdb);

                File.Copy(sourcedb, localdb);

            }

            actvIndic.IsRunning = false;
        }

        /// <summary>
        /// Copies the database back from the Backup subfolder (backupFolder starts on it, so a
        /// restore needs no backup in the same visit), replacing the current file.
        /// </summary>
        public async void RestoreDBToLAD(string dbName)
        {
            string localdb = Path.Combine(backupFolder, dbName);
            string targetdb = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), dbName));

            if (File.Exists(localdb))
            {
                // The target is deleted first for the same reason as in CopyDBToBackupFolder. The
                // pooled connections are closed first, or they keep writing to the deleted file.
                SQLite.SQLiteAsyncConnection.ResetPool();
                if (File.Exists(targetdb))
                    File.Delete(targetdb);

                File.Copy(localdb, targetdb);

                await DisplayAlert(MemoCourses.Resx.AppResources.Information, MemoCourses.Resx.AppResources.Backup_BackupPage_SL07, "OK");
            }
            else
            {
                await DisplayAlert(MemoCourses.Resx.AppResources.Information, MemoCourses.Resx.AppResources.Backup_BackupPage_SL08, "OK");
            }
        }
    }
}
