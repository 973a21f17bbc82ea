/*
 * Shows an article's image in a popup. When the page appears, it takes the article from the
 * binding context and looks it up by name in the stored article list. A photo held in
 * App.productByte is shown ahead of the stored image. If the article is not stored and there is no
 * picked photo, the image embedded in the assembly resources is used instead. The chosen bytes are
 * resized to 900 by 900 and streamed into productImage.
 */
using MemoCourses.Models;
using MemoCourses.ViewModels;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MemoCourses.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupArticlePage : Rg.Plugins.Popup.Pages.PopupPage
    {
        ObservableCollection<Models.Article> DB_ArticleList = new ObservableCollection<Models.Article>();
        Models.Article _article;
        public byte[] imageByte;
        public byte[] newimageByte;
        public byte[] resizedImageByte;

        public PopupArticlePage()
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // BindingContext must hold an Article before the page appears; if it holds none,
            // reading its Name in the lookup below throws.
            _article = (Models.Article)BindingContext;

            ReadAllArticleList _readAll = new ReadAllArticleList();
            DB_ArticleList = _readAll.GetAllArticle();

            Byte[] DB_ImageToError = null;
            // Articles are matched by name only; with duplicate names the first stored one
            // supplies the image.
            Models.Article imageArt = DB_ArticleList
                               .Where(x => x.Name == _article.Name).FirstOrDefault();
            if (imageArt != null)
            {
                DB_ImageToError = imageArt.ImageArt;
                // When App.productByte is set, it replaces the stored image, so the photo just
                // picked is the one shown.
                if (App.productByte == null)
                {
                    imageByte = DB_ImageToError;
                }
                else
                {
                    imageByte = App.productByte;
                }

                resizedImageByte = await ImageResizer.ResizeImage(imageByte, 900, 900);
                // If the resizer returns null, the embedded camera image is resized and shown
                // instead.
                if (resizedImageByte != null)
                {
                    var stream = new MemoryStream(resizedImageByte);
                    // The factory returns this same MemoryStream, so the image source reads the
                    // resized bytes held in memory.
                    productImage.Source = ImageSource.FromStream(() => stream);
                }
                else
                {
                    imageByte = ImageDataFromResource("MemoCourses.Assets.Images.appareil_photo.png");
                    resizedImageByte = await ImageResizer.ResizeImage(imageByte, 900, 900);
                    var stream = new MemoryStream(resizedImageByte);
                    productImage.Source = ImageSource.FromStream(() => stream);
                }
            }
            else
            {
                // An article not stored yet shows the photo just picked, if any.
                imageByte = App.productByte ?? ImageDataFromResource("MemoCourses.Assets.Images.appareil_photo.png");
                resizedImageByte = await ImageResizer.ResizeImage(imageByte, 900, 900);
                var stream = new MemoryStream(resizedImageByte);
                productImage.Source = ImageSource.FromStream(() => stream);
            }

        }

        /// <summary>
        /// Reads a whole embedded resource into a byte array, looked up by its manifest name. It
        /// returns null when the assembly has no resource of that name.
        /// </summary>
        public byte[] ImageDataFromResource(string r)
        {
            var assembly = GetType().GetTypeInfo().Assembly;
            byte[] imageData = null;

            using (var stream = assembly.GetManifestResourceStream(r))
            {
                if (stream != null)
                {
                    var streamLength = stream.Length;
                    imageData = new byte[streamLength];
                    stream.Read(imageData, 0, (int)streamLength);
                }
            }

            return imageData;
        }

    }
}
