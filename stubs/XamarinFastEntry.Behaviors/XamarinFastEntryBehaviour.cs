// Stand-in for XamarinFastEntry.Behaviors (package not served here): XamarinFastEntryBehaviour. On each
// text change it keeps digits only (IsNumeric), lays the text into Mask ('#' takes one character, other mask
// characters are put in as typed text reaches them) and cuts it to MaxLength.
using System.Linq;
using System.Text;
using Xamarin.Forms;

namespace XamarinFastEntry.Behaviors
{
    public class XamarinFastEntryBehaviour : Behavior<Entry>
    {
        public string Mask { get; set; }
        public int MaxLength { get; set; }
        public bool IsNumeric { get; set; }

        protected override void OnAttachedTo(Entry entry)
        {
            entry.TextChanged += OnTextChanged;
            base.OnAttachedTo(entry);
        }

        protected override void OnDetachingFrom(Entry entry)
        {
            entry.TextChanged -= OnTextChanged;
            base.OnDetachingFrom(entry);
        }

        void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            var entry = (Entry)sender;
            string text = e.NewTextValue ?? "";
            if (IsNumeric)
                text = new string(text.Where(char.IsDigit).ToArray());
            if (!string.IsNullOrEmpty(Mask))
            {
                var raw = text.Where(c => c == '#' || Mask.IndexOf(c) < 0).ToArray(); // typed text without the mask's own characters
                var masked = new StringBuilder();
                int next = 0;
                foreach (char m in Mask)
                {
                    if (next >= raw.Length)
                        break;
                    masked.Append(m == '#' ? raw[next++] : m);
                }
                text = masked.ToString();
            }
            if (MaxLength > 0 && text.Length > MaxLength)
                text = text.Substring(0, MaxLength);
            if (text != (e.NewTextValue ?? ""))
                entry.Text = text;
        }
    }
}
