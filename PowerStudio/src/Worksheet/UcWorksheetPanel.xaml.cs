/*
 * Drives the worksheet grid vtDataGrid on top of a ClsCalcData object that holds the displayed
 * values, the min and max tables and the formulas keyed by row and column. Edits and Delete
 * presses are passed to CalcData.ParseCheck. Selecting a formula cell puts its formula text back
 * into the row, and clicking another value cell while editing inserts a reference such as B5 into
 * the formula. Mouse-over changes and CalcData.DataUpdated both run UpdateMeasInfo, which fills a
 * bound ClsFloatingMeasInfo with the max and min for the hovered cell. The mouse handlers then
 * open or close the popup next to the cursor.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PowerStudio.Chart2D;
using PowerStudio.Logger;
using PowerStudio.UserData;

namespace PowerStudio.Worksheet
{
    /// <summary>
    /// Interaction logic for UcWorksheetPanel.xaml
    /// </summary>
    public partial class UcWorksheetPanel : UserControl
    {
        //***********************************************
        /// <summary>
        /// Constructor.
        /// </summary>
        //***********************************************
        public UcWorksheetPanel()
        {
            InitializeComponent();
            // The popup binds to MeasInfo, so setting MeasInfoString refreshes its text through
            // PropertyChanged.
            FloatingMeasInfo.DataContext = MeasInfo;
            vtDataGrid.MouseMove += vtDataGrid_MouseMove;
            vtDataGrid.MouseLeave += vtDataGrid_MouseLeave;
            vtDataGrid.MouseEnter += vtDataGrid_MouseEnter;
            vtDataGrid.MouseOverCellChanged += UpdateMeasInfo;
            // Recalculated data also refreshes the popup, not only moving onto a new cell.
            CalcData.DataUpdated += UpdateMeasInfo;
        }


        //***************************************************
        public void InitFromSettingData()
        {
            // The grid is handed to CalcData first, and then the stored formulas are loaded into
            // it.
            CalcData.Init(vtDataGrid);
            CalcData.LoadFormulaFromSettingData();
        }


        #region Functions related to floating data box
        private void vtDataGrid_MouseMove(object sender, MouseEventArgs e)
        {
            Point mousePos = e.GetPosition(vtDataGrid);
            // Keeps the popup 20 pixels to the right of the pointer and level with it, even while
            // it is closed, so it appears in place when opened.
            FloatingMeasInfo.HorizontalOffset = mousePos.X + 20;
            FloatingMeasInfo.VerticalOffset = mousePos.Y;
            if (FloatingMeasInfo.IsOpen == false)
            {
                // Opens only after UpdateMeasInfo has found min and max values for the hovered
                // cell.
                if ((bShowPopup) && (MeasInfo.MeasInfoString != null))
                    FloatingMeasInfo.IsOpen = true;
            }
        }

        private void vtDataGrid_MouseEnter(object sender, MouseEventArgs e)
        {
            // Entering or leaving the grid clears the flag, so the popup stays shut until
            // UpdateMeasInfo finds values again.
            bShowPopup = false;
            FloatingMeasInfo.IsOpen = false;
        }

        private void vtDataGrid_MouseLeave(object sender, MouseEventArgs e)
        {
            bShowPopup = false;
            FloatingMeasInfo.IsOpen = false;
        }

        private string GetDisplayCellInfo(DataGridCell cell)
        {
            string measInfo = null;

            try
            {
                if (cell != null)
                {
                    int rowIdx = cell.GetRowIndexOfCell();
                    int colIdx = cell.Column.DisplayIndex;

                    string sMin = "";
                    string sMax = "";

                    // The first two display columns and negative row indexes are skipped, which
                    // leaves both strings empty and the result null.
                    if ((rowIdx >= 0) && (colIdx > 1))
                    {
                        sMin = GetMeasurementFromGridPos(rowIdx, colIdx, PowerLink.ResType.MIN).Trim();
                        sMax = GetMeasurementFromGridPos(rowIdx, colIdx, PowerLink.ResType.MAX).Trim();
                    }

                    // Both limits are needed; if either one is blank, no text is built.
                    if ((sMin == "") || (sMax == ""))
                    {
                        measInfo = null;
                    }
                    else
                    {
                        System.Text.StringBuilder sbMeasInfo = new System.Text.StringBuilder();

                        sbMeasInfo.Append("Max:");
                        // A space takes the place of a minus sign so that positive and negative
                        // numbers line up; for Max 12.5 and Min -3 the text is "Max: 12.5", then
                        // "Min:-3" on the next line.
                        if (sMax[0] != '-')
                            sbMeasInfo.Append(" ");

                        sbMeasInfo.Append(sMax + "\r\n");

                        sbMeasInfo.Append("Min:");
                        if (sMin[0] != '-')
                            sbMeasInfo.Append(" ");
                        sbMeasInfo.Append(sMin);
                        measInfo = sbMeasInfo.ToString();
                    }
                }
            }
            catch (System.Exception)
            {
            }
            // Null means no popup; any exception while reading the tables also ends in null.
            return measInfo;
        }

        private string GetMeasurementFromGridPos(int RowIdx, int ColIdx, PowerLink.ResType type)
        {
            string retStr = null;

            // Each type reads the same row and column from a different CalcData table; any other
            // type returns null.
            switch (type)
            {
                case PowerLink.ResType.TYPICAL:
                    retStr = CalcData.VtTable.Rows[RowIdx][ColIdx].ToString();
                    break;
                case PowerLink.ResType.MIN:
                    retStr = CalcData.MinTable.Rows[RowIdx][ColIdx].ToString();
                    break;
                case PowerLink.ResType.MAX:
                    retStr = CalcData.MaxTable.Rows[RowIdx][ColIdx].ToString();
                    break;
                default:
                    break;
            }

            return retStr;
        }

        #endregion

        public ClsCalcData CalcData = new ClsCalcData();

        #region Calculation functions
        //***************************************************
        public void RefreshFormulae()
        {
            int col;
            int row;
            DataRow dataRow;

            // The current cell's row and display column go to CalcData's formula refresh; a cell
            // that cannot be resolved gives 0, 0.
            GetCellRowCol(vtDataGrid.CurrentCell, out row, out col, out dataRow);

            CalcData.RefreshFormulaeOnDataGrid(row, col);
        }

        //***********************************************
        /// <summary>
        /// Method to update floating measinfo.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        //***********************************************
        private void UpdateMeasInfo(object sender, EventArgs e)
        {
            // Display the 'Max and Min info' box.
            DataGridCell cell = vtDataGrid.CellMouseIsOver;

            // With no hovered cell, the popup state is left as it was.
            if (cell != null)
            {
                string sCellInfo = GetDisplayCellInfo(cell);

                if (sCellInfo == null)
                {
                    bShowPopup = false;
                    FloatingMeasInfo.IsOpen = false;
                    return;
                }
                // The flag lets the next MouseMove open the popup with the new text.
                bShowPopup = true;
                MeasInfo.MeasInfoString = sCellInfo;
            }
        }

        //***********************************************
        private void vtDataGrid_CurrentCellChanged(object sender, EventArgs e)
        {
        }

        //***************************************************
        private ClsFloatingMeasInfo MeasInfo = new ClsFloatingMeasInfo();

        private bool bShowPopup;

        //***************************************************
        private void vtDataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            // Any committed edit marks the data as needing to be saved.
            ClsGlobal.ShouldSave = true;

            // Who is the row
            DataRowView rowView = e.Row.Item as DataRowView;
            // Grid rows are DataRowView items, and the underlying DataRow is what ParseCheck
            // receives.
            DataRow row = rowView.Row;

            // Determine which cell
            int rowIdx = e.Row.GetIndex();
            int colIdx = e.Column.DisplayIndex;

            TextBox tb = e.EditingElement as TextBox;

            // If the text starts with an '=' capitalize it
            if ((tb.Text.Length > 0) && (tb.Text[0] == '='))
            {
                // Only text starting with '=' is uppercased, using the invariant culture so
                // letters convert the same way in every locale; plain values keep their case.
                tb.Text = tb.Text.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
            }
            string inputLine = tb.Text.Trim();

            // CalcData checks and stores the trimmed text for this row and display column.
            CalcData.ParseCheck(inputLine, rowIdx, colIdx, row);
        }

        #endregion

        //***************************************************
        /// <summary>
        /// When user hits Delete in a formula cell, delete the formula.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        //***************************************************
        private void vtDataGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                DataGrid datagrid = (DataGrid)sender;
                if (datagrid.CurrentCell == null)
                    return;

                int col;
                int row;
                DataRow dataRow;
                GetCellRowCol(datagrid.CurrentCell, out row, out col, out dataRow);

                // Delete in a formula column is handled as if empty text were entered, which
                // leaves removal of the formula to ParseCheck.
                if ((col >= CalcData.FirstFormulaColumn) && (dataRow != null))
                {
                    CalcData.ParseCheck("", row, col, dataRow);
                }
            }
        }
        //***************************************************
        private void vtDataGrid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DataGrid datagrid = (DataGrid)sender;

            if (datagrid.CurrentCell == null)
                return;

            DataGridCell currentCell = ClsDataGridHelper.GetCellFromCellInfo(datagrid.CurrentCell);
            if (currentCell == null)
                return;

            // A click on another cell becomes a reference only while a cell is being edited.
            if (currentCell.IsEditing == true)
            {
                DependencyObject dep = (DependencyObject)e.OriginalSource;

                // iteratively traverse the visual tree
                while ((dep != null) && !(dep is DataGridCell))
                {
                    // Walks up from the clicked element to the DataGridCell that contains it, or
                    // to null if there is none.
                    dep = System.Windows.Media.VisualTreeHelper.GetParent(dep);
                }

                // A click outside any cell, or inside the cell being edited, keeps its normal
                // behaviour.
                if ((dep == null) || (dep == currentCell))
                    return;

                if (dep is DataGridCell)
                {
                    DataGridCell cell = dep as DataGridCell;

                    int colIdx = cell.Column.DisplayIndex;
                    int rowIdx = cell.GetRowIndexOfCell();

                    int col;
                    int row;
                    DataRow dataRow;
                    GetCellRowCol(datagrid.CurrentCell, out row, out col, out dataRow);

                    // Only value columns can be referenced: display index 2 up to just below
                    // FirstFormulaColumn.
                    if ((colIdx >= CalcData.FirstFormulaColumn) || (colIdx < 2))
                        return;

                    // Display column 2 maps to 'A' and rows count from 1, so a click on display
                    // column 3 at row index 4 gives "B5".
                    char col_letter = (char)(colIdx + 'A' - 2);

                    string cell_text = col_letter + (rowIdx + 1).ToString();

                    string cellType = currentCell.Content.GetType().Name.ToString();

                    // The reference is inserted only when the edited cell's content is a TextBox.
                    if (cellType == "TextBox")
                    {
                        TextBox tb = (TextBox)currentCell.Content;

                        int index = tb.CaretIndex;

                        tb.Text = tb.Text.Insert(index, cell_text);

                        // The caret goes to just after the inserted text so that further typing
                        // continues the formula.
                        tb.CaretIndex = index + cell_text.Length;

                        // Marking the click handled keeps it from reaching the grid as an ordinary
                        // click.
                        e.Handled = true;
                    }
                }
            }

        }

        //***************************************************
        private void vtDataGrid_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            try
            {
                int row;
                int col;
                DataRow dataRow;

                foreach (DataGridCellInfo cellInfo in e.AddedCells)
                 {
                    GetCellRowCol(cellInfo, out row, out col, out dataRow);

                    // Each newly selected formula cell shows its formula text in the row; a
                    // formula cell with no entry in CalcFormulaDict is set to empty text.
                    if (col >= CalcData.FirstFormulaColumn && dataRow != null)
                    {

                        // CalcFormulaDict is keyed by (row, display column), the same pair that
                        // GetCellRowCol returns.
                        Tuple<int, int> key = new Tuple<int, int>(row, col);

                        if (CalcData.CalcFormulaDict.ContainsKey(key))
                        {
                            string sFormula = CalcData.CalcFormulaDict[key].Formula;

                            dataRow[col] = sFormula;
                        }
                        else
                        {
                            dataRow[col] = "";// Unify with empty cell
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Errors here are only logged at DEBUG level, so a failed selection update shows
                // nothing to the user.
                ClsLogger.Error("WorksheetPanel", "vtDataGrid_SelectedCellsChanged", ex.Message, ClsLogger.Levels.DEBUG);
            }
        }

        #region Utility Functions

        //***************************************************
        private void GetCellRowCol(DataGridCellInfo cellInfo, out int row, out int col, out DataRow dataRow)
        {
            // These defaults stand when the cell cannot be resolved: row 0, column 0 and no
            // DataRow.
            row = 0;
            col = 0;
            dataRow = null;

            try
            {
                if (cellInfo.Column != null)
                {
                    DataGridCell cell = cellInfo.GetCellFromCellInfo();
                    if (cell != null)
                    {
                        row = cell.GetRowIndexOfCell();
                        DataGridColumn column = cellInfo.Column;
                        // For display column 0 only the row is set; col stays 0 and dataRow stays
                        // null.
                        if (column.DisplayIndex > 0)
                        {
                            col = column.DisplayIndex;
                            DataRowView drv = cellInfo.Item as DataRowView;
                            dataRow = drv.Row;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Failures, such as an item that is not a DataRowView, are logged at DEBUG level
                // and leave whatever outputs were already set.
                ClsLogger.Error("UcWorksheetPanel", "GetCellRowCol", ex.Message, ClsLogger.Levels.DEBUG);
            }
        }

        #endregion
    }

    /// <summary>
    /// This is the class for the popup info at certain cell.
    /// </summary>
    class ClsFloatingMeasInfo: System.ComponentModel.INotifyPropertyChanged 
    {
        /// <summary>
        /// Starts empty rather than null, and UpdateMeasInfo only ever assigns non-null text.
        /// </summary>
        string _MeasInfoString = "";
        public ClsFloatingMeasInfo()
        {
        }

        public string MeasInfoString
        {
            get
            {
                return _MeasInfoString;
            }

            set
            {
                _MeasInfoString = value;
                // PropertyChanged is raised on every set, even when the value is unchanged.
                onPropertyChanged(this, "MeasInfoString");
            }
        }

        #region INotifyPropertyChanged Members
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        void onPropertyChanged(object sender, string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(sender, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
