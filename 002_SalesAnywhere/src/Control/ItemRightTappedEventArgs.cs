/*
 * Delegate and event arguments for a right-tap on a list item, carrying the item's data object and
 * the tap position, both set in the constructor and read-only afterwards.
 */
using System;
using Xamarin.Forms;

namespace SalesAnywhere.Control
{
    public delegate void ItemRightTappedEventHandler(object sender, ItemRightTappedEventArgs e);

    public class ItemRightTappedEventArgs : EventArgs
    {

        private object itemData;
        private Point position;
        public ItemRightTappedEventArgs(object itemData, Point position) {
            this.itemData = itemData;
            this.position = position;
        }

        public object ItemData { get { return itemData; } }
        public Point Position { get { return position; } }
    }

}
