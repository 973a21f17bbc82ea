using Xamarin.Forms;
using MemoCourses.Models;
using MemoCourses.ViewModels;

namespace MemoCourses.Helpers
{
}
