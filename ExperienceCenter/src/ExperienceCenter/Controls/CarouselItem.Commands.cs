/*
 * Represents one item on the category carousel. It tracks the item's placement, position and
 * visible index, and turns changes of IsSelected into bubbling Selected and Deselected routed
 * events. It also carries class-wide hide and unhide commands, whose parameter must be an
 * ECCategory. An item becomes selected either when IsSelected is set directly or when a render
 * finds its Content is the owning Carousel's SelectedItem. Hiding the selected category moves the
 * carousel's selection first and hands the id to Carousel.PostHide, while other hides and all
 * unhides go straight to ECData.singleton.
 */
using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using DorreVan.ECenter;
using DorreVan.ECenter.ECLibrary;

namespace ExperienceCenter.Controls
{
    public partial class CarouselItem:ContentControl
    {
        /// <summary>
        /// Hiding is disabled when fewer than two categories are shown, so at least one always
        /// stays visible, and it is also disabled for categories marked Unhideable.
        /// </summary>
        private static void HideCommandCanExecute(Object o, CanExecuteRoutedEventArgs e)
        {
            ECCategory cat = (ECCategory) e.Parameter;
            if (ECData.singleton.ShownCategories.Count < 2)
            {
                e.CanExecute = false;
                return;
            }
            if (cat.Unhideable)
            {
                e.CanExecute = false;
                return;
            }
           
            e.CanExecute = true;
        }

        private static void OnHideCommandExecute(Object o, ExecutedRoutedEventArgs e) {
            CarouselItem item = o as CarouselItem;

            if (item == null) {
                return;
            }
            // Hiding the selected category moves the selection first, skipping one extra place
            // when more than two are shown and then wrapping. With 5 shown and index 3 selected,
            // the index goes 4, then 5, then 0; with 2 shown, index 1 becomes 0. The id goes to
            // PostHide rather than being hidden now.
            if (item.Carousel.SelectedItem.Equals(e.Parameter)) {
                int index = ECData.singleton.ShownCategories.IndexOf((ECCategory) e.Parameter);
                index++;
                if (ECData.singleton.ShownCategories.Count > 2)
                {
                    index++;
                }
                index %= ECData.singleton.ShownCategories.Count;
                item.Carousel.SelectedIndex = index;
                item.Carousel.PostHide = ((ECCategory) e.Parameter).Id;
            }
            else
            {
                ECCategory cat = (ECCategory) e.Parameter;
                ECData.singleton.hide(cat.Id);
            }
        }

        private static void UnHideCommandCanExecute(Object o, CanExecuteRoutedEventArgs e) {
            e.CanExecute = true;
        }

        private static void OnUnHideCommandExecute(Object o, ExecutedRoutedEventArgs e) {
            CarouselItem item = o as CarouselItem;
            if (item == null) {
                return;
            }
            ECCategory cat= (ECCategory) e.Parameter;
            // The category is shown in the data first, and then its id is recorded in PostUnhide
            // for the carousel.
            ECData.singleton.show(cat.Id);
            item.Carousel.PostUnhide = cat.Id;

        }
    }
}
