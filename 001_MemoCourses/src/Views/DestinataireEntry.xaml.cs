using System;
using System.Collections.ObjectModel;
using MemoCourses.Models;
using MemoCourses.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Linq;
using System.Text.RegularExpressions;

//EN : XAML Page View for editing destinataires
//FR : Vue XAML pour l'éditition des destinataires

namespace MemoCourses.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DestinataireEntry : ContentPage
	{
		public DestinataireEntry ()
		{
			// The bound object created here is a placeholder; OnAppearing reads whatever
			// BindingContext holds at that time, so a caller can set the recipient to edit before
			// the page is shown.
			InitializeComponent();        
			BindingContext = viewModel = new Destinataire();
		}
		Destinataire viewModel;

        //EN : Lists containing all destinataires
        //FR : Liste contenant tous les destinataires
        ObservableCollection<Models.Destinataire> DB_DestList = new ObservableCollection<Models.Destinataire>();

        //EN : View Model (ViewModels folder) containing all databse functions for destinataires and returning lists of destinataire
        //FR : Vue Model (ViewModels folder) contenant réunissant toutes les fonctions de base de donnée des destinataires et retournant les listes de destinataires
        ReadAllDestinataireList dbdest = new ViewModels.ReadAllDestinataireList();

        //EN : Local containing current destinataire properties
        //FR : Local contenant les propriétés du destinataire courant
        Models.Destinataire _dest;

        //EN : Local containing destinataire's current name (in case the name change, we have be to make some process in the SAVE command !)
        //FR : Local contenant le nom du destinataire courant (dans le cas ou le nom change, nous aurons un traitement spécial dans la commande SAVE)
        string old_dest_name;

        //EN : Local containing last destinataire's mail address
        //FR : Local contenant la dernière adresse mail du destinataire
        string old_dest_mail;

        protected override void OnAppearing ()
		{
			base.OnAppearing();

			//EN : If the current destinataire is a brand new one, we need to remove the delete toolbaritem, else we need to have it
			//FR : Si le destiantaire courant est un tout nouveau destinataire alors nous devons supprimer le bouton supprimer, sinon ce dernier sera présent
			if (App.AddDest == true)
				ToolbarItems.Remove(btnDelete);
			else if (!ToolbarItems.Contains(btnDelete))
				ToolbarItems.Add(btnDelete);

            //EN: Focus on destinataire's name
            //FR: Focus sur le nom du destinataire
            entryDest.Focus();

            //EN : Retrieving destinataire name details
            //FR : Récupération du détail du nom du destinataire
            _dest = (Destinataire)BindingContext;
			// The name and address are captured when the page appears so Save can tell whether
			// either was edited; the binding writes edits straight into the same Destinataire
			// object, so these copies are the only record of the values as loaded.
			old_dest_name = _dest.NomDest;
            old_dest_mail = _dest.AdresseMail;

            // This calls the base OnDisappearing from inside OnAppearing; moving or removing it
            // changes which base-class disappearing logic runs each time the page is shown.
            base.OnDisappearing();

            // The add flag is cleared once the delete button has been set up, so a later
            // appearance of this page shows the delete button unless the flag is set again first.
            App.AddDest = false;
        }

        //EN: Save command for destinataires
        //FR: Commande de sauvegarde pour les destinataires
        async void Save_Clicked(object sender, EventArgs e)
        {
            // The binding context is the object edited by both entries, so it is what gets saved,
            // including any edited address.
            var app = (Destinataire)BindingContext;

            //EN : If destinataire's name has been filled in
            //FR : Si le nom du destinataire a été renseigné
            if (entryDest.Text != null && entryDest.Text != "")
            {
                //EN : If destinataire's mail address does not exist
                //FR : Si l'adresse mail du destinataire est vide
                if (string.IsNullOrWhiteSpace(entryMail.Text))
                {
                    await DisplayAlert(Resx.AppResources.Attention, Resx.AppResources.DestinataireEntry_SL01, "OK");
                }
                //EN : If destinataire's mail address exists
                //FR : Si l'adresse mail du destinataire a été renseignée
                else if (entryMail.Text != null && entryMail.Text != "")
                {
                    //EN : Checking if destinataire mail address is a string with a valid format
                    //FR : Vérifie si l'adresse mail du destinataire a bien une adresse mail valide
                    string email = entryMail.Text;
                    // Any number of domain labels, each of two or more characters after the first.
                    string regexEmail = "^([\\w\\.\\-]+)@([\\w\\-]+)((\\.(\\w){2,})+)$";
                    // A whitespace-only address was stopped above as an empty one.
                    if (!string.IsNullOrWhiteSpace(email) && !Regex.IsMatch(email, regexEmail)) 
                    {
                        await DisplayAlert(Resx.AppResources.Attention, Resx.AppResources.DestinataireEntry_SL02, "OK");
                        // Returning here keeps an invalid address from being saved or compared
                        // against existing names.
                        return;
                    }

                    //EN : If destinataire name has changed
                    //FR : Si le nom du destinataire a changé
                    if (entryDest.Text != old_dest_name)
                    {
                        //EN : Retrieving all destinataire
                        //FR : Récupération de la liste des destinataires
                        DB_DestList = dbdest.GetAllDestinataire();

                        //EN : Retrieving destinataire with the same name of the current one
                        //FR : Récupération du destinataire avec le nom du destinataire courant
                        var DB_DestWithSameNameList = DB_DestList.Where(x => x.NomDest == entryDest.Text);
                        // Any existing recipient with exactly the new name blocks the save; the
                        // comparison is case-sensitive, so "Paul" and "paul" count as different
                        // names.
                        var DB_DestWithSameName = DB_DestWithSameNameList.FirstOrDefault();

                        //EN : If the destinataire does not exist in the database
                        //FR : Si le destinataire n'existe pas en base de données
                        if (DB_DestWithSameName == null)
                        {
                            //EN : Save destinataire
                            //FR : Sauvegarde du destinataire
                            await App.Database.SaveDestAsync(app);

                            //EN : New destinataire process is done
                            //FR : Le processus de destinataire est terminé
                            App.AddDest = false;

                            //EN : Move to the previous page
                            //FR : Déplace vers la page pécédente
                            await Navigation.PopAsync();

                            // The save and pop only run when the name changed; if the name was not
                            // changed, the save happens in the else branch, and only when the
                            // address differs.
                            return;
                        }
                        //EN : If the destinataire already exists in the database
                        //FR : Si le destinataire existe déjà en base de données
                        else
                        {
                            //EN : Alert User about this destinataire whith the same name
                            //FR : Alerte l'utilisateur qu'un destinataire existe déjà avec ce nom
                            await DisplayAlert(Resx.AppResources.Attention, Resx.AppResources.DestinataireEntry_SL03, "OK");
                            return;
                        }
                    }
                    //EN : Meaning if destinataire name hasn't changed
                    //FR : Signifie que si le nom du destinataire n'a pas changé
                    else
                    {
                        //EN : If the destinataire mail address has changed
                        //FR : Si l'adresse mail du destinataire a changé
                        if (entryMail.Text != old_dest_mail)
                        {
                            //EN : Save destinataire
                            //FR : Sauvegarde du destinataire
                            await App.Database.SaveDestAsync(app);
                        }

                        //EN : Move to the previous page
                        //FR : Déplace vers la page pécédente
                        await Navigation.PopAsync();

                        return;
                    }
                }
            }
            else
            {
                await DisplayAlert(Resx.AppResources.Attention, Resx.AppResources.DestinataireEntry_SL04, "OK");
            }
        }

        //EN: Delete command for destinataires
        //FR: Commande de suppression pour les destinataires
        async void Delete_Clicked(object sender, EventArgs e)
        {
            // Deletion uses the bound object as it stands, including unsaved edits in the entries;
            // the delete button is only shown when the page was not opened to add a recipient.
            var dest = (Destinataire)BindingContext;
            await App.Database.DeleteDestAsync(dest);
            App.AddDest = false;
            await Navigation.PopAsync();
        }
    }
}
