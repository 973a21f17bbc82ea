/*
 * Holds the Item list for the units screen and keeps it in step with DataStore. LoadItemsCommand
 * clears and reloads the whole list. An "AddItem" message from NewItemPage appends the item to the
 * list first and then stores it.
 */
using MemoCourses.Models;
using MemoCourses.Views;

using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

using Xamarin.Forms;

namespace MemoCourses.ViewModels
{
    public class UnitViewModel : BaseViewModel
    {
        public ObservableCollection<Item> Items { get; set; }
        public Command LoadItemsCommand { get; set; }

        public UnitViewModel()
        {
            Title = "Unités de mesure";
            Items = new ObservableCollection<Item>();
            LoadItemsCommand = new Command(async () => await ExecuteLoadItemsCommand());

            MessagingCenter.Subscribe<NewItemPage, Item>(this, "AddItem", async (obj, item) =>
            {
                var newItem = item as Item;
                Items.Add(newItem);
                await DataStore.AddItemAsync(newItem);
            });
        }

        async Task ExecuteLoadItemsCommand()
        {
            // A second load that starts while one is still running returns at once, so the same
            // items are not added twice.
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                Items.Clear();
                var items = await DataStore.GetItemsAsync(true);
                foreach (var item in items)
                {
                    Items.Add(item);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // Reset in finally so that a failed load does not block every later reload.
                IsBusy = false;
            }
        }
    }
}
