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
}
