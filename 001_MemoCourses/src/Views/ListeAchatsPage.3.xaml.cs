using MemoCourses.Models;
using SQLite;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MemoCourses.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListeAchatsPage : ContentPage, INotifyPropertyChanged
    {
        public ListeAchatsPage()
        {

        }

        /// <summary>
        /// Runs every time the page becomes visible, so per-visit refresh work belongs here rather
        /// than in the constructor.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
    }
}
