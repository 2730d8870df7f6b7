/*
 * Declares what a category exposes: two setup calls plus read-only identifier, image and title
 * strings.
 */
using System.Windows;
namespace DorreVan.ECenter.BLogic
{
    //interface describing a category
    internal interface InterfaceCategory
    {
        void Init();
        void Load();
        string UID { get; }
        string ImageCategory { get; }
        string TitleCategory { get; }

    }
}
