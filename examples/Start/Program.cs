// The start: does the host's part (Android's activity and renderers are not on these machines).
// It sets up the headless platform, creates the app, starts it and prints the screen that shows:
// the menu and the lists page.
using Headless;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

HeadlessPlatform.Init();
HeadlessPlatform.UseMainLoop();
HeadlessPlatform.Overlays = () => PopupNavigation.Instance.PopupStack;
var app = new MemoCourses.App();
HeadlessPlatform.Start(app);
HeadlessPlatform.Settle();
((MasterDetailPage)app.MainPage).IsPresented = true;
HeadlessPlatform.Print();
