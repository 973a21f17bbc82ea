/*
 * Shows the picture of the purchase bound to the popup, enlarged in productImage. When the popup
 * appears, it takes the Achat from BindingContext, loads the article list through
 * ReadAllArticleList and picks the first article whose Name matches the purchase. That article's
 * stored bytes are copied onto the Achat, kept in imageByte and resized. When no article matches,
 * or the resize gives null, the embedded default picture from ImageDataFromResource is resized and
 * shown instead.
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
	public partial class PopupImagePage : PopupPage
    {

        /// <summary>
        /// Set from BindingContext in OnAppearing, so the popup must be given an Achat before it
        /// appears, or the cast throws.
        /// </summary>
        Achat _achat;

        ObservableCollection<Models.Article> DB_ArticleList = new ObservableCollection<Models.Article>();

        public byte[] imageByte;
        public byte[] newimageByte;
        public byte[] resizedImageByte;

        /// <summary>
        /// Only its ID is filled here, taken from the matched article.
        /// </summary>
        Article _article = new Article();

        public PopupImagePage()
        {
            InitializeComponent();
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            _achat = (Achat)BindingContext;

            var DBList = new ReadAllArticleList();

            DB_ArticleList = DBList.GetAllArticle();

            // This local hides the imageByte field, which is why the field is written through
            // this.imageByte.
            byte[] imageByte = null;

            // Matching is by exact Name. With duplicate names the first in the list wins, and no
            // match gives null.
            var articleOBj = DB_ArticleList.Where(x => x.Name == _achat.Name).FirstOrDefault();

            if (articleOBj != null)
            {
                imageByte = articleOBj.ImageArt;

                // Writes the article's stored picture onto the bound Achat, whatever its value.
                _achat.ImageArt = imageByte;

                _article.ID = articleOBj.ID; //Id de l'article dont l'image est transférée


                this.imageByte = imageByte;

                resizedImageByte = await ImageResizer.ResizeImage(imageByte, 900, 900);


                // A null result falls back to the default picture from the assembly resources,
                // resized with the same 900, 900 arguments.
                if (resizedImageByte != null)
                {
                    var stream = new MemoryStream(resizedImageByte);

                    productImage.Source = ImageSource.FromStream(() => stream);
                }
                else
                {
                    this.imageByte =
                    (ImageDataFromResource("MemoCourses.Assets.Images.appareil_photo.png"));

                    resizedImageByte = await ImageResizer.ResizeImage(this.imageByte, 900, 900);

                    var stream = new MemoryStream(resizedImageByte);

                    productImage.Source = ImageSource.FromStream(() => stream);
                }

            } //endif

            else
            {
                this.imageByte =
               (ImageDataFromResource("MemoCourses.Assets.Images.appareil_photo.png"));

                resizedImageByte = await ImageResizer.ResizeImage(this.imageByte, 900, 900);


                var stream = new MemoryStream(resizedImageByte);

                productImage.Source = ImageSource.FromStream(() => stream);

            } //endelse
        }

        //Récupération du Byte[] de l'image par défaut
        public byte[] ImageDataFromResource(string r)
        {
            // The resource is looked up in the assembly holding this page's type, so the name must
            // be its full manifest resource name.
            var assembly = GetType().GetTypeInfo().Assembly;
            byte[] image = null;

            using (var stream = assembly.GetManifestResourceStream(r))
            {
                // An unknown resource name gives a null stream, and the method then returns null.
                if (stream != null)
                {
                    long length = stream.Length;

                    image = new byte[length];
                    // The buffer is sized from the stream's length, and a single Read call is
                    // asked for all of it.
                    stream.Read(image, 0, (int)length);
                }
            }

            return image;
        }
    } //endcl
} //endns
