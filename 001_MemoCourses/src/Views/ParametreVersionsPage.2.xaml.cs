using MemoCourses.Models;
using MemoCourses.Services;

using Xamarin.Essentials;
using Xamarin.Forms;
using MemoCourses.ViewModels;
using Xamarin.Forms.Xaml;
using Plugin.InputKit.Shared.Controls;
using Syncfusion.SfDataGrid.XForms;
using static MemoCourses.Views.ParametreVersionsPage;
using Syncfusion.Data;

namespace MemoCourses.Views
{
    public partial class ParametreVersionsPage : ContentPage
    {
    }
}
