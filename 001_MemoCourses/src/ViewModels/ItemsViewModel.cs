/*
 * Keeps the Items collection in step with DataStore. LoadItemsCommand clears the collection and
 * refills it from the store. Each "AddItem" message from NewItemPage adds its item to the list
 * first and then to the store.
 */
using System;
using System.Threading.Tasks;
using System.Collections.ObjectModel;

using Xamarin.Forms;

using MemoCourses.Models;
using MemoCourses.Views;

namespace MemoCourses.ViewModels
{
    public class ItemsViewModel : BaseViewModel
    {
        public ObservableCollection<Item> Items { get; set; }
        public Command LoadItemsCommand { get; set; }

        public ItemsViewModel()
        {
            Title = "Listes d'achats";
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
            // This check stops a second load from starting while one is running, so items are not
            // added twice.
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                // If the load throws, Items keeps whatever was added before the failure.
                Items.Clear();
                var items = await DataStore.GetItemsAsync(true);
                foreach (var item in items)
                {
                    Items.Add(item);
                }
            }
            catch (Exception ex)
            {
            }
            finally
            {
                // Reset in finally, so a failed load does not block the next one.
                IsBusy = false;
            }
        }
    }
}
