// Stand-in for Rg.Plugins.Popup (package not served here): the popup stack (PopupNavigation) and the
// INavigation.PushPopupAsync extension. A host shows PopupStack's last page above the page stacks.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Services
{
    public class PopupNavigation
    {
        public static PopupNavigation Instance { get; } = new PopupNavigation();

        readonly List<PopupPage> stack = new List<PopupPage>();

        public IReadOnlyList<PopupPage> PopupStack => stack;

        public Task PushAsync(PopupPage page, bool animate = true)
        {
            // Parented to the main page as on a device, so resources resolve and the popup's Navigation is the app's.
            page.Parent = (Element)Application.Current.MainPage ?? Application.Current;
            stack.Add(page);
            ((IPageController)page).SendAppearing();
            return Task.CompletedTask;
        }

        public Task PopAsync(bool animate = true)
        {
            if (stack.Count == 0)
                throw new InvalidOperationException("No Page in PopupStack");
            Remove(stack[stack.Count - 1]);
            return Task.CompletedTask;
        }

        internal void Remove(PopupPage page)
        {
            if (stack.Remove(page))
                ((IPageController)page).SendDisappearing();
        }
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    using Rg.Plugins.Popup.Services;

    public static class NavigationExtension
    {
        public static Task PushPopupAsync(this INavigation sender, PopupPage page, bool animate = true)
            => PopupNavigation.Instance.PushAsync(page, animate);
    }
}
