using MemoCourses.Models;
using SQLite;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MemoCourses.Views
{
    public partial class ListeAchatsPage : ContentPage, INotifyPropertyChanged
    {
    }
}
