/*
 * Records, for each page pushed here, whether it went onto the popup stack or the parent's
 * navigation stack, so PopAsync removes it the same way it was shown. The record lives in a static
 * dictionary from push until pop.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace SalesAnywhere.Model.Functional
{
    static class PopupHelper
    {
        private static Dictionary<PopupPage, bool> pages = new Dictionary<PopupPage, bool>();

        public static async Task PushAsync(ContentPage parent, PopupPage target, bool isPopup)
        {
            // Pushing a page that is already recorded throws, because Dictionary.Add rejects a
            // duplicate key.
            pages.Add(target, isPopup);

            if (isPopup)
            {
                await PopupNavigation.Instance.PushAsync(target);
            }
            else
            {                
                // Shown as a normal page, it drops the popup's system padding and keyboard offset.
                target.HasSystemPadding = false;
                target.HasKeyboardOffset = false;
                await parent.Navigation.PushAsync(target);
            }
        }

        public static async Task PopAsync(PopupPage page)
        {
            // A page never pushed here counts as not a popup and is popped from its own navigation
            // stack. Popup navigation pops its topmost page, so the popup being closed should be
            // on top.
            if (IsPopup(page))
            {
                await PopupNavigation.Instance.PopAsync();
            }
            else
            {
                await page.Navigation.PopAsync();
            }
            try
            {
                pages.Remove(page);
            }
            catch (Exception )
            {
                
            }
        }

        public static bool IsPopup(PopupPage page)
        {
            bool r = false;

            if (pages.ContainsKey(page))
            {
                r = pages[page];
            }

            return r;
        }
    }
}
