/*
 * Code-behind for a compiled XAML page whose OK button handler closes the top popup through the
 * Rg.Plugins.Popup navigation service.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MemoCourses.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupCategoryPage 
    {
        public PopupCategoryPage()
        {
            InitializeComponent();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        private async void btnOK_Clicked(object sender, EventArgs e)
        {
            // Passing true animates the removal of whichever popup is on top of the stack.
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
        }

    }
}
