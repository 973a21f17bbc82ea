/*
 * Holds one Item for a detail view, titled with its Text, or with a null title when there is no
 * item.
 */
using MemoCourses.Models;

namespace MemoCourses.ViewModels
{
    public class ItemDetailViewModel : BaseViewModel
    {
        public Item Item { get; set; }
        public ItemDetailViewModel(Item item = null)
        {
            Title = item?.Text;
            Item = item;
        }
    }
}
