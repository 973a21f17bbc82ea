// Stands in for Syncfusion.Licensing (not served for this build). RegisterLicense is a licence
// check: this stand-in has no key to accept and accepts none; it says once on standard output
// that the licence was refused. The controls still run, as the real ones do unlicensed.
using System;

namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        static bool _told;

        public static void RegisterLicense(string licenseKey)
        {
            if (_told) return;
            _told = true;
            Console.WriteLine("Syncfusion: licence key refused; the controls run unlicensed.");
        }
    }
}
