/*
 * Helpers for WPF DataGrid that resolve a DataGridCell from a DataGridCellInfo and walk up the
 * visual tree from a cell or any child to its row, row index or grid. The loop-based lookups
 * return null when nothing is found. The recursive GetDataGridFromChild throws instead.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;


namespace PowerStudio.Worksheet
{
    public static class ClsDataGridHelper
    {
        /// <summary>
        /// Returns null for an invalid cell info or when the column has no generated content for
        /// the item. Otherwise the content's parent is taken to be the cell.
        /// </summary>
        public static DataGridCell GetCellFromCellInfo(this DataGridCellInfo dataGridCellInfo)
        {
            if (!dataGridCellInfo.IsValid)
            {
                return null;
            }

            var cellContent = dataGridCellInfo.Column.GetCellContent(dataGridCellInfo.Item);
            if (cellContent != null)
                return (DataGridCell)cellContent.Parent;

            return null;
        }


        public static DataGridRow GetDataRowFromCell(DataGridCell cell)
        {
            DataGridRow row = null;
            FrameworkElement elem = cell;

            // The walk stops at the first DataGridRow. It also stops, returning null, at the tree
            // root or at a parent that is not a FrameworkElement.
            while (row == null && elem != null)
            {
                if (elem is DataGridRow)
                {
                    row = elem as DataGridRow;
                }
                else
                {
                    elem = VisualTreeHelper.GetParent(elem) as FrameworkElement;
                }
            }
            return row;

        }

        public static int GetRowIndexOfCell(this DataGridCell dataGridCell) 
        {
            // The cell must lie inside a DataGridRow, because the row is used without a null
            // check.
            DataGridRow row = GetDataRowFromCell(dataGridCell);
            int rowIndex = row.GetIndex();
            return rowIndex;
        }

        public static DataGrid GetDataGridFromCell(DataGridCell cell) 
        {
            DataGrid dataGrid = null;
            FrameworkElement elem = cell;

            // Same walk as the row lookup, but the target is the first DataGrid ancestor.
            while (dataGrid == null && elem != null)
            {
                if (elem is DataGrid)
                {
                    dataGrid = elem as DataGrid;
                }
                else
                {
                    elem = VisualTreeHelper.GetParent(elem) as FrameworkElement;
                }
            }
            return dataGrid;
        }

        public static DataGrid GetDataGridFromChild(DependencyObject dataGridPart)
    {
            // Walks over DependencyObject, so parents that are not FrameworkElements are passed
            // through. Reaching the root without finding a DataGrid throws.
            DependencyObject parent = VisualTreeHelper.GetParent(dataGridPart);
 
            if (parent == null)
                throw new NullReferenceException( "Control is null.");
 
            if (parent is DataGrid)
                return (DataGrid)parent;
 
            return GetDataGridFromChild(parent);
        }
    }
}
