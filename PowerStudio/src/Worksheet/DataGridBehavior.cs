/*
 * Defines an attached bool property, MouseOverCell, with a change callback. When the flag changes
 * on a DataGridCell, the callback finds the cell's grid and calls ClsDataGrid.MouseOverCell, which
 * updates CellMouseIsOver and raises the grid's event.
 */
using System.Windows;
using System.Windows.Controls;

namespace PowerStudio.Worksheet
{
    public class DataGridBehavior : DependencyObject
    {
        /// <summary>
        /// The default is false, and the callback runs only when the value actually changes, so
        /// setting the same value twice notifies once.
        /// </summary>
        public static readonly DependencyProperty MouseOverCellProperty =
            DependencyProperty.RegisterAttached("MouseOverCell", typeof(bool), typeof(DataGridBehavior),
            new FrameworkPropertyMetadata(false, OnMouseOverCellPropertyChanged));

        public static bool GetMouseOverCell(DependencyObject obj)
        {
            return (bool)obj.GetValue(MouseOverCellProperty);
        }

        public static void SetMouseOverCell(DependencyObject obj, bool value)
        {
            obj.SetValue(MouseOverCellProperty, value);
        }

        /// <summary>
        /// Runs on both true and false changes and ignores the new value, so the grid hears about
        /// each change. Senders that are not a DataGridCell are ignored, as is a cell whose grid
        /// lookup gives null.
        /// </summary>
        private static void OnMouseOverCellPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            DataGridCell cell = sender as DataGridCell;
            if (cell != null)
            {
                ClsDataGrid grid = (ClsDataGrid)ClsDataGridHelper.GetDataGridFromCell(cell);
                if (grid != null)
                {
                    grid.MouseOverCell(cell);
                }
            }
        }
    }
}
