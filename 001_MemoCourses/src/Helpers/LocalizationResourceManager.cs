using System.ComponentModel;
using System.Globalization;
using MemoCourses.Resx;

namespace MemoCourses.Helpers
{
    /// <summary>
    /// The app's language: SetCulture switches the resources and the UI culture, and bindings to
    /// the indexer ("[key]", as TranslateExtension makes) refresh to the new language's text.
    /// </summary>
    public class LocalizationResourceManager : INotifyPropertyChanged
    {
        public static LocalizationResourceManager Instance { get; } = new LocalizationResourceManager();

        public CultureInfo CurrentCulture { get; private set; } = CultureInfo.CurrentUICulture;

        public string this[string key] => AppResources.ResourceManager.GetString(key, CurrentCulture);

        public void SetCulture(CultureInfo culture)
        {
            CurrentCulture = culture;
            AppResources.Culture = culture;
            CultureInfo.CurrentUICulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = culture;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
