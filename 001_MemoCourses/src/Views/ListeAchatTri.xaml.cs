/*
 * Shows the stored shopping lists ordered by OrdreListe and, on save, renumbers them in displayed
 * order and writes each one back. Each time the page appears, it reloads the lists. If the first
 * source is empty, it falls back to App.Database. The save handler reads
 * DB_ListeAchatsListSorted_Save, which is the collection bound to the list view.
 */
using MemoCourses.Models;
using MemoCourses.ViewModels;
using Syncfusion.ListView.XForms;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MemoCourses.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListeAchatTri : ContentPage
    {
        private ListeAchatsViewModel viewModel;

        ObservableCollection<ListeAchats> DB_ListeAchatsList = new ObservableCollection<ListeAchats>();
        ObservableCollection<ListeAchats> DB_ListeAchatsListSorted = new ObservableCollection<ListeAchats>();
        ObservableCollection<ListeAchats> DB_ListeAchatsListSorted_Save = new ObservableCollection<ListeAchats>();
        ReadAllListeAchatsList dblisteachats = new ReadAllListeAchatsList();

        public ListeAchatTri()
        {
            InitializeComponent();

            BindingContext = viewModel = new ListeAchatsViewModel();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // This runs on every appearance, so the lists are reread each time the page is shown.
            DB_ListeAchatsList = dblisteachats.GetAllListeAchats();
            if (DB_ListeAchatsList.Count == 0)
            {
                // The lists read here are the ones the save renumbers.
                ListeAchatsListView.ItemsSource = DB_ListeAchatsListSorted_Save = new ObservableCollection<ListeAchats>(await App.Database.GetListeAchatsAsync());
            }
            else
            {
                MajlisteAchat();
            }
        }

        private void MajlisteAchat()
        {
            // Sorts ascending, so stored orders 3, 1, 2 display as 1, 2, 3; OrderBy keeps the read
            // order for equal values.
            DB_ListeAchatsListSorted_Save = new ObservableCollection<ListeAchats>(DB_ListeAchatsList.OrderBy(listeachats => listeachats.OrdreListe));
            ListeAchatsListView.ItemsSource = DB_ListeAchatsListSorted_Save;
        }

        async void ListeAchatsSave_Clicked(object sender, EventArgs e)
        {
            // The new collection holds the same item objects, so renumbering also changes the
            // displayed items.
            DB_ListeAchatsListSorted = new ObservableCollection<ListeAchats>(DB_ListeAchatsListSorted_Save);

            // Numbers follow the collection's order: three items get 1, 2 and 3, each saved before
            // the next.
            int ordreliste = 1;
            foreach (var i in DB_ListeAchatsListSorted)
            {
                i.OrdreListe = ordreliste;
                await App.Database.SaveListeAchatsAsync(i);
                ordreliste++;
            }

            await Navigation.PopAsync();
        }

    }
}
