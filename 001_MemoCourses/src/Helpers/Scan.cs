/*
 * Marks the requested scan mode on static App flags: rechercher sets App.ScanModifyProduct,
 * otherwise creer sets App.ScanMatchPage, and with neither true nothing changes.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MemoCourses.Views;


using ZXing;
using ZXing.Net.Mobile.Forms;


namespace MemoCourses.Helpers
{
    public partial class Scan
    {
        public Scan(bool rechercher, bool creer)
        {


            if (rechercher == true )
            {
                App.ScanModifyProduct = true;
                

            }
            else if (creer == true)
            {
                App.ScanMatchPage = true;

            }
         

        }
    }
}
