using MemoCourses.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Email = Xamarin.Essentials.Email;
using MemoCourses.Models;

namespace MemoCourses.Views
{
    [DesignTimeVisible(false)]
    public partial class AboutPage : ContentPage
    {
        List<string> adresses;
        string destinataire = "support@editor.example";
        string body = "";
        Uri uri;

        /// <summary>
        /// Liste des paramétres utilisateur
        /// </summary>
        ObservableCollection<Parametre> DB_ParametreList = new ObservableCollection<Parametre>();
        /// <summary>
        /// DB_Parametre
        /// </summary>
        ReadAllParametreList dbparametre = new ReadAllParametreList();

        /// <summary>
        /// Paramétres utlisateur de l'application
        /// </summary>
        Parametre parametres = new Parametre();

        public AboutPage()
        {
            InitializeComponent();

            // The recipient list holds only the support address. It is built once and reused on
            // every tap.
            adresses = new List<string>(new string[] { destinataire });

        }

        protected override void OnAppearing()
        {
            // Liste des paramétres
            DB_ParametreList = dbparametre.GetAllParametre();

            // Only the first saved parameter row is used. The language switch below reads it.
            if (DB_ParametreList.Count() != 0)
            {
                parametres = DB_ParametreList[0];
            }
            // Multilangues
            switch (parametres.Language)
            {
                // Français
                case "FR":
                    // The filter labels are set on each display so the lists' "all" entry matches
                    // the saved language. French and Italian use one word for both filters, and
                    // any other language code falls back to English.
                    App.CatFilter = "Tout";
                    App.FavFilter = "Tout";
                    break;
                // Italien
                case "IT":
                    App.CatFilter = "Tutto";
                    App.FavFilter = "Tutto";
                    break;
                // Anglais ou autres
                default:
                    App.CatFilter = "All";
                    App.FavFilter = "All";
                    break;
            }
            // Couleur de fond de la barre de navigation
            var parent = this.Parent as NavigationPage;
            // Parent is a NavigationPage only when this page was pushed inside one. Otherwise the
            // bar colour is left unchanged.
            if (parent != null)
            {
                // App.colorChkBox is read as a hex colour string.
                parent.BarBackgroundColor = Color.FromHex(App.colorChkBox);
            }
        }

        /// <summary>
        /// Envoi d'un mail
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        async void OnLabelTapped(object sender, EventArgs e)
        {
            // The subject comes from the localized resources and the body is empty.
            await SendEmail(MemoCourses.Resx.AppResources.AboutPage_SL01, body, adresses);
        }

        /// <summary>
        /// Envoi d'un e-mail
        /// </summary>
        /// <param name="subject">Sujet</param>
        /// <param name="body">Contenu</param>
        /// <param name="recipients">Les adresses visées</param>
        /// <returns></returns>
        public async System.Threading.Tasks.Task SendEmail(string subject, string body, List<string> recipients)
        {
            // Any failure to open the mail composer, whether mail is unsupported on the device or
            // another error, pops this page off the navigation stack instead of showing an error.
            try
            {
                var message = new EmailMessage
                {
                    Subject = subject,
                    Body = body,
                    To = recipients
                };
                // This opens the device's own mail composer with the message prefilled, so the
                // user still has to send it.
                await Email.ComposeAsync(message);
            }
            catch (FeatureNotSupportedException fbsEx)
            {
                // Email is not supported on this device
                await Navigation.PopAsync();
            }
            catch (Exception ex)
            {
                // App is trying to email someone else and didn't have permission.
                await Navigation.PopAsync();
            }
        }

        /// <summary>
        /// Accès au site web de l'éditeur
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lienWeb_Tapped(object sender, EventArgs e)
        {
            // The publisher URL is built on each tap and stored in the uri field before opening.
            uri = new Uri("https://www.editor.example");
            OpenBrowser(uri);
        }

        /// <summary>
        /// Ouverture du browser
        /// </summary>
        /// <param name="uri"></param>
        public async void OpenBrowser(Uri uri)
        {
            await Browser.OpenAsync(uri);
        }
    }
}
