/*
 * Entry behavior that forces typed text into a fixed mask, where each 'X' in Mask is a free slot
 * and every other character is a literal. Setting Mask rebuilds a map from index to literal. On
 * every text change the handler caps the length at the mask's length and inserts any missing
 * literal at its index.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace SalesAnywhere.Object
{
    public class MaskedBehavior : Behavior<Entry>
    {
        private string _mask = "";
        private IDictionary<int, char> _positions;

        public string Mask
        {
            get { return _mask; }
            set
            {
                if (string.Equals(_mask, value, System.StringComparison.Ordinal))
                    return;

                _mask = value;

                OnPropertyChanged("Mask");

                SetPositions();
            }
        }

        protected override void OnAttachedTo(Entry entry)
        {
            entry.TextChanged += OnEntryTextChanged;
            base.OnAttachedTo(entry);
        }

        protected override void OnDetachingFrom(Entry entry)
        {
            entry.TextChanged -= OnEntryTextChanged;
            base.OnDetachingFrom(entry);
        }

        void SetPositions()
        {
            if (string.IsNullOrEmpty(Mask))
            {
                _positions = null;
                return;
            }

            var result = new Dictionary<int, char>();
            for (int i = 0; i < Mask.Length; i++)
            {
                // Only an uppercase 'X' is a slot: for the mask "XXX-XXX" the map is {3: '-'}.
                if (Mask[i] != 'X')
                    result.Add(i, Mask[i]);
            }
            _positions = result;
        }

        void OnEntryTextChanged(object sender, TextChangedEventArgs args)
        {
            var entry = sender as Entry;
            var text = entry.Text;
            if (string.IsNullOrWhiteSpace(text) || _positions == null)
                return;

            // Overlong text loses its last character; assigning Text fires TextChanged again,
            // which then checks the shorter text.
            if (text.Length > _mask.Length)
            {
                entry.Text = text.Remove(text.Length - 1);
                return;
            }
            foreach (var position in _positions)
            {
                // Typing "1234" under the mask "XXX-XXX" reaches index 3, finds '4' there, and
                // becomes "123-4".
                if (text.Length >= position.Key + 1)
                {
                    var val = position.Value.ToString();
                    if (text.Substring(position.Key, 1) != val)
                        text = text.Insert(position.Key, val);
                }
            }
            // Assigning Text only when it changed stops the re-raised TextChanged from looping.
            if (entry.Text != text)
                entry.Text = text;
        }
    }
}
