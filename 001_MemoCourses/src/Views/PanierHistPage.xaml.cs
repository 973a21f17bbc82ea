/*
 * Shows the saved HistPaniers records in a Syncfusion data grid, ordered by DateModif, with a
 * caption summary row that totals TotalPaniers in currency format for each group. Records can be
 * deleted in three ways: the row last swiped (SwipeEnded stores it and Delete_Clicked removes it),
 * every record after a confirmation, or the rows currently selected, which SelectionChanged tracks
 * in selectedItemsList. Each deletion goes through App.Database.DeleteHistPaniersAsync, and the
 * grid's ItemsSource is then replaced with a fresh read.
 */
using MemoCourses.Models;
using MemoCourses.Resx;
using MemoCourses.ViewModels;
using Syncfusion.SfDataGrid.XForms;
using Syncfusion.SfNumericTextBox.XForms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SwipeEndedEventArgs = Syncfusion.SfDataGrid.XForms.SwipeEndedEventArgs;

namespace MemoCourses.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PanierHistPage : ContentPage
    {

        /// <summary>
        /// Set by the swipe handler to the freshly read record whose ID matches the swiped row,
        /// then deleted by Delete_Clicked.
        /// </summary>
        private HistPaniers productswiped;
        ObservableCollection<HistPaniers> DB_HistPaniersList = new ObservableCollection<HistPaniers>();

        ReadAllHistPaniersList dbHistPaniers = new ReadAllHistPaniersList();
        /// <summary>
        /// Mirrors the grid's selection through SelectionChanged and is emptied by
        /// DeleteSelectedItemsFromDatabase after its items are deleted.
        /// </summary>
        List<HistPaniers> selectedItemsList = new List<HistPaniers>();
        public PanierHistPage()
        {
            InitializeComponent();

            PaniersHistListView.SelectionController = new CustomSelectionController(PaniersHistListView);

            ReadAllHistPaniersList DbLPaniers = new ReadAllHistPaniersList();
            DB_HistPaniersList = dbHistPaniers.GetAllHistPaniers();

            // ToList copies the sorted records, so the grid binds to a plain List rather than to
            // the observable collection.
            List<HistPaniers> SortDB_HistPaniersList = DB_HistPaniersList.OrderBy(item => item.DateModif).ToList();
            PaniersHistListView.ItemsSource = SortDB_HistPaniersList;


            var captionSummaryRow = new GridGroupSummaryRow();
            // The grid fills in {Key} with the group key and {Total_mois} with the summary column
            // of the same name defined below, so the two names must match.
            captionSummaryRow.Title = "{Key}       " + AppResources.PanierHistPage_SL01 + " : {Total_mois}";
            captionSummaryRow.ShowSummaryInRow = true;
            // Sums TotalPaniers over each group as doubles and shows the sum in currency format.
            captionSummaryRow.SummaryColumns.Add(new GridSummaryColumn()
            {
                Name = "Total_mois",
                MappingName = "TotalPaniers",
                Format = "{Sum:c}",
                SummaryType = Syncfusion.Data.SummaryType.DoubleAggregate
            });
            PaniersHistListView.CaptionSummaryRow = captionSummaryRow;

        }


        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Stays disabled until SelectionChanged sees at least one selected row.
            btnDeleteSelected.IsEnabled = false;

            // Delete-all is disabled only when no records exist on appearing, and this handler
            // never re-enables it.
            if (DB_HistPaniersList.Count == 0)
            {
                btnDeleteAll.IsEnabled = false;
            }
        }



        private async void Delete_Clicked(object sender, EventArgs e)
        {
            await App.Database.DeleteHistPaniersAsync(productswiped);

            ReadAllHistPaniersList dbHistPaniers = new ReadAllHistPaniersList();
            // Empties the old collection before the field is pointed at a new read.
            DB_HistPaniersList.Clear();
            DB_HistPaniersList = dbHistPaniers.GetAllHistPaniers();

            PaniersHistListView.ItemsSource = DB_HistPaniersList;
        }

        private void PaniersHistListView_SwipeEnded(object sender, SwipeEndedEventArgs e)
        {
            var swipedItem = e.RowData as HistPaniers;

            //remplissage de la liste
            DB_HistPaniersList = dbHistPaniers.GetAllHistPaniers();

            // FirstOrDefault yields null when no stored record has the swiped row's ID.
            productswiped = DB_HistPaniersList
            .Where(x => x.ID == swipedItem.ID)
            .FirstOrDefault();
        }


        private async void btnDeleteAll_Clicked(object sender, EventArgs e)
        {
            var result = await DisplayAlert(AppResources.Attention, AppResources.PanierHistPage_SL02, AppResources.Oui, AppResources.Non);
            if (result==true)
            {
                ReadAllHistPaniersList dbHistPaniers = new ReadAllHistPaniersList();
                DB_HistPaniersList = dbHistPaniers.GetAllHistPaniers();

                // Records are deleted one at a time, and each delete is awaited before the next
                // one starts.
                foreach (var prw in DB_HistPaniersList)
                {
                    await App.Database.DeleteHistPaniersAsync(prw);
                }
                // Clearing the collection leaves the grid bound to an empty source once every
                // record has been deleted.
                DB_HistPaniersList.Clear();

                PaniersHistListView.ItemsSource = DB_HistPaniersList;
            }
            
        }


        private void PaniersHistListView_SelectionChanged(object sender, GridSelectionChangedEventArgs e)
        {
            foreach (var item in e.AddedItems)
            {
                // The added and removed items from each event are applied to the list, so it
                // follows the grid's current selection.
                selectedItemsList.Add(item as HistPaniers);
            }

            foreach (var item in e.RemovedItems)
            {

                selectedItemsList.Remove(item as HistPaniers);
            }

            // For example, selecting two rows and then deselecting one leaves a count of 1, so the
            // button stays enabled.
            if (this.selectedItemsList.Count > 0)
            {
                btnDeleteSelected.IsEnabled = true;
            }
            else
            {
                btnDeleteSelected.IsEnabled = false;
            }
        }


        private async void btnDeleteSelected_Clicked(object sender, EventArgs e)
        {
            var result = await DisplayAlert(AppResources.Attention, AppResources.PanierHistPage_SL03, AppResources.Oui, AppResources.Non);
            if (result == true)
            {
                // Deletes every tracked item first, so the read that follows no longer contains
                // the deleted rows.
                await DeleteSelectedItemsFromDatabase();

                ReadAllHistPaniersList DbLPaniers = new ReadAllHistPaniersList();
                DB_HistPaniersList = dbHistPaniers.GetAllHistPaniers();

                List<HistPaniers> SortDB_HistPaniersList = DB_HistPaniersList.OrderBy(item => item.DateModif).ToList();
                PaniersHistListView.ItemsSource = SortDB_HistPaniersList;


                // Rebuilds the same caption summary row as the constructor does for the new
                // source.
                var captionSummaryRow = new GridGroupSummaryRow();
                captionSummaryRow.Title = "{Key}       " + AppResources.PanierHistPage_SL01 + " : {Total_mois}";
                captionSummaryRow.ShowSummaryInRow = true;
                captionSummaryRow.SummaryColumns.Add(new GridSummaryColumn()
                {
                    Name = "Total_mois",
                    MappingName = "TotalPaniers",
                    Format = "{Sum:c}",
                    SummaryType = Syncfusion.Data.SummaryType.DoubleAggregate
                });
                PaniersHistListView.CaptionSummaryRow = captionSummaryRow;

                // The selection list was cleared by the delete, so the button is disabled to match
                // it.
                btnDeleteSelected.IsEnabled = false;
            }
        }


        // Method to asynchronously delete the selected items from the database.
        async Task DeleteSelectedItemsFromDatabase()
        {
            foreach (var item in this.selectedItemsList)
            {
                await App.Database.DeleteHistPaniersAsync(item as HistPaniers);
            }

            this.selectedItemsList.Clear();
        }


        /// <summary>
        /// Gives selected rows a single highlight colour, light blue, taken from a one-element
        /// array.
        /// </summary>
        public class CustomSelectionController : GridSelectionController
        {
            public CustomSelectionController(SfDataGrid datagrid) : base(datagrid)
            {
                SelectionColors = new Color[]
                {
                Color.LightBlue, // For Row and Alt Row cell selection.
               };
            }

            public override Color GetSelectionColor(int rowIndex, object rowData)
            {
                // Any index modulo 1 is 0, so every row uses the only array entry; for example,
                // row 7 gives 7 % 1 = 0.
                if (SelectionColors != null)
                    return SelectionColors[rowIndex % 1];
                else

                    // Returns default color if SelectionColors array is null.
                    return Color.Blue;
            }
        }

    }
}
