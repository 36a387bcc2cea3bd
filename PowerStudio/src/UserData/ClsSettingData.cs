/*
 * Keeps the program's settings in static fields and saves them to an XML file or loads them back.
 * The settings cover instruments and their channels and groups, measurement display options, COM
 * ports, network addresses, test details, worksheet formulas and grid column widths. WriteXML
 * builds one element per item under a root element, taking the chart tabs and grid columns
 * straight from the main window. ReadXML streams the file and dispatches on element names. The
 * last Instrument serial and Channel number carry over to the ChannelSetting, MeasureSetting and
 * Group elements after them, so element order in the file matters. Both methods parse and format
 * numbers under the invariant culture, and ReadXML ends by handing the COM ports and network
 * addresses to ClsInstManager.
 */
using System;

using System.Collections.Generic;

using System.Linq;


using System.Windows.Controls;



using System.IO;

using System.Xml;

using System.Globalization;

using System.Threading;



using PowerLink;

using PowerStudio.Logger;

using PowerStudio.Worksheet;

using PowerStudio.Chart2D;

using PowerStudio.Properties;

using System.Reflection;



namespace PowerStudio.UserData

{
    /// <summary>
    /// Every member is static, so one set of settings is shared by the whole process. Each load or
    /// clear replaces that shared state for every caller.
    /// </summary>
    public static class ClsSettingData

    {
        //The maximum number of channels that the instrument supports
        public const int MAX_CHANNELS = 6;



        /// <summary>
        /// Holds the instruments, which can be enumerated and indexed by serial string.
        /// AddInstrument treats a null result from the serial indexer as meaning the serial is not
        /// there yet.
        /// </summary>
        public static ClsInstruments Instruments = new ClsInstruments();

        /// <summary>
        /// Display options saved as the MeasConfig element. On load, SigFig is kept as a string and
        /// raised to at least "3".
        /// </summary>
        public static ClsMeasConfig MeasConfig = new ClsMeasConfig();

        /// <summary>
        /// Each entry pairs a port name with a port number. Both values are saved to the file, but
        /// SendComPortsToInstManager passes only the number to the instrument manager.
        /// </summary>
        public static List<Tuple<string, Int16>> ComPorts = new List<Tuple<string, Int16>>();

        /// <summary>
        /// Address strings, saved one per NetworkInterface element. ReadXML skips an address
        /// already in the list, so the list holds no duplicates after a load.
        /// </summary>
        public static List<String> NetworkInterfaceIPs = new List<String>();



        /// <summary>
        /// Set by both WriteXML and ReadXML. ReadColumnWidths reads the grid through it, so one of
        /// those methods must have run first. If not, the null reference is caught and the width
        /// map is left empty.
        /// </summary>
        public static MainWindow MainWnd;

        /// <summary>
        /// The test details fields below are written as attributes of the TestDetails element and
        /// read back by ReadXML. Load and clear only overwrite them when a TestDetails element with
        /// attributes is present.
        /// </summary>
        public static long LaboratoryID;
        public static long CustomerID;
        public static long ProductID;
        public static string TestOfficer;
        public static Int32 MinTestTime;
        public static double PowerLimit;
        public static double NominalVoltage;
        public static double NominalFrequency;
        public static double NominalTemperature;
        public static double TemperatureTolerance;
        public static double MaximumHumidity;
        public static string TestNotes;





        /// <summary>
        /// Formula text keyed by the same (Y, X) tuple order used by the calcFormulaDict passed to
        /// WriteXML. ReadXML fills it with Dictionary.Add, so a duplicate X/Y pair in the file
        /// throws.
        /// </summary>
        public static Dictionary<Tuple<int, int>, string> FormulaDict = new Dictionary<Tuple<int, int>, string>();



        /// <summary>
        /// Maps a grid column's DisplayIndex to its width. Because it is sorted, enumeration
        /// follows display order. Negative indices are never stored.
        /// </summary>
        public static SortedDictionary<int, DataGridLength> ResColWidthDict = new SortedDictionary<int, DataGridLength>();



        /// <summary>
        /// Restored from the Z attribute of the Formulae element. WriteXML takes this value as its
        /// firstColumn parameter, not from this field.
        /// </summary>
        public static int FirstColumnCount = 0;



        /// <summary>
        /// Resets only the instruments, column widths and formulas. COM ports, network addresses,
        /// MeasConfig, test details and FirstColumnCount keep their current values.
        /// </summary>
        public static void ClearAll()
        {

            Instruments.Clear();

            ResColWidthDict.Clear();

            FormulaDict.Clear();

        }



        /// <summary>
        /// Scans the instruments in enumeration order and returns the first whose Header equals the
        /// argument exactly, using ordinal, case-sensitive string equality. Returns null when no
        /// instrument matches.
        /// </summary>
        public static ClsInstrument GetInstFromHeader(string Header)
        {

            foreach (ClsInstrument inst in Instruments)
            {
                if (Header == inst.Header)
                    return inst;
            }

            return null;

        }



        /// <summary>
        /// Adds or updates the instrument matching the identity's serial number. If the serial is
        /// already known, the stored identity is replaced and the existing channels are kept.
        /// Either way, the connection name is refreshed, a blank channel is added for each fitted
        /// channel the instrument lacks, and listeners are notified. Returns the instrument. It
        /// returns null for a null identity, and on an exception it returns whatever had been
        /// assigned before the failure.
        /// </summary>
        public static ClsInstrument AddInstrument(ClsPMIdentity ident)
        {

            ClsInstrument theInst = null;

            try
            {

                if (ident != null)
                {

                    // The serial indexer returns null for an unknown serial, which selects the add
                    // branch.
                    if (Instruments[ident.SerialNum] != null)
                    {
                        theInst = Instruments[ident.SerialNum];
                        Instruments[ident.SerialNum].PMIdentity = ident;
                    }
                    else
                    {
                        // Passes false where ReadXML passes the saved Measured flag, so a newly
                        // connected instrument starts out as not measured.
                        theInst = Instruments.Add(ident, false);
                    }

                    Instruments[ident.SerialNum].ConnectionName = ident.ConnectionName;

                    if (ident != null)
                    {
                        foreach (var fittedChannelNum in ident.FittedChannels.Keys)
                        {
                            // Only missing channel numbers get a new ClsChannel. Channels already
                            // present keep their ChannelSetting and MeasureSetting, so re-adding a
                            // connected instrument does not wipe its configuration.
                            if (!Instruments[ident.SerialNum].PhysicalChannelDict.ContainsKey(fittedChannelNum))
                            {
                                Instruments[ident.SerialNum].PhysicalChannelDict.Add(fittedChannelNum, new ClsChannel());
                            }
                        }
                    }

                    // Runs once, after the identity, connection name and channels are all updated,
                    // so listeners see the finished state.
                    Instruments.NotifyChanges();

                }

            }
            catch (Exception ex)
            {
                // The exception is logged as a warning and not rethrown. Callers must handle a
                // null return.
                ClsLogger.Error("AddInstrument", "", ex.Message, ClsLogger.Levels.WARN);
            }

            return theInst;

        }



        /// <summary>
        /// Replaces the instrument manager's COM interface set with ComPorts. All COM interfaces
        /// are disabled first, so a port dropped from the list does not stay active. Only the port
        /// number (Item2) is passed on.
        /// </summary>
        public static void SendComPortsToInstManager()
        {

            ClsInstManager.DisableCOMInterfaces();

            // An empty ComPorts list leaves the manager with no COM interfaces enabled.
            foreach (var comPort in ComPorts)
            {
                ClsInstManager.AddCOMInterface(comPort.Item2);
            }

        }



        /// <summary>
        /// Clears the manager's network interfaces and then adds each stored address. The manager
        /// therefore ends up with exactly the addresses in NetworkInterfaceIPs.
        /// </summary>
        public static void SendNetworkDevicesToInstManager()
        {

            ClsInstManager.ClearNetworkInterfaces();

            foreach (var networkIP in NetworkInterfaceIPs)
            {
                ClsInstManager.AddNetworkInterface(networkIP);
            }

        }



        /// <summary>
        /// Takes a snapshot of the current worksheet grid widths keyed by DisplayIndex. If two
        /// columns report the same DisplayIndex, or reading the grid throws (for example when
        /// MainWnd is still null), the map is emptied. So it holds either every column or none.
        /// </summary>
        public static void ReadColumnWidths()
        {

            // Cleared first, so widths from an earlier snapshot or load never mix with the current
            // grid.
            ResColWidthDict.Clear();



            try
            {

                foreach (DataGridColumn theCol in MainWnd.MeasureFrame.worksheetPanel.vtDataGrid.Columns)
                {

                    // Dictionary.Add would throw on a repeated key. The check turns that case into
                    // an empty result instead of an exception.
                    if (!ResColWidthDict.ContainsKey(theCol.DisplayIndex))
                        ResColWidthDict.Add(theCol.DisplayIndex, theCol.Width);
                    else
                    {
                        // Discards the columns already recorded, so a partial map is never kept.
                        ResColWidthDict.Clear();
                        return;
                    }
                }

            }
            catch
            {
                ResColWidthDict.Clear();
            }

        }



        //******************************

        //Save settings

        //******************************

        public static void WriteXML(MainWindow wnd, string fileName, SortedDictionary<Tuple<int, int>, ClsFormulaDef> calcFormulaDict, int firstColumn)
        {
            // Formatting under the invariant culture makes doubles use '.' as the decimal
            // separator whatever the user's locale. ReadXML parses under the same culture, so a
            // value such as 0.5 round-trips. The old culture is restored after the try block.
            var old_ci = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            // Stored here so ReadColumnWidths and later code can reach the same window's grid and
            // chart tabs.
            MainWnd = wnd;

            try
            {

                XmlWriterSettings settings = new XmlWriterSettings();

                settings.Indent = true;



                // XmlWriter.Create with a path creates or overwrites the file. The using block
                // closes it even when an exception leaves early.
                using (XmlWriter writer = XmlWriter.Create(fileName, settings))
                {



                    // ReadXML acts only on start elements, so this comment is ignored on load.
                    writer.WriteComment(Properties.Resources.ProgPublisher + " " + Properties.Resources.ProgName);



                    // The root element is named from a resource string. ReadXML does not check the
                    // root name; it only reacts to the element names it knows.
                    writer.WriteStartElement(Properties.Resources.ProgName);



                    Version theVersion = Assembly.GetExecutingAssembly().GetName().Version;

                    // Records the assembly version. ReadXML never reads this attribute.
                    writer.WriteAttributeString("Version", theVersion.ToString());





                    //Measurement configuration

                    //*************************



                    writer.WriteStartElement("MeasConfig");

                    // The attribute is named DecimalPlaces but holds MeasConfig.SigFig. On load,
                    // values below 3, and values that do not parse, become "3".
                    writer.WriteAttributeString("DecimalPlaces", MeasConfig.SigFig.ToString());

                    // bool.ToString gives "True" or "False", which Convert.ToBoolean in ReadXML
                    // parses back.
                    writer.WriteAttributeString("ZeroBlanking", MeasConfig.ZeroBlanking.ToString());

                    writer.WriteAttributeString("Averaging", MeasConfig.AveragingValue.ToString());

                    writer.WriteEndElement();



                    //Instruments

                    //***********

                    writer.WriteStartElement("Instruments");

                    // Each instrument gets one Instrument element, with its Channel and Group
                    // elements nested inside. ReadXML binds those children to the instrument
                    // through the serial it last read, so children must follow their instrument.
                    foreach (ClsInstrument inst in Instruments)
                    {

                        writer.WriteStartElement("Instrument");

                        // The serial is the key ReadXML uses for every later AddChannel,
                        // AddChannelSetting, AddMeasureSetting and AddGroup call.
                        writer.WriteAttributeString("Serial", inst.Serial);

                        writer.WriteAttributeString("InstrumentName", inst.Name);

                        writer.WriteAttributeString("Header", inst.Header);

                        writer.WriteAttributeString("HeaderName", inst.HeaderName);

                        writer.WriteAttributeString("Abrv", inst.Abrv);

                        // ReadXML marks the instrument as virtual when this value is exactly
                        // "VIRTUAL".
                        writer.WriteAttributeString("Connection", inst.ConnectionName);

                        // ReadXML joins the firmware with manufacturer, name and serial to rebuild
                        // the instrument identity.
                        writer.WriteAttributeString("Firmware", inst.Firmware.ToString());

                        // On load, any value other than exactly "False" counts as measured.
                        writer.WriteAttributeString("Measured", inst.IsMeasured.ToString());



                        //Channels

                        //*******



                        foreach (var channel in inst.PhysicalChannelDict)
                        {

                            writer.WriteStartElement("Channel");
                            // The channel key is written as its integer value and cast back to
                            // InstChNum on load, so the enum's numeric values must stay stable for
                            // saved files to reload.
                            writer.WriteAttributeString("ChannelNumber", ((int)channel.Key).ToString());



                            //Channel Setting

                            //***************



                            if (channel.Value.ChannelSetting != null)
                            {

                                // Written only when the channel has a setting. A channel saved
                                // without one gets no AddChannelSetting call on load.
                                writer.WriteStartElement("ChannelSetting");
                                // Enum settings are stored as integers and cast straight back in
                                // ReadXML. Renumbering Mode, FreqSource, FreqRange or Filter would
                                // change how old files load.
                                writer.WriteAttributeString("Mode", ((int)channel.Value.ChannelSetting.Mode).ToString());
                                writer.WriteAttributeString("FreqSource", ((int)channel.Value.ChannelSetting.FreqSource).ToString());
                                writer.WriteAttributeString("FreqRange", ((int)channel.Value.ChannelSetting.FreqRange).ToString());
                                writer.WriteAttributeString("Filter", ((int)channel.Value.ChannelSetting.Filter).ToString());



                                //Voltage Range



                                writer.WriteAttributeString("VoltRange", channel.Value.ChannelSetting.VoltRange.ToString());

                                // Cast to double and formatted under the invariant culture set at
                                // the start of the method.
                                writer.WriteAttributeString("VoltScaling", ((double)channel.Value.ChannelSetting.VoltScaling).ToString());



                                //Amps Range

                                //**********

                                writer.WriteAttributeString("AmpRange", channel.Value.ChannelSetting.AmpRange.ToString());

                                // On load, only the exact text "True" enables auto-up.
                                writer.WriteAttributeString("AmpsAutoUp", channel.Value.ChannelSetting.AmpsAutoUp.ToString());

                                writer.WriteAttributeString("AmpScaling", ((double)channel.Value.ChannelSetting.AmpScaling).ToString());

                                // The attribute is named ShuntType but holds ShuntVal as an
                                // integer. ReadXML casts it back to Shunt.
                                writer.WriteAttributeString("ShuntType", ((int)channel.Value.ChannelSetting.ShuntVal).ToString());



                                //Ballast Mode Output Freq

                                //************************

                                writer.WriteAttributeString("BallastModeFreq", channel.Value.ChannelSetting.BallastModeFreq.ToString());



                                //Integration

                                //***********

                                writer.WriteAttributeString("StandbyIntegPeriod", channel.Value.ChannelSetting.StandbyIntegPeriod.ToString());

                                // The start method is stored as an integer and cast back to
                                // StartMethod on load.
                                writer.WriteAttributeString("IntegStartMethod", ((int)channel.Value.ChannelSetting.IntegStartMethod).ToString());

                                writer.WriteAttributeString("IntegTargetPF", ((double)channel.Value.ChannelSetting.IntegTargetPF).ToString());



                                //Sum Enabled

                                //***********

                                writer.WriteAttributeString("SumResultsEnabled", channel.Value.ChannelSetting.SumResultsEnabled.ToString());



                                writer.WriteEndElement(); //ChannelSetting

                            }





                            //Channel Measure

                            //*************



                            if (channel.Value.MeasureSetting != null)
                            {

                                // The boolean flags below are written as "True"/"False". ReadXML
                                // compares each with "True", so a missing attribute loads as
                                // false.
                                writer.WriteStartElement("MeasureSetting");



                                //Basic Measurement

                                //******************

                                writer.WriteAttributeString("Vrms", channel.Value.MeasureSetting.Vrms.ToString());

                                writer.WriteAttributeString("Arms", channel.Value.MeasureSetting.Arms.ToString());

                                writer.WriteAttributeString("Watts", channel.Value.MeasureSetting.Watts.ToString());

                                writer.WriteAttributeString("VA", channel.Value.MeasureSetting.VA.ToString());

                                writer.WriteAttributeString("Var", channel.Value.MeasureSetting.VAr.ToString());

                                writer.WriteAttributeString("Freq", channel.Value.MeasureSetting.Freq.ToString());

                                writer.WriteAttributeString("PF", channel.Value.MeasureSetting.PF.ToString());

                                writer.WriteAttributeString("Vpkp", channel.Value.MeasureSetting.Vpkp.ToString());

                                writer.WriteAttributeString("Vpkn", channel.Value.MeasureSetting.Vpkn.ToString());

                                writer.WriteAttributeString("Apkp", channel.Value.MeasureSetting.Apkp.ToString());

                                writer.WriteAttributeString("Apkn", channel.Value.MeasureSetting.Apkn.ToString());

                                writer.WriteAttributeString("Vpk", channel.Value.MeasureSetting.Vpk.ToString());

                                writer.WriteAttributeString("Apk", channel.Value.MeasureSetting.Apk.ToString());

                                writer.WriteAttributeString("Vdc", channel.Value.MeasureSetting.Vdc.ToString());

                                writer.WriteAttributeString("Adc", channel.Value.MeasureSetting.Adc.ToString());

                                writer.WriteAttributeString("Vcf", channel.Value.MeasureSetting.Vcf.ToString());

                                writer.WriteAttributeString("Acf", channel.Value.MeasureSetting.Acf.ToString());

                                writer.WriteAttributeString("Z", channel.Value.MeasureSetting.Z.ToString());

                                writer.WriteAttributeString("R", channel.Value.MeasureSetting.R.ToString());

                                writer.WriteAttributeString("X", channel.Value.MeasureSetting.X.ToString());

                                writer.WriteAttributeString("VThd", channel.Value.MeasureSetting.VThd.ToString());

                                writer.WriteAttributeString("AThd", channel.Value.MeasureSetting.AThd.ToString());

                                writer.WriteAttributeString("ThdSeq", channel.Value.MeasureSetting.ThdSeq.ToString());

                                // Read back into the ThdFreq constructor argument.
                                writer.WriteAttributeString("ThdRange", channel.Value.MeasureSetting.ThdRange.ToString());



                                // The attribute is named ThdHz but holds the ThdRef property.
                                // ReadXML passes it as the ThdHz argument, and also as the
                                // reference value when the ThdFml mode is 1.
                                writer.WriteAttributeString("ThdHz", channel.Value.MeasureSetting.ThdRef.ToString());
                                writer.WriteAttributeString("ThdDc", channel.Value.MeasureSetting.ThdDc.ToString());



                                //Distortion Factor



                                writer.WriteAttributeString("Vdf", channel.Value.MeasureSetting.Vdf.ToString());

                                writer.WriteAttributeString("Adf", channel.Value.MeasureSetting.Adf.ToString());

                                // ReadXML uses DfRef as the reference value only when the ThdFml
                                // mode is not 1.
                                writer.WriteAttributeString("DfRef", channel.Value.MeasureSetting.DfRef.ToString());



                                //Fundamental Values

                                //******************

                                writer.WriteAttributeString("Vrmn", channel.Value.MeasureSetting.Vrmn.ToString());

                                writer.WriteAttributeString("Armn", channel.Value.MeasureSetting.Armn.ToString());

                                writer.WriteAttributeString("Vf", channel.Value.MeasureSetting.Vf.ToString());

                                writer.WriteAttributeString("Af", channel.Value.MeasureSetting.Af.ToString());

                                writer.WriteAttributeString("Wf", channel.Value.MeasureSetting.Wf.ToString());

                                writer.WriteAttributeString("VAf", channel.Value.MeasureSetting.VAf.ToString());

                                writer.WriteAttributeString("VArf", channel.Value.MeasureSetting.VArf.ToString());

                                writer.WriteAttributeString("PFf", channel.Value.MeasureSetting.PFf.ToString());

                                writer.WriteAttributeString("Vrmnf", channel.Value.MeasureSetting.Vrmnf.ToString());

                                writer.WriteAttributeString("Armnf", channel.Value.MeasureSetting.Armnf.ToString());



                                //Harmonic Values

                                //***************

                                writer.WriteAttributeString("Hr", channel.Value.MeasureSetting.Hr.ToString());



                                //Energy Values

                                //*************

                                writer.WriteAttributeString("WHr", channel.Value.MeasureSetting.WHr.ToString());

                                writer.WriteAttributeString("VAHr", channel.Value.MeasureSetting.VAHr.ToString());

                                writer.WriteAttributeString("VArHr", channel.Value.MeasureSetting.VArHr.ToString());

                                writer.WriteAttributeString("AHr", channel.Value.MeasureSetting.AHr.ToString());



                                //Integration

                                //***********

                                writer.WriteAttributeString("Wav", channel.Value.MeasureSetting.Wav.ToString());

                                writer.WriteAttributeString("PFav", channel.Value.MeasureSetting.PFav.ToString());

                                writer.WriteAttributeString("CVAr", channel.Value.MeasureSetting.CVAr.ToString());



                                //Fundamental Values for Test Duration

                                //************************************

                                writer.WriteAttributeString("VAHf", channel.Value.MeasureSetting.VAHf.ToString());

                                writer.WriteAttributeString("VArHf", channel.Value.MeasureSetting.VArHf.ToString());



                                //Custom measurement

                                //******************

                                writer.WriteAttributeString("VoltHarm", channel.Value.MeasureSetting.VoltHarm.ToString());

                                writer.WriteAttributeString("VoltSeq", channel.Value.MeasureSetting.VoltSeq.ToString());

                                // Shares the name VoltRange with the ChannelSetting attribute.
                                // They sit on different elements, so they do not clash.
                                writer.WriteAttributeString("VoltRange", channel.Value.MeasureSetting.VoltRange.ToString());

                                writer.WriteAttributeString("VoltFormat", channel.Value.MeasureSetting.VoltFormat.ToString());



                                writer.WriteAttributeString("AmpHarm", channel.Value.MeasureSetting.AmpHarm.ToString());

                                writer.WriteAttributeString("AmpSeq", channel.Value.MeasureSetting.AmpSeq.ToString());

                                writer.WriteAttributeString("AmpRange", channel.Value.MeasureSetting.AmpRange.ToString());

                                writer.WriteAttributeString("AmpFormat", channel.Value.MeasureSetting.AmpFormat.ToString());



                                writer.WriteAttributeString("WattHarm", channel.Value.MeasureSetting.WattHarm.ToString());

                                writer.WriteAttributeString("WattSeq", channel.Value.MeasureSetting.WattSeq.ToString());

                                writer.WriteAttributeString("WattRange", channel.Value.MeasureSetting.WattRange.ToString());

                                writer.WriteAttributeString("WattFormat", channel.Value.MeasureSetting.WattFormat.ToString());



                                // Closes MeasureSetting before the Channel element ends, keeping
                                // both settings inside their channel.
                                writer.WriteEndElement(); //MeasureSetting



                            }



                            writer.WriteEndElement(); //Channel

                        }







                        //Groups

                        //******

                        foreach (var group in inst.PhysicalGroupDict)
                        {

                            // A Group element is always written. It gets attributes only when the
                            // group has a channel list, and ReadXML skips attribute-less groups
                            // through its HasAttributes check.
                            writer.WriteStartElement("Group");

                            // Channel attributes are numbered from 1 to match the Channel1 to
                            // Channel5 names ReadXML looks up.
                            Int32 ii = 1;

                            if (group.Value.AttachedChannelList != null)
                            {
                                writer.WriteAttributeString("GroupIdx", group.Key.ToString());
                                writer.WriteAttributeString("GroupName", group.Value.GroupName);
                                writer.WriteAttributeString("Wiring", ((int)group.Value.Wiring).ToString());
                                foreach (int channelNum in group.Value.AttachedChannelList)
                                {
                                    // A list of [2, 3] produces Channel1="2" Channel2="3". ReadXML
                                    // reads at most Channel5, so any sixth or later channel is not
                                    // restored.
                                    writer.WriteAttributeString(string.Format("Channel{0}", ii), channelNum.ToString());
                                    ii = ii + 1;
                                }
                            }

                            writer.WriteEndElement(); //Group

                        }







                        writer.WriteEndElement(); //Instrument

                    }

                    writer.WriteEndElement(); //Instruments



                    //Charts

                    //******



                    writer.WriteStartElement("Charts");



                    // Saves one Chart element per chart tab, in tab order. ReadXML recreates the
                    // tabs in that same order.
                    foreach (TabItem tabItem in MainWnd.MeasureFrame.chartTabControl.tabControl.Items)
                    {



                        UcChart2D chartCtrl = tabItem.Content as UcChart2D;



                        writer.WriteStartElement("Chart");



                        // The chart's instrument is saved by its Header. ReadXML hands this string
                        // to PriorSetupParams.
                        writer.WriteAttributeString("Instrument", chartCtrl.Instrument.Header);





                        // For ChartTypeEnum.None no ChartType attribute is written. ReadXML then
                        // falls through its switch and also uses None.
                        switch (chartCtrl.ChartType)
                        {

                            case ClsGlobal.ChartTypeEnum.Harmonics:
                                writer.WriteAttributeString("ChartType", "Harmonics");
                                break;

                            case ClsGlobal.ChartTypeEnum.Waveform:
                                writer.WriteAttributeString("ChartType", "Waveform");
                                break;

                            case ClsGlobal.ChartTypeEnum.None:
                                break;
                        }



                        // Each flag is written only when set. ReadXML treats any value, even
                        // "false", as selected and treats absence as not selected.
                        if (chartCtrl.AmpWaveSelected)
                            writer.WriteAttributeString("AmpWaveSelected", "true");
                        if (chartCtrl.VoltWaveSelected)
                            writer.WriteAttributeString("VoltWaveSelected", "true");
                        if (chartCtrl.WattWaveSelected)
                            writer.WriteAttributeString("WattWaveSelected", "true");
                        if (chartCtrl.AmpHarmSelected)
                            writer.WriteAttributeString("AmpHarmSelected", "true");
                        if (chartCtrl.VoltHarmSelected)
                            writer.WriteAttributeString("VoltHarmSelected", "true");
                        if (chartCtrl.WattHarmSelected)
                            writer.WriteAttributeString("WattHarmSelected", "true");



                        // Ranges and percentages are plain doubles under the invariant culture. A
                        // missing one loads as 0.
                        writer.WriteAttributeString("VoltPKRange", chartCtrl.VoltPKRange.ToString());
                        writer.WriteAttributeString("AmpPKRange", chartCtrl.AmpPKRange.ToString());
                        writer.WriteAttributeString("WattPKRange", chartCtrl.WattPKRange.ToString());
                        writer.WriteAttributeString("VPercentage", chartCtrl.VPercentage.ToString());
                        writer.WriteAttributeString("APercentage", chartCtrl.APercentage.ToString());
                        writer.WriteAttributeString("WPercentage", chartCtrl.WPercentage.ToString());





                        // The selected channel is stored as its integer enum value and cast back
                        // to InstChNum on load.
                        writer.WriteAttributeString("Channel", ((int)(chartCtrl.SelectedChannel)).ToString());
                        writer.WriteAttributeString("Group", chartCtrl.SelectedGroup.ToString());



                        writer.WriteEndElement(); //Chart



                    }



                    writer.WriteEndElement(); //Charts



                    //Formulae

                    //********



                    writer.WriteStartElement("Formulae");



                    // The attribute Z on Formulae carries firstColumn. ReadXML reads it into
                    // FirstColumnCount.
                    writer.WriteAttributeString("Z", firstColumn.ToString());



                    // calcFormulaDict is a SortedDictionary, so formulas are written in key order.
                    foreach (var calcForm in calcFormulaDict)
                    {

                        // Empty formulas are not saved, so a cleared cell simply has no entry
                        // after reload.
                        if (calcForm.Value.Formula.Length > 0)
                        {



                            writer.WriteStartElement("Formula");



                            // X is written from Item2 and Y from Item1. ReadXML rebuilds the key
                            // as (Y, X), which restores the original tuple order.
                            writer.WriteAttributeString("X", calcForm.Key.Item2.ToString());

                            writer.WriteAttributeString("Y", calcForm.Key.Item1.ToString());

                            writer.WriteAttributeString("Value", calcForm.Value.Formula);



                            writer.WriteEndElement(); //Formula



                        }

                    }



                    writer.WriteEndElement(); //Formulae



                    //Com Ports

                    //*********



                    writer.WriteStartElement("ComPorts");



                    foreach (var comPort in ComPorts)
                    {



                        writer.WriteStartElement("ComPort");



                        // Both the port name and the port number are saved. The number must fit in
                        // Int16 to reload.
                        writer.WriteAttributeString("Com", comPort.Item1);

                        writer.WriteAttributeString("Num", comPort.Item2.ToString());



                        writer.WriteEndElement(); //ComPort



                    }



                    writer.WriteEndElement(); //Com Port



                    //Network Interface

                    //*****************



                    writer.WriteStartElement("NetworkInterfaces");



                    // One NetworkInterface element per stored address, in list order.
                    foreach (var networkIP in NetworkInterfaceIPs)
                    {
                        writer.WriteStartElement("NetworkInterface");
                        writer.WriteAttributeString("IPAddr", networkIP);
                        writer.WriteEndElement();

                    }



                    writer.WriteEndElement();



                    //Test Details

                    //************



                    writer.WriteStartElement("TestDetails");

                    // The IDs are longs written as plain integers and parsed back with
                    // Convert.ToInt64.
                    writer.WriteAttributeString("Laboratory", LaboratoryID.ToString());
                    writer.WriteAttributeString("Customer", CustomerID.ToString());
                    writer.WriteAttributeString("Product", ProductID.ToString());
                    writer.WriteAttributeString("TestOfficer", TestOfficer);
                    writer.WriteAttributeString("MinTime", MinTestTime.ToString());
                    // The format "0.0##" keeps one to three decimals. For example, 12.34567
                    // becomes "12.346" and 5 becomes "5.0".
                    writer.WriteAttributeString("PwrLim", PowerLimit.ToString("0.0##"));
                    // The format "0.0" rounds to one decimal. For example, 230.04 is saved as
                    // "230.0", so finer precision of the nominal values is lost on reload.
                    writer.WriteAttributeString("NomVlt", NominalVoltage.ToString("0.0"));
                    writer.WriteAttributeString("NomFrq", NominalFrequency.ToString("0.0"));
                    writer.WriteAttributeString("NomTemp", NominalTemperature.ToString("0.0"));
                    writer.WriteAttributeString("TempTol", TemperatureTolerance.ToString("0.0"));
                    writer.WriteAttributeString("MaxHum", MaximumHumidity.ToString("0.0"));
                    writer.WriteAttributeString("Notes", TestNotes);



                    writer.WriteEndElement(); //TestDetails



                    //Measurements Grid

                    //*****************



                    writer.WriteStartElement("ResultsGrid");



                    // Widths are read from the live grid, not from ResColWidthDict. Columns with a
                    // negative DisplayIndex are skipped, and ReadXML skips negative indices as
                    // well.
                    foreach (DataGridColumn theCol in MainWnd.MeasureFrame.worksheetPanel.vtDataGrid.Columns)
                    {
                        Int32 theIdx = theCol.DisplayIndex;
                        if (theIdx >= 0)
                        {
                            writer.WriteStartElement("ResultsGridColumn");
                            writer.WriteAttributeString("Idx", theIdx.ToString());
                            // DataGridLength text is parsed back with DataGridLengthConverter in
                            // ReadXML.
                            writer.WriteAttributeString("Width", theCol.Width.ToString());
                            writer.WriteEndElement();
                        }
                    }



                    writer.WriteEndElement();



                    // Pushes buffered output before the using block disposes the writer and closes
                    // the file.
                    writer.Flush();



                }

            }
            catch (Exception ex)
            {
                // Any exception is logged as a warning and swallowed, so the caller gets no sign
                // that the save failed.
                ClsLogger.Error("WriteXML", "", ex.Message, ClsLogger.Levels.WARN);
            }

            // Runs after both success and a caught failure, giving the thread back its original
            // culture.
            Thread.CurrentThread.CurrentCulture = old_ci;

        }





        //******************************

        //Read settings

        //******************************

        public static void ReadXML(MainWindow wnd, string fileName)
        {
            // Parses under the invariant culture to match how WriteXML formatted the numbers.
            var old_ci = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;

            // These four collections are emptied even when the file does not exist. A missing file
            // therefore leaves no COM ports or network addresses, and that empty state is still
            // sent to the instrument manager at the end.
            FormulaDict.Clear();

            ComPorts.Clear();

            ResColWidthDict.Clear();

            NetworkInterfaceIPs.Clear();

            MainWnd = wnd;

            // Instruments and chart tabs are cleared only when the file exists. Test details,
            // MeasConfig and FirstColumnCount are never reset here, so they keep old values unless
            // the file supplies new ones.
            if (File.Exists(fileName))
            {

                Instruments.Clear();

                // Existing tabs are removed so that the Chart elements below, which add tabs
                // through AddTab, rebuild the set from scratch.
                MainWnd.MeasureFrame.chartTabControl.tabControl.Items.Clear();



                try
                {

                    using (XmlReader reader = XmlReader.Create(fileName))
                    {
                        // State shared across elements. Each Channel, ChannelSetting,
                        // MeasureSetting and Group applies to the serial of the most recent
                        // Instrument, and the settings apply to the most recent channel number.
                        // For example, Instrument Serial="A", then Channel 2, then ChannelSetting
                        // configures channel 2 of A.
                        string serial = "";
                        int channelNum = 0;

                        while (reader.Read())
                        {
                            // Only start elements are handled. Attributes are read from the
                            // element the reader is positioned on, and unknown element names fall
                            // through the switch.
                            if (reader.IsStartElement())
                            {
                                switch (reader.Name)
                                {
                                    //*****************************

                                    //Instruments

                                    //*****************************

                                    case "Instrument":

                                        // An instrument counts as measured unless the file says
                                        // exactly "False".
                                        bool measured = true;

                                        if (reader.HasAttributes)
                                        {
                                            // If an Instrument element has no attributes, serial
                                            // keeps its previous value and later children attach
                                            // to the previous instrument.
                                            serial = reader.GetAttribute("Serial");



                                            string name = reader.GetAttribute("InstrumentName");

                                            string abrv = reader.GetAttribute("Abrv");

                                            string header = reader.GetAttribute("Header");

                                            string headerName = reader.GetAttribute("HeaderName");

                                            string connName = reader.GetAttribute("Connection");

                                            string firmw = reader.GetAttribute("Firmware");



                                            if (reader.GetAttribute("Measured") == "False")
                                                measured = false;





                                            // The identity string is rebuilt by joining
                                            // manufacturer, name, serial and firmware with ", ".
                                            // The manufacturer is derived from the saved
                                            // instrument name, since the file does not store it.
                                            var manufName = ClsPMIdentity.InstrManufFromName(name);

                                            var instrIdent = new ClsPMIdentity(String.Join(", ", manufName, name, serial, firmw));

                                            instrIdent.ConnectionName = connName;

                                            // The exact text "VIRTUAL" marks the identity as
                                            // virtual. Any other connection name leaves the flag
                                            // at its default.
                                            if (connName == "VIRTUAL")
                                            {
                                                instrIdent.IsVirtual = true;
                                            }



                                            // Added with the saved measured flag. The header
                                            // fields are then overwritten with the saved values,
                                            // so any default that Add assigned is replaced.
                                            ClsInstrument inst = Instruments.Add(instrIdent, measured);

                                            inst.Header = header; //Header saved - may not be first one
                                            inst.HeaderName = headerName; //HeaderName saved - may not be first one
                                            inst.Abrv = abrv;

                                        }

                                        break;



                                    case "Channel":

                                        if (reader.HasAttributes)
                                        {
                                            // Convert.ToInt32 gives 0 for a missing attribute and
                                            // throws on non-numeric text. A throw here ends the
                                            // whole read through the outer catch, keeping whatever
                                            // was loaded before it.
                                            channelNum = System.Convert.ToInt32(reader.GetAttribute("ChannelNumber"));

                                            // Registers the channel under the current serial.
                                            // ChannelSetting and MeasureSetting then attach to it
                                            // through channelNum.
                                            Instruments.AddChannel(serial, (InstChNum)channelNum);
                                        }

                                        break;



                                    case "ChannelSetting":

                                        if (reader.HasAttributes)
                                        {

                                            Mode theMode = (Mode)System.Convert.ToInt32(reader.GetAttribute("Mode"));

                                            FreqSource theFreqSource = (FreqSource)System.Convert.ToInt32(reader.GetAttribute("FreqSource"));

                                            FreqRange theFreqRange = (FreqRange)System.Convert.ToInt32(reader.GetAttribute("FreqRange"));

                                            Filter theFilter = (Filter)System.Convert.ToInt32(reader.GetAttribute("Filter"));

                                            int voltRange = System.Convert.ToInt32(reader.GetAttribute("VoltRange"));

                                            double voltScaling = System.Convert.ToDouble(reader.GetAttribute("VoltScaling"));

                                            int ampRange = System.Convert.ToInt32(reader.GetAttribute("AmpRange"));

                                            // Only the exact text "True" gives true. "true" or a
                                            // missing attribute gives false.
                                            bool ampsAutoUp = (reader.GetAttribute("AmpsAutoUp") == "True");

                                            double ampScaling = System.Convert.ToDouble(reader.GetAttribute("AmpScaling"));

                                            int shuntVal = System.Convert.ToInt32(reader.GetAttribute("ShuntType"));

                                            int ballastModeFreq = System.Convert.ToInt32(reader.GetAttribute("BallastModeFreq"));

                                            int standbyIntegPeriod = System.Convert.ToInt32(reader.GetAttribute("StandbyIntegPeriod"));

                                            StartMethod integStartMethod = (StartMethod)System.Convert.ToInt32(reader.GetAttribute("IntegStartMethod"));

                                            double integTargetPF = System.Convert.ToDouble(reader.GetAttribute("IntegTargetPF"));



                                            bool sumResultsEnabled = (reader.GetAttribute("SumResultsEnabled") == "True");



                                            // Attached to the last Instrument's serial and the
                                            // last Channel number read.
                                            Instruments.AddChannelSetting(serial,

                                                                          (InstChNum)channelNum,

                                                                          new ClsChannelSetting(theMode,

                                                                                                theFreqSource,

                                                                                                theFreqRange,

                                                                                                theFilter,

                                                                                                voltRange, voltScaling,

                                                                                                ampRange, ampsAutoUp, ampScaling, (Shunt)shuntVal,

                                                                                                ballastModeFreq,

                                                                                                standbyIntegPeriod, integStartMethod, integTargetPF,

                                                                                                sumResultsEnabled));





                                        }

                                        break;



                                    case "MeasureSetting":

                                        if (reader.HasAttributes)
                                        {

                                            // Each flag is true only for the exact text "True".
                                            // Missing attributes in older or partial files load as
                                            // false.
                                            bool vrms = (reader.GetAttribute("Vrms") == "True");

                                            bool arms = (reader.GetAttribute("Arms") == "True");

                                            bool watts = (reader.GetAttribute("Watts") == "True");

                                            bool VA = (reader.GetAttribute("VA") == "True");

                                            bool Var = (reader.GetAttribute("Var") == "True");

                                            bool fund = (reader.GetAttribute("Freq") == "True");

                                            bool pf = (reader.GetAttribute("PF") == "True");

                                            bool Vpkp = (reader.GetAttribute("Vpkp") == "True");

                                            bool Vpkn = (reader.GetAttribute("Vpkn") == "True");

                                            bool Apkp = (reader.GetAttribute("Apkp") == "True");

                                            bool Apkn = (reader.GetAttribute("Apkn") == "True");

                                            bool Vpk = (reader.GetAttribute("Vpk") == "True");

                                            bool Apk = (reader.GetAttribute("Apk") == "True");

                                            bool Vdc = (reader.GetAttribute("Vdc") == "True");

                                            bool Adc = (reader.GetAttribute("Adc") == "True");

                                            bool Vcf = (reader.GetAttribute("Vcf") == "True");

                                            bool Acf = (reader.GetAttribute("Acf") == "True");

                                            bool zz = (reader.GetAttribute("Z") == "True");

                                            bool rr = (reader.GetAttribute("R") == "True");

                                            bool xx = (reader.GetAttribute("X") == "True");

                                            bool Vthd = (reader.GetAttribute("VThd") == "True");

                                            bool Athd = (reader.GetAttribute("AThd") == "True");

                                            Int32 ThdSeq = System.Convert.ToInt32(reader.GetAttribute("ThdSeq"));

                                            Int32 ThdFreq = System.Convert.ToInt32(reader.GetAttribute("ThdRange"));

                                            Int32 ThdHz = System.Convert.ToInt32(reader.GetAttribute("ThdHz"));

                                            Int32 ThdDc = System.Convert.ToInt32(reader.GetAttribute("ThdDc"));

                                            // WriteXML never writes ThdFml. For files it saves,
                                            // this reads as 0 and takes the harmonic branch below.
                                            Int32 thdFmlMode = System.Convert.ToInt32(reader.GetAttribute("ThdFml"));



                                            bool vthdf = false; //Default mode - Harmonics

                                            bool athdf = false; //Default mode - Harmonics

                                            Int32 ThdRef = 0;

                                            // For example, with ThdFml="1" and VThd="True", Vthd
                                            // becomes false, vthdf becomes true and ThdRef takes
                                            // the ThdHz value. Vdf, Adf and DfRef are ignored on
                                            // this branch.
                                            if (thdFmlMode == 1) //Fundamental mode

                                            {

                                                if (Vthd)

                                                {

                                                    Vthd = false;

                                                    vthdf = true;

                                                }

                                                if (Athd)

                                                {

                                                    Athd = false;

                                                    athdf = true;

                                                }

                                                ThdRef = ThdHz;

                                            }

                                            else //Harmonic mode - default or older format

                                            {

                                                // Reads the distortion factor flags and reference
                                                // straight from the attributes WriteXML saves.
                                                vthdf = (reader.GetAttribute("Vdf") == "True");

                                                athdf = (reader.GetAttribute("Adf") == "True");

                                                ThdRef = System.Convert.ToInt32(reader.GetAttribute("DfRef"));

                                            }

                                            bool hVrmn = (reader.GetAttribute("Vrmn") == "True");

                                            bool hArmn = (reader.GetAttribute("Armn") == "True");

                                            bool hVf = (reader.GetAttribute("Vf") == "True");

                                            bool hAf = (reader.GetAttribute("Af") == "True");

                                            bool hWf = (reader.GetAttribute("Wf") == "True");

                                            bool hVAf = (reader.GetAttribute("VAf") == "True");

                                            bool hVArf = (reader.GetAttribute("VArf") == "True");

                                            bool hPFf = (reader.GetAttribute("PFf") == "True");

                                            bool hVrmnf = (reader.GetAttribute("Vrmnf") == "True");

                                            bool hArmnf = (reader.GetAttribute("Armnf") == "True");

                                            bool Hr = (reader.GetAttribute("Hr") == "True");

                                            bool WHr = (reader.GetAttribute("WHr") == "True");

                                            bool VAHr = (reader.GetAttribute("VAHr") == "True");

                                            bool VArHr = (reader.GetAttribute("VArHr") == "True");

                                            bool AHr = (reader.GetAttribute("AHr") == "True");

                                            bool Wav = (reader.GetAttribute("Wav") == "True");

                                            bool PFav = (reader.GetAttribute("PFav") == "True");

                                            bool CVAr = (reader.GetAttribute("CVAr") == "True");

                                            bool VAHf = (reader.GetAttribute("VAHf") == "True");

                                            bool VArHf = (reader.GetAttribute("VArHf") == "True");

                                            bool voltHarm = (reader.GetAttribute("VoltHarm") == "True");

                                            int voltSeq = System.Convert.ToInt32(reader.GetAttribute("VoltSeq"));

                                            int voltRange = System.Convert.ToInt32(reader.GetAttribute("VoltRange"));

                                            int voltForm = System.Convert.ToInt32(reader.GetAttribute("VoltFormat"));

                                            bool ampHarm = (reader.GetAttribute("AmpHarm") == "True");

                                            int ampSeq = System.Convert.ToInt32(reader.GetAttribute("AmpSeq"));

                                            int ampRange = System.Convert.ToInt32(reader.GetAttribute("AmpRange"));

                                            int ampForm = System.Convert.ToInt32(reader.GetAttribute("AmpFormat"));

                                            bool wattHarm = (reader.GetAttribute("WattHarm") == "True");

                                            int wattSeq = System.Convert.ToInt32(reader.GetAttribute("WattSeq"));

                                            int wattRange = System.Convert.ToInt32(reader.GetAttribute("WattRange"));

                                            int wattForm = System.Convert.ToInt32(reader.GetAttribute("WattFormat"));



                                            // The constructor takes the custom watt values before
                                            // the amp values, unlike the voltage, amp, watt order
                                            // in which they were read.
                                            Instruments.AddMeasureSetting(serial,

                                                                          ((InstChNum)channelNum),

                                                                          new ClsMeasureSetting(vrms, arms, watts, VA, Var, fund, pf,

                                                                                          Vpkp, Vpkn, Apkp, Apkn, Vpk, Apk, Vdc, Adc,
                                                                                          Vcf, Acf, zz, rr, xx,

                                                                                          Vthd, Athd, ThdSeq, ThdFreq, ThdHz, ThdDc, vthdf, athdf, ThdRef,

                                                                                          hVrmn, hArmn, hVf, hAf, hWf, hVAf, hVArf, hPFf, hVrmnf, hArmnf,

                                                                                          Hr,

                                                                                          WHr, VAHr, VArHr, AHr,

                                                                                          Wav, PFav, CVAr,

                                                                                          VAHf, VArHf,

                                                                                          voltHarm, voltSeq, voltRange, voltForm,

                                                                                          wattHarm, wattSeq, wattRange, wattForm,

                                                                                          ampHarm, ampSeq, ampRange, ampForm

                                                                                          ));

                                        }

                                        break;



                                    //***********************************

                                    //Groups

                                    //***********************************

                                    case "Group":

                                        if (reader.HasAttributes)
                                        {



                                            // Group elements rely on serial from the preceding
                                            // Instrument element.
                                            int groupIdx = System.Convert.ToInt32(reader.GetAttribute("GroupIdx"));

                                            string groupName = reader.GetAttribute("GroupName");

                                            int wiring = System.Convert.ToInt32(reader.GetAttribute("Wiring"));

                                            // A DigitalPowerMeter always gets Single wiring,
                                            // whatever wiring number was saved.
                                            if (Instruments[serial].InstrumentType == InstrumentType.DigitalPowerMeter)

                                                wiring = (int)Wiring.Single;



                                            // Creates the group entry. The loop below appends
                                            // channels to
                                            // PhysicalGroupDict[groupIdx].AttachedChannelList, so
                                            // this call must come first.
                                            Instruments.AddGroup(serial, groupIdx, groupName, (Wiring)wiring);



                                            // WriteXML writes one ChannelN attribute per attached
                                            // channel, so channels beyond the fifth are not
                                            // restored.
                                            for (int ii = 1; ii <= 5; ii++) //Loop for channel number, max 5 allowed

                                            {

                                                // Each attribute has its own try, so a failure on
                                                // one channel is logged and the remaining channel
                                                // attributes are still read.
                                                try
                                                {

                                                    string attribName = string.Format("Channel{0}", ii);

                                                    string chanStr = reader.GetAttribute(attribName);



                                                    if (!string.IsNullOrEmpty(chanStr))
                                                    {

                                                        int chanInt = 0;

                                                        // A value that does not parse leaves chanInt at 0,
                                                        // and 0 is added to the list.
                                                        Int32.TryParse(chanStr, out chanInt);

                                                        Instruments[serial].PhysicalGroupDict[groupIdx].AttachedChannelList.Add(chanInt);

                                                    }

                                                    else if (ii == 1 && Instruments[serial].InstrumentType == InstrumentType.DigitalPowerMeter)

                                                    {

                                                        // Special case for DPG. Firmware 3.0 saved the DPG channel as "" as chanNum = 0

                                                        // to fund where to store in the XML, Firmware 3.1 onwards save the group channels correctly, e.g. 1

                                                        Instruments[serial].PhysicalGroupDict[groupIdx].AttachedChannelList.Add(1);

                                                    }

                                                }

                                                catch (Exception ex)
                                                {

                                                    // Logged as a warning, and the loop moves on to the
                                                    // next ChannelN attribute.
                                                    ClsLogger.Error("ReadXml", "channel", ex.Message, ClsLogger.Levels.WARN);

                                                }

                                            }



                                        }





                                        break;



                                    //************************************************

                                    //Channel Measurement and Display Settings

                                    //************************************************

                                    case "MeasConfig":

                                        if (reader.HasAttributes)
                                        {



                                            // The raw text is stored first and then checked. For
                                            // example, "2" is replaced by "3", "5" is kept, and a
                                            // missing or non-numeric value parses to 0 and becomes
                                            // "3".
                                            MeasConfig.SigFig = reader.GetAttribute("DecimalPlaces");

                                            int sigFigInt = 0;

                                            Int32.TryParse(MeasConfig.SigFig, out sigFigInt);

                                            if (sigFigInt < 3)
                                                MeasConfig.SigFig = "3";



                                            // Convert.ToBoolean returns false for a missing
                                            // attribute and throws on text other than
                                            // "True"/"False", which ends the read.
                                            MeasConfig.ZeroBlanking = System.Convert.ToBoolean(reader.GetAttribute("ZeroBlanking"));

                                            MeasConfig.AveragingValue = System.Convert.ToInt32(reader.GetAttribute("Averaging"));



                                        }

                                        break;



                                    //************************************************

                                    //Chart setups

                                    //************************************************

                                    case "Chart":

                                        if (reader.HasAttributes)
                                        {



                                            string instName = reader.GetAttribute("Instrument");



                                            string chartTypeStr = reader.GetAttribute("ChartType");

                                            ClsGlobal.ChartTypeEnum chartType = ClsGlobal.ChartTypeEnum.None;



                                            // A missing or unrecognised ChartType leaves the chart
                                            // type at None.
                                            switch (chartTypeStr)
                                            {

                                                case "Harmonics":
                                                    chartType = ClsGlobal.ChartTypeEnum.Harmonics;
                                                    break;

                                                case "Waveform":
                                                    chartType = ClsGlobal.ChartTypeEnum.Waveform;
                                                    break;

                                            }
                                            bool voltWave = false;
                                            // Only presence matters: WriteXML writes these
                                            // attributes only when the flag is set.
                                            if (reader.GetAttribute("VoltWaveSelected") != null)
                                                voltWave = true;

                                            bool ampWave = false;
                                            if (reader.GetAttribute("AmpWaveSelected") != null)
                                                ampWave = true;

                                            bool wattWave = false;
                                            if (reader.GetAttribute("WattWaveSelected") != null)
                                                wattWave = true;

                                            bool voltHarm = false;
                                            if (reader.GetAttribute("VoltHarmSelected") != null)
                                                voltHarm = true;

                                            bool ampHarm = false;
                                            if (reader.GetAttribute("AmpHarmSelected") != null)
                                                ampHarm = true;

                                            bool wattHarm = false;
                                            if (reader.GetAttribute("WattHarmSelected") != null)
                                                wattHarm = true;



                                            // A missing range or percentage loads as 0.
                                            double voltPkRange = System.Convert.ToDouble(reader.GetAttribute("VoltPKRange"));

                                            double ampPkRange = System.Convert.ToDouble(reader.GetAttribute("AmpPKRange"));

                                            double wattPkRange = System.Convert.ToDouble(reader.GetAttribute("WattPKRange"));

                                            double vPercentage = System.Convert.ToDouble(reader.GetAttribute("VPercentage"));

                                            double aPercentage = System.Convert.ToDouble(reader.GetAttribute("APercentage"));

                                            double wPercentage = System.Convert.ToDouble(reader.GetAttribute("WPercentage"));



                                            int selChannel = System.Convert.ToInt32(reader.GetAttribute("Channel"));

                                            int selGroup = System.Convert.ToInt32(reader.GetAttribute("Group"));



                                            // The tab is created with chart type None when no
                                            // ChartType was saved. If AddTab returns null, the
                                            // saved setup for this chart is dropped.
                                            UcChart2D chartCtrl = MainWnd.MeasureFrame.chartTabControl.AddTab(chartType, false);

                                            if (chartCtrl != null)
                                            {
                                                // The harmonic flags are passed amp first, then
                                                // volt, while the wave flags are passed volt first,
                                                // then amp. This matches the parameter order
                                                // PriorSetupParams expects.
                                                chartCtrl.PriorSetupParams(instName, voltWave, ampWave, wattWave, ampHarm, voltHarm, wattHarm, voltPkRange, ampPkRange, wattPkRange, vPercentage, aPercentage, wPercentage, (InstChNum)selChannel, selGroup);
                                            }
                                        }



                                        break;

                                    //************************************************

                                    //Formulae

                                    //************************************************

                                    case "Formulae":

                                        if (reader.HasAttributes)
                                        {



                                            // Read from the attribute WriteXML fills with its
                                            // firstColumn argument. If the element has no
                                            // attributes, the previous value stays.
                                            FirstColumnCount = System.Convert.ToInt32(reader.GetAttribute("Z"));

                                        }

                                        break;

                                    case "Formula":

                                        if (reader.HasAttributes)
                                        {



                                            // The key is rebuilt as (Y, X), mirroring how WriteXML
                                            // split calcFormulaDict keys. A repeated X/Y pair
                                            // makes FormulaDict.Add throw and ends the read.
                                            int xi = System.Convert.ToInt32(reader.GetAttribute("X"));

                                            int yi = System.Convert.ToInt32(reader.GetAttribute("Y"));

                                            string val = reader.GetAttribute("Value");



                                            FormulaDict.Add(new Tuple<int, int>(yi, xi), val);

                                        }

                                        break;





                                    //************************************************

                                    //Worksheet grid columns

                                    //************************************************

                                    case "ResultsGridColumn":

                                        if (reader.HasAttributes)
                                        {

                                            int theIdx = System.Convert.ToInt32(reader.GetAttribute("Idx"));

                                            var theConvert = new System.Windows.Controls.DataGridLengthConverter();

                                            // The width is converted before the index check, so
                                            // even a skipped entry must hold a parsable width.
                                            System.Windows.Controls.DataGridLength theWidth = (System.Windows.Controls.DataGridLength)theConvert.ConvertFromString(reader.GetAttribute("Width").ToString());



                                            // Skips this element and goes on to the next
                                            // reader.Read, matching WriteXML's rule of not saving
                                            // negative indices.
                                            if (theIdx < 0)
                                                continue;



                                            // A repeated index makes Add throw, which ends the
                                            // rest of the read through the outer catch.
                                            ResColWidthDict.Add(theIdx, theWidth);

                                        }

                                        break;



                                    //************************************************

                                    //Com Ports

                                    //************************************************

                                    case "ComPort":

                                        if (reader.HasAttributes)
                                        {

                                            string comStr = reader.GetAttribute("Com");

                                            // Convert.ToInt16 throws for values outside
                                            // -32768..32767, which stops the read.
                                            Int16 num = System.Convert.ToInt16(reader.GetAttribute("Num"));

                                            ComPorts.Add(new Tuple<string, Int16>(comStr, num));

                                        }

                                        break;



                                    //************************************************

                                    //Network Interfaces

                                    //************************************************

                                    case "NetworkInterface":

                                        if (reader.HasAttributes)
                                        {

                                            string str = reader.GetAttribute("IPAddr");

                                            // Duplicate addresses in the file are dropped, so each
                                            // address is passed to the instrument manager once.
                                            if (!NetworkInterfaceIPs.Contains(str))
                                                NetworkInterfaceIPs.Add(str);

                                        }

                                        break;



                                    //************************************************

                                    //Test Details

                                    //************************************************

                                    case "TestDetails":

                                        if (reader.HasAttributes)
                                        {

                                            // Numeric details that are missing read as 0, and
                                            // missing text details become null.
                                            LaboratoryID = System.Convert.ToInt64(reader.GetAttribute("Laboratory"));
                                            CustomerID = System.Convert.ToInt64(reader.GetAttribute("Customer"));
                                            ProductID = System.Convert.ToInt64(reader.GetAttribute("Product"));
                                            TestOfficer = reader.GetAttribute("TestOfficer");
                                            MinTestTime = System.Convert.ToInt32(reader.GetAttribute("MinTime"));
                                            PowerLimit = System.Convert.ToDouble(reader.GetAttribute("PwrLim"));
                                            NominalVoltage = System.Convert.ToDouble(reader.GetAttribute("NomVlt"));
                                            NominalFrequency = System.Convert.ToDouble(reader.GetAttribute("NomFrq"));
                                            NominalTemperature = System.Convert.ToDouble(reader.GetAttribute("NomTemp"));
                                            TemperatureTolerance = System.Convert.ToDouble(reader.GetAttribute("TempTol"));
                                            MaximumHumidity = System.Convert.ToDouble(reader.GetAttribute("MaxHum"));
                                            TestNotes = reader.GetAttribute("Notes");

                                        }

                                        break;
                                }

                            }

                        }



                        // Reached only when the whole file was read without an exception. The tabs
                        // added during the load are not counted as unsaved changes.
                        MainWnd.MeasureFrame.chartTabControl.HasChanged = false;

                    }

                }

                catch (Exception ex)
                {

                    // The exception is logged and swallowed. Elements read before the failure stay
                    // loaded, and the rest of the file is skipped.
                    ClsLogger.Error("ReadXml", "ReadXml", ex.Message, ClsLogger.Levels.WARN);

                }

            }

            // Restores the caller's culture after both success and failure, and also when the file
            // was missing.
            Thread.CurrentThread.CurrentCulture = old_ci;


            // Runs after every call, even for a missing file, so the instrument manager always
            // ends up matching the freshly loaded, or emptied, ComPorts and NetworkInterfaceIPs
            // lists.
            SendComPortsToInstManager();

            SendNetworkDevicesToInstManager();

        }

    }

}
