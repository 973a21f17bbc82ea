/*
 * Lets the user pick one of up to twenty images found by a Bing image search for App.imageName,
 * and hands the chosen image's bytes back through App.imgByte. Each time the page appears,
 * SearchImage shows a spinner and calls BingImageSearch. It then deserializes the JSON into
 * ResponseModel and assigns the first twenty contentUrl values both to the img1–img20 controls and
 * to the imgPath array. Each imgN_Clicked handler reads its imgPath slot, downloads that image
 * with DownloadImageAsync through the shared HttpClient, stores the bytes in App.imgByte and pops
 * the page. If the search fails or finds nothing, an alert is shown and the page is popped without
 * SearchImage touching App.imgByte.
 */
using MemoCourses.Resx;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MemoCourses.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImageBingPage : ContentPage
    {
        /// <summary>
        /// Sent as the Ocp-Apim-Subscription-Key header on each search request; being public
        /// static, it is shared by every instance of the page.
        /// </summary>
        public static string APIKey = "<BING_SEARCH_API_KEY>";
        /// <summary>
        /// Endpoint for the search; BingImageSearch appends the escaped query to it as the q
        /// parameter.
        /// </summary>
        public static string baseURl = "https://api.bing.microsoft.com/v7.0/images/search";
        /// <summary>
        /// Result of one search call. A default instance, whose jsonResult is null, is what
        /// BingImageSearch returns on failure, and SearchImage treats that null as the error case.
        /// </summary>
        private struct SearchResult
        {
            public string jsonResult;
            /// <summary>
            /// Filled only with response headers whose names start with BingAPIs- or X-MSEdge-.
            /// </summary>
            public Dictionary<string, string> relevantHeaders;
        }

        // Define the HttpClient with a timeout.
        private const int _downloadImageTimeoutInSeconds = 15;
        /// <summary>
        /// One client per page instance, reused by every DownloadImageAsync call. A download that
        /// runs past fifteen seconds is cancelled, and because that method catches the exception,
        /// it yields null.
        /// </summary>
        HttpClient _httpClient = new HttpClient
        {
            Timeout = TimeSpan.FromSeconds(_downloadImageTimeoutInSeconds)
        };

        // Create a cache for byte[] image
        byte[] img1Byte;
        /// <summary>
        /// Together with img1Byte, written only by img1_Clicked and img2_Clicked; the other
        /// handlers put the download straight into App.imgByte.
        /// </summary>
        byte[] img2Byte;

        /// <summary>
        /// URL of the image in each button, slot i serving img(i+1), so a click handler can
        /// download the full image later. Slots that SearchImage does not reach stay null.
        /// </summary>
        string[] imgPath = new string[20];


        public ImageBingPage()
        {
            InitializeComponent();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Runs on every appearance, so coming back to this page repeats the search and fills
            // the grid again.
            SearchImage();
        }
        /// <summary>
        /// Declared async void so OnAppearing can start it without awaiting it; exceptions it does
        /// not catch are not returned to any caller.
        /// </summary>
        public async void SearchImage()
        {
            // The page's Content must be a StackLayout, or the cast below throws. Inserting at
            // index 0 places the spinner above the image grid while the search runs.
            ActivityIndicator indicator = new ActivityIndicator();
            indicator.IsRunning = true;
            ((StackLayout)Content).Children.Insert(0, indicator);
               
            // Holds every contentUrl from the response, in order, though only the first twenty are
            // ever shown.
            List<Images> ImageCollection = new List<Images>();
            // Awaiting here hands control back to the UI loop until the search completes.
            var result = await BingImageSearch(App.imageName);
            if (result.jsonResult != null)
            {
                // jsonResult is non-null only when the request returned a body, so this parses a
                // real response.
                ResponseModel model = JsonConvert.DeserializeObject<ResponseModel>(result.jsonResult);

                // Indexes 0 to 19 are read in turn below. With fewer than twenty results the first
                // missing index ends the filling, and the buttons after it stay empty.
                if (model.value.Count > 0)
                {
                    // Copying in index order keeps the service's ranking, which decides which
                    // image lands in which button.
                    for (int i = 0; i < model.value.Count; i++)
                    {
                        ImageCollection.Add(new Images { ImagePath = model.value[i].contentUrl });
                    }
                    // For example, 7 results give indexes 0–6. Reading index 7 for img8 throws
                    // ArgumentOutOfRangeException, so img8–img20 and imgPath[7] to imgPath[19]
                    // stay unset.
                    try
                    {
                    //Assign pictures from bing to the grid
                    img1.Source = ImageSource.FromUri(new Uri(ImageCollection[0].ImagePath));
                    // Each path goes into the slot matching its image control, so the click
                    // handler downloads exactly the picture it shows.
                    imgPath[0] = ImageCollection[0].ImagePath;

                    img2.Source = ImageSource.FromUri(new Uri(ImageCollection[1].ImagePath));
                    imgPath[1] = ImageCollection[1].ImagePath;
                    img3.Source = ImageSource.FromUri(new Uri(ImageCollection[2].ImagePath));
                    imgPath[2] = ImageCollection[2].ImagePath;
                    img4.Source = ImageSource.FromUri(new Uri(ImageCollection[3].ImagePath));
                    imgPath[3] = ImageCollection[3].ImagePath;
                    img5.Source = ImageSource.FromUri(new Uri(ImageCollection[4].ImagePath));
                    imgPath[4] = ImageCollection[4].ImagePath;
                    img6.Source = ImageSource.FromUri(new Uri(ImageCollection[5].ImagePath));
                    imgPath[5] = ImageCollection[5].ImagePath;
                    img7.Source = ImageSource.FromUri(new Uri(ImageCollection[6].ImagePath));
                    imgPath[6] = ImageCollection[6].ImagePath;
                    img8.Source = ImageSource.FromUri(new Uri(ImageCollection[7].ImagePath));
                    imgPath[7] = ImageCollection[7].ImagePath;
                    img9.Source = ImageSource.FromUri(new Uri(ImageCollection[8].ImagePath));
                    imgPath[8] = ImageCollection[8].ImagePath;
                    img10.Source = ImageSource.FromUri(new Uri(ImageCollection[9].ImagePath));
                    imgPath[9] = ImageCollection[9].ImagePath;


                    img11.Source = ImageSource.FromUri(new Uri(ImageCollection[10].ImagePath));
                    imgPath[10] = ImageCollection[10].ImagePath;
                    img12.Source = ImageSource.FromUri(new Uri(ImageCollection[11].ImagePath));
                    imgPath[11] = ImageCollection[11].ImagePath;
                    img13.Source = ImageSource.FromUri(new Uri(ImageCollection[12].ImagePath));
                    imgPath[12] = ImageCollection[12].ImagePath;
                    img14.Source = ImageSource.FromUri(new Uri(ImageCollection[13].ImagePath));
                    imgPath[13] = ImageCollection[13].ImagePath;
                    img15.Source = ImageSource.FromUri(new Uri(ImageCollection[14].ImagePath));
                    imgPath[14] = ImageCollection[14].ImagePath;
                    img16.Source = ImageSource.FromUri(new Uri(ImageCollection[15].ImagePath));
                    imgPath[15] = ImageCollection[15].ImagePath;
                    img17.Source = ImageSource.FromUri(new Uri(ImageCollection[16].ImagePath));
                    imgPath[16] = ImageCollection[16].ImagePath;
                    img18.Source = ImageSource.FromUri(new Uri(ImageCollection[17].ImagePath));
                    imgPath[17] = ImageCollection[17].ImagePath;
                    img19.Source = ImageSource.FromUri(new Uri(ImageCollection[18].ImagePath));
                    imgPath[18] = ImageCollection[18].ImagePath;
                    img20.Source = ImageSource.FromUri(new Uri(ImageCollection[19].ImagePath));
                    imgPath[19] = ImageCollection[19].ImagePath;
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                    }

                }
                else
                {
                   // Nothing was found: the user is told, and the page closes.
                   await DisplayAlert(AppResources.Attention, AppResources.ImageBingPage_L01, "OK");
                    await Navigation.PopAsync();
                }
            }
            else
            {
                // A null jsonResult means BingImageSearch caught an error, so no results can be
                // shown.
                await DisplayAlert(AppResources.Attention, AppResources.ImageBingPage_L02, "OK");
                await Navigation.PopAsync();
            }
            // The indicator is stopped and taken off the page on every path that does not throw,
            // including after the page has been popped, so a later search adds no second one.
            indicator.IsRunning = false;
            ((StackLayout)Content).Children.Remove(indicator);
        }
       
        /// <summary>
        /// Awaits the service, so the UI thread stays free while the request runs. Any exception,
        /// including a non-success status raised by WebRequest, is turned into an empty
        /// SearchResult rather than rethrown.
        /// </summary>
        static async Task<SearchResult> BingImageSearch(string searchQuery)
        {
            // API call using WebRequest
            var uriToSearch = baseURl + "?q=" + Uri.EscapeDataString(searchQuery);

            // For a query of red apple, the address ends with ?q=red%20apple. Escaping keeps
            // spaces or an & in the query from breaking the query string.
            WebRequest request1 = WebRequest.Create(uriToSearch);
            request1.Headers["Ocp-Apim-Subscription-Key"] = APIKey;

            try
            {
                using HttpWebResponse response1 = (HttpWebResponse)await request1.GetResponseAsync();
                using StreamReader reader = new StreamReader(response1.GetResponseStream());
                // The whole body is read into one string after the awaited response has arrived.
                string json = reader.ReadToEnd();

                // Prepare SearchResult
                var result1 = new SearchResult()
                {
                    jsonResult = json,
                    relevantHeaders = new Dictionary<string, string>()
                };

                // Extract Bing HTTP headers
                foreach (String header in response1.Headers)
                {
                    // Only headers from these two name families are kept; all others are dropped.
                    if (header.StartsWith("BingAPIs-") || header.StartsWith("X-MSEdge-"))
                    {
                        result1.relevantHeaders[header] = response1.Headers[header];
                    }
                }
                return result1;
            }
            catch (Exception)
            {
                // On error, return an empty result
                return new SearchResult();
            }
        }
        /// <summary>
        /// Returns the image bytes only for a 200 OK response. Any other status, a timeout or any
        /// exception gives null, so callers get null instead of an exception.
        /// </summary>
        private async Task<byte[]> DownloadImageAsync(string imageUrl)
        {
          
                try
                {
                    using (HttpResponseMessage httpResponse = await _httpClient.GetAsync(imageUrl))
                    {
                        // Other success codes, such as 206, are treated as failure too.
                        if (httpResponse.StatusCode == HttpStatusCode.OK)
                        {
                            return await httpResponse.Content.ReadAsByteArrayAsync();
                        }
                        return null; // If unsuccessful, return a null byte array
                    }
                }
                catch (Exception)
                {
                    // Handle exception and return a null byte array
                    return null;
                }
            
           
        }

        /// <summary>
        /// The page closes whether or not the download succeeded; after a failed download
        /// App.imgByte is null.
        /// </summary>
        private async void img1_Clicked(object sender, EventArgs e)
        {
           
            img1Byte = null; // Reset the cache
            img1Byte = await DownloadImageAsync(imgPath[0]);
            App.imgByte = img1Byte;
            await Navigation.PopAsync();
        }

        /// <summary>
        /// DownloadImageAsync already turns failures into null, so in that case this handler also
        /// sets App.imgByte to null.
        /// </summary>
        private async void img2_Clicked(object sender, EventArgs e)
        {
            img2Byte = null; // Reset the cache
            try
            {
                img2Byte = await DownloadImageAsync(imgPath[1]);

                App.imgByte = img2Byte;
            }
            catch { }
            await Navigation.PopAsync();
        }

        private async void img3_Clicked(object sender, EventArgs e)
        {
            
            // Same flow as the first two handlers but without a byte field: slot 2 is fetched, and
            // its result, possibly null, is published.
            App.imgByte = await DownloadImageAsync(imgPath[2]);
          
            await Navigation.PopAsync();
        }

        private async void img4_Clicked(object sender, EventArgs e)
        {
            App.imgByte = await DownloadImageAsync(imgPath[3]);
            await Navigation.PopAsync();
        }

        private async void img5_Clicked(object sender, EventArgs e)
        {
            App.imgByte = await DownloadImageAsync(imgPath[4]);
            await Navigation.PopAsync();
        }

        private async void img6_Clicked(object sender, EventArgs e)
        {
            App.imgByte = await DownloadImageAsync(imgPath[5]);
            await Navigation.PopAsync();
        }

        private async void img7_Clicked(object sender, EventArgs e)
        {
            App.imgByte = await DownloadImageAsync(imgPath[6]);
            await Navigation.PopAsync();
        }

        private async void img8_Clicked(object sender, EventArgs e)
        {
            App.imgByte = await DownloadImageAsync(imgPath[7]);
            await Navigation.PopAsync();
        }

        private async void img9_Clicked(object sender, EventArgs e)
        {
            App.imgByte = await DownloadImageAsync(imgPath[8]);
            await Navigation.PopAsync();
        }

        private async void img10_Clicked(object sender, EventArgs e)
        {
            App.imgByte = await DownloadImageAsync(imgPath[9]);
            await Navigation.PopAsync();
        }

        /// <summary>
        /// From img11 onward the slot index stays one below the control number, so img11 reads
        /// imgPath[10].
        /// </summary>
        private async void img11_Clicked(object sender, EventArgs e)
        {
            App.imgByte = await DownloadImageAsync(imgPath[10]);
            await Navigation.PopAsync();
        }
        private async void img12_Clicked(object sender, EventArgs e)
        {
            App.imgByte = await DownloadImageAsync(imgPath[11]);
            await Navigation.PopAsync();
        }

        private async void img13_Clicked(object sender, EventArgs e)
        {
            App.imgByte = await DownloadImageAsync(imgPath[12]);
            await Navigation.PopAsync();
        }
        private async void img14_Clicked(object sender, EventArgs e)
        {
            App.imgByte = await DownloadImageAsync(imgPath[13]);
            await Navigation.PopAsync();
        }

        private async void img15_Clicked(object sender, EventArgs e)
        {
            App.imgByte = await DownloadImageAsync(imgPath[14]);
            await Navigation.PopAsync();
        }
        private async void img16_Clicked(object sender, EventArgs e)
        {
            App.imgByte = await DownloadImageAsync(imgPath[15]);
            await Navigation.PopAsync();
        }

        private async void img17_Clicked(object sender, EventArgs e)
        {
            App.imgByte = await DownloadImageAsync(imgPath[16]);
            await Navigation.PopAsync();
        }
        private async void img18_Clicked(object sender, EventArgs e)
        {
            App.imgByte = await DownloadImageAsync(imgPath[17]);
            await Navigation.PopAsync();
        }

        private async void img19_Clicked(object sender, EventArgs e)
        {
            App.imgByte = await DownloadImageAsync(imgPath[18]);
            await Navigation.PopAsync();
        }

        /// <summary>
        /// Reads the last slot, imgPath[19], which SearchImage fills only when the search returned
        /// at least twenty results.
        /// </summary>
        private async void img20_Clicked(object sender, EventArgs e)
        {
            App.imgByte = await DownloadImageAsync(imgPath[19]);
            await Navigation.PopAsync();
        }
    }
}
