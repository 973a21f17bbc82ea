using MemoCourses.Models;
using MemoCourses.Services;

using Xamarin.Essentials;
using Xamarin.Forms;
using MemoCourses.ViewModels;
using MemoCourses.Behaviors;
using Xamarin.Forms.Xaml;
using Plugin.InputKit.Shared.Controls;
using Syncfusion.SfDataGrid.XForms;
using AsNum = MemoCourses.Models.AdresseOuNumero;
using static MemoCourses.Views.ParametreVersionsPage;
using Syncfusion.SfListView.XForms;
using Syncfusion.DataSource;
using Syncfusion.Data;

namespace MemoCourses.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ParametreVersionsPage : ContentPage
    {
    }
}
