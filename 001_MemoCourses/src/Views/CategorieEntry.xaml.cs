/*
 * Backs a page that creates, renames or deletes a category bound as a Models.Categorie.
 * OnAppearing records the category's name and ID as they stood when the page appeared. Both
 * handlers compare against those stored values rather than against the entry's current text.
 * Saving validates the entered name and stores the category. It then either adds a Categotri row
 * per ListeAchats for a new category, or rewrites NomCat on every dependent Article, Panier,
 * ArtPanier and Categotri row. Deleting removes the category and every dependent row carrying its
 * stored name, and both paths then pop the page.
 */
using MemoCourses.Helpers;
using MemoCourses.Models;
using MemoCourses.Resx;
using MemoCourses.ViewModels;
using Plugin.InputKit.Shared.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace MemoCourses.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CategorieEntry : ContentPage
    {
        /// <summary>
        /// Holds the instance created in the constructor; the handlers themselves read the category
        /// from BindingContext.
        /// </summary>
        Models.Categorie viewModel;
        DatabaseHelperClass Db_Helper = new DatabaseHelperClass();
        /// <summary>
        /// These collections are overwritten by the handlers with fresh full reads before they are
        /// used, so their initial empty values are never consulted.
        /// </summary>
        ObservableCollection<ListeAchats> DB_ListeAchatsList = new ObservableCollection<ListeAchats>();
        ObservableCollection<Models.Categorie> DB_CategorieList = new ObservableCollection<Models.Categorie>();
        ReadAllCategorieList dbcategorie = new ReadAllCategorieList();
        Categotri categotri = new Categotri();
        ObservableCollection<Categotri> DB_CategotriList = new ObservableCollection<Categotri>();
        ObservableCollection<Panier> DB_PanierList = new ObservableCollection<Panier>();
        ObservableCollection<Article> DB_ArticleList = new ObservableCollection<Article>();
        ObservableCollection<ArtPanier> DB_ArtPanierList = new ObservableCollection<ArtPanier>();

        /// <summary>
        /// Captured from the bound category when the page appears. The name selects dependent rows
        /// by NomCat, and an ID of 0 marks a category not yet stored.
        /// </summary>
        private string oldnomcat;
        private int old_categorie_ID;

        public CategorieEntry()
        {
            InitializeComponent();

            BindingContext = viewModel = new Models.Categorie();
        }


        #region protected override void OnAppearing()
        protected override void OnAppearing()
        {
            base.OnAppearing();

            entryNomCat.Focus();

            Models.Categorie categorie;
            categorie = (Models.Categorie)this.BindingContext;
            oldnomcat = categorie.NomCat;
            old_categorie_ID = categorie.ID;

            // With the flag set the page is adding a category, so there is nothing to delete and
            // the delete toolbar item is removed from this page.
            if (App.AddCategorie == true)
            {
                ToolbarItems.Remove(btnDelete);
            }

            base.OnDisappearing();
            // Cleared so that another CategorieEntry opened later keeps its delete item unless the
            // flag is set again first.
            App.AddCategorie = false;

        }
        #endregion

        /// <summary>
        /// Asks for confirmation first. Declining changes nothing and stays on the page. Accepting
        /// deletes the category and its dependents with one awaited call per row, then returns to
        /// the previous page.
        /// </summary>
        private async void btnDelete_Clicked(object sender, EventArgs e)
        {
            Models.Categorie categorie = (Models.Categorie)this.BindingContext;

            var result = await DisplayAlert(AppResources.Attention, AppResources.CategorieEntry_SL01, AppResources.Oui, AppResources.Non);
            if (result == true)
            {
                // The category row is deleted before its dependents. An exception in a later
                // delete leaves the rows already removed gone and the remaining dependents in
                // place.
                await App.Database.DeleteCategorieAsync(categorie);
                //delete all articles
                ReadAllArticleList readAllArticleList = new ReadAllArticleList();
                DB_ArticleList = readAllArticleList.GetAllArticle();
                ReadAllCategotriList readAllCategotriList = new ReadAllCategotriList();
                DB_CategotriList = readAllCategotriList.GetAllCategotri();
                ReadAllPanierList readAllPanierList = new ReadAllPanierList();
                DB_PanierList = readAllPanierList.GetAllPanier();
                ReadAllArtPanierList readAllArtPanierList = new ReadAllArtPanierList();
                DB_ArtPanierList = readAllArtPanierList.GetAllArtPanier();

                // Each dependent table is matched on NomCat equal to the stored name (the entry may
                // have edited the bound one); rows with another spelling or case are not removed.
                foreach (Article articlesremove in DB_ArticleList)
                {
                    if (articlesremove.NomCat == oldnomcat)
                    {
                        await App.Database.DeleteArticleAsync(articlesremove);
                    }
                }

                //delete Categotri associé
                foreach (Categotri categotriremove in DB_CategotriList)
                {
                    if (categotriremove.NomCat == oldnomcat)
                    {
                        await App.Database.DeleteCategotriAsync(categotriremove);
                    }
                }

                //delete Panier associé
                foreach (Panier panierremove in DB_PanierList)
                {
                    if (panierremove.NomCat == oldnomcat)
                    {
                        await App.Database.DeletePanierAsync(panierremove);
                    }
                }

                //delete ArtPanier associé
                foreach (ArtPanier artpanierremove in DB_ArtPanierList)
                {
                    if (artpanierremove.NomCat == oldnomcat)
                    {
                        await App.Database.DeleteArtPanierAsync(artpanierremove);
                    }
                }

                App.AddCategorie = false;
                await Navigation.PopAsync();
            }
        }

        /// <summary>
        /// Validates in order: null or empty text, then the reserved names, then uniqueness
        /// (checked only when the name changed). Each failure shows its own alert, writes nothing
        /// and keeps the page open.
        /// </summary>
        private async void btnSave_Clicked(object sender, EventArgs e)
        {
            Models.Categorie categorie = (Models.Categorie)this.BindingContext;
            // The non-short-circuit & evaluates both comparisons, which cannot throw because
            // comparing a null string to "" is allowed. Together they reject null and empty text;
            // whitespace-only text still passes.
            if (entryNomCat.Text != "" & entryNomCat.Text != null) //si nom catégorie pas nul
            {
                // The comparisons are exact and case-sensitive, so for example "all" or "TOUT"
                // pass this check.
                if (entryNomCat.Text != "Tout" && entryNomCat.Text != "All" && entryNomCat.Text != "Tutto") // Tout, All, Tutto est interdit 
                {

                    // An unchanged name skips every write and just closes the page;
                    // SaveCategorieAsync is not called on that path.
                    if (entryNomCat.Text != oldnomcat)
                    {

                        DB_CategorieList = dbcategorie.GetAllCategorie();

                        // The duplicate test is case-sensitive equality on NomCat, so an existing
                        // "Fruits" blocks "Fruits" but not "fruits".
                        var nomcat = DB_CategorieList.Where(x => x.NomCat == entryNomCat.Text).FirstOrDefault();

                        if (nomcat == null)
                        {
                            // The category is saved from BindingContext, while the dependent rows
                            // below take their name from entryNomCat.Text.
                            await App.Database.SaveCategorieAsync(categorie);
                            // An ID of 0 captured on appearing means the category had no ID yet,
                            // so dependents are created for it; any other ID takes the rename
                            // branch.
                            if (old_categorie_ID == 0)
                            {
                                ReadAllListeAchatsList readAllListeAchatsList = new ReadAllListeAchatsList();
                                DB_ListeAchatsList = readAllListeAchatsList.GetAllListeAchats();
                                // With no ListeAchats rows there is nothing to attach to, so no
                                // Categotri rows are created.
                                if (DB_ListeAchatsList.Count > 0)
                                {
                                    //GetNew OrdreCat
                                    ReadAllCategorieList readAllCategorieList = new ReadAllCategorieList();
                                    DB_CategorieList = readAllCategorieList.GetAllCategorie();
                                    // Places the new category after all categories read following
                                    // the save. If that read returns 5 rows, every new Categotri
                                    // gets OrdreCat 6.
                                    int ordrecat = DB_CategorieList.Count + 1;
                                    bool isactive = true;
                                    //add categotri for any articles in any listes
                                    foreach (ListeAchats liste in DB_ListeAchatsList)
                                    {
                                        // One Categotri per list links the new category to that
                                        // list, marked active with black text.
                                        Categotri ctg = new Categotri();
                                        ctg.NomListe = liste.NomListe;
                                        ctg.NomCat = entryNomCat.Text;
                                        ctg.OrdreCat = ordrecat;
                                        ctg.IsActive = isactive;
                                        ctg.TxtColor = "Black";

                                        await App.Database.SaveCategotriAsync(ctg);
                                    }
                                }
                            }
                            else
                            {
                                // Rename path: all four dependent tables are read in full. Every
                                // row whose NomCat equals the old name is changed to the new name
                                // and saved one call at a time.
                                ReadAllArticleList readAllArticleList = new ReadAllArticleList();
                                DB_ArticleList = readAllArticleList.GetAllArticle();

                                ReadAllPanierList readAllPanierList = new ReadAllPanierList();
                                DB_PanierList = readAllPanierList.GetAllPanier();

                                ReadAllArtPanierList readAllArtPanierList = new ReadAllArtPanierList();
                                DB_ArtPanierList = readAllArtPanierList.GetAllArtPanier();

                                ReadAllCategotriList readAllCategotriList = new ReadAllCategotriList();
                                DB_CategotriList = readAllCategotriList.GetAllCategotri();
                                //change all article with new nomcat
                                var listearticle = DB_ArticleList.Where(x => x.NomCat == oldnomcat);
                                foreach (Article article in listearticle)
                                {
                                    article.NomCat = entryNomCat.Text;
                                    await App.Database.SaveArticleAsync(article);
                                }
                                //change panier with new nomcat
                                var listepanier = DB_PanierList.Where(x => x.NomCat == oldnomcat);
                                foreach (Panier panier in listepanier)
                                {
                                    panier.NomCat = entryNomCat.Text;
                                    await App.Database.SavePanierAsync(panier);
                                }
                                //changeArtPanier with new nomcat
                                var listeartpanier = DB_ArtPanierList.Where(x => x.NomCat == oldnomcat);
                                foreach (ArtPanier artpanier in listeartpanier)
                                {
                                    artpanier.NomCat = entryNomCat.Text;
                                    await App.Database.SaveArtPanierAsync(artpanier);
                                }
                                //change categotri with new nomcat
                                var listecategotri = DB_CategotriList.Where(x => x.NomCat == oldnomcat);
                                foreach (Categotri categotri in listecategotri)
                                {
                                    categotri.NomCat = entryNomCat.Text;
                                    await App.Database.SaveCategotriAsync(categotri);
                                }

                            }
                            // Reached only after a successful save; the flag is cleared before
                            // returning to the previous page.
                            App.AddCategorie = false;
                            await Navigation.PopAsync();


                        }
                        else
                        {                       
                            // A duplicate name writes nothing and leaves the page open for another
                            // attempt.
                            await DisplayAlert(AppResources.Attention, AppResources.CategorieEntry_SL02, "OK");
                        }

                    }
                    else
                    {
                        App.AddCategorie = false;
                        await Navigation.PopAsync();
                    }
                }
                else
                {
                    await DisplayAlert(AppResources.Attention, AppResources.CategorieEntry_SL04, "OK");
                }
            }
            else
            {
                await DisplayAlert(AppResources.Attention, AppResources.CategorieEntry_SL03, "OK");

            }
        }
    }
}
