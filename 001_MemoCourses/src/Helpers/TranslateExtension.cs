/*
 * Provides localized text for XAML from the MemoCourses.Resx.AppResources resources, either as a
 * one-way binding that tracks LocalizationResourceManager or as a string looked up once.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MemoCourses.Helpers
{
    /// <summary>
    /// Text is the content property, so the key can be given without naming it. As
    /// IMarkupExtension&lt;BindingBase&gt; it gives a binding to LocalizationResourceManager's text,
    /// which follows a language change.
    /// </summary>
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension<BindingBase>
    {
        /// <summary>
        /// Culture captured at construction; the string lookup keeps using it even if
        /// LocalizationResourceManager's culture changes later.
        /// </summary>
        readonly CultureInfo ci;
        const string ResourceId = "MemoCourses.Resx.AppResources";

        public TranslateExtension()
        {
            ci = LocalizationResourceManager.Instance.CurrentCulture;
        }

        public string Text { get; set; }

        BindingBase IMarkupExtension<BindingBase>.ProvideValue(IServiceProvider serviceProvider)
        {
            // The path uses indexer syntax on the manager, so Text "Save" becomes "[Save]" and the
            // binding reads the manager's indexer for that key.
            return new Binding($"[{Text}]", BindingMode.OneWay, source: LocalizationResourceManager.Instance);
        }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            // Null Text yields an empty string without touching the resources.
            if (Text == null)
            {
                return "";
            }
            ResourceManager resmgr;
            try
            {
                var ServiceProviderName = serviceProvider.GetType().Name;
                resmgr = new ResourceManager(ResourceId
                    , typeof(TranslateExtension).GetTypeInfo().Assembly);
            }
            catch (Exception)
            {
                resmgr = new ResourceManager(ResourceId
                    , typeof(TranslateExtension).GetTypeInfo().Assembly);
            }
            // A missing key makes GetString return null; an exception instead leads to one more
            // lookup with a new ResourceManager and, if that also throws, to an empty string.
            try
            {
                return resmgr.GetString(Text, ci);
            }
            catch (Exception)
            {
                resmgr = new ResourceManager(ResourceId
                    , typeof(TranslateExtension).GetTypeInfo().Assembly);
            }

            try
            {
                return resmgr.GetString(Text, ci);
            }
            catch (Exception)
            {
                return "";
            }
        }
    }
}
