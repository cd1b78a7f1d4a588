/*
 * Keeps a DataGrid's column sort arrows in step with the SortDescriptions of an ICollectionView
 * used as its items source. SetupSortDescriptionsColumnsBinding hooks the view's SortDescriptions
 * change event. Each change then runs UpdateColumnIndicators, which reads the grid's current
 * ItemsSource and sets or clears every column's SortDirection to match.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;

namespace VelsaVel.Views
{
    // https://stackoverflow.com/questions/15811126/datagrid-sorting-indicators-with-explicit-sortdescriptions
    public static class DataGridItemsSourceSortingHelper
    {
        /// <summary>
        /// Runs when the grid's items source changes. A handler is attached only when the new
        /// source is an ICollectionView, so any other source leaves nothing subscribed.
        /// </summary>
        public static void SetupSortDescriptionsColumnsBinding(DataGrid dataGrid, IEnumerable oldValue, IEnumerable newValue)
        {
            // https://github.com/dotnet/runtime/issues/79088 -- can't make this nullable...
            NotifyCollectionChangedEventHandler updateColumnIndicatorsOnSortDescriptionsChanged = (s, e) => UpdateColumnIndicators(dataGrid);
            if (oldValue is ICollectionView oldCollection)
            {
                ((INotifyCollectionChanged)oldCollection.SortDescriptions).CollectionChanged -= updateColumnIndicatorsOnSortDescriptionsChanged;
            }
            if (newValue is not ICollectionView newCollection)
            {
                return;
            }
            ((INotifyCollectionChanged)newCollection.SortDescriptions).CollectionChanged += updateColumnIndicatorsOnSortDescriptionsChanged;
        }

        private static void UpdateColumnIndicators(DataGrid grid)
        {
            // The view is read again from the grid rather than captured, so the handler always
            // works against the current source.
            if (grid.ItemsSource is not ICollectionView collectionView)
            {
                return;
            }
            // Build a quick-lookup data structure mapping property names to sort directions
            Dictionary<string, ListSortDirection> sortDirections = collectionView.SortDescriptions.ToDictionary(sd => sd.PropertyName, sd => sd.Direction);

            foreach (DataGridColumn column in grid.Columns)
            {
                var currentSortDirection = column.SortDirection;
                // Columns are matched by SortMemberPath. For example, a "Date" descending
                // description sets the column whose path is "Date" to Descending, and any column
                // without a description loses its arrow.
                if (sortDirections.TryGetValue(column.SortMemberPath, out ListSortDirection desiredSortDirection))
                {
                    // Writes only on a real change, which avoids needless property notifications
                    // on the column.
                    if (currentSortDirection != desiredSortDirection)
                    {
                        column.SortDirection = desiredSortDirection;
                    }
                }
                else if (currentSortDirection != null)
                {
                    column.SortDirection = null;
                }
            }
        }
    }
}
