// Stand-in for DLToolkit.Forms.Controls.FlowListView (package not served here): a ListView whose rows are
// FlowItemsSource's items, each drawn with FlowColumnTemplate (one item per row: FlowColumnCount is kept
// but items are not put side by side). A tapped row sets FlowLastTappedItem and runs FlowItemTappedCommand.
using System;
using System.Collections;
using System.Windows.Input;
using Xamarin.Forms;

namespace DLToolkit.Forms.Controls
{
    public class FlowListView : ListView
    {
        public static readonly BindableProperty FlowItemsSourceProperty = BindableProperty.Create(nameof(FlowItemsSource), typeof(IList), typeof(FlowListView),
            propertyChanged: (b, o, n) => ((FlowListView)b).ItemsSource = (IList)n);

        public static readonly BindableProperty FlowItemTappedCommandProperty = BindableProperty.Create(nameof(FlowItemTappedCommand), typeof(ICommand), typeof(FlowListView));

        public static readonly BindableProperty FlowLastTappedItemProperty = BindableProperty.Create(nameof(FlowLastTappedItem), typeof(object), typeof(FlowListView),
            defaultBindingMode: BindingMode.TwoWay);

        public event EventHandler<ItemVisibilityEventArgs> FlowItemAppearing;

        public FlowListView()
        {
            // The cell's view comes from FlowColumnTemplate with no item given, so one template
            // serves every row, whereas the real library can choose a template per item.
            ItemTemplate = new DataTemplate(() => new ViewCell { View = FlowColumnTemplate?.CreateContent() as View });
            ItemAppearing += (s, e) => FlowItemAppearing?.Invoke(this, e);
            ItemTapped += (s, e) =>
            {
                FlowLastTappedItem = e.Item;
                if (FlowItemTappedCommand?.CanExecute(e.Item) == true)
                    FlowItemTappedCommand.Execute(e.Item);
            };
        }

        public IList FlowItemsSource
        {
            get => (IList)GetValue(FlowItemsSourceProperty);
            set => SetValue(FlowItemsSourceProperty, value);
        }

        public ICommand FlowItemTappedCommand
        {
            get => (ICommand)GetValue(FlowItemTappedCommandProperty);
            set => SetValue(FlowItemTappedCommandProperty, value);
        }

        public object FlowLastTappedItem
        {
            get => GetValue(FlowLastTappedItemProperty);
            set => SetValue(FlowLastTappedItemProperty, value);
        }

        public DataTemplate FlowColumnTemplate { get; set; }
        public int FlowColumnCount { get; set; }
        public Color FlowTappedBackgroundColor { get; set; }
        public Color FlowRowBackgroundColor { get; set; }
    }
}
