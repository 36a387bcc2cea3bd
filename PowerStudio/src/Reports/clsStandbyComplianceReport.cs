/*
 * Builds a PDF standby power compliance report from one ClsLPSTest object using MigraDoc, then
 * saves it where the user chooses and opens it. The constructor picks one of four layouts by
 * LPSReportType, sets the report number suffix and the issue date, and builds the whole Document
 * at once; Generate only renders and saves that stored document. Each Create*Report method makes a
 * fresh Document, defines its styles, then adds one or two sections: one under the full laboratory
 * letterhead for the summary, and one under a one-line header for the results table and power
 * graph. The Create* helpers each return a single paragraph read from the test object, and numbers
 * go through one shared ClsResultConverter with invariant culture.
 */
namespace PowerStudio.Reports
{
    using MigraDocCore.DocumentObjectModel;
    using MigraDocCore.DocumentObjectModel.Shapes.Charts;
    using MigraDocCore.DocumentObjectModel.Tables;
    using MigraDocCore.Rendering;
    using PdfSharpCore.Pdf;
    using MigraDoc = MigraDocCore;
    using PowerStudio.Converters;
    using PowerStudio.Logger;
    using PowerStudio.Properties;
    using PowerStudio.Test;
    using System;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;

    /// <summary>
    /// Holds one built report. The content reflects the test values as they were when the
    /// Create*Report methods ran, which happens during construction. Later changes to the test
    /// reach the PDF only if a Create*Report method is called again, because Generate renders the
    /// stored document as it is.
    /// </summary>
    internal class ClsStandbyComplianceReport
    {
        /// <summary>
        /// The measured test that every fragment reads: laboratory, customer, product, instrument,
        /// results, limits and pass flags. It is set once in the constructor and is never null
        /// after the constructor returns.
        /// </summary>
        private ClsLPSTest _LPSTest;
        /// <summary>
        /// The document that Generate renders. Both the constructor and the Create*Report methods
        /// assign it, so calling a Create*Report method from outside replaces what Generate will
        /// save.
        /// </summary>
        private Document document;
        /// <summary>
        /// Printed in the Issuer box by CreateLabInfo. The placeholder would show only if a builder
        /// ran before the constructor set this field, and the constructor's order prevents that.
        /// </summary>
        private string DateOfIssue = "Not set";
        /// <summary>
        /// The test's report number plus a one-letter layout suffix. It appears in the document
        /// title, in the summary title and in every page footer.
        /// </summary>
        private string FullReportNumber = "Not set";
        /// <summary>
        /// One converter instance shared by every Convert call in this class.
        /// </summary>
        private ClsResultConverter ResultConverter = new ClsResultConverter();

        /// <summary>
        /// Both fields that the layout builders read are set before the switch calls a builder,
        /// because titles, footers and the Issuer box read them while the document is built.
        /// Setting them afterwards would leave the placeholders in the built document. For example,
        /// a report number of 1234 with LPSReportFull gives 1234-F in the title and footers.
        /// </summary>
        public ClsStandbyComplianceReport(LPSReportType reportType, ClsLPSTest test)
        {
            // A null test is rejected at once, since every builder dereferences it.
            if (test == null)
            {
                throw new ArgumentException("LPS Report cannot be created without a valid reference to LPS Test object)");
            }
            this._LPSTest = test;
            // The issue date is taken at construction, so a report generated later still carries
            // the date on which it was built. MMM uses the current culture's abbreviated month
            // names.
            this.DateOfIssue = DateTime.Now.ToString("yyyy-MMM-dd");
            switch (reportType)
            {
                case LPSReportType.LPSReportFull:
                    this.FullReportNumber = this._LPSTest.ReportNumber + "-F";
                    this.document = this.CreateFullReport();
                    break;

                case LPSReportType.LPSReportSummaryOnly:
                    this.FullReportNumber = this._LPSTest.ReportNumber + "-S";
                    this.document = this.CreateSummaryOnlyReport();
                    break;

                case LPSReportType.LPSReportResultsOnly:
                    this.FullReportNumber = this._LPSTest.ReportNumber + "-R";
                    this.document = this.CreateResultsOnlyReport();
                    break;

                case LPSReportType.LPSReportWattsGraphOnly:
                    this.FullReportNumber = this._LPSTest.ReportNumber + "-W";
                    this.document = this.CreatePowerGraphsOnlyReport();
                    break;

                // Any enum value without a layout case throws, so no instance exists without a
                // built document.
                default:
                    throw new InvalidOperationException("An attempt to create undefined LPS report");
            }
        }

        /// <summary>
        /// Asks for a target file, renders the stored document to PDF, saves it, then opens the
        /// saved file. Failures while choosing, rendering or saving are logged and shown in the
        /// global error window, and they are not rethrown. Opening the file is a separate step
        /// whose failures are only logged.
        /// </summary>
        public void Generate()
        {
            string path = null;
            try
            {
                // An empty culture name gives the invariant culture, so the suggested file name
                // uses the same digits and separators whatever the user's regional settings are.
                CultureInfo provider = new CultureInfo("");
                Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog();
                // The suggested name joins a fixed prefix with the current time to the second, so
                // repeated exports usually get different default names.
                dialog.FileName = "StandbyReport_" + DateTime.Now.ToString("yyyy-MM-dd_hh-mm-ss", provider);
                dialog.DefaultExt = ".pdf";
                // Personal maps to the user's documents folder.
                dialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                dialog.Filter = "Pdf File (.pdf)|*.pdf";
                // ShowDialog returns a nullable bool. Only a true result, meaning the user
                // confirmed a file name, leads to rendering. A cancel leaves path null, so nothing
                // is opened afterwards.
                bool? nullable = dialog.ShowDialog();
                if ((nullable.GetValueOrDefault() == true) && nullable.HasValue)
                {
                    // path is set before rendering starts, and the second try block uses it to
                    // decide whether to launch a viewer.
                    path = dialog.FileName;
                    // The first argument selects Unicode font encoding, which the micro sign of
                    // the sub-milliwatt units needs. The renderer lays out the document again on
                    // every call, so the same document can be rendered more than once.
                    PdfDocumentRenderer renderer = new PdfDocumentRenderer(true) {
                        Document = this.document
                    };
                    renderer.RenderDocument();
                    // Save writes the rendered PDF to the path the user chose.
                    renderer.PdfDocument.Save(path);
                }
            }
            catch (Exception exception)
            {
                // The log entry gets only the exception message. The user sees a fixed text plus
                // that message.
                ClsLogger.Error("Generate", "ClsStandbyComplianceReport", exception.Message, ClsLogger.Levels.WARN);
                ClsGlobal.aErrorWindow.DoMsg("Error exporting Standby Compliance report to a pdf file.", exception.Message);
                ClsGlobal.aErrorWindow.Show();
            }
            try
            {
                // A null path means the dialog was cancelled or failed before a file was chosen,
                // so there is nothing to open.
                if (path != null)
                {
                    // UseShellExecute must be true for a document path to open in the program that
                    // the shell associates with .pdf. On .NET Core and later its default is false,
                    // and starting a .pdf path directly that way fails.
                    Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
                }
            }
            catch (Exception exception2)
            {
                // A failure to launch a viewer is only logged, with no message to the user.
                ClsLogger.Error("LaunchViewer", "ClsStandbyComplianceReport", exception2.Message, ClsLogger.Levels.WARN);
            }
        }



        /// <summary>
        /// Builds the full layout in two sections. The first carries the large letterhead header
        /// and the summary; the second carries a one-line header with the results table followed by
        /// the power graph. A new MigraDoc section starts on a new page by default, so the results
        /// begin on a fresh page.
        /// </summary>
        public Document CreateFullReport()
        {
            // Each call starts from a new Document, so DefineStyles always works on a document
            // that has only the default styles.
            this.document = new Document();
            this.document.Info.Title = "Test Report No " + this.FullReportNumber;
            this.document.Info.Subject = "Full Compliance Standby Power Measurement Report";
            this.document.Info.Author = Resources.ProgPublisherFull;
            // UseCmykColor makes MigraDoc write the colours in CMYK.
            this.document.UseCmykColor = true;
            // Styles must exist before any paragraph refers to them by name, so they are defined
            // before any section is built.
            this.DefineStyles(this.document);
            Section section = this.CreateFullHeaderSection();
            this.document.Add(section);
            // The section object is filled in place after it joins the document, so adding content
            // after document.Add is enough.
            this.AddSummaryTo(section);
            Section targetSection = this.CreateSimpleHeaderSection();
            this.document.Add(targetSection);
            this.AddResultsTo(targetSection);
            this.AddPowerGraphsTo(targetSection);
            return this.document;
        }


        /// <summary>
        /// Summary-only layout: just the letterhead section with the summary, which may run over
        /// one or more pages.
        /// </summary>
        public Document CreateSummaryOnlyReport()
        {
            this.document = new Document();
            this.document.Info.Title = "Test Report No " + this.FullReportNumber;
            this.document.Info.Subject = "Full Compliance Standby Power Measurement Summary";
            this.document.Info.Author = Resources.ProgPublisherFull;
            this.document.UseCmykColor = true;
            this.DefineStyles(this.document);
            Section section = this.CreateFullHeaderSection();
            this.document.Add(section);
            this.AddSummaryTo(section);
            return this.document;
        }


        /// <summary>
        /// Results-only layout: the one-line header section with the results table, with no graph
        /// and no summary.
        /// </summary>
        public Document CreateResultsOnlyReport()
        {
            this.document = new Document();
            this.document.Info.Title = "Test Report No " + this.FullReportNumber;
            this.document.Info.Subject = "Full Compliance Standby Power Measurement Results";
            this.document.Info.Author = Resources.ProgPublisherFull;
            this.document.UseCmykColor = true;
            this.DefineStyles(this.document);
            Section targetSection = this.CreateSimpleHeaderSection();
            this.document.Add(targetSection);
            this.AddResultsTo(targetSection);
            return this.document;
        }


        /// <summary>
        /// Graph-only layout: the one-line header section with the power chart alone.
        /// </summary>
        public Document CreatePowerGraphsOnlyReport()
        {
            this.document = new Document();
            this.document.Info.Title = "Test Report No " + this.FullReportNumber;
            this.document.Info.Subject = "Full Compliance Standby Power Measurement Power Graphs";
            this.document.Info.Author = Resources.ProgPublisherFull;
            this.document.UseCmykColor = true;
            this.DefineStyles(this.document);
            Section targetSection = this.CreateSimpleHeaderSection();
            this.document.Add(targetSection);
            this.AddPowerGraphsTo(targetSection);
            return this.document;
        }

        /// <summary>
        /// Page setup for sections under the letterhead. The header starts 25mm from the top edge,
        /// and the 75mm top margin leaves about 50mm for the letterhead table before body text
        /// starts.
        /// </summary>
        public Section CreateFullHeaderSection()
        {
            Section section = new Section();
            section.PageSetup.PageFormat = PageFormat.A4;
            section.PageSetup.HeaderDistance = "25mm";
            section.PageSetup.TopMargin = "75mm";
            section.PageSetup.FooterDistance = "25mm";
            section.PageSetup.BottomMargin = "35mm";
            section.PageSetup.LeftMargin = "25mm";
            section.PageSetup.RightMargin = "25mm";
            // With DifferentFirstPageHeaderFooter off, the primary header and footer repeat on
            // every page of this section, so the letterhead appears on each summary page.
            section.PageSetup.DifferentFirstPageHeaderFooter = false;
            Table table = new Table {
                LeftPadding = 0.0,
                RightPadding = 0.0,
                TopPadding = 0.0,
                BottomPadding = 0.0
            };
            // The column widths add up to 160mm, which is the A4 width of 210mm less the two 25mm
            // side margins. The address goes in the 80mm column, the 5mm column is a spacer, and
            // the 75mm column stays empty.
            table.AddColumn("80mm");
            table.AddColumn("5mm");
            table.AddColumn("75mm");
            Row row = table.AddRow();
            row.VerticalAlignment = VerticalAlignment.Top;
            // Only the bottom border is visible, which draws a thin rule under the letterhead
            // across the full text width.
            row.Borders.Width = 0.1;
            row.Borders.Visible = false;
            row.Borders.Bottom.Visible = true;
            row.Cells[0].Add(this.CreateFullHeader());
            // Eleven line breaks in the spacer cell give the row a minimum height of about eleven
            // lines. This keeps the rule below the letterhead at about the same height when the
            // laboratory address has only a few lines. Without them, the row shrinks to the height
            // of the address.
            MigraDoc.DocumentObjectModel.Paragraph paragraph = row.Cells[1].AddParagraph();
            paragraph.AddLineBreak();
            paragraph.AddLineBreak();
            paragraph.AddLineBreak();
            paragraph.AddLineBreak();
            paragraph.AddLineBreak();
            paragraph.AddLineBreak();
            paragraph.AddLineBreak();
            paragraph.AddLineBreak();
            paragraph.AddLineBreak();
            paragraph.AddLineBreak();
            paragraph.AddLineBreak();
            // The table goes in the primary header rather than the body, so it is repeated on
            // every page.
            section.Headers.Primary.Add(table);
            MigraDoc.DocumentObjectModel.Paragraph footer = this.CreateFooter();
            section.Footers.Primary.Add(footer);
            return section;
        }

        /// <summary>
        /// Uses the same page geometry as the letterhead section except for a 35mm top margin. That
        /// leaves 10mm below the 25mm header distance for the single header line.
        /// </summary>
        public Section CreateSimpleHeaderSection()
        {
            Section section = new Section();
            section.PageSetup.PageFormat = PageFormat.A4;
            section.PageSetup.HeaderDistance = "25mm";
            section.PageSetup.TopMargin = "35mm";
            section.PageSetup.FooterDistance = "25mm";
            section.PageSetup.BottomMargin = "35mm";
            section.PageSetup.LeftMargin = "25mm";
            section.PageSetup.RightMargin = "25mm";
            section.PageSetup.DifferentFirstPageHeaderFooter = false;
            MigraDoc.DocumentObjectModel.Paragraph paragraph = this.CreateSimpleHeader();
            section.Headers.Primary.Add(paragraph);
            MigraDoc.DocumentObjectModel.Paragraph footer = this.CreateFooter();
            section.Footers.Primary.Add(footer);
            return section;
        }

        /// <summary>
        /// Builds the letterhead text from the laboratory record, one line per non-blank field, in
        /// the Header style. Blank fields are skipped entirely, so no empty lines appear. Without a
        /// laboratory, the letterhead is just the program publisher, program name and test software
        /// version on one line.
        /// </summary>
        public MigraDoc.DocumentObjectModel.Paragraph CreateFullHeader()
        {
            MigraDoc.DocumentObjectModel.Paragraph paragraph = new MigraDoc.DocumentObjectModel.Paragraph();
            paragraph.Style = "Header";
            if (this._LPSTest.Laboratory == null)
            {
                paragraph.AddText((Resources.ProgPublisher + " " + Resources.ProgName + "  ver. " + this._LPSTest.TestSoftwareVer));
                return paragraph;
            }
            if (!string.IsNullOrWhiteSpace(this._LPSTest.Laboratory.CompanyName))
            {
                // The company name is the only bold line.
                paragraph.AddFormattedText(this._LPSTest.Laboratory.CompanyName, TextFormat.Bold);
                paragraph.AddLineBreak();
            }
            if (!string.IsNullOrWhiteSpace(this._LPSTest.Laboratory.Address1st))
            {
                paragraph.AddText(this._LPSTest.Laboratory.Address1st);
                paragraph.AddLineBreak();
            }
            if (!string.IsNullOrWhiteSpace(this._LPSTest.Laboratory.Address2nd))
            {
                paragraph.AddText(this._LPSTest.Laboratory.Address2nd);
                paragraph.AddLineBreak();
            }
            if (!string.IsNullOrWhiteSpace(this._LPSTest.Laboratory.Address3rd))
            {
                paragraph.AddText(this._LPSTest.Laboratory.Address3rd);
                paragraph.AddLineBreak();
            }
            if (!string.IsNullOrWhiteSpace(this._LPSTest.Laboratory.Address4th))
            {
                paragraph.AddText(this._LPSTest.Laboratory.Address4th);
                paragraph.AddLineBreak();
            }
            if (!string.IsNullOrWhiteSpace(this._LPSTest.Laboratory.City))
            {
                paragraph.AddText(this._LPSTest.Laboratory.City);
                paragraph.AddLineBreak();
            }
            // State and post code share one line. String concatenation treats null as empty, so
            // when both are missing the result is a single space, which IsNullOrWhiteSpace
            // rejects. When only one is present, the line keeps a leading or trailing space; for
            // example, null and 12345 give " 12345".
            string stateAndPostCode = this._LPSTest.Laboratory.StateOrRegion;
            stateAndPostCode = stateAndPostCode + " " + this._LPSTest.Laboratory.PostCode;
            if (!string.IsNullOrWhiteSpace(stateAndPostCode))
            {
                paragraph.AddText(stateAndPostCode);
                paragraph.AddLineBreak();
            }
            if (!string.IsNullOrWhiteSpace(this._LPSTest.Laboratory.Country))
            {
                paragraph.AddText(this._LPSTest.Laboratory.Country);
                paragraph.AddLineBreak();
            }
            if (!string.IsNullOrWhiteSpace(this._LPSTest.Laboratory.Telephone))
            {
                // These contact lines are formatted with the Normal style, so they use its 8-point
                // size rather than the Header style's 10 points.
                paragraph.AddFormattedText("Tel: ", "Normal");
                paragraph.AddFormattedText(this._LPSTest.Laboratory.Telephone, "Normal");
                paragraph.AddLineBreak();
            }
            if (!string.IsNullOrWhiteSpace(this._LPSTest.Laboratory.Fax))
            {
                paragraph.AddFormattedText("Fax: ", "Normal");
                paragraph.AddFormattedText(this._LPSTest.Laboratory.Fax, "Normal");
                paragraph.AddLineBreak();
            }
            if (!string.IsNullOrWhiteSpace(this._LPSTest.Laboratory.Website))
            {
                paragraph.AddFormattedText("Web: ", "Normal");
                paragraph.AddFormattedText(this._LPSTest.Laboratory.Website, "Normal");
                paragraph.AddLineBreak();
            }
            return paragraph;
        }

        /// <summary>
        /// Builds a one-line header. The laboratory company name, or the program name and version
        /// when there is no laboratory, sits at the left. A tab then jumps to the Header style's
        /// right-aligned 16cm stop, so the date and time end at the right margin. The date shown is
        /// when the test ran, not the issue date.
        /// </summary>
        public MigraDoc.DocumentObjectModel.Paragraph CreateSimpleHeader()
        {
            MigraDoc.DocumentObjectModel.Paragraph paragraph = new MigraDoc.DocumentObjectModel.Paragraph();
            paragraph.Style = "Header";
            if (this._LPSTest.Laboratory != null)
            {
                paragraph.AddText(this._LPSTest.Laboratory.CompanyName);
            }
            else
            {
                paragraph.AddText((Resources.ProgPublisher + " " + Resources.ProgName + "  ver. " + this._LPSTest.TestSoftwareVer));
            }
            paragraph.AddTab();
            paragraph.AddText(this._LPSTest.TestDateTime.ToString("yyyy-MMM-dd hh:mm:ss"));
            paragraph.AddLineBreak();
            return paragraph;
        }

        /// <summary>
        /// Builds the footer line, with the report number at the left and the page count at the
        /// right through the 16cm right tab stop. The Footer style's top border forms the rule
        /// above it. The page and page-count fields are filled in during rendering, so the numbers
        /// match however many pages the content takes.
        /// </summary>
        public MigraDoc.DocumentObjectModel.Paragraph CreateFooter()
        {
            MigraDoc.DocumentObjectModel.Paragraph paragraph = new MigraDoc.DocumentObjectModel.Paragraph();
            paragraph.Style = "Footer";
            paragraph.AddText(("Report No " + this.FullReportNumber));
            paragraph.AddTab();
            paragraph.AddText("Page ");
            paragraph.AddPageField();
            paragraph.AddText(" of ");
            paragraph.AddNumPagesField();
            paragraph.AddLineBreak();
            return paragraph;
        }

        /// <summary>
        /// Fills the summary in this order: a centred title with the report number, a blue
        /// subtitle, and a two-column table of six info boxes. Next come a fixed statement
        /// paragraph and a footnote for the starred Uncertainty line. Last is a second two-column
        /// table with the notes and the officer's signature block.
        /// </summary>
        public void AddSummaryTo(Section section)
        {
            MigraDoc.DocumentObjectModel.Paragraph paragraph = new MigraDoc.DocumentObjectModel.Paragraph();
            paragraph.Style = "Title";
            paragraph.AddText(("Test Report No " + this.FullReportNumber));
            section.Add(paragraph);
            section.Add(this.CreateSubTitle("Standby Power Measurement"));
            Table target = section.AddTable();
            target.LeftPadding = 0.0;
            target.RightPadding = 0.0;
            target.TopPadding = 0.0;
            target.BottomPadding = 0.0;
            // 78 + 4 + 78 = 160mm, the full text width. Column 1 is an empty gutter between the
            // left and right boxes, and each box is a title paragraph followed by its body
            // paragraph in the same cell.
            target.AddColumn("78mm");
            target.AddColumn("4mm");
            target.AddColumn("78mm");
            Row row = target.AddRow();
            // The rows pair Customer with Issuer, Unit Under Test with Reference Instrument, and
            // Test Conditions with Test Summary. A row is as tall as its taller cell, so a long
            // address on one side leaves empty space on the other.
            row.Cells[0].Add(this.CreateInfoTitle("Customer"));
            row.Cells[0].Add(this.CreateCustomerInfo());
            row.Cells[2].Add(this.CreateInfoTitle("Issuer"));
            row.Cells[2].Add(this.CreateLabInfo());
            row = target.AddRow();
            row.Cells[0].Add(this.CreateInfoTitle("Unit Under Test"));
            row.Cells[0].Add(this.CreateProductInfo());
            row.Cells[2].Add(this.CreateInfoTitle("Reference Instrument"));
            row.Cells[2].Add(this.CreateReferenceInfo());
            row = target.AddRow();
            row.Cells[0].Add(this.CreateInfoTitle("Test Conditions"));
            row.Cells[0].Add(this.CreateTestConditionsInfo());
            row.Cells[2].Add(this.CreateInfoTitle("Test Summary"));
            row.Cells[2].Add(this.CreateTestSummaryInfo());
            // The statement goes straight into the section after the table, justified and with a
            // first-line indent. Its text is fixed and does not depend on the test.
            MigraDoc.DocumentObjectModel.Paragraph statement = section.AddParagraph();
            statement.Format.Alignment = ParagraphAlignment.Justify;
            statement.Format.FirstLineIndent = "0.5in";
            statement.Format.Font.Size = "10pt";
            statement.Format.SpaceBefore = "10pt";
            statement.AddText("Power measurements were carried out in accordance with the requirements of IEC 62301 Ed. 2 ");
            statement.AddFormattedText("“Measurement of standby power”", TextFormat.Italic);
            statement.AddText(" and EN 50564:2011 ");
            statement.AddFormattedText("“Electrical and electronic household and office ", TextFormat.Italic);
            statement.AddFormattedText("equipment - Measurement of low power consumption”", TextFormat.Italic);
            statement.AddText(" in the laboratory environment, using equipment traceable to national or international standards.");
            statement.AddText(" All testing was performed under computer control.");
            statement.AddLineBreak();
            // This footnote explains the asterisk on the Uncertainty line written by
            // CreateTestSummaryInfo. The leading non-breaking spaces indent the second sentence
            // under the first.
            MigraDoc.DocumentObjectModel.Paragraph footnote = section.AddParagraph();
            footnote.Format.Font.Size = "6pt";
            footnote.Format.SpaceAfter = "8pt";
            footnote.AddText("* Uncertainty quoted is an avearge of power measurement uncertainties from the last 2/3 of the test which are due only to the accuracy of the reference instrument used. ");
            footnote.AddLineBreak();
            footnote.AddText("\u00A0\u00A0\u00A0If Uncertainty is marked as FAIL it means that at least one power measurement uncertainty in the last 2/3 of the test exceeded the limit prescribed in the standard.");
            // Uses the same column layout as the info table, so the notes box lines up under the
            // left column and the officer box under the right.
            Table notesTable = section.AddTable();
            notesTable.LeftPadding = 0.0;
            notesTable.RightPadding = 0.0;
            notesTable.TopPadding = 0.0;
            notesTable.BottomPadding = 0.0;
            notesTable.AddColumn("78mm");
            notesTable.AddColumn("4mm");
            notesTable.AddColumn("78mm");
            row = notesTable.AddRow();
            row.Cells[0].Add(this.CreateInfoTitle("Test Notes"));
            row.Cells[0].Add(this.CreateTestNotes());
            row.Cells[2].Add(this.CreateInfoTitle("Test Officer"));
            row.Cells[2].Add(this.CreateTestOfficerInfo());
        }

        /// <summary>
        /// Builds the results grid: one header row and ten quantity rows. Each row shows average,
        /// minimum and maximum from the test results, the limits where the test defines them, and a
        /// Pass or FAIL status; quantities without a limit show n/a. The three footnote lines
        /// explain the starred Uncertainty Ratio row.
        /// </summary>
        public void AddResultsTo(Section section)
        {
            section.Add(this.CreateSubTitle("Results"));
            // Borders.Width draws every cell border at 0.5pt. With cell padding at zero, the 5pt
            // left and right indents keep text off the borders, and the 2pt spacing above and
            // below gives each row some height.
            MigraDoc.DocumentObjectModel.Tables.Table table = section.AddTable();
            table.Borders.Width = "0.5pt";
            table.LeftPadding = 0.0;
            table.RightPadding = 0.0;
            table.TopPadding = 0.0;
            table.BottomPadding = 0.0;
            table.Format.LeftIndent = "5pt";
            table.Format.RightIndent = "5pt";
            table.Format.SpaceBefore = "2pt";
            table.Format.SpaceAfter = "2pt";
            // A 40mm label column plus six 20mm value columns makes 160mm, the text width. The
            // labels are italic and right-aligned, so they sit against the values.
            MigraDoc.DocumentObjectModel.Tables.Column column = table.AddColumn("40mm");
            column.Format.Font.Italic = true;
            column.Format.Alignment = ParagraphAlignment.Right;
            table.AddColumn("20mm");
            table.AddColumn("20mm");
            table.AddColumn("20mm");
            table.AddColumn("20mm");
            table.AddColumn("20mm");
            MigraDoc.DocumentObjectModel.Tables.Column statusColumn = table.AddColumn("20mm");
            // The status column is centred. The other value columns keep the default left
            // alignment, and each n/a cell sets centre alignment on its own paragraph.
            statusColumn.Format.Alignment = ParagraphAlignment.Center;
            MigraDoc.DocumentObjectModel.Tables.Row row = table.AddRow();
            row.Format.Font.Italic = true;
            row.Format.Alignment = ParagraphAlignment.Center;
            // The top-left corner cell loses its top and left borders, so the grid looks open
            // above the label column. It carries a 6pt note instead of a label.
            row.Cells[0].Borders.Top.Visible = false;
            row.Cells[0].Borders.Left.Visible = false;
            MigraDoc.DocumentObjectModel.Paragraph paragraph = row.Cells[0].AddParagraph("All values in this table refer to results from the last 2/3 of the test");
            paragraph.Format.Font.Size = "6pt";
            row.Cells[1].AddParagraph("Average");
            row.Cells[2].AddParagraph("Minimum");
            row.Cells[3].AddParagraph("Maximum");
            row.Cells[4].AddParagraph("Min.Limit");
            row.Cells[5].AddParagraph("Max.Limit");
            row.Cells[6].AddParagraph("Status");
            row = table.AddRow();
            // Only the power row is bold.
            row.Format.Font.Bold = true;
            row.Cells[0].AddParagraph("Power");
            // Convert gets the unit as its parameter. Dimensionless values such as the power
            // factor and the crest factors pass null instead.
            row.Cells[1].AddParagraph(this.Convert(this._LPSTest.TestResults.WattsAverage, "W"));
            row.Cells[2].AddParagraph(this.Convert(this._LPSTest.TestResults.WattsMin, "W"));
            row.Cells[3].AddParagraph(this.Convert(this._LPSTest.TestResults.WattsMax, "W"));
            row.Cells[4].AddParagraph("n/a").Format.Alignment = ParagraphAlignment.Center;
            row.Cells[5].AddParagraph(this.Convert(this._LPSTest.PowerLimit, "W"));
            // Each status reads a separate pass flag on the test object. This table does not
            // compare the values with the limits itself.
            row.Cells[6].AddParagraph(this._LPSTest.PowerOK ? "Pass" : "FAIL");
            row = table.AddRow();
            row.Cells[0].AddParagraph("Voltage");
            row.Cells[1].AddParagraph(this.Convert(this._LPSTest.TestResults.VoltsAverage, "V"));
            row.Cells[2].AddParagraph(this.Convert(this._LPSTest.TestResults.VoltsMin, "V"));
            row.Cells[3].AddParagraph(this.Convert(this._LPSTest.TestResults.VoltsMax, "V"));
            row.Cells[4].AddParagraph(this.Convert(this._LPSTest.MinVoltageLimit, "V"));
            row.Cells[5].AddParagraph(this.Convert(this._LPSTest.MaxVoltageLimit, "V"));
            row.Cells[6].AddParagraph(this._LPSTest.VoltsOK ? "Pass" : "FAIL");
            row = table.AddRow();
            row.Cells[0].AddParagraph("Current");
            row.Cells[1].AddParagraph(this.Convert(this._LPSTest.TestResults.AmpsAverage, "A"));
            row.Cells[2].AddParagraph(this.Convert(this._LPSTest.TestResults.AmpsMin, "A"));
            row.Cells[3].AddParagraph(this.Convert(this._LPSTest.TestResults.AmpsMax, "A"));
            row.Cells[4].AddParagraph("n/a").Format.Alignment = ParagraphAlignment.Center;
            row.Cells[5].AddParagraph("n/a").Format.Alignment = ParagraphAlignment.Center;
            row.Cells[6].AddParagraph("n/a").Format.Alignment = ParagraphAlignment.Center;
            row = table.AddRow();
            row.Cells[0].AddParagraph("Frequency");
            row.Cells[1].AddParagraph(this.Convert(this._LPSTest.TestResults.FreqAverage, "Hz"));
            row.Cells[2].AddParagraph(this.Convert(this._LPSTest.TestResults.FreqMin, "Hz"));
            row.Cells[3].AddParagraph(this.Convert(this._LPSTest.TestResults.FreqMax, "Hz"));
            row.Cells[4].AddParagraph(this.Convert(this._LPSTest.MinFreqLimit, "Hz"));
            row.Cells[5].AddParagraph(this.Convert(this._LPSTest.MaxFreqLimit, "Hz"));
            row.Cells[6].AddParagraph(this._LPSTest.FreqOK ? "Pass" : "FAIL");
            row = table.AddRow();
            row.Cells[0].AddParagraph("Power Factor");
            row.Cells[1].AddParagraph(this.Convert(this._LPSTest.TestResults.PFAverage, null));
            row.Cells[2].AddParagraph(this.Convert(this._LPSTest.TestResults.PFMin, null));
            row.Cells[3].AddParagraph(this.Convert(this._LPSTest.TestResults.PFMax, null));
            row.Cells[4].AddParagraph("n/a").Format.Alignment = ParagraphAlignment.Center;
            row.Cells[5].AddParagraph("n/a").Format.Alignment = ParagraphAlignment.Center;
            row.Cells[6].AddParagraph("n/a").Format.Alignment = ParagraphAlignment.Center;
            row = table.AddRow();
            row.Cells[0].AddParagraph("Voltage Crest Factor");
            row.Cells[1].AddParagraph(this.Convert(this._LPSTest.TestResults.VcfAverage, null));
            row.Cells[2].AddParagraph(this.Convert(this._LPSTest.TestResults.VcfMin, null));
            row.Cells[3].AddParagraph(this.Convert(this._LPSTest.TestResults.VcfMax, null));
            row.Cells[4].AddParagraph(this.Convert(this._LPSTest.MinimumCrestFactor, null));
            row.Cells[5].AddParagraph(this.Convert(this._LPSTest.MaximumCrestFactor, null));
            row.Cells[6].AddParagraph(this._LPSTest.VcfOK ? "Pass" : "FAIL");
            row = table.AddRow();
            row.Cells[0].AddParagraph("Current Crest Factor");
            row.Cells[1].AddParagraph(this.Convert(this._LPSTest.TestResults.AcfAverage, null));
            row.Cells[2].AddParagraph(this.Convert(this._LPSTest.TestResults.AcfMin, null));
            row.Cells[3].AddParagraph(this.Convert(this._LPSTest.TestResults.AcfMax, null));
            row.Cells[4].AddParagraph("n/a").Format.Alignment = ParagraphAlignment.Center;
            row.Cells[5].AddParagraph("n/a").Format.Alignment = ParagraphAlignment.Center;
            row.Cells[6].AddParagraph("n/a").Format.Alignment = ParagraphAlignment.Center;
            row = table.AddRow();
            row.Cells[0].AddParagraph("Voltage THC");
            row.Cells[1].AddParagraph(this.Convert(this._LPSTest.TestResults.VthcAverage, "%"));
            row.Cells[2].AddParagraph(this.Convert(this._LPSTest.TestResults.VthcMin, "%"));
            row.Cells[3].AddParagraph(this.Convert(this._LPSTest.TestResults.VthcMax, "%"));
            row.Cells[4].AddParagraph("n/a").Format.Alignment = ParagraphAlignment.Center;
            row.Cells[5].AddParagraph(this.Convert(this._LPSTest.MaximumDistortion, "%"));
            row.Cells[6].AddParagraph(this._LPSTest.VthcOK ? "Pass" : "FAIL");
            row = table.AddRow();
            row.Cells[0].AddParagraph("Uncertainty Ratio*");
            row.Cells[1].AddParagraph(this.Convert(this._LPSTest.TestResults.TURAverage, null));
            row.Cells[2].AddParagraph(this.Convert(this._LPSTest.TestResults.TURMin, null));
            row.Cells[3].AddParagraph(this.Convert(this._LPSTest.TestResults.TURMax, null));
            // The Uncertainty Ratio has a fixed minimum limit of 1.0 and no maximum. Its status
            // comes from UncertOK, the same flag that adds FAIL to the summary's uncertainty line.
            row.Cells[4].AddParagraph(this.Convert(1.0, null));
            row.Cells[5].AddParagraph("n/a").Format.Alignment = ParagraphAlignment.Center;
            row.Cells[6].AddParagraph(this._LPSTest.UncertOK ? "Pass" : "FAIL");
            row = table.AddRow();
            row.Cells[0].AddParagraph("Result Interval");
            row.Cells[1].AddParagraph("n/a").Format.Alignment = ParagraphAlignment.Center;
            row.Cells[2].AddParagraph("n/a").Format.Alignment = ParagraphAlignment.Center;
            // Only the largest interval between results is shown. The custom TimeSpan format
            // s\.ffff prints the seconds component and four fractional digits, so 1.25 seconds
            // appears as 1.2500 s, in the same form as the fixed 1.0000 s limit text.
            row.Cells[3].AddParagraph(this._LPSTest.TestResults.IntervalMax.ToString("s\\.ffff") + " s");
            row.Cells[4].AddParagraph("n/a").Format.Alignment = ParagraphAlignment.Center;
            row.Cells[5].AddParagraph("1.0000 s");
            // This flag is read the other way round from the others: IntervalsBad true means FAIL.
            row.Cells[6].AddParagraph(this._LPSTest.IntervalsBad ? "FAIL" : "Pass");
            MigraDoc.DocumentObjectModel.Paragraph footnote = section.AddParagraph();
            footnote.Format.Font.Size = "6pt";
            footnote.Format.SpaceAfter = "8pt";
            footnote.AddText("* Uncertainty Ratio is the ratio of 'Ulim/Ures', where 'Ures' is the uncertainty of each power measurement, due only to the accuracy of the reference instrument used.");
            footnote.AddLineBreak();
            footnote.AddText("\u00A0\u00A0\u00A0'Ulim' is the absolute allowed uncertainty, calculated for each power measurement in accordance with IEC63201 Ed.2 / EN 50564:2011 standards.");
            footnote.AddLineBreak();
            footnote.AddText("\u00A0\u00A0\u00A0If Uncertainty Ratio is marked as FAIL it means that at least one power measurement uncertainty in the last 2/3 of the test exceeded the limit prescribed in the standard.");
        }

        /// <summary>
        /// Plots one line of watts per reading, in the order of the reading collection. Every
        /// reading gets a point, but only a few get an x-axis label: the first (as 0), the points
        /// near one and two thirds when there are more than 30 readings, and the last. The rest get
        /// blank labels so the axis stays readable.
        /// </summary>
        public void AddPowerGraphsTo(Section section)
        {
            section.Add(this.CreateSubTitle("Power Graphs"));
            Chart target = new Chart();
            target.Left = 0;
            // A width of 15.5cm fits inside the 16cm text width.
            target.Width = Unit.FromCentimeter(15.5);
            target.Height = Unit.FromCentimeter(10.0);
            target.PlotArea.LineFormat.Color = Colors.DarkGray;
            target.PlotArea.LineFormat.Width = "0.5pt";
            XSeries series = target.XValues.AddXSeries();
            target.XAxis.LineFormat.Width = "1pt";
            target.XAxis.Title.Caption = "[time]";
            target.XAxis.MajorTickMark = TickMarkType.None;
            Series powerSeries = target.SeriesCollection.AddSeries();
            powerSeries.ChartType = ChartType.Line;
            powerSeries.MarkerStyle = MarkerStyle.None;
            powerSeries.LineFormat.Width = "1pt";
            powerSeries.LineFormat.Color = Colors.Blue;
            target.YAxis.LineFormat.Width = "1pt";
            target.YAxis.Title.Caption = "[W]";
            // G5 prints the y-axis tick labels with up to five significant digits.
            target.YAxis.TickLabels.Format = "G5";
            target.YAxis.MajorTickMark = TickMarkType.Outside;
            target.YAxis.MinorTickMark = TickMarkType.Outside;
            target.YAxis.HasMajorGridlines = true;
            target.YAxis.MajorGridlines.LineFormat.Color = Colors.DarkGray;
            // Two or more readings are needed to draw a line. With zero or one reading, the else
            // branch plots two zero points, so the chart shows a flat line at zero instead of the
            // reading.
            if (this._LPSTest.LPSReadings.Collection.Count > 1)
            {
                int firstThirdIndex = -1;
                int secondThirdIndex = -1;
                // Below 31 readings, both third markers stay at -1, which pointIndex (starting at
                // 1) never equals, so only the first and last points are labelled. For 100
                // readings, 100 × 0.333 = 33.3 and 100 × 0.666 = 66.6 truncate to 33 and 66, so
                // labels go on points 1, 33, 66 and 100.
                if (this._LPSTest.LPSReadings.Collection.Count > 30)
                {
                    firstThirdIndex = (int) (this._LPSTest.LPSReadings.Collection.Count * 0.333);
                    secondThirdIndex = (int) (this._LPSTest.LPSReadings.Collection.Count * 0.666);
                }
                // pointIndex is 1-based so that it can be compared with the collection count to
                // find the last point. The x series and the power series must stay the same
                // length, so every branch adds one value to each.
                int pointIndex = 1;
                foreach (PowerStudio.Test.LPSTimeSpanPoint point in this._LPSTest.LPSReadings.Collection)
                {
                    if (pointIndex == 1)
                    {
                        powerSeries.Add(point.Watts);
                        // The first point is labelled 0 rather than with its own time.
                        series.Add("0");
                    }
                    else if (((pointIndex == this._LPSTest.LPSReadings.Collection.Count) || (pointIndex == firstThirdIndex)) || (pointIndex == secondThirdIndex))
                    {
                        powerSeries.Add(point.Watts);
                        // The other marked points are labelled with the reading's time, formatted
                        // as hours, minutes and seconds.
                        series.Add(point.Time.ToString("hh\\:mm\\:ss"));
                    }
                    else
                    {
                        powerSeries.Add(point.Watts);
                        series.AddBlank();
                    }
                    pointIndex++;
                }
            }
            else
            {
                powerSeries.Add(0.0);
                series.AddBlank();
                powerSeries.Add(0.0);
                series.AddBlank();
            }
            section.Add(target);
        }

        /// <summary>
        /// Builds a heading in the Subtitle style, which inherits centred 12pt text from Title but
        /// is blue and not bold. KeepWithNext keeps the heading on the same page as the table or
        /// chart that follows.
        /// </summary>
        public MigraDoc.DocumentObjectModel.Paragraph CreateSubTitle(string title)
        {
            MigraDoc.DocumentObjectModel.Paragraph paragraph = new MigraDoc.DocumentObjectModel.Paragraph();
            paragraph.Style = "Subtitle";
            paragraph.AddText(title);
            paragraph.Format.KeepWithNext = true;
            paragraph.AddLineBreak();
            return paragraph;
        }

        /// <summary>
        /// Builds a box heading in the InfoHeader style: white bold text on black shading. The two
        /// tabs pass the 25mm right-aligned stop and land on the 28mm left stop, so the title
        /// starts where the box values start.
        /// </summary>
        public MigraDoc.DocumentObjectModel.Paragraph CreateInfoTitle(string title)
        {
            MigraDoc.DocumentObjectModel.Paragraph paragraph = new MigraDoc.DocumentObjectModel.Paragraph();
            paragraph.Style = "InfoHeader";
            paragraph.AddTab();
            paragraph.AddTab();
            paragraph.AddText(title);
            paragraph.AddLineBreak();
            return paragraph;
        }

        /// <summary>
        /// Builds the customer box body. Each line is a tab, a label ending at the 25mm right stop,
        /// a tab, then the value from 28mm. The Name and Address lines always appear, even when
        /// blank. The further address parts, city, state with post code and country get their own
        /// lines, indented by two tabs to the value column, only when they are not blank. Without a
        /// customer, the box shows just &lt;not selected&gt;.
        /// </summary>
        public MigraDoc.DocumentObjectModel.Paragraph CreateCustomerInfo()
        {
            MigraDoc.DocumentObjectModel.Paragraph paragraph = new MigraDoc.DocumentObjectModel.Paragraph();
            paragraph.Style = "InfoBody";
            if (this._LPSTest.Customer == null)
            {
                paragraph.AddText("<not selected>");
                return paragraph;
            }
            paragraph.AddTab();
            paragraph.AddText("Name:");
            paragraph.AddTab();
            if (!string.IsNullOrWhiteSpace(this._LPSTest.Customer.CompanyName))
            {
                paragraph.AddFormattedText(this._LPSTest.Customer.CompanyName, TextFormat.Bold);
            }
            paragraph.AddLineBreak();
            paragraph.AddTab();
            paragraph.AddText("Address:");
            paragraph.AddTab();
            if (!string.IsNullOrWhiteSpace(this._LPSTest.Customer.Address1st))
            {
                paragraph.AddText(this._LPSTest.Customer.Address1st);
            }
            paragraph.AddLineBreak();
            if (!string.IsNullOrWhiteSpace(this._LPSTest.Customer.Address2nd))
            {
                paragraph.AddTab();
                paragraph.AddTab();
                paragraph.AddText(this._LPSTest.Customer.Address2nd);
                paragraph.AddLineBreak();
            }
            if (!string.IsNullOrWhiteSpace(this._LPSTest.Customer.Address3rd))
            {
                paragraph.AddTab();
                paragraph.AddTab();
                paragraph.AddText(this._LPSTest.Customer.Address3rd);
                paragraph.AddLineBreak();
            }
            if (!string.IsNullOrWhiteSpace(this._LPSTest.Customer.Address4th))
            {
                paragraph.AddTab();
                paragraph.AddTab();
                paragraph.AddText(this._LPSTest.Customer.Address4th);
                paragraph.AddLineBreak();
            }
            if (!string.IsNullOrWhiteSpace(this._LPSTest.Customer.City))
            {
                paragraph.AddTab();
                paragraph.AddTab();
                paragraph.AddText(this._LPSTest.Customer.City);
                paragraph.AddLineBreak();
            }
            // As in CreateFullHeader, a missing state and post code give a single space, which is
            // skipped. If only one half is missing, the line keeps a leading or trailing space.
            string stateAndPostCode = this._LPSTest.Customer.StateOrRegion;
            stateAndPostCode = stateAndPostCode + " " + this._LPSTest.Customer.PostCode;
            if (!string.IsNullOrWhiteSpace(stateAndPostCode))
            {
                paragraph.AddTab();
                paragraph.AddTab();
                paragraph.AddText(stateAndPostCode);
                paragraph.AddLineBreak();
            }
            if (!string.IsNullOrWhiteSpace(this._LPSTest.Customer.Country))
            {
                paragraph.AddTab();
                paragraph.AddTab();
                paragraph.AddText(this._LPSTest.Customer.Country);
                paragraph.AddLineBreak();
            }
            return paragraph;
        }


        /// <summary>
        /// Builds the Issuer box with the same layout and blank-skipping as the customer box, read
        /// from the laboratory record, plus a bold date of issue. That date is the one captured in
        /// the constructor. Without a laboratory the box shows only &lt;not selected&gt;, and then
        /// no date of issue appears either.
        /// </summary>
        public MigraDoc.DocumentObjectModel.Paragraph CreateLabInfo()
        {
            MigraDoc.DocumentObjectModel.Paragraph paragraph = new MigraDoc.DocumentObjectModel.Paragraph();
            paragraph.Style = "InfoBody";
            if (this._LPSTest.Laboratory == null)
            {
                paragraph.AddText("<not selected>");
                return paragraph;
            }
            paragraph.AddTab();
            paragraph.AddText("Name:");
            paragraph.AddTab();
            if (!string.IsNullOrWhiteSpace(this._LPSTest.Laboratory.CompanyName))
            {
                paragraph.AddFormattedText(this._LPSTest.Laboratory.CompanyName, TextFormat.Bold);
            }
            paragraph.AddLineBreak();
            paragraph.AddTab();
            paragraph.AddText("Address:");
            paragraph.AddTab();
            if (!string.IsNullOrWhiteSpace(this._LPSTest.Laboratory.Address1st))
            {
                paragraph.AddText(this._LPSTest.Laboratory.Address1st);
            }
            paragraph.AddLineBreak();
            if (!string.IsNullOrWhiteSpace(this._LPSTest.Laboratory.Address2nd))
            {
                paragraph.AddTab();
                paragraph.AddTab();
                paragraph.AddText(this._LPSTest.Laboratory.Address2nd);
                paragraph.AddLineBreak();
            }
            if (!string.IsNullOrWhiteSpace(this._LPSTest.Laboratory.Address3rd))
            {
                paragraph.AddTab();
                paragraph.AddTab();
                paragraph.AddText(this._LPSTest.Laboratory.Address3rd);
                paragraph.AddLineBreak();
            }
            if (!string.IsNullOrWhiteSpace(this._LPSTest.Laboratory.Address4th))
            {
                paragraph.AddTab();
                paragraph.AddTab();
                paragraph.AddText(this._LPSTest.Laboratory.Address4th);
                paragraph.AddLineBreak();
            }
            if (!string.IsNullOrWhiteSpace(this._LPSTest.Laboratory.City))
            {
                paragraph.AddTab();
                paragraph.AddTab();
                paragraph.AddText(this._LPSTest.Laboratory.City);
                paragraph.AddLineBreak();
            }
            string stateAndPostCode = this._LPSTest.Laboratory.StateOrRegion;
            stateAndPostCode = stateAndPostCode + " " + this._LPSTest.Laboratory.PostCode;
            if (!string.IsNullOrWhiteSpace(stateAndPostCode))
            {
                paragraph.AddTab();
                paragraph.AddTab();
                paragraph.AddText(stateAndPostCode);
                paragraph.AddLineBreak();
            }
            if (!string.IsNullOrWhiteSpace(this._LPSTest.Laboratory.Country))
            {
                paragraph.AddTab();
                paragraph.AddTab();
                paragraph.AddText(this._LPSTest.Laboratory.Country);
                paragraph.AddLineBreak();
            }
            // The issue date line is added after all the address lines, so it always closes the
            // box.
            paragraph.AddTab();
            paragraph.AddText("Date of issue:");
            paragraph.AddTab();
            paragraph.AddFormattedText(this.DateOfIssue, TextFormat.Bold);
            paragraph.AddLineBreak();
            return paragraph;
        }


        /// <summary>
        /// Builds the Unit Under Test box. Unlike the address boxes, every label line is written
        /// whether or not its value is blank, so the box always has eight lines: manufacturer,
        /// description, model, serial number, rated voltage, rated frequency, documentation
        /// reference and configuration. The manufacturer's company name and the configuration are
        /// bold.
        /// </summary>
        public MigraDoc.DocumentObjectModel.Paragraph CreateProductInfo()
        {
            MigraDoc.DocumentObjectModel.Paragraph paragraph = new MigraDoc.DocumentObjectModel.Paragraph();
            paragraph.Style = "InfoBody";
            if (this._LPSTest.Product == null)
            {
                paragraph.AddText("<not selected>");
                return paragraph;
            }
            paragraph.AddTab();
            paragraph.AddText("Manufacturer:");
            paragraph.AddTab();
            paragraph.AddFormattedText(this._LPSTest.Product.Manufacturer.CompanyName, TextFormat.Bold);
            paragraph.AddLineBreak();
            paragraph.AddTab();
            paragraph.AddText("Description:");
            paragraph.AddTab();
            paragraph.AddText(this._LPSTest.Product.Description);
            paragraph.AddLineBreak();
            paragraph.AddTab();
            paragraph.AddText("Model:");
            paragraph.AddTab();
            paragraph.AddText(this._LPSTest.Product.Model);
            paragraph.AddLineBreak();
            paragraph.AddTab();
            paragraph.AddText("Serial Number:");
            paragraph.AddTab();
            paragraph.AddText(this._LPSTest.Product.SerialNum);
            paragraph.AddLineBreak();
            paragraph.AddTab();
            paragraph.AddText("Rated Voltage:");
            paragraph.AddTab();
            paragraph.AddText(this._LPSTest.Product.RatedVoltage);
            paragraph.AddLineBreak();
            paragraph.AddTab();
            paragraph.AddText("Rated Frequency:");
            paragraph.AddTab();
            paragraph.AddText(this._LPSTest.Product.RatedFrequency);
            paragraph.AddLineBreak();
            paragraph.AddTab();
            paragraph.AddText("Documentation ref:");
            paragraph.AddTab();
            paragraph.AddText(this._LPSTest.Product.DocsReference);
            paragraph.AddLineBreak();
            paragraph.AddTab();
            paragraph.AddText("Configuration:");
            paragraph.AddTab();
            paragraph.AddFormattedText(this._LPSTest.Product.ConfigDescription, TextFormat.Bold);
            paragraph.AddLineBreak();
            return paragraph;
        }

        public MigraDoc.DocumentObjectModel.Paragraph CreateReferenceInfo()
        {
            MigraDoc.DocumentObjectModel.Paragraph paragraph = new MigraDoc.DocumentObjectModel.Paragraph();
            paragraph.Style = "InfoBody";
            if (this._LPSTest.Instrument == null)
            {
                paragraph.AddText("<none>");
                return paragraph;
            }
            paragraph.AddTab();
            paragraph.AddText("Manufacturer:");
            paragraph.AddTab();
            paragraph.AddFormattedText(Resources.ProgPublisherFull, TextFormat.Bold);
            paragraph.AddLineBreak();
            paragraph.AddTab();
            paragraph.AddText("Description:");
            paragraph.AddTab();
            paragraph.AddText("Power Analyzer");
            paragraph.AddLineBreak();
            paragraph.AddTab();
            paragraph.AddText("Model:");
            paragraph.AddTab();
            if (!string.IsNullOrWhiteSpace(this._LPSTest.Instrument.Identity.InstrumentName))
            {
                paragraph.AddText(this._LPSTest.Instrument.Identity.InstrumentName);
            }
            else
            {
                paragraph.AddText("<unknown>");
            }
            paragraph.AddLineBreak();
            paragraph.AddTab();
            paragraph.AddText("Serial Number:");
            paragraph.AddTab();
            if (!string.IsNullOrWhiteSpace(this._LPSTest.Instrument.Identity.SerialNum))
            {
                paragraph.AddText(this._LPSTest.Instrument.Identity.SerialNum);
            }
            else
            {
                paragraph.AddText("<unknown>");
            }
            paragraph.AddLineBreak();
            paragraph.AddTab();
            paragraph.AddText("Firmware Version:");
            paragraph.AddTab();
            if (!string.IsNullOrWhiteSpace(this._LPSTest.Instrument.Identity.FirmwareVer))
            {
                paragraph.AddText(this._LPSTest.Instrument.Identity.FirmwareVer);
            }
            else
            {
                paragraph.AddText("<unknown>");
            }
            paragraph.AddLineBreak();
            paragraph.AddTab();
            paragraph.AddText("Test Software:");
            paragraph.AddTab();
            paragraph.AddFormattedText((Resources.ProgName + " ver. " + this._LPSTest.TestSoftwareVer), TextFormat.Bold);
            paragraph.AddLineBreak();
            return paragraph;
        }

        /// <summary>
        /// Builds the Test Conditions box: the test start time in bold, then six conditions that
        /// the test object already holds as text. These are printed as they are, with no conversion
        /// and no blank check.
        /// </summary>
        public MigraDoc.DocumentObjectModel.Paragraph CreateTestConditionsInfo()
        {
            MigraDoc.DocumentObjectModel.Paragraph paragraph = new MigraDoc.DocumentObjectModel.Paragraph();
            paragraph.Style = "InfoBody";
            paragraph.AddTab();
            paragraph.AddText("Time of Test:");
            paragraph.AddTab();
            paragraph.AddFormattedText(this._LPSTest.TestDateTime.ToString("yyyy-MMM-dd hh:mm:ss"), TextFormat.Bold);
            paragraph.AddLineBreak();
            paragraph.AddTab();
            paragraph.AddText("Test Voltage:");
            paragraph.AddTab();
            paragraph.AddText(this._LPSTest.VoltageText);
            paragraph.AddLineBreak();
            paragraph.AddTab();
            paragraph.AddText("Test Frequency:");
            paragraph.AddTab();
            paragraph.AddText(this._LPSTest.FrequencyText);
            paragraph.AddLineBreak();
            paragraph.AddTab();
            paragraph.AddText("Voltage Distortion:");
            paragraph.AddTab();
            paragraph.AddText(this._LPSTest.DistortionText);
            paragraph.AddLineBreak();
            paragraph.AddTab();
            paragraph.AddText("Voltage Crest Factor:");
            paragraph.AddTab();
            paragraph.AddText(this._LPSTest.CrestFactorText);
            paragraph.AddLineBreak();
            paragraph.AddTab();
            paragraph.AddText("Temperature:");
            paragraph.AddTab();
            paragraph.AddText(this._LPSTest.TemperatureText);
            paragraph.AddLineBreak();
            paragraph.AddTab();
            paragraph.AddText("Humidity:");
            paragraph.AddTab();
            paragraph.AddText(this._LPSTest.HumidityText);
            paragraph.AddLineBreak();
            return paragraph;
        }

        /// <summary>
        /// Builds the Test Summary box: average power against the limit, power drift, uncertainty,
        /// test period, method and overall status. It reads pass flags from the test instead of
        /// comparing values, except for the test period, which it checks itself against the minimum
        /// and maximum test times.
        /// </summary>
        public MigraDoc.DocumentObjectModel.Paragraph CreateTestSummaryInfo()
        {
            MigraDoc.DocumentObjectModel.Paragraph paragraph = new MigraDoc.DocumentObjectModel.Paragraph();
            paragraph.Style = "InfoBody";
            paragraph.AddTab();
            paragraph.AddText("Average Power:");
            paragraph.AddTab();
            paragraph.AddFormattedText(this.Convert(this._LPSTest.TestResults.WattsAverage, "W"), TextFormat.Bold);
            paragraph.AddLineBreak();
            paragraph.AddTab();
            paragraph.AddText("Power Limit:");
            paragraph.AddTab();
            paragraph.AddText(this.Convert(this._LPSTest.PowerLimit, "W"));
            paragraph.AddLineBreak();
            paragraph.AddTab();
            paragraph.AddText("Power Stability:");
            paragraph.AddTab();
            double firstValue;
            double secondValue;
            double powerDrift;
            // ComputeStability fills three outputs for the watts parameter, and only the third,
            // the drift, is shown, with the W/h unit. The "not stable" mark comes from the test
            // frame's stability flag, not from the drift value computed here.
            this._LPSTest.ComputeStability(out firstValue, out secondValue, out powerDrift, ClsLPSTest.Parameter.Watts);
            string stabilityText = this.Convert(powerDrift, "W/h");
            if (this._LPSTest.TestFrame.lpsPowerStability.bNotStable)
            {
                stabilityText = stabilityText + " (not stable)";
            }
            paragraph.AddText(stabilityText);
            paragraph.AddLineBreak();
            paragraph.AddTab();
            paragraph.AddText("Uncertainty*:");
            paragraph.AddTab();
            // The starred label refers to the footnote added by AddSummaryTo. FAIL is appended
            // when UncertOK is false, matching the results table's Uncertainty Ratio status.
            paragraph.AddText(this.Convert(this._LPSTest.TestResults.WattsTotalUncertainty, "W"));
            if (!this._LPSTest.UncertOK)
            {
                paragraph.AddText(" (FAIL)");
            }
            paragraph.AddLineBreak();
            paragraph.AddTab();
            paragraph.AddText("Test Period:");
            paragraph.AddTab();
            // The elapsed time is compared in minutes with MinTestTime and MaxTestTime. For
            // example, 00:09:30 with a minimum of 10 gives 9.5 < 10, so the line reads 00:09:30 (
            // < 10 min.) FAIL. Because of the else-if, at most one of the two notes is added.
            string periodText = this._LPSTest.ElapsedTestTime.ToString("hh\\:mm\\:ss");
            if (this._LPSTest.ElapsedTestTime.TotalMinutes < this._LPSTest.MinTestTime)
            {
                periodText = periodText + " ( < " + this._LPSTest.MinTestTime.ToString() + " min.) FAIL";
            }
            else if (this._LPSTest.ElapsedTestTime.TotalMinutes > this._LPSTest.MaxTestTime)
            {
                periodText = periodText + " ( > " + this._LPSTest.MaxTestTime.ToString() + " min.) FAIL";
            }
            paragraph.AddText(periodText);
            paragraph.AddLineBreak();
            paragraph.AddTab();
            paragraph.AddText("Test Method:");
            paragraph.AddTab();
            paragraph.AddText(this._LPSTest.TestMethod);
            paragraph.AddLineBreak();
            paragraph.AddTab();
            paragraph.AddText("Test Status:");
            paragraph.AddTab();
            // The overall status is TestHasPassed as held by the test object. The period check
            // above does not feed into it here.
            paragraph.AddFormattedText(this._LPSTest.TestHasPassed ? "Pass" : "FAIL", TextFormat.Bold);
            paragraph.AddLineBreak();
            return paragraph;
        }


        /// <summary>
        /// Builds the notes text as entered on the test. It uses the Normal style, since no style
        /// is set.
        /// </summary>
        public MigraDoc.DocumentObjectModel.Paragraph CreateTestNotes()
        {
            MigraDoc.DocumentObjectModel.Paragraph paragraph = new MigraDoc.DocumentObjectModel.Paragraph();
            paragraph.AddText(this._LPSTest.TestNotes);
            paragraph.AddLineBreak();
            return paragraph;
        }

        /// <summary>
        /// Builds the officer box: the officer's name in bold, three empty lines that leave room
        /// for a handwritten signature, then a signature line drawn with underscores.
        /// </summary>
        public MigraDoc.DocumentObjectModel.Paragraph CreateTestOfficerInfo()
        {
            MigraDoc.DocumentObjectModel.Paragraph paragraph = new MigraDoc.DocumentObjectModel.Paragraph();
            paragraph.Style = "InfoBody";
            paragraph.AddTab();
            paragraph.AddText("Full Name:");
            paragraph.AddTab();
            paragraph.AddFormattedText(this._LPSTest.TestOfficer, TextFormat.Bold);
            paragraph.AddLineBreak();
            paragraph.AddLineBreak();
            paragraph.AddLineBreak();
            paragraph.AddLineBreak();
            paragraph.AddTab();
            paragraph.AddText("Signature:");
            paragraph.AddTab();
            paragraph.AddText("_________________________________");
            paragraph.AddLineBreak();
            return paragraph;
        }

        /// <summary>
        /// Sets up the styles that the builders use by name: Normal, Header and Footer are
        /// adjusted, and Title, Subtitle, InfoBody and InfoHeader are added. A derived style takes
        /// everything from its base unless it overrides it. So Subtitle inherits Title's centring,
        /// size and KeepWithNext, and InfoHeader inherits InfoBody's tab stops.
        /// </summary>
        public void DefineStyles(Document document)
        {
            MigraDoc.DocumentObjectModel.Style style = document.Styles["Normal"];
            // The font resolver is asked for Segoe UI with NullIfFontNotFound set, so a missing
            // font gives null instead of a substitute, and Arial is used in that case. The check
            // runs every time styles are defined.
            if (new PdfSharpCore.Utils.FontResolver { NullIfFontNotFound = true }.ResolveTypeface("Segoe UI", false, false) != null)
            {
                style.Font.Name = "Segoe UI";
            }
            else
            {
                style.Font.Name = "Arial";
            }
            style.Font.Size = 8;
            style = document.Styles["Header"];
            style.Font.Size = 10;
            // 16cm equals the 160mm text width, so a right-aligned tab puts the text after it
            // flush against the right margin. CreateSimpleHeader and CreateFooter rely on this
            // stop.
            style.ParagraphFormat.AddTabStop("16cm", TabAlignment.Right);
            style = document.Styles["Footer"];
            style.Font.Size = 10;
            // Only the top border is shown, which draws the rule above each footer.
            style.ParagraphFormat.Borders.Width = 0.1;
            style.ParagraphFormat.Borders.Visible = false;
            style.ParagraphFormat.Borders.Top.Visible = true;
            style.ParagraphFormat.AddTabStop("16cm", TabAlignment.Right);
            style = document.Styles.AddStyle("Title", "Normal");
            style.ParagraphFormat.KeepWithNext = true;
            style.Font.Size = 12;
            style.Font.Bold = true;
            style.ParagraphFormat.Alignment = ParagraphAlignment.Center;
            style = document.Styles.AddStyle("Subtitle", "Title");
            style.Font.Bold = false;
            style.Font.Color = Colors.Blue;
            style = document.Styles.AddStyle("InfoBody", "Normal");
            // The right stop at 25mm ends the labels and the left stop at 28mm starts the values,
            // leaving a 3mm gap. CreateInfoTitle and every box body rely on both stops.
            style.ParagraphFormat.AddTabStop("25mm", TabAlignment.Right);
            style.ParagraphFormat.AddTabStop("28mm", TabAlignment.Left);
            style = document.Styles.AddStyle("InfoHeader", "InfoBody");
            style.ParagraphFormat.SpaceBefore = "8pt";
            style.Font.Bold = true;
            // The shading fills the paragraph background with black behind the white text, so each
            // box title shows as a dark bar across its cell.
            style.ParagraphFormat.Font.Color = Colors.White;
            style.ParagraphFormat.Shading.Color = Colors.Black;
        }

        /// <summary>
        /// Formats a value through ClsResultConverter with the invariant culture and casts the
        /// result to string. The parameter carries the unit text, or null for plain numbers. The
        /// converter decides the rounding and which unit prefix is used.
        /// </summary>
        private string Convert(object value, object parameter = null)
        {
            return (string) this.ResultConverter.Convert(value, typeof(string), parameter, CultureInfo.InvariantCulture);
        }
    }
}
