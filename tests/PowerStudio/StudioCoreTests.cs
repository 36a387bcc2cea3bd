/*
 * Tests PowerStudio's non-UI cores with fixed inputs. They cover preset matching by category,
 * generic ID, model and channel count, and the worksheet formula parser over a small column of
 * readings. They also cover the unit catalogue, significant-figure formatting, standards data
 * copied from the assembly's embedded XML, detection of the virtual instruments, the recent-files
 * list and enum description text. Each test builds its own objects, and the Worksheet helper lays
 * out the parser's data. The culture test changes CurrentCulture and restores it in a finally
 * block.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using PowerLink;
using PowerStudio.Comms;
using PowerStudio.ProgramData;
using PowerStudio.Reports;
using PowerStudio.UserData;
using PowerStudio.Util;
using PowerStudio.Worksheet;
using Xunit;

namespace PowerStudio.Tests.Studio
{
    /// <summary>
    /// PowerStudio's jobs whose cores run without WPF, through the program's own classes.
    /// </summary>
    [Collection("ClsInstManager")]
    public class StudioCoreTests
    {
        [Fact]
        public void StartUpPresets_MatchTheInstrumentAndItsChannelCount()
        {
            var apps = new ClsMeasurementApps();
            // Init is called before any Match or indexer lookup; Match returns null when no preset
            // fits.
            apps.Init();

            // With 4 channels, ballast output matches the 2-channel preset, while PWM efficiency
            // with 3 channels matches the 3-channel one.
            Assert.Equal(MeasurementAppID.AppBallastOutput2Ch,
                apps.Match(MeasureAppCategoryID.CatBallast, MeasureAppGenericID.GenBallastOutput, InstrumentType.PA4000, 4).ID);
            Assert.Equal(MeasurementAppID.AppPWMDriveEfficiency3Ch,
                apps.Match(MeasureAppCategoryID.CatPWMDrive, MeasureAppGenericID.GenPWMDriveEfficiency, InstrumentType.PA4000, 3).ID);
            Assert.Equal(MeasurementAppID.AppBallastOutput1Ch,
                apps.Match(MeasureAppCategoryID.CatBallast, MeasureAppGenericID.GenBallastOutput, InstrumentType.PA1000, 1).ID);
            // Nothing fits a single channel that needs two, and the PA1000 has no PWM presets.
            Assert.Null(apps.Match(MeasureAppCategoryID.CatLED, MeasureAppGenericID.GenInverterEfficiency, InstrumentType.PA4000, 1));
            Assert.Null(apps.Match(MeasureAppCategoryID.CatPWMDrive, MeasureAppGenericID.GenPWMDriveOutput, InstrumentType.PA1000, 1));
            // The indexer takes an app ID and a model; the PA1000 default preset has Vrms on in
            // group 1.
            Assert.True(apps[MeasurementAppID.AppDefault, InstrumentType.PA1000].Groups.GetStdMeasurement(MeasurementType.Vrms, 1));
        }

        [Fact]
        public void SinglePhasePreset_PutsEachGroupOnItsOwnChannel()
        {
            var apps = new ClsMeasurementApps();
            apps.Init();
            // The PA4000 inverter-efficiency preset gives two single-phase groups, group 1 on
            // channel 1 and group 2 on channel 2.
            ClsGroupConfig groups = apps[MeasurementAppID.AppInverterEfficiency, InstrumentType.PA4000].Groups;

            Assert.Equal(Wiring._1P2W, groups.GetWiring(1));
            Assert.Equal(1, groups.GetFirstChanNumInGroup(1));
            Assert.Equal(Wiring._1P2W, groups.GetWiring(2));
            Assert.Equal(2, groups.GetFirstChanNumInGroup(2));
        }

        /// <summary>
        /// Builds calculation data with one VtTable row per reading and puts each reading in column
        /// 2 of RawDataArray, row for row. With 230, 0.5 and 100, A1 reads 230, A2 reads 0.5 and A3
        /// reads 100.
        /// </summary>
        private static ClsCalcData Worksheet(params double[] column1)
        {
            var data = new ClsCalcData();
            // Only the count of readings matters here: it adds one new row each.
            foreach (double reading in column1)
                data.VtTable.Rows.Add(data.VtTable.NewRow());
            data.RawDataArray = new double[column1.Length, ClsCalcData.ARRAYCOLCOUNT];
            for (int row = 0; row < column1.Length; row++)
                data.RawDataArray[row, 2] = column1[row];
            return data;
        }

        [Fact]
        public void Formula_WorksOutReadingsWithPrecedenceAndNegation()
        {
            ClsCalcData data = Worksheet(230.0, 0.5, 100.0);
            double value;

            // The arguments 0 and 3 show up below as the dictionary key (3, 0).
            Assert.Equal(CalcErrorEnum.NONE, data.ParseFormula(0, 3, "=A1*A2-(A3-10)/-3", out value));
            // Worked through: 230 × 0.5 = 115 and (100 − 10) / −3 = −30, so 115 − (−30) = 145.
            // Multiplication and division bind before subtraction, and the minus after / negates
            // the divisor.
            Assert.Equal(230.0 * 0.5 + 30.0, value, 9);
            // A formula that parses is stored in CalcFormulaDict under that key.
            Assert.True(data.CalcFormulaDict.ContainsKey(new Tuple<int, int>(3, 0)));
        }

        [Fact]
        public void Formula_ReportsItsError()
        {
            // A2 − 0.5 is zero because A2 holds 0.5. A4 lies past the three rows, AB1 has a second
            // letter, and "+-" leaves an operator with no operand.
            var cases = new[]
            {
                Tuple.Create("=A1/(A2-0.5)", CalcErrorEnum.DIVERROR),
                Tuple.Create("=(A1+2", CalcErrorEnum.EXTRAOPEN),
                Tuple.Create("=A1+2)", CalcErrorEnum.EXTRACLOSE),
                Tuple.Create("=A4*2", CalcErrorEnum.UNRECOGNISEDLOCATION),
                Tuple.Create("=AB1", CalcErrorEnum.UNRECOGNISEDCHAR),
                Tuple.Create("=A1+-", CalcErrorEnum.UNKOWN),
            };
            foreach (var c in cases)
            {
                // Each case gets fresh data rather than sharing one object.
                ClsCalcData data = Worksheet(230.0, 0.5, 100.0);
                double value;
                Assert.Equal(c.Item2, data.ParseFormula(0, 3, c.Item1, out value));
            }
        }

        [Fact]
        public void UnitCatalogue_UsesTheRowsOfTheSelectedMeasurements()
        {
            var units = new ClsUnits();
            // The expected rows show that VoltSeq 1 with VoltRange 5 gives harmonic orders 1, 3
            // and 5, each as a magnitude (m) and phase (p) row.
            units.SetRowsToDisplay(new ClsMeasureSetting { Vrms = true, Vpkp = true, PF = true, VoltHarm = true, VoltSeq = 1, VoltRange = 5 });

            // Ordering by Idx, not by selection order, puts PF before Vpk+.
            string[] used = units.UnitDict.Values.Where(x => x.IsUsed).OrderBy(x => x.Idx).Select(x => x.Name).ToArray();
            Assert.Equal(new[] { "Vrms", "PF", "Vpk+", "Vh1m", "Vh1p", "Vh3m", "Vh3p", "Vh5m", "Vh5p" }, used);
            Assert.Equal(used.Length, units.UnitCount);
            Assert.Equal("V", units.UnitDict["Vh3m"].Units);
            // Magnitude rows are in volts and phase rows in degrees.
            Assert.Equal("°", units.UnitDict["Vh3p"].Units);
            // Every measurement has its row, under one name each.
            Assert.Equal(3, units.UnitDict.Values.Count(x => x.Meas == MeasurementType.Z || x.Meas == MeasurementType.FreqRes || x.Meas == MeasurementType.WHr));
        }

        [Fact]
        public void NumberFormatting_RoundsToSignificantFigures()
        {
            // Large and small values switch to exponent form (123450 gives 1.23E+05), while 12.34
            // prints plainly as 12.3.
            Assert.Equal("1.23E+05", ClsNumeric.ThreeSigFig(123450));
            Assert.Equal("12.3", ClsNumeric.ThreeSigFig(12.34));
            Assert.Equal("1.23E-03", ClsNumeric.ThreeSigFig(0.0012345));
            // RoundToSigFigs returns a number: 123456789 becomes 123000000, and −0.045678 becomes
            // −0.0457 with its sign kept.
            Assert.Equal(123000000, ClsNumeric.RoundToSigFigs(123456789, 3), 3);
            Assert.Equal(-0.0457, ClsNumeric.RoundToSigFigs(-0.045678, 3), 9);
        }

        [Fact]
        public void StandardsData_GivesThePowerLimitOfTheChosenClass()
        {
            // The embedded Standards.xml is copied to a temp file because ClsStandardsData is
            // built from a file path.
            string file = Path.GetTempFileName();
            using (Stream embedded = typeof(ClsStandardsData).Assembly.GetManifestResourceStream("PowerStudio.Standards.xml"))
            using (Stream copy = File.Create(file))
                embedded.CopyTo(copy);
            var standards = new ClsStandardsData(file);

            // Before any choice is made, the limit is 0.5 W; picking the class containing
            // "display" makes it 1.0 W.
            Assert.Equal(0.5, standards.WattsLimit);
            standards.ClassName = standards.Classes.Single(x => x.Contains("display"));
            Assert.Equal(1.0, standards.WattsLimit);
            // Another authority brings its own products and classes, and the first one's limit.
            standards.AuthorityName = standards.Authorities[1];
            // Changing authority resets the class to the new authority's first class.
            Assert.Equal(standards.Classes[0], standards.ClassName);
            Assert.Equal(8.0, standards.WattsLimit);
            // The data's limits have a decimal point, whatever culture the program runs in.
            CultureInfo culture = CultureInfo.CurrentCulture;
            // German culture uses a decimal comma, so loading under it checks that 0.5 is still
            // read as 0.5.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal(0.5, new ClsStandardsData(file).WattsLimit);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
            File.Delete(file);
        }

        [Fact]
        public void AutoDetection_ListsTheVirtualInstruments()
        {
            var found = new ClsAutoDetects();
            // Passing true yields six entries, the three virtual PA1000 and three PA4000 units,
            // and none is marked Required. Passing false to the same list empties it.
            new ClsDetectComms().GetComms(found, true);

            Assert.Equal(6, found.AutoDetectOC.Count);
            Assert.Equal(InstrumentType.PA4000, found.AutoDetectDict["Virtual40002"].PMType);
            Assert.All(found.AutoDetectOC, x => Assert.False(x.Required));

            new ClsDetectComms().GetComms(found, false);
            Assert.Empty(found.AutoDetectOC);
        }

        [Fact]
        public void RecentFiles_NewestFirstWithoutRepeatsAndAtMostTen()
        {
            var recents = new ClsRecents();
            // Twelve adds keep only the newest ten, set12 down to set3. Re-adding set5 as SET5
            // removes set5 and puts SET5 first, so the match ignores case and the newest spelling
            // is kept.
            for (int i = 1; i <= 12; i++)
                recents.Add("/data/set" + i + ".vpm");
            recents.Add("/data/SET5.vpm");

            Assert.Equal(10, recents.RecentOC.Count);
            Assert.Equal("/data/SET5.vpm", recents.RecentOC[0].LongFileName);
            Assert.Equal("SET5.vpm", recents.RecentOC[0].ShortFileName);
            Assert.DoesNotContain(recents.RecentOC, x => x.LongFileName == "/data/set5.vpm" || x.LongFileName == "/data/set2.vpm");

            // Deleting set12 from second place moves set11 up to index 1.
            recents.Delete("/data/set12.vpm");
            Assert.Equal("/data/set11.vpm", recents.RecentOC[1].LongFileName);
        }

        [Fact]
        public void EnumDescriptions_GiveTheDisplayText()
        {
            // With false, the description is the display text; Star_3 shows as 3p4w.
            Assert.Equal("1p2w", EnumHelper.GetDescription(Wiring._1P2W, false));
            Assert.Equal("3p4w", EnumHelper.GetDescription(Wiring.Star_3, false));
            Assert.Equal("Laboratory", EnumHelper.GetDescription(ContactType.LaboratoryContact, false));
            // A value without a description: its name for the database, nothing for display.
            Assert.Equal("NONE", EnumHelper.GetDescription(Wiring.NONE, true));
            Assert.Equal("", EnumHelper.GetDescription(Wiring.NONE, false));
        }
    }
}
