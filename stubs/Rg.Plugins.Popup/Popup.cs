// Stands in for Rg.Plugins.Popup (not served for this build): the popup page base class, its
// navigation service and the INavigation extension the app's popups use. On the device the
// plugin's renderer shows the popup over the current page; here a push makes the popup
// platform-enabled (so its DisplayAlert calls are delivered) and sends its Appearing, a pop
// sends Disappearing (ShowTransferPopupAsync waits for it). PopupStack lists the shown popups,
// bottom first, for the headless host to draw over the page.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage { }
}

namespace Rg.Plugins.Popup.Services
{
    public class PopupNavigation
    {
        public static PopupNavigation Instance { get; } = new PopupNavigation();

        readonly List<PopupPage> _stack = new List<PopupPage>();
        public IReadOnlyList<PopupPage> PopupStack => _stack;

        public Task PushAsync(PopupPage page, bool animate = true)
        {
            _stack.Add(page);
            page.IsPlatformEnabled = true;
            page.SendAppearing();
            return Task.CompletedTask;
        }

        public Task PopAsync(bool animate = true)
        {
            if (_stack.Count == 0) throw new InvalidOperationException("No popup to pop.");
            var page = _stack[_stack.Count - 1];
            _stack.RemoveAt(_stack.Count - 1);
            page.SendDisappearing();
            return Task.CompletedTask;
        }
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    public static class NavigationExtension
    {
        public static Task PushPopupAsync(this INavigation sender, PopupPage page, bool animate = true) =>
            PopupNavigation.Instance.PushAsync(page, animate);
    }
}

// Namespaces the app's files import or declare in XAML without using a member of them.
namespace Rg.Plugins.Popup.Animations { public class ScaleAnimation { } }
namespace Rg.Plugins.Popup.Enums { public enum MoveAnimationOptions { Center } }
