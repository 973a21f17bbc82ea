using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using MemoCourses.Models;
using MemoCourses.Services;

namespace MemoCourses.ViewModels
{
    /// <summary>
    /// Base of the view models: a title and a busy flag that bindings follow, and the item store
    /// that App registers with the DependencyService.
    /// </summary>
    public class BaseViewModel : INotifyPropertyChanged
    {
        public IDataStore<Item> DataStore => DependencyService.Get<IDataStore<Item>>();

        bool isBusy;
        public bool IsBusy
        {
            get => isBusy;
            set { isBusy = value; OnPropertyChanged(); }
        }

        string title;
        public string Title
        {
            get => title;
            set { title = value; OnPropertyChanged(); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
