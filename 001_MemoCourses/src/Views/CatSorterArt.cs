using System;
using System.Collections.Generic;

using Xamarin.Forms;
using MemoCourses.Models;

namespace MemoCourses.Views
{
    // ListerArticlesPage :
    // Ce classe implémente la méthode Compare de la classe abstraite Comparer<Article> pour classer les Articles par Catégories en ordre alphabétique
    public class CatSorterArt : Comparer<Article>
    {
        /// <summary>
        /// Orders by NomCat, then by Name, so articles of one category sit together; null articles
        /// or null names would throw, since CompareTo is called on them.
        /// </summary>
        public override int Compare(Article x, Article y)
        {
            // Domaine de recheche : la Catégories:
            int iRV = x.NomCat.CompareTo(y.NomCat);
            if (iRV != 0) return iRV;
            iRV = x.NomCat.CompareTo(y.NomCat);
            if (iRV != 0) return iRV;
            // Articles with equal NomCat fall through to here.
            return x.Name.CompareTo(y.Name);
        }
    }
}
