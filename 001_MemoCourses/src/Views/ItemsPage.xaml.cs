using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MemoCourses.ViewModels;

namespace MemoCourses.Views
{
    /// <summary>
    /// The items of ItemsViewModel; the add button opens NewItemPage, whose "AddItem" message the view
    /// model receives.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ItemsPage : ContentPage
    {
        readonly ItemsViewModel viewModel;

        public ItemsPage()
        {
            InitializeComponent();
            BindingContext = viewModel = new ItemsViewModel();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (viewModel.Items.Count == 0)
                viewModel.LoadItemsCommand.Execute(null);
        }

        async void AddItem_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new NewItemPage());
        }
    }
}
