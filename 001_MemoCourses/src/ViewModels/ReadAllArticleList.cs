/*
 * Returns all Article rows as an observable collection, using its own DatabaseHelperClass
 * instance.
 */
using MemoCourses.Models;
using System.Collections.ObjectModel;

namespace MemoCourses.ViewModels
{
    class ReadAllArticleList
    {
        DatabaseHelperClass Db_Helper = new DatabaseHelperClass();
        public ObservableCollection<Article> GetAllArticle()
        {
            return Db_Helper.ReadAllArticle();
        }
    }
}
