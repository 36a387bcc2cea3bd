/*
 * Builds and evaluates a spreadsheet-like worksheet bound to a data grid: a DataTable with an
 * index column, a measurement-name column and 26 lettered columns, where instrument channels take
 * the first letters and the remaining letters accept user text or formulas that start with '='.
 * Formulas live in CalcFormulaDict keyed by (table row, table column). InterpretString turns one
 * into tokens in the shared EquationList, and Calc evaluates a copy of those tokens, reading cell
 * references from RawDataArray. Init must supply the grid before any rebuild, and
 * DisplayMeasurementsAndFormula rebuilds columns, rows, raw values and formula positions in a
 * fixed order. Parsing and evaluation pass their state through the fields EquationList, LastToken,
 * CopyList, Answer and CalcErrorCode.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using PowerStudio.Util;
using PowerStudio.Logger;
using PowerStudio.UserData;
using System.Text;

namespace PowerStudio.Worksheet
{
    public class ClsCalcData
    {
        /// <summary>
        /// Column 0 holds the 1-based row index, column 1 the unit name, and columns 2 to 27 the
        /// lettered cells A to Z, which is why ARRAYCOLCOUNT is 28.
        /// </summary>
        private DataTable _VtTable = new DataTable();
        public DataTable VtTable
        {
            get
            {
                return _VtTable;
            }
            set
            {
                _VtTable = value;
            }
        }

        /// <summary>
        /// AddRows replaces the min and max tables with schema-only clones, and SetMaxMinGrids
        /// replaces them with full copies of VtTable; this class writes no values into them.
        /// </summary>
        private DataTable _MinTable = new DataTable();
        public DataTable MinTable
        {
            get
            {
                return _MinTable;
            }
            set
            {
                _MinTable = value;
            }
        }

        private DataTable _MaxTable = new DataTable();
        public DataTable MaxTable
        {
            get
            {
                return _MaxTable;
            }
            set
            {
                _MaxTable = value;
            }
        }

        /// <summary>
        /// Its columns mirror VtTable's. Only Init sets it, so Init must run before ClearVtTable,
        /// AddCols or AddRows use it.
        /// </summary>
        private ClsDataGrid VtDataGrid;
        /// <summary>
        /// Holds the table index of the first lettered column that is not an instrument column.
        /// AddIndexCol resets it to 2 and each AddInstrCol adds one, so three instrument columns
        /// make it 5.
        /// </summary>
        public int FirstFormulaColumn = 1;
        /// <summary>
        /// These offsets turn a 1-based formula reference into RawDataArray indices. Reference B3
        /// (col 2, row 3) reads RawDataArray[2, 3]: table row index 2, and table column 3, where B
        /// sits after Index and Meas.
        /// </summary>
        private int XOffset = 1;
        private int YOffset = -1;
        /// <summary>
        /// Numeric value behind each cell, indexed like VtTable [row, column]; text cells and
        /// failed formulas hold 0.
        /// </summary>
        public double[,] RawDataArray;
        public event EventHandler DataUpdated;
        /// <summary>
        /// Text written into a cell whose formula fails to parse or evaluate.
        /// </summary>
        public const string ERRORMSG = "#ERROR#";
        /// <summary>
        /// Two fixed columns plus 26 lettered ones; it sets the width of RawDataArray and the
        /// column bound in ShiftFormulae.
        /// </summary>
        public const int ARRAYCOLCOUNT = 28;

        public ClsUnits Units = new ClsUnits();
        /// <summary>
        /// InterpretString, SaveToken and WhatSortOfMinus append tokens to this list, and Calc
        /// reads it, so callers first point it at a formula's EqList.
        /// </summary>
        public List<ClsCalcDatum> EquationList;
        private ClsErrorList ErrorList = new ClsErrorList();
        /// <summary>
        /// Maps each cell to its formula text and tokens under the key (table row index, table
        /// column index); Tuple comparison orders the entries by row, then by column.
        /// </summary>
        public SortedDictionary<Tuple<int, int>, ClsFormulaDef> CalcFormulaDict = new SortedDictionary<Tuple<int, int>, ClsFormulaDef>();
        /// <summary>
        /// WhatSortOfMinus reads this previous token to tell a unary minus from a binary one.
        /// </summary>
        private CalcEnum LastToken = new CalcEnum();

        /// <summary>
        /// Set by Calc from the first NUMBER left after folding; it keeps its old value when no
        /// NUMBER remains, for example when the token list is empty.
        /// </summary>
        public double Answer;
        /// <summary>
        /// Largest row index among the formula keys; it decides how many padding rows are added.
        /// </summary>
        private int HighestFormulaRow = 0;

        /// <summary>
        /// Holds the first formula column from before the last rebuild, for ShiftFormulae to
        /// compare with the new value; 0 skips shifting.
        /// </summary>
        public int PrevFirstFormulaColumn = 0;
        /// <summary>
        /// Working copy evaluated by Calc: as operators are applied, its tokens are blanked to NONE
        /// and its numbers are folded in place.
        /// </summary>
        public List<ClsCalcDatum> CopyList;

        /// <summary>
        /// Error from the current Calc; PrepAndUnary, Process and ProcessAdd set it.
        /// </summary>
        private CalcErrorEnum CalcErrorCode = CalcErrorEnum.NONE;

        public ClsCalcData()
        {
        }

        public void Init(ClsDataGrid vtDataGrid)
        {
            VtDataGrid = vtDataGrid;
        }

        /// <summary>
        /// Refills CalcFormulaDict with new ClsFormulaDef wrappers around each stored formula; on
        /// an exception the error is logged and any entries already added stay.
        /// </summary>
        public void LoadFormulaFromSettingData()
        {
            try
            {
                CalcFormulaDict.Clear();

                foreach (var de in ClsSettingData.FormulaDict)
                {
                    CalcFormulaDict.Add(new Tuple<int,int>(de.Key.Item1 , de.Key.Item2), new ClsFormulaDef(de.Value));
                }
            }
            catch (Exception ex)
            {
                ClsLogger.Error("ClsCalcData", "LoadFormulaArray", ex.Message, ClsLogger.Levels.DEBUG);
            }
        }

        /// <summary>
        /// The steps are ordered: AddCols recomputes FirstFormulaColumn, which ShiftFormulae
        /// compares with the value saved first, and every formula row must exist in the table
        /// before DisplayFormulaAndText indexes it.
        /// </summary>
        public void DisplayMeasurementsAndFormula(bool doCheckForShift)
        {
            try
            {
                PrevFirstFormulaColumn = FirstFormulaColumn;
                HighestFormulaRow = 0;
                foreach (var kv in CalcFormulaDict)
                {
                    if (kv.Key.Item1 > HighestFormulaRow) HighestFormulaRow = kv.Key.Item1;
                }
                ClearVtTable();
                AddCols();
                AddRows();

                // Pads the table so the highest formula row index exists. With YOffset -1 the
                // count is HighestFormulaRow + 1 - UnitCount, so a highest row of 9 with 5 units
                // adds 5 rows, giving indices 0 to 9.
                int emptyRows = (HighestFormulaRow - YOffset - Units.UnitCount);
                if (emptyRows < 0) emptyRows = 0;

                for (int i = 0; i < emptyRows; i++)
                {
                    DataRow dr = VtTable.NewRow();
                    // Padding rows continue the 1-based index after the unit rows.
                    dr[0] = (Units.UnitCount + i + 1);
                    dr[1] = "";
                    for (int j = 2; j < ARRAYCOLCOUNT; j++)
                    {
                        dr[j] = "";
                    }
                    VtTable.Rows.Add(dr);
                }
                VtTable.AcceptChanges();

                // The copies are taken after padding, so the min and max tables have the same rows
                // as VtTable.
                SetMaxMinGrids();

                // Raw values start at zero. Formulas are only tokenized here, not evaluated, and
                // the cells show their formula text.
                RawDataArray = new double[Units.UnitCount + emptyRows, ARRAYCOLCOUNT];

                if (doCheckForShift)
                {
                    ShiftFormulae();
                }
                // Re-tokenizes each formula at its possibly shifted key and drops any that no
                // longer parse, such as one referring to a row beyond the new row count.
                ParseCheckAllFormulae();

                DisplayFormulaAndText();
            }
            catch (Exception ex)
            {
                ClsLogger.Error("ClsCalcData", "DisplayMeasurementsAndFormula", ex.Message, ClsLogger.Levels.DEBUG);
            }
        }

        /// <summary>
        /// Copy takes the rows as well as the schema, so later edits to VtTable do not reach these
        /// tables.
        /// </summary>
        public void SetMaxMinGrids()
        {
            MinTable = VtTable.Copy();
            MaxTable = VtTable.Copy();
        }

        /// <summary>
        /// Adds Index and Meas first. Then, lettering from A, it adds one read-only column per
        /// attached channel and a SUM column for each physical group whose first channel has
        /// SumResultsEnabled. The letters left up to Z become editable result columns.
        /// </summary>
        public void AddCols()
        {
            try
            {
                int i = 1;

                AddIndexCol();

                if (ClsSettingData.Instruments.Count > 0)
                {
                    foreach (var instr in ClsSettingData.Instruments)
                    {
                        foreach (KeyValuePair<int, ClsPhysicalGroup> kv in instr.PhysicalGroupDict)
                        {
                            var pg = kv.Value;
                            foreach (var ch in pg.AttachedChannelList)
                            {
                                // (char)(i + 64) maps 1 to 'A' and 2 to 'B'. The header adds the
                                // instrument header and channel after a newline, and it is also
                                // the binding path.
                                AddInstrCol("" + (char)(i + 64) + "\n" + instr.Header + " " + ch, 124);
                                i++;
                            }
                            // Count is tested first, so FirstChannel is never looked up for a
                            // group with no attached channels.
                            if ((pg.AttachedChannelList.Count > 0) && (instr.PhysicalChannelDict[(PowerLink.InstChNum)pg.FirstChannel].ChannelSetting.SumResultsEnabled))
                            {
                                AddInstrCol("" + (char)((i++) + 64) + "\n" + instr.Header + " SUM", 135);
                            }
                        }
                    }
                }

                // Fills the letters from the next free one through Z (j = 26). After three
                // instrument columns, j runs from 4 to 26, 'D' to 'Z'. A saved width is looked up
                // under key j + 1; otherwise the width is 80.
                for (int j = i; j < 27; j++)
                {
                    DataGridLength dgw = 80;
                    if (ClsSettingData.ResColWidthDict.ContainsKey(j + 1))
                    {
                        dgw = ClsSettingData.ResColWidthDict[j + 1];
                    }
                    
                    AddResultCol(""+(char)(j+64), dgw);    
                }
            }
            catch (Exception ex)
            {
               ClsLogger.Error("ClsCalcData", "AddCols", ex.Message, ClsLogger.Levels.WARN);
            }
        }

        public void ClearAllData()
        {
            CalcFormulaDict.Clear();
            ClearVtTable();
        }

        /// <summary>
        /// Empties the rows and columns of VtTable and resets the min and max tables to that empty
        /// shape. It removes every grid column after the first two, which stay in place.
        /// </summary>
        public void ClearVtTable()
        {
            VtTable.Clear();
            VtTable.Rows.Clear();
            VtTable.Columns.Clear();
            SetMaxMinGrids();

            while (VtDataGrid.Columns.Count > 2)
            {
                VtDataGrid.Columns.RemoveAt(VtDataGrid.Columns.Count - 1);
            }
        }

        /// <summary>
        /// FirstFormulaColumn is reset here so that the increments in AddInstrCol count on from the
        /// two fixed columns.
        /// </summary>
        public void AddIndexCol()
        {
            //add and index col
            DataColumn index = new DataColumn("Index", typeof(int));
            VtTable.Columns.Add(index);
            DataColumn meas = new DataColumn("Meas", typeof(string));
            VtTable.Columns.Add(meas);
            FirstFormulaColumn = 2;
        }

        /// <summary>
        /// In the grid, instrument columns are read-only and cannot be resized; each grid column
        /// binds by header name to the table column of the same name.
        /// </summary>
        public void AddInstrCol(string header, int width)
        {
            DataColumn col = new DataColumn(header, typeof(string));
            col.MaxLength = 100;
            VtTable.Columns.Add(col);

            DataGridTextColumn calcColumn = new DataGridTextColumn();
            calcColumn.Width = width;
            calcColumn.Header = header;
            Binding myBinding = new Binding(header);
            calcColumn.Binding = myBinding;

            calcColumn.IsReadOnly = true;
            calcColumn.CanUserResize = false;
            VtDataGrid.Columns.Add(calcColumn);

            FirstFormulaColumn++;
        }

        /// <summary>
        /// Binds the same way as AddInstrCol, but the column is editable and resizable, so the user
        /// can enter text and formulas here.
        /// </summary>
        public void AddResultCol(string header, DataGridLength width)
        {
            DataColumn col = new DataColumn(header, typeof(string));
            col.MaxLength = 100;
            VtTable.Columns.Add(col);

            DataGridTextColumn calcColumn = new DataGridTextColumn();
            calcColumn.Width = width;
            calcColumn.Header = header;
            Binding myBinding = new Binding(header);
            calcColumn.Binding = myBinding;

            calcColumn.IsReadOnly = false;
            calcColumn.CanUserResize = true;
            VtDataGrid.Columns.Add(calcColumn);
        }

        /// <summary>
        /// Adds one row for each unit that is used and has a non-negative Idx, numbered from 1 in
        /// UnitDict order, with empty strings in columns 2 to 27. The grid is then bound to a view
        /// of VtTable.
        /// </summary>
        public void AddRows()
        {
            try
            {
                int n = 0;
                foreach (KeyValuePair<string, ClsUnit> kv in Units.UnitDict)
                {
                    ClsUnit u = kv.Value;
                    if ((u.IsUsed) && (u.Idx >= 0))
                    {
                        DataRow dr = VtTable.NewRow();
                        dr[0] = (++n);
                        dr[1] = kv.Key;
                        for (int i = 2; i <= 27; i++)
                        {
                            dr[i] = "";
                        }
                        VtTable.Rows.Add(dr);
                    }
                }
                // Marks the new rows as unchanged, so they are not reported as pending additions.
                VtTable.AcceptChanges();
                MinTable = VtTable.Clone();
                MaxTable = VtTable.Clone();
                VtDataGrid.ItemsSource = VtTable.AsDataView();
            }
            catch (Exception ex)
            {
                ClsLogger.Error("ClsCalcData", "AddRows", ex.Message, ClsLogger.Levels.WARN);
            }
        }

        /// <summary>
        /// Raises DataUpdated with null event args; nothing happens when there are no subscribers.
        /// </summary>
        public void SignalDataUpdate()
        {
            if (DataUpdated != null)
            {
                DataUpdated(this, null);
            }
        }

        /// <summary>
        /// Writes each stored formula's raw text, not its value, into its cell; a key row beyond
        /// the table's last row would make the row lookup throw.
        /// </summary>
        private void DisplayFormulaAndText()
        {
            DataRow dr;
            foreach (var kv in CalcFormulaDict)
            {
                dr = VtTable.Rows[kv.Key.Item1];
                dr[kv.Key.Item2] = kv.Value.Formula;
            }
        }

        /// <summary>
        /// Handles one edited cell. Non-empty input is first stored as the cell's formula text.
        /// Input starting with '=' is tokenized and evaluated into the cell and RawDataArray, with
        /// a status message; other text stays as plain text; empty input clears the cell and drops
        /// its entry.
        /// </summary>
        public void ParseCheck(string s, int selectedRow, int selectedCol, DataRow selectedDataRow)
        {
            double tmpCalVal = 0;
            Tuple<int, int> key = new Tuple<int, int>(selectedRow, selectedCol);

            if (s.Length > 0)
            {
                if (CalcFormulaDict.ContainsKey(key))
                {
                    CalcFormulaDict[key].Formula = s;
                }
                else
                {
                    CalcFormulaDict.Add(key, new ClsFormulaDef(s));
                }
                
                //parse for formula 
                if (s[0] == '=')
                {
                    CalcErrorEnum calcError = CalcErrorEnum.NONE;
                    if (selectedDataRow != null)
                    {
                        // ParseFormula takes the column first and the row second, then swaps them
                        // back, so its key is the same (row, column) key used here.
                        calcError = ParseFormula(selectedCol, selectedRow, s, out tmpCalVal);
                        if (calcError == CalcErrorEnum.NONE)
                        {
                            RawDataArray[selectedRow, selectedCol] = tmpCalVal;
                            // The cell shows engineering notation, while RawDataArray keeps the
                            // full double for references from other formulas.
                            selectedDataRow[selectedCol] = ClsNumeric.EngNotation(ref tmpCalVal);
                        }
                        else
                        {
                            selectedDataRow[selectedCol] = ERRORMSG;
                            RawDataArray[selectedRow, selectedCol] = 0;
                        }
                    }
                    // The status line shows the text mapped to the error code, in red for
                    // failures; with a null row nothing is parsed and the text for NONE is shown.
                    if (calcError == CalcErrorEnum.NONE)
                    {
                        ClsGlobal.ShowStatusMessage(ErrorList.ErrorDict[calcError]);
                    }
                    else
                    {
                        ClsGlobal.ShowRedStatusMessage(ErrorList.ErrorDict[calcError]);
                    }
                }
                else
                {
                    // Plain text keeps its dictionary entry with the text but an empty token list,
                    // so refreshes leave it alone.
                    HandleTextInput(s, selectedRow, selectedCol, selectedDataRow);
                }
            }
            else
            {
                // Empty input first blanks the cell and zeroes its raw value, and then removes the
                // entry entirely.
                HandleTextInput(s, selectedRow, selectedCol, selectedDataRow);
                CalcFormulaDict.Remove(key);
            }
        }

        private void HandleTextInput(string s, int selectedRow, int selectedCol, DataRow selectedDataRow)
        {
            RemoveFormula(selectedRow, selectedCol);
            selectedDataRow[selectedCol] = s;
            RawDataArray[selectedRow, selectedCol] = 0;
        }

        /// <summary>
        /// Clears only the token list. The entry and its text stay, and RefreshFormulaeOnDataGrid
        /// skips entries that have no tokens.
        /// </summary>
        public void RemoveFormula(int row, int col)
        {
            Tuple<int, int> key = new Tuple<int, int>(row, col);
            if (CalcFormulaDict.ContainsKey(key))
            {
                CalcFormulaDict[key].EqList.Clear();
            }
        }

        /// <summary>
        /// Failing keys are collected and removed after the loop, because a SortedDictionary cannot
        /// be changed while it is being enumerated. Non-formula text has its tokens cleared, and
        /// empty text is left as it is.
        /// </summary>
        public void ParseCheckAllFormulae()
        {
            Stack<Tuple<int, int>> KeyToRemoveStack = new Stack<Tuple<int, int>>();
            CalcErrorEnum calcError;
            foreach (var kv in CalcFormulaDict)
            {
                calcError = CalcErrorEnum.NONE;
                if (kv.Value.Formula.Length > 0)
                {
                    if (kv.Value.Formula[0] == '=')
                    {
                        // InterpretString appends to this entry's own EqList through the shared
                        // EquationList field.
                        EquationList = kv.Value.EqList;
                        calcError = InterpretString(kv.Value.Formula);
                        if (calcError != CalcErrorEnum.NONE)
                        {
                            KeyToRemoveStack.Push(kv.Key);
                        }
                    }
                    else
                    {
                        kv.Value.EqList.Clear();
                    }
                }
            }
            while (KeyToRemoveStack.Count > 0)
            {
                CalcFormulaDict.Remove(KeyToRemoveStack.Pop());
            }
        }

        /// <summary>
        /// An existing token list is cleared and refilled, so reparsing never appends to old
        /// tokens. On success Calc runs and Answer is returned through calcValue. On a parse error
        /// the whole entry is removed, including the formula text ParseCheck just stored.
        /// </summary>
        public CalcErrorEnum ParseFormula(int row, int col, string formula, out double calcValue)
        {
            CalcErrorEnum calcError = CalcErrorEnum.NONE;
            calcValue = 0;
            Tuple<int, int> tup = new Tuple<int,int>(col, row);
            if (CalcFormulaDict.ContainsKey(tup))
            {
                EquationList = CalcFormulaDict[tup].EqList;
                EquationList.Clear();
            }
            else
            {
                List<ClsCalcDatum> l = new List<ClsCalcDatum>();
                CalcFormulaDict.Add(tup, new ClsFormulaDef(l));
                EquationList = CalcFormulaDict[tup].EqList;
            }

            calcError = InterpretString(formula);
            if (calcError == CalcErrorEnum.NONE)
            {
                calcError = Calc();
                calcValue = Answer;
            }
            else
            {
                CalcFormulaDict.Remove(tup);
            }
            return calcError;
        }

        /// <summary>
        /// Moves every formula key sideways by the change in FirstFormulaColumn while keeping its
        /// row: a drop from 5 to 3 moves (4, 7) to (4, 5). Keys that land outside 0 to 27 are
        /// dropped.
        /// </summary>
        public void ShiftFormulae()
        {
            if(PrevFirstFormulaColumn != 0)
            {
                int ColShift = FirstFormulaColumn - PrevFirstFormulaColumn;

                if(ColShift != 0)
                {
                    SortedDictionary<Tuple<int, int>, ClsFormulaDef> tmpCalcFormulaDict = new SortedDictionary<Tuple<int, int>, ClsFormulaDef>();
                    int tmpCol;
                    Tuple<int, int> key;
                    foreach (var kv in CalcFormulaDict)
                    {
                        tmpCol = kv.Key.Item2 + ColShift;
                        if (tmpCol >= 0 && tmpCol < ARRAYCOLCOUNT)
                        {
                            key = new Tuple<int,int>(kv.Key.Item1, tmpCol);
                            tmpCalcFormulaDict.Add(key, kv.Value);
                        }
                    }
                    // The keys are moved into a new dictionary rather than rekeyed in place, since
                    // keys cannot change during enumeration.
                    CalcFormulaDict = tmpCalcFormulaDict;
                }
            }
        }

        /// <summary>
        /// Re-evaluates each stored token list against the current RawDataArray, skipping the
        /// selected cell. Entries run in row-then-column order and each result is stored before the
        /// next, so a reference to a later cell reads its previous value. A failure writes ERRORMSG
        /// and leaves the raw value unchanged.
        /// </summary>
        public void RefreshFormulaeOnDataGrid(int SelectedRow, int SelectedCol)
        {
            int calcRow, calcCol;
            DataRow dr;
            CalcErrorEnum calcError;

            foreach (var kv in CalcFormulaDict)
            {
                calcRow = kv.Key.Item1;
                calcCol = kv.Key.Item2;
                dr = VtTable.Rows[calcRow];
                if (calcCol != SelectedCol || calcRow != SelectedRow)
                {
                    EquationList = kv.Value.EqList;
                    calcError = Calc();
                    // An empty token list gives no error from Calc but no new Answer either, so
                    // this guard keeps a stale Answer out of text-only cells.
                    if (EquationList.Count > 0)
                    {
                        if (calcError == CalcErrorEnum.NONE)
                        {
                            RawDataArray[calcRow, calcCol] = Answer;
                            dr[calcCol] = ClsNumeric.EngNotation(ref Answer);
                        }
                        else
                        {
                            dr[calcCol] = ERRORMSG;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Tokenizes from index 1, skipping the leading '=', into EquationList. Each operator or
        /// parenthesis first flushes the pending number or location through SaveToken and then adds
        /// its own token. A letter starts a location and following digits extend it, as in 'B12';
        /// digits or '.' outside a location form a number. Characters not handled here, such as
        /// lowercase letters, have no effect.
        /// </summary>
        public CalcErrorEnum InterpretString(string formula)
        {
            CalcErrorEnum calcError = CalcErrorEnum.NONE;
            int parenLevel = 0;
            bool isLocation = false;
            bool isNumeric = false;

            StringBuilder sb = new StringBuilder(25);

            LastToken = CalcEnum.NONE;
            for (int k = 1; k < formula.Length; k++)
            {
                char ch = formula[k];
                switch (ch)
                {
                    case '(':
                        calcError = SaveToken(isLocation, isNumeric, sb);
                        parenLevel++;
                        LastToken = CalcEnum.OPEN;
                        EquationList.Add(new ClsCalcDatum(CalcEnum.OPEN));
                        isLocation = false;
                        isNumeric = false;
                        break;
                    case ')':
                        calcError = SaveToken(isLocation, isNumeric, sb);
                        LastToken = CalcEnum.CLOSE;
                        parenLevel--;
                        // A ')' with no matching '(' is flagged at once, and the loop stops after
                        // this character.
                        if (parenLevel < 0) calcError = CalcErrorEnum.EXTRACLOSE;
                        EquationList.Add(new ClsCalcDatum(CalcEnum.CLOSE));
                        isLocation = false;
                        isNumeric = false;
                        break;
                    case '+':
                        calcError = SaveToken(isLocation, isNumeric, sb);
                        LastToken = CalcEnum.PLUS;
                        EquationList.Add(new ClsCalcDatum(CalcEnum.PLUS));
                        isLocation = false;
                        isNumeric = false;
                        break;
                    case '-':
                        calcError = SaveToken(isLocation, isNumeric, sb);
                        WhatSortOfMinus();
                        isLocation = false;
                        isNumeric = false;
                        break;
                    case '*':
                        calcError = SaveToken(isLocation, isNumeric, sb);
                        LastToken = CalcEnum.MULTIPLY;
                        EquationList.Add(new ClsCalcDatum(CalcEnum.MULTIPLY));
                        isLocation = false;
                        isNumeric = false;
                        break;
                    case '/':
                        calcError = SaveToken(isLocation, isNumeric, sb);
                        LastToken = CalcEnum.DIVIDE;
                        EquationList.Add(new ClsCalcDatum(CalcEnum.DIVIDE));
                        isLocation = false;
                        isNumeric = false;
                        break;
                    case ' ':
                        isLocation = false;
                        isNumeric = false;
                        break;
                    default:
                        {
                            // A second letter inside one location, as in 'AB1', is rejected.
                            if ((ch >= 'A') && (ch <= 'Z'))
                            {
                                if (isLocation)
                                {
                                    calcError = CalcErrorEnum.UNRECOGNISEDCHAR;
                                    break;
                                }
                                sb.Append(ch);
                                isLocation = true;
                                isNumeric = false;
                            }
                            // Digits after a letter stay part of the location, because isNumeric
                            // is only set outside one.
                            if ((ch >= '0') && (ch <= '9') || (ch == '.'))
                            {
                                if (isLocation == false)
                                {
                                    isNumeric = true;
                                }
                                sb.Append(ch);
                            }
                            break;
                        }
                }
                if (calcError != CalcErrorEnum.NONE)
                {
                    break;
                }
            }
            // Flushes the last token, unless an earlier token has already failed.
            if (calcError == CalcErrorEnum.NONE)
                calcError = SaveToken(isLocation, isNumeric, sb);
            // Balance is checked only when tokenizing succeeded: '=(1+2' ends with parenLevel 1
            // and gives EXTRAOPEN.
            if (calcError == CalcErrorEnum.NONE)
            {
                if (parenLevel > 0)
                {
                    calcError = CalcErrorEnum.EXTRAOPEN;
                }
                else if (parenLevel < 0)
                {
                    calcError = CalcErrorEnum.EXTRACLOSE;
                }
            }
            return calcError;
        }

        /// <summary>
        /// A '-' at the start, after '(' or after another operator is unary, as in '=3*-2' or
        /// '=-A1'; after a number, a location or ')' it is a binary subtraction.
        /// </summary>
        private void WhatSortOfMinus()
        {
            CalcEnum token = CalcEnum.MINUS;
            switch (LastToken)
            {
                case CalcEnum.NONE:
                case CalcEnum.OPEN:
                case CalcEnum.PLUS:
                case CalcEnum.MINUS:
                case CalcEnum.MULTIPLY:
                case CalcEnum.DIVIDE:
                    token = CalcEnum.UNARYMINUS;
                    break;
            }
            LastToken = token;
            EquationList.Add(new ClsCalcDatum(token));
        }

        /// <summary>
        /// Flushes sb as a NUMBER, parsed with current-culture double.TryParse, or as a LOCATION,
        /// and clears sb in every case. An unparsable number is still added as 0, but
        /// UNRECOGNISEDNUMBER is returned.
        /// </summary>
        private CalcErrorEnum SaveToken(bool isLocation, bool isNumeric, StringBuilder sb)
        {
            CalcErrorEnum calcError = CalcErrorEnum.NONE;
            if (isNumeric)
            {
                double d = 0;
                if (!double.TryParse(sb.ToString(), out d))
                {
                    calcError = CalcErrorEnum.UNRECOGNISEDNUMBER;
                }
                EquationList.Add(new ClsCalcDatum(CalcEnum.NUMBER, d));
                LastToken = CalcEnum.NUMBER;
            }
            if (isLocation)
            {
                string s = sb.ToString();
                // Turns the letter into a column: 'C' - 64 gives 3. The rest must be a row from 1
                // to the current row count, so 'C12' needs at least 12 rows and a bare 'C' fails.
                int col = s[0] - 64;
                if ((col >= 1) && (col <= 26))
                {
                    int row = 0;
                    if (!Int32.TryParse(s.Substring(1), out row))
                    {
                        calcError = CalcErrorEnum.UNRECOGNISEDLOCATION;
                    }
                    if ((row >= 1) && (row <= VtTable.Rows.Count))
                    {
                        EquationList.Add(new ClsCalcDatum(CalcEnum.LOCATION, col, row));
                    }
                    else
                    {
                        calcError = CalcErrorEnum.UNRECOGNISEDLOCATION;
                    }
                }
                else
                {
                    calcError = CalcErrorEnum.UNRECOGNISEDLOCATION;
                }
                LastToken = CalcEnum.LOCATION;
            }
            sb.Clear();
            return calcError;
        }

        /// <summary>
        /// Evaluates a copy, so the stored tokens survive. Each ')' pairs with the most recent '('
        /// and its inside is reduced first, then the whole list; the answer is the first NUMBER
        /// left. For '=2*(3+4)', the group folds 3+4 into 7 at the 3's slot, then 2*7 gives 14 in
        /// the first slot.
        /// </summary>
        public CalcErrorEnum Calc()
        {
            CalcErrorCode = CalcErrorEnum.NONE;
            CopyList = new List<ClsCalcDatum>();
            for (int i = 0; i < EquationList.Count; i++)
            {
                CopyList.Add(new ClsCalcDatum(EquationList[i].Token, EquationList[i].Number, EquationList[i].Col, EquationList[i].Row));
            }
            Stack<int> parens = new Stack<int>();
            PrepAndUnary();
            if (CalcErrorCode == CalcErrorEnum.NONE)
            {
                for (int j = 0; j < CopyList.Count; j++)
                {
                    if (CopyList[j].Token == CalcEnum.OPEN)
                    {
                        parens.Push(j);
                    }
                    if (CopyList[j].Token == CalcEnum.CLOSE)
                    {
                        CopyList[parens.Peek()].Token = CalcEnum.NONE;
                        CopyList[j].Token = CalcEnum.NONE;
                        Process(parens.Pop(), j);
                    }
                }
                // Whole-list pass; GetPrev and GetNext skip over tokens already blanked by the
                // inner groups.
                Process(0, CopyList.Count);
                if (CalcErrorCode == CalcErrorEnum.NONE)
                {
                    for (int k = 0; k < CopyList.Count; k++)
                    {
                        if (CopyList[k].Token == CalcEnum.NUMBER)
                        {
                            Answer = CopyList[k].Number;
                            break;
                        }
                    }
                }
            }
            return CalcErrorCode;
        }

        /// <summary>
        /// Walks backwards, so a location is turned into a NUMBER read from RawDataArray through
        /// the offsets before the unary minus in front of it is reached. The minus then negates
        /// that number and becomes NONE. A unary minus whose next token is not a NUMBER, as in
        /// '-(2)', sets UNKOWN.
        /// </summary>
        private void PrepAndUnary()
        {
            for (int i = CopyList.Count - 1; i >= 0; i--)
            {
                if (CopyList[i].Token == CalcEnum.LOCATION)
                {
                    CopyList[i].Number = RawDataArray[CopyList[i].Row + YOffset, CopyList[i].Col + XOffset];
                    CopyList[i].Token = CalcEnum.NUMBER;
                }
                if (CopyList[i].Token == CalcEnum.UNARYMINUS)
                {
                    bool flag = false;
                    for (int j = i + 1; j < CopyList.Count; j++)
                    {
                        if (CopyList[i + 1].Token == CalcEnum.NUMBER)
                        {
                            CopyList[i + 1].Number = CopyList[i + 1].Number * -1.0;
                            flag = true;
                            break;
                        }
                    }
                    CopyList[i].Token = CalcEnum.NONE;
                    if (!flag)
                    {
                        CalcErrorCode = CalcErrorEnum.UNKOWN;
                    }
                }
            }
        }

        /// <summary>
        /// Applies * and / from left to right within [first, last): each result is folded into the
        /// nearest NUMBER on the left, and the operator and right operand are blanked. The same
        /// range then goes to ProcessAdd. Operators of the same level chain, so '=8/2/2' gives 4
        /// and then 2.
        /// </summary>
        private void Process(int first, int last)
        {
            for (int j = first; j < last; j++)
            {
                if (CopyList[j].Token == CalcEnum.MULTIPLY)
                {
                    int index = GetPrev(j - 1);
                    int num2 = GetNext(j + 1);
                    if ((num2 < CopyList.Count) && (num2 != -1))
                    {
                        CopyList[index].Number *= CopyList[num2].Number;
                        CopyList[j].Token = CalcEnum.NONE;
                        CopyList[num2].Token = CalcEnum.NONE;
                    }
                    else
                    {
                        CalcErrorCode = CalcErrorEnum.CALCERROR;
                    }
                }
                if (CopyList[j].Token == CalcEnum.DIVIDE)
                {
                    int num3 = GetPrev(j - 1);
                    int num4 = GetNext(j + 1);
                    if ((num4 < CopyList.Count) && (num4 != -1))
                    {
                        if (CopyList[num4].Number == 0.0)
                        {
                            CalcErrorCode = CalcErrorEnum.DIVERROR;
                            CopyList[num3].Number = 0.0;
                        }
                        CopyList[num3].Number = CopyList[num3].Number / CopyList[num4].Number;
                        CopyList[j].Token = CalcEnum.NONE;
                        CopyList[num4].Token = CalcEnum.NONE;
                    }
                    else
                    {
                        CalcErrorCode = CalcErrorEnum.CALCERROR;
                    }
                }
            }
            ProcessAdd(first, last);
        }

        /// <summary>
        /// Folds + and - the same way, after every * and / in the range is done, so '=1+2*3' gives
        /// 7; working left to right makes '=8-2-1' give 5.
        /// </summary>
        private void ProcessAdd(int first, int last)
        {
            for (int i = first; i < last; i++)
            {
                if (CopyList[i].Token == CalcEnum.PLUS)
                {
                    int index = GetPrev(i - 1);
                    int num2 = GetNext(i + 1);
                    if ((num2 < CopyList.Count) && (num2 != -1))
                    {
                        CopyList[index].Number += CopyList[num2].Number;
                        CopyList[i].Token = CalcEnum.NONE;
                        CopyList[num2].Token = CalcEnum.NONE;
                    }
                    else
                    {
                        CalcErrorCode = CalcErrorEnum.CALCERROR;
                    }
                }
                if (CopyList[i].Token == CalcEnum.MINUS)
                {
                    int num3 = GetPrev(i - 1);
                    int num4 = GetNext(i + 1);
                    if ((num4 < CopyList.Count) && (num4 != -1))
                    {
                        CopyList[num3].Number -= CopyList[num4].Number;
                        CopyList[i].Token = CalcEnum.NONE;
                        CopyList[num4].Token = CalcEnum.NONE;
                    }
                    else
                    {
                        CalcErrorCode = CalcErrorEnum.CALCERROR;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the nearest NUMBER at or before i, skipping blanked tokens, or 0 if there is
        /// none.
        /// </summary>
        private int GetPrev(int i)
        {
            int index = -1;
            while (i >= 0)
            {
                if (this.CopyList[i].Token == CalcEnum.NUMBER)
                {
                    index = i;
                    break;
                }
                i--;
            }
            index = index < 0 ? 0 : index;
            return index;
        }

        /// <summary>
        /// Returns the nearest NUMBER at or after index, or -1 if there is none; callers treat -1
        /// as CALCERROR.
        /// </summary>
        private int GetNext(int index)
        {
            int i = -1;
            for (; index < CopyList.Count; index++)
            {
                if (CopyList[index].Token == CalcEnum.NUMBER)
                {
                    i = index;
                    break;
                }
            }
            return i;
        }
    }
}
