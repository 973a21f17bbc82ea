/*
 * Shows an enlarged product picture in a popup whose BindingContext type depends on the calling
 * page named in App.contextImgDisplay. For five basket, purchase and favorite contexts the context
 * is cast to Achat, and for ArticlePage to Article. Either way, the articles from
 * ReadAllArticleList are searched by Name. If the found article has a picture,
 * App.productAchatsByte is shown when set, otherwise the stored picture; the chosen bytes go in
 * imageByte and are resized for productImage. Every other outcome shows the embedded default
 * picture.
 */
using MemoCourses.Models;
using MemoCourses.ViewModels;
using Rg.Plugins.Popup.Pages;
using SQLite;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace MemoCourses.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PopupProductPage : PopupPage
    {

        /// <summary>
        /// Filled only in the five Achat contexts and left null otherwise.
        /// </summary>
        Achat _achat;
        /// <summary>
        /// Filled only when App.contextImgDisplay is ArticlePage.
        /// </summary>
        Article _article;

        ObservableCollection<Models.Article> DB_ArticleList = new ObservableCollection<Models.Article>();

        public byte[] imageByte;
        public byte[] newimageByte;
        public byte[] resizedImageByte;

        public PopupProductPage()
        {
            InitializeComponent();
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // The non-short-circuit | evaluates every comparison but gives the same truth value as
            // ||. The same five names are tested again below, so both lists must be changed
            // together.
            if ((App.contextImgDisplay == "Panier_achatsPage") | (App.contextImgDisplay == "Panier_panierPage") | (App.contextImgDisplay == "ArtPanierFavoriPage") | (App.contextImgDisplay == "ArtPanierArticlePage") | (App.contextImgDisplay == "FavoriListPage"))
            {
                _achat = (Achat)BindingContext;
            }
            else if ((App.contextImgDisplay == "ArticlePage"))
            {
                _article = (Article)BindingContext;
            }


            var DBList = new ReadAllArticleList();

            DB_ArticleList = DBList.GetAllArticle();

            byte[] imageByte = null;

            // With a context outside the six names tested, neither branch runs and articleObj
            // stays null, which leads to the default picture.
            Models.Article articleObj = null;

            if ((App.contextImgDisplay == "Panier_achatsPage") | (App.contextImgDisplay == "Panier_panierPage") | (App.contextImgDisplay == "ArtPanierFavoriPage") | (App.contextImgDisplay == "ArtPanierArticlePage") | (App.contextImgDisplay == "FavoriListPage"))
            {
                articleObj = DB_ArticleList.Where(x => x.Name == _achat.Name).FirstOrDefault();
            }
            else if (App.contextImgDisplay == "ArticlePage")
            {
                articleObj = DB_ArticleList.Where(x => x.Name == _article.Name).FirstOrDefault();
            }



            // An article without a picture shows the default icon, as one not found does.
            if (articleObj?.ImageArt != null)
            {
                imageByte = articleObj.ImageArt;

                // A non-null App.productAchatsByte replaces the article's stored picture. This
                // page never clears it, so it still applies the next time the popup opens.
                if (App.productAchatsByte == null)
                {
                    this.imageByte = imageByte;
                }

                else
                {
                    this.imageByte = App.productAchatsByte;

                }

                // Resizes the chosen field value, not the local copy of the article's picture.
                resizedImageByte = await ImageResizer.ResizeImage(this.imageByte, 900, 900);

                // A null resize result is replaced by the resized default picture, as in the
                // branch below.
                if (resizedImageByte != null)
                {
                    var stream = new MemoryStream(resizedImageByte);

                    productImage.Source = ImageSource.FromStream(() => stream);
                }
                else
                {
                   this.imageByte = ImageDataFromResource("MemoCourses.Assets.Images.appareil_photo.png");

                   resizedImageByte = await ImageResizer.ResizeImage(this.imageByte, 900, 900);

                   var stream = new MemoryStream(resizedImageByte);

                   productImage.Source = ImageSource.FromStream(() => stream);
                }
            } //endif

            else 
            {
                // With no matching article (or no picture) the captured photo is not used; the
                // default icon is always shown here.
                this.imageByte = ImageDataFromResource("MemoCourses.Assets.Images.appareil_photo.png");

                resizedImageByte = await ImageResizer.ResizeImage(this.imageByte, 900, 900);

                var stream = new MemoryStream(resizedImageByte);

                productImage.Source = ImageSource.FromStream(() => stream);

            } //endelse

        }


        //Récupération du Byte[] de l'image par défaut
        public byte[] ImageDataFromResource(string r)
        {
            // The lookup uses the assembly of this page's type, so the name passed in must be the
            // full manifest resource name.
            var assembly = GetType().GetTypeInfo().Assembly;
            byte[] image = null;

            using (var stream = assembly.GetManifestResourceStream(r))
            {
                // A missing resource gives a null stream, and then null is returned.
                if (stream != null)
                {
                    long length = stream.Length;

                    image = new byte[length];
                    // A single Read call is asked for the whole stream length, cast to int.
                    stream.Read(image, 0, (int)length);
                }
            }

            return image;
        }
    } //endcl
} //endns
