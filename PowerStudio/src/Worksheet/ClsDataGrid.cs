/*
 * Extends the WPF DataGrid with lookups that turn row and column indexes into the row and cell
 * containers. When virtualization has not yet generated a container, it scrolls and re-runs
 * layout. It also tracks the hovered cell: MouseOverCell stores the cell and raises
 * MouseOverCellChanged, and DataGridBehavior calls it when a cell's attached flag changes.
 */
using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows;

namespace PowerStudio.Worksheet
{
    public class ClsDataGrid : DataGrid
    {
        public DataGridCell CellMouseIsOver { get; private set; }
        public DataGridCell CellLeftClicked { get; private set; }

        public event EventHandler MouseOverCellChanged;

        public DataGridRow GetSelectedRow()
        {
            // Unlike GetRow, no scrolling is tried here, so a selected row with no generated
            // container gives null.
            return (DataGridRow)this.ItemContainerGenerator.ContainerFromItem(this.SelectedItem);
        }

        public DataGridRow GetRow(int index)
        {
            DataGridRow row = (DataGridRow)this.ItemContainerGenerator.ContainerFromIndex(index);
            if (row == null)
            {
                // May be virtualized, bring into view and try again.
                this.UpdateLayout();
                // The second lookup can still return null, and the caller receives that null.
                this.ScrollIntoView(this.Items[index]);
                row = (DataGridRow)this.ItemContainerGenerator.ContainerFromIndex(index);
            }
            return row;
        }

        public DataGridCell GetCell(DataGridRow row, int column)
        {
            if (row != null)
            {
                // The cells presenter sits inside the row's template. It is found by a depth-first
                // search and is absent until the row has been laid out.
                DataGridCellsPresenter presenter = GetVisualChild<DataGridCellsPresenter>(row);

                if (presenter == null)
                {
                    // Scrolling to the column as well as the row realizes a horizontally
                    // virtualized cell before layout is re-run.
                    this.ScrollIntoView(row.Item, this.Columns[column]);
                    this.UpdateLayout();
                    presenter = GetVisualChild<DataGridCellsPresenter>(row);
                }

                DataGridCell cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(column);
                return cell;
            }
            return null;
        }

        /// <summary>
        /// Resolves the row through GetRow, which may scroll, and then the cell. A null row yields
        /// null.
        /// </summary>
        public DataGridCell GetCell(int row, int column)
        {
            DataGridRow rowContainer = GetRow(row);
            return GetCell(rowContainer, column);
        }

        public void MouseOverCell(DataGridCell cell)
        {
            this.CellMouseIsOver = cell;
            // Sends null event args, so handlers read CellMouseIsOver from the sender.
            if (this.MouseOverCellChanged != null)
                MouseOverCellChanged(this, null);
        }

        /// <summary>
        /// Depth-first search in child order. It searches each child's whole subtree before the
        /// next sibling and returns the first T found, or null if none exists.
        /// </summary>
        private static T GetVisualChild<T>(Visual parent) where T : Visual
        {
            T child = default(T);
            int numVisuals = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < numVisuals; i++)
            {
                Visual v = (Visual)VisualTreeHelper.GetChild(parent, i);
                child = v as T;
                if (child == null)
                {
                    child = GetVisualChild<T>(v);
                }
                if (child != null)
                {
                    break;
                }
            }
            return child;
        }
    }
}
