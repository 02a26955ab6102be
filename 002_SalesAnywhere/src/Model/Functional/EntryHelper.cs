using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SalesAnywhere.Model.Functional
{
    static class EntryHelper
    {
        //little hacking here, using timer to highlight the text after focused per call
        //for entry field only
        public static async void HighlightText(object sender, FocusEventArgs e)
        {
            VisualElement v = e.VisualElement;
            // Exact type match only, so subclasses of Entry are ignored.
            if (v.GetType().Equals(typeof(Xamarin.Forms.Entry)))
            {
                var entry = (Entry)v;
                if (!string.IsNullOrEmpty(entry.Text))
                {
                    await Task.Run(() => Task.Delay(10));
                    entry.CursorPosition = 0;
                    entry.SelectionLength = entry.Text.Length;
                }
            }
        }
    }
}
