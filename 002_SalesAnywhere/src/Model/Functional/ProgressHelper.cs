/*
 * Shows a busy state over a ContentPage or over every tab of a TabbedPage. The constructor
 * attaches an ActivityIndicator to each page's content once and records the original content views
 * and toolbar items. On and Off then switch between busy and idle using that recorded state. On
 * disables the recorded views, optionally strips the toolbar items and starts the indicators, and
 * Off reverses each step. Both are guarded by IsOn, so repeated calls to either do nothing until
 * the other one runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SalesAnywhere.Views.OE;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace SalesAnywhere.Model.Functional
{
    public class ProgressHelper
    {
        /// <summary>
        /// The page passed to the constructor; On and Off test its runtime type to choose between
        /// the tabbed path and the single-page path.
        /// </summary>
        Page page;
        /// <summary>
        /// Content views each page had before wrapping; these, not the Android wrapper layout, are
        /// the views that get disabled and re-enabled.
        /// </summary>
        List<View> originalViews = new List<View>();
        /// <summary>
        /// Indicators created in AddIndicatorToPage; on iOS and UWP this stays empty when no
        /// content was a StackLayout, and On then only disables views.
        /// </summary>
        List<ActivityIndicator> indicators = new List<ActivityIndicator>();
        /// <summary>
        /// Snapshot of a ContentPage's toolbar items taken at construction; Off re-adds exactly
        /// this snapshot, so items added to the page after construction are cleared by On but not
        /// brought back.
        /// </summary>
        List<ToolbarItem> toolbarItems = new List<ToolbarItem>();
        /// <summary>
        /// Per-tab snapshots keyed by child index; Off looks each tab up by index, so the number
        /// and order of tabs must match construction time.
        /// </summary>
        List<Tuple<int, List<ToolbarItem>>> tabbedPageToolbarItems = new List<Tuple<int, List<ToolbarItem>>>();

        public bool IsOn { get; private set; }

        bool disableToolbarItems = true;
        /// <summary>
        /// When false, On and Off leave toolbar items alone; changing it between On and Off would
        /// re-add items that were never cleared, or leave cleared ones gone.
        /// </summary>
        public bool DisableToolbarItems
        {
            get { return disableToolbarItems; }
            set { disableToolbarItems = value; }
        }

        public ProgressHelper(ContentPage page)
        {
            this.page = page;

            AddIndicatorToPage(page);

            toolbarItems.AddRange(page.ToolbarItems);
        }

        public ProgressHelper(TabbedPage page)
        {
            this.page = page;

            // Each child is cast to ContentPage by the foreach, so every tab must be a ContentPage
            // or construction throws InvalidCastException.
            foreach (ContentPage ct in page.Children)
            {
                AddIndicatorToPage(ct);
            }

            // The tuple index matches the Children position that Off uses to restore each tab's
            // toolbar items.
            for (int a = 0; a < page.Children.Count; a++)
            {
                tabbedPageToolbarItems.Add(new Tuple<int, List<ToolbarItem>>(a, page.Children[a].ToolbarItems.ToList()));
            }
        }

        /// <summary>
        /// Records the page's content and attaches an indicator in a platform-specific way; on
        /// platforms other than Android, iOS and UWP only the content is recorded.
        /// </summary>
        private void AddIndicatorToPage(ContentPage page)
        {
            View content = page.Content;

            originalViews.Add(content);

            switch (Device.RuntimePlatform)
            {
                case (Device.Android):
                    {
                        ActivityIndicator indicator = new ActivityIndicator();

                        indicator.VerticalOptions = LayoutOptions.Center;
                        indicator.HorizontalOptions = LayoutOptions.Center;

                        // Lets touches pass through the overlaid indicator to the content beneath
                        // it.
                        indicator.InputTransparent = true;

                        indicators.Add(indicator);

                        var grid = new RelativeLayout();

                        // Both children are pinned at 0,0 with the parent's full size, so the
                        // indicator, added second, is drawn centred over the whole content.
                        grid.Children.Add(
                          content,
                          Constraint.RelativeToParent(parent => { return 0; }),
                          Constraint.RelativeToParent(parent => { return 0; }),
                          Constraint.RelativeToParent(parent => { return parent.Width; }),
                          Constraint.RelativeToParent(parent => { return parent.Height; }));
                        grid.Children.Add(
                          indicator,
                          Constraint.RelativeToParent(parent => { return 0; }),
                          Constraint.RelativeToParent(parent => { return 0; }),
                          Constraint.RelativeToParent(parent => { return parent.Width; }),
                          Constraint.RelativeToParent(parent => { return parent.Height; }));

                        // The wrapper replaces the page content, while the original view stays
                        // referenced in originalViews and is the one On disables.
                        page.Content = grid;
                    }
                    break;

                case (Device.UWP):
                case (Device.iOS):
                    {
                        // Exact type match: a subclass of StackLayout, or any other layout, gets
                        // no indicator.
                        if (content.GetType().Equals(typeof(StackLayout)))
                        {
                            StackLayout stackLayout = (StackLayout)content;

                            StackLayout RootStackLayout = new StackLayout();

                            RootStackLayout.Orientation = StackOrientation.Horizontal;

                            ActivityIndicator indicator = new ActivityIndicator();

                            indicator.HorizontalOptions = LayoutOptions.FillAndExpand;

                            indicators.Add(indicator);

                            RootStackLayout.Children.Add(indicator);

                            // The indicator row is inserted as the first child, so it appears at
                            // the top of the existing stack.
                            stackLayout.Children.Insert(0, RootStackLayout);
                        }
                    }
                    break;

                default:
                    break;
            }
        }

        public void On()
        {
            if (!IsOn)
            {
                foreach (var item in originalViews)
                {
                    // On UWP, for SalesHistoryPage and PosPage the break leaves the loop before
                    // touching any view, so those pages stay enabled while busy.
                    if (Device.RuntimePlatform == Device.UWP)
                    {
                        if (page is SalesHistoryPage)
                        {
                            break;
                        }
                        else if (page is PosPage)
                        {
                            break;
                        }
                    }

                    item.IsEnabled = false;
                }

                // Toolbar items are removed rather than disabled; the constructor snapshots are
                // what bring them back in Off.
                if (disableToolbarItems)
                {
                    if (page is TabbedPage)
                    {
                        foreach (var item in ((TabbedPage)page).Children)
                        {
                            item.ToolbarItems.Clear();
                        }
                    }
                    else
                    {
                        page.ToolbarItems.Clear();
                    }


                }

                switch (Device.RuntimePlatform)
                {
                    // Only iOS also marks the page itself as busy.
                    case Device.iOS:
                        {
                            page.IsBusy = true;
                        }
                        break;

                    default:
                        break;
                }



                foreach (var item in indicators)
                {
                    item.IsRunning = true;
                }

                IsOn = true;
            }
        }

        public void Off()
        {
            if (IsOn)
            {
                foreach (var item in indicators)
                {
                    item.IsRunning = false;
                }

                switch (Device.RuntimePlatform)
                {
                    case Device.iOS:
                        {
                            page.IsBusy = false;
                        }
                        break;

                    default:
                        break;
                }


                if (disableToolbarItems)
                {
                    if (page is TabbedPage)
                    {
                        // Restores each tab's snapshot by its index; First throws if a tab index
                        // has no snapshot, for example when tabs were added after construction.
                        for (int a = 0; a < ((page as TabbedPage).Children).Count; a++)
                        {
                            foreach (var item in tabbedPageToolbarItems.Where(x => x.Item1 == a).First().Item2)
                            {
                                (page as TabbedPage).Children[a].ToolbarItems.Add(item);
                            }
                        }
                    }
                    else
                    {
                        foreach (var item in toolbarItems)
                        {
                            page.ToolbarItems.Add(item);
                        }
                    }
                }

                // Mirrors the loop in On, including the UWP early exit, so exactly the views that
                // were disabled are re-enabled.
                foreach (var item in originalViews)
                {
                    if (Device.RuntimePlatform == Device.UWP)
                    {
                        if (page is SalesHistoryPage)
                        {
                            break;
                        }
                        else if (page is PosPage)
                        {
                            break;
                        }
                    }

                    item.IsEnabled = true;
                }
                IsOn = false;
            }
        }
    }
}
