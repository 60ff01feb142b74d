/*
 * Inserts a mask's fixed characters into an Entry's text as the user types. Setting Mask rebuilds
 * a map from each non-'X' mask index to its literal character. After attaching, every TextChanged
 * event trims text longer than the mask and inserts any missing literal at its index. Writing Text
 * back raises TextChanged again, and the handler runs until the text no longer changes.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace TalmeDor.UK.Behaviors
{
    public class PhoneNumberValidationBehavior : Behavior<Entry>
    {
        /// <summary>
        /// Maps mask index to required literal. For example, mask "(XXX) XXX" gives {0:'(', 4:')',
        /// 5:' '}. It is null when the mask is null or empty, which turns the handler off.
        /// </summary>
        private IDictionary<int, char> _positions;

        private string _mask = "";

        public string Mask
        {
            get { return _mask; }
            set
            {
                _mask = value;
                SetPositions();
            }
        }

        protected override void OnAttachedTo(Entry entry)
        {
            entry.TextChanged += EntryTextChanged;
            entry.Text = entry.Text;
            base.OnAttachedTo(entry);
        }

        protected override void OnDetachingFrom(Entry entry)
        {
            entry.TextChanged -= EntryTextChanged;
            base.OnDetachingFrom(entry);
        }

        private void SetPositions()
        {
            if (string.IsNullOrEmpty(Mask))
            {
                _positions = null;
                return;
            }

            var dictionary = new Dictionary<int, char>();

            // Keys are added in ascending index order, so an insert at a low index shifts the text
            // before higher indexes are checked.
            for (int i = 0; i < Mask.Length; i++)
            {
                if (Mask[i] != 'X')
                {
                    dictionary.Add(i, Mask[i]);
                }
            }

            _positions = dictionary;
        }

        private void EntryTextChanged(object sender, TextChangedEventArgs args)
        {
            Entry entry = (sender as Entry);
            string text = entry.Text;

            if (string.IsNullOrWhiteSpace(text) || _positions == null)
            {
                return;
            }

            // Removes only the last character. The write raises TextChanged again, so a longer
            // paste is trimmed one character per pass.
            if (text.Length > _mask.Length)
            {
                entry.Text = text.Remove(text.Length - 1);
                return;
            }

            foreach (KeyValuePair<int, char> position in _positions)
            {
                // Checks only the literals the text already reaches. With the mask above, typing
                // "1" gives "(1" because index 0 is inside the text and '1' is not '('.
                if (text.Length >= position.Key + 1)
                {
                    string value = position.Value.ToString();
                    if (text.Substring(position.Key, 1) != value)
                    {
                        text = text.Insert(position.Key, value);
                    }
                }
            }

            // Writes only on a real change, so a pass that inserts nothing ends the chain of
            // TextChanged events.
            if (entry.Text != text)
            {
                entry.Text = text;
            }
        }
    }
}
