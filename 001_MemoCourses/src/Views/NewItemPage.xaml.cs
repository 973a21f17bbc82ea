using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MemoCourses.Models;

namespace MemoCourses.Views
{
    /// <summary>
    /// Types a new item; save sends it as "AddItem" to the view models and goes back.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewItemPage : ContentPage
    {
        public Item Item { get; set; } = new Item();

        public NewItemPage()
        {
            InitializeComponent();
            BindingContext = this;
        }

        async void Save_Clicked(object sender, EventArgs e)
        {
            MessagingCenter.Send(this, "AddItem", Item);
            await Navigation.PopAsync();
        }
    }
}
