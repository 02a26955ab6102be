/*
 * List view whose right-tap event is raised by outside code through RaiseItemRightTapped, with the
 * list as sender.
 */
using Xamarin.Forms;

namespace SalesAnywhere.Control
{
	public class CustomListView : ListView
	{
        public event ItemRightTappedEventHandler ItemRightTapped;

        public void RaiseItemRightTapped(ItemRightTappedEventArgs e) {
            if (ItemRightTapped != null)
                ItemRightTapped(this, e);
        }
	}
}
