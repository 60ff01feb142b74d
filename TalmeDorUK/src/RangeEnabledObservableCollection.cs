using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace TalmeDor.UK
{
    /// <summary>
    /// Observable collection that takes many items at once and tells its list view once, rather
    /// than once per item.
    /// </summary>
    public class RangeEnabledObservableCollection<T> : ObservableCollection<T>
    {
        /// <summary>
        /// Appends the items, then raises one reset.
        /// </summary>
        public void InsertRange(IEnumerable<T> items)
        {
            CheckReentrancy();
            foreach (var item in items)
            {
                Items.Add(item);
            }
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
