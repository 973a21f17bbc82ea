/*
 * Runs the app's menu-driven shell: it creates one NavigationPage per menu item the first time
 * that item is picked, caches it by id and reuses it afterwards. NavigateFromMenu swaps the cached
 * page into Detail, waits briefly on Android, then hides the menu. The constructor must seed the
 * cache with the Detail page declared in XAML before any navigation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MemoCourses.Views
{
    [DesignTimeVisible(false)]
    public partial class MainPage : MasterDetailPage
    {
        /// <summary>
        /// Keys are menu item types cast to int. Because each page is built once and kept here, its
        /// navigation stack survives switching to other items and back.
        /// </summary>
        private Dictionary<int, NavigationPage> MenuPages = new Dictionary<int, NavigationPage>();
        public MainPage()
        {
            InitializeComponent();

            // Popover lays the menu over the detail page rather than docking it, so the menu has
            // to be closed after each pick.
            MasterBehavior = MasterBehavior.Popover;

            // Registers the XAML-declared Detail under Tutorial so picking Tutorial reuses it; the
            // cast throws InvalidCastException if Detail is not a NavigationPage.
            MenuPages.Add((int)MenuData.MenuItemType.Tutorial, (NavigationPage)Detail);
        }

        public async Task NavigateFromMenu(int id)
        {
            // Without this check, Add would throw ArgumentException for an id that is already
            // cached.
            if (!MenuPages.ContainsKey(id))
            {
                // An id that matches no case adds nothing to the cache.
                switch (id)
                {
                    case (int)MenuData.MenuItemType.Tutorial:
                        MenuPages.Add(id, new NavigationPage(new ItemsPage()));
                        break;
                    case (int)MenuData.MenuItemType.About:
                        MenuPages.Add(id, new NavigationPage(new AboutPage()));
                        break;
                    case (int)MenuData.MenuItemType.ListAchats:
                        MenuPages.Add(id, new NavigationPage(new ListeAchatsPage()));
                        break;
                    case (int)MenuData.MenuItemType.Favori:
                        MenuPages.Add(id, new NavigationPage(new FavoriPage()));
                        break;
                    case (int)MenuData.MenuItemType.Article:
                        MenuPages.Add(id, new NavigationPage(new ArticlePage()));
                        break;
                    case (int)MenuData.MenuItemType.Categorie:
                        MenuPages.Add(id, new NavigationPage(new CategoriePage()));
                        break;
                    case (int)MenuData.MenuItemType.CategorieTri:
                        MenuPages.Add(id, new NavigationPage(new CategorieTriPage()));
                        break;
                    case (int)MenuData.MenuItemType.CategorieChoix:
                        MenuPages.Add(id, new NavigationPage(new CategorieChoixPage()));
                        break;
                    case (int)MenuData.MenuItemType.Unit:
                        MenuPages.Add(id, new NavigationPage(new UnitPage()));
                        break;
                    case (int)MenuData.MenuItemType.Destinataire:
                        MenuPages.Add(id, new NavigationPage(new DestinatairePage()));
                        break;
                    case (int)MenuData.MenuItemType.FidelityCard:
                        MenuPages.Add(id, new NavigationPage(new FidelityCardPage()));
                        break;
                    case (int)MenuData.MenuItemType.Backup:
                        MenuPages.Add(id, new NavigationPage(new BackupPage()));
                        break;
                    case (int)MenuData.MenuItemType.Aide:
                        MenuPages.Add(id, new NavigationPage(new AidePage()));
                        break;
                    case (int)MenuData.MenuItemType.Parametre:
                        MenuPages.Add(id, new NavigationPage(new ParametrePage()));
                        break;
                }
            }

            // For an id with no case, there is no entry, so this indexer throws
            // KeyNotFoundException.
            var newPage = MenuPages[id];

            // Picking the page already shown does not reassign Detail, but still closes the menu.
            if (newPage != null && Detail != newPage)
            {
                Detail = newPage;

                // The wait comes before IsPresented is cleared, so on Android the menu closes 200
                // ms after the new page is assigned.
                if (Device.RuntimePlatform == Device.Android)
                    await Task.Delay(200);
            }

            // Runs on every path that gets past the lookup, so the menu closes even when the
            // chosen page is already shown.
            IsPresented = false;
        }
    }
}
