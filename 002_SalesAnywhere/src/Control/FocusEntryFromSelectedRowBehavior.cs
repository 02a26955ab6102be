using Xamarin.Forms;

namespace SalesAnywhere.Control
{
    /// <summary>
    /// Focuses the entry when its row becomes the selected row of the list. The list is the
    /// behavior's BindingContext, or else the entry's.
    /// </summary>
    public class FocusEntryFromSelectedRowBehavior : Behavior<Entry>
    {
        Entry entry;
        ListView list;

        protected override void OnAttachedTo(Entry bindable)
        {
            base.OnAttachedTo(bindable);
            entry = bindable;
            list = (BindingContext ?? bindable.BindingContext) as ListView;
            if (list != null)
                list.ItemSelected += OnItemSelected;
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            if (list != null)
                list.ItemSelected -= OnItemSelected;
            base.OnDetachingFrom(bindable);
        }

        void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null && e.SelectedItem == entry.BindingContext)
                entry.Focus();
        }
    }
}
