/*
 * Builds the list of every Panier row, sorted by NomCat, once at construction. It loads the rows
 * through ReadAllPanierList, copies them into a plain list, and then replaces that list with an
 * ordered copy that keeps equal names in their loaded order.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;


using Xamarin.Essentials;
using Xamarin.Forms;
using MemoCourses.Models;

namespace MemoCourses.ViewModels
{
    class Panier_achatsListViewModel
    {
        public IList<Panier> Items { get; private set; }
        ObservableCollection<Panier> DB_PanierList = new ObservableCollection<Panier>();

        public Panier_achatsListViewModel()
        {
            ReadAllPanierList readAllPanierList = new ReadAllPanierList();
            DB_PanierList = readAllPanierList.GetAllPanier();
            Items = new List<Panier>();
            foreach (Panier pan in DB_PanierList)
            {
                Items.Add(pan);
            }

            Items = Items.OrderBy(x => x.NomCat).ToList();
        }
    }
}
