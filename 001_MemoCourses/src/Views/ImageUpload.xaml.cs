using System.Collections.Generic;
using Plugin.InputKit.Shared.Controls;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MemoCourses.Views
{
    /// <summary>
    /// Mutable holder; ImagePath may be null until a picture is assigned.
    /// </summary>
    public class Images
    {
        public string ImagePath { get; set; }
    } 

    /// <summary>
    /// The image search answer that ImageBingPage reads: its results, each with the address of
    /// the full-size picture.
    /// </summary>
    public class ResponseModel
    {
        public List<ResponseImage> value { get; set; }
    }

    public class ResponseImage
    {
        public string contentUrl { get; set; }
    }
}
