// Stand-in for the chart library's data sources: an observable list of points and the mappings
// that turn each item into chart coordinates. The list is real; the program reads it back.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Threading;

namespace Microsoft.Research.DynamicDataDisplay.DataSources
{
    /// <summary>
    /// A source of chart points, as (X, Y) pairs in chart coordinates.
    /// </summary>
    public interface IPointDataSource
    {
        /// <summary>
        /// Raised when points are added, removed or remapped.
        /// </summary>
        event EventHandler DataChanged;

        /// <summary>
        /// The points in order, mapped to chart coordinates.
        /// </summary>
        IEnumerable<(double X, double Y)> GetPoints();
    }

    /// <summary>
    /// Items of type T held in an observable collection, plotted through the X and Y mappings.
    /// </summary>
    public class ObservableDataSource<T> : IPointDataSource
    {
        private Func<T, double> _XMapping;
        private Func<T, double> _YMapping;

        public ObservableDataSource()
        {
            Collection.CollectionChanged += (s, e) => OnDataChanged();
        }

        /// <summary>
        /// The items, in the order they were added.
        /// </summary>
        public ObservableCollection<T> Collection { get; } = new ObservableCollection<T>();

        public event EventHandler DataChanged;

        /// <summary>
        /// Adds the item on the dispatcher's thread, so a reading thread can append to a source that
        /// the user interface shows.
        /// </summary>
        public void AppendAsync(Dispatcher dispatcher, T item)
        {
            dispatcher.BeginInvoke(new Action(() => Collection.Add(item)));
        }

        public void SetXMapping(Func<T, double> mapping)
        {
            _XMapping = mapping;
            OnDataChanged();
        }

        public void SetYMapping(Func<T, double> mapping)
        {
            _YMapping = mapping;
            OnDataChanged();
        }

        /// <summary>
        /// Nothing is plotted until both mappings are set.
        /// </summary>
        public IEnumerable<(double X, double Y)> GetPoints()
        {
            if (_XMapping == null || _YMapping == null)
            {
                yield break;
            }
            foreach (T item in Collection)
            {
                yield return (_XMapping(item), _YMapping(item));
            }
        }

        private void OnDataChanged()
        {
            DataChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
