/*
 * Builds, for one instrument model, a dictionary from measurement type to a ClsMeasInfo object. It
 * also counts enabled entries, clones a set and compares two sets. The public constructor runs one
 * branch of a switch on the instrument type, fills the dictionary with plain ClsMeasInfo entries
 * or derived distortion, THD and harmonic entries, then adds one WHarm entry for every model.
 * DeepCopy skips that switch by starting from the private parameterless constructor. It rebuilds
 * the dictionary from each value's own DeepCopy, so a clone mirrors the current contents rather
 * than a fresh default list. Equals checks the instrument type first, then every key of this set
 * against the other set.
 */
using System.Collections.Generic;
namespace PowerLink
{
    // A collection of accuracy info for each of the measurements for a specific configuration
    public class ClsMeasConfig : Dictionary<MeasurementType, ClsMeasInfo>
    {
        /// <summary>
        /// The model this set was built for. Only the public constructor and DeepCopy assign it,
        /// and Equals compares it before any entry. The private constructor leaves it at the enum's
        /// default value until DeepCopy overwrites it.
        /// </summary>
        InstrumentType Instrument;

        /// <summary>
        /// A plain flag with no logic in this class. DeepCopy copies it to the clone along with
        /// IsAmpsBlanked, so a clone keeps both blanking states of its source.
        /// </summary>
        public bool IsVoltsBlanked { get; set; }
        public bool IsAmpsBlanked { get; set; }

        /// <summary>
        /// Walks every entry on each read and nothing is cached. The result reflects any change to
        /// an entry's IsEnabled made after construction. An empty dictionary gives 0. For example,
        /// a PM300 set in which only the Watts and Vrms entries are enabled gives 2, and a set for
        /// a model with no switch case can give at most 1.
        /// </summary>
        public int NumEnabledMeas
        {
            get
            {
                int numEnabled = 0;
                foreach (KeyValuePair<MeasurementType, ClsMeasInfo> pair in this)
                {
                    // Only the value's IsEnabled flag is consulted. The key plays no part in the
                    // count, and derived entries such as the harmonic and THD ones are counted
                    // through the same property.
                    if (pair.Value.IsEnabled)
                        numEnabled++;
                }
                return numEnabled;
            }
        }

        #region Constructors
        /// <summary>
        /// Private, so outside code must build a set through the instrument-based constructor.
        /// DeepCopy uses it to get an empty dictionary without running the switch. Using the public
        /// constructor there would pre-fill the keys, and the copy loop's Add calls would then
        /// throw on the first duplicate.
        /// </summary>
        ClsMeasConfig() { }

        /// <summary>
        /// Fills the dictionary with a fixed entry list for the given model. Dictionary.Add throws
        /// ArgumentException when a key is already present. So within one case each MeasurementType
        /// may appear only once, and no case may add WHarm, because WHarm is added after the switch
        /// for every model. A model that no case lists ends up with WHarm as its only entry.
        /// </summary>
        public ClsMeasConfig(InstrumentType instr)
        {

            // Assigned before the switch, so the field is set even when no case matches and only
            // WHarm gets added.
            Instrument = instr;

            // Some convenient "settings" to allow the table stuff to be copied and paste across the different instrument types
            bool avgEnabled = true;
            // These locals are constant booleans passed straight into the entry constructors.
            // avgEnabled, dashFormatted, dashNotFormatted and isInDataTable are true. avgDisabled,
            // rmnFormatted, rmnNotFormatted and notInDataTable are false. The constructors receive
            // only the raw values, so any two arguments with the same value are interchangeable
            // whatever they are named. For example, dashNotFormatted and the literal true pass the
            // same thing, as do notInDataTable and the literal false.
            bool avgDisabled = false;
            bool dashFormatted = true;
            bool rmnFormatted = false;
            bool dashNotFormatted = true;
            bool rmnNotFormatted = false;
            bool isInDataTable = true;
            bool notInDataTable = false;

            // Exactly one branch runs for a listed model. There is no default branch, so an
            // unlisted InstrumentType falls through to the WHarm addition alone. Each branch is
            // self-contained: changing the entries for one model never affects another, and a new
            // model needs its own case.
            switch (instr)
            {
                // Two enum values share this list. The instr argument still records which of the
                // two was passed, both in the Instrument field and in each entry constructed
                // below. The branch adds 48 entries before WHarm.
                case InstrumentType.PM1000:
                case InstrumentType.PA1000:
                    // Plain entries take the model, a string and four booleans, and derived
                    // entries take the model, a string and three booleans. In this branch every
                    // entry with an empty string passes true (isInDataTable) as its last argument.
                    // Every entry with a non-empty string passes false there, through
                    // notInDataTable or the literal false.
                    Add(MeasurementType.Watts, new ClsMeasInfo(instr, ":SEL:WAT", avgEnabled, dashFormatted, true, notInDataTable));
                    Add(MeasurementType.VA, new ClsMeasInfo(instr, ":SEL:VAS", avgEnabled, dashFormatted, true, notInDataTable));
                    Add(MeasurementType.VAr, new ClsMeasInfo(instr, ":SEL:VAR", avgEnabled, dashFormatted, true, notInDataTable));
                    Add(MeasurementType.Vrms, new ClsMeasInfo(instr, ":SEL:VLT", avgEnabled, rmnFormatted, true, notInDataTable));
                    Add(MeasurementType.Arms, new ClsMeasInfo(instr, ":SEL:AMP", avgDisabled, dashFormatted, true, notInDataTable));
                    Add(MeasurementType.PF, new ClsMeasInfo(instr, ":SEL:PWF", avgEnabled, dashFormatted, true, notInDataTable));
                    Add(MeasurementType.Vpkp, new ClsMeasInfo(instr, ":SEL:VPK+", avgEnabled, rmnFormatted, true, notInDataTable));
                    Add(MeasurementType.Vpkn, new ClsMeasInfo(instr, ":SEL:VPK-", avgEnabled, rmnFormatted, true, notInDataTable));
                    Add(MeasurementType.Apkp, new ClsMeasInfo(instr, ":SEL:APK+", avgDisabled, dashFormatted, true, notInDataTable));
                    Add(MeasurementType.Apkn, new ClsMeasInfo(instr, ":SEL:APK-", avgDisabled, dashFormatted, true, notInDataTable));
                    // Here Vpk and Apk get an empty string while Vpkp, Vpkn, Apkp and Apkn above
                    // get their own strings. The PM3000 and PM300 branches reverse this
                    // arrangement, and the PM6000 branch gives all six a string.
                    Add(MeasurementType.Vpk, new ClsMeasInfo(instr, "", avgEnabled, rmnFormatted, dashNotFormatted, isInDataTable));
                    Add(MeasurementType.Apk, new ClsMeasInfo(instr, "", avgDisabled, dashFormatted, dashNotFormatted, isInDataTable));
                    Add(MeasurementType.Vcf, new ClsMeasInfo(instr, ":SEL:VCF", avgEnabled, rmnFormatted, true, notInDataTable));
                    Add(MeasurementType.Acf, new ClsMeasInfo(instr, ":SEL:ACF", avgDisabled, dashFormatted, true, notInDataTable));
                    Add(MeasurementType.Z, new ClsMeasInfo(instr, ":SEL:IMP", avgEnabled, dashFormatted, true, notInDataTable));
                    // ClsDisMeasurement, ClsTHDMeasurement and ClsHarmMeasurement objects are
                    // stored as dictionary values, so each of these types must derive from
                    // ClsMeasInfo. Their constructors take one boolean fewer than ClsMeasInfo's.
                    Add(MeasurementType.Vdf, new ClsDisMeasurement(instr, "", avgEnabled, rmnFormatted, isInDataTable));
                    Add(MeasurementType.Adf, new ClsDisMeasurement(instr, "", avgDisabled, dashFormatted, isInDataTable));
                    Add(MeasurementType.Freq, new ClsMeasInfo(instr, ":SEL:FRQ", avgDisabled, rmnFormatted, true, notInDataTable));
                    Add(MeasurementType.Vrmn, new ClsMeasInfo(instr, "", avgEnabled, rmnFormatted, dashNotFormatted, isInDataTable));
                    Add(MeasurementType.Armn, new ClsMeasInfo(instr, "", avgDisabled, dashFormatted, dashNotFormatted, isInDataTable));
                    Add(MeasurementType.Vdc, new ClsMeasInfo(instr, ":SEL:VDC", avgEnabled, rmnFormatted, true, notInDataTable));
                    Add(MeasurementType.Adc, new ClsMeasInfo(instr, ":SEL:ADC", avgDisabled, dashFormatted, true, notInDataTable));
                    Add(MeasurementType.R, new ClsMeasInfo(instr, ":SEL:RES", avgEnabled, dashFormatted, true, notInDataTable));
                    Add(MeasurementType.X, new ClsMeasInfo(instr, ":SEL:REA", avgEnabled, dashFormatted, true, notInDataTable));
                    Add(MeasurementType.Vthd, new ClsTHDMeasurement(instr, "", avgEnabled, rmnFormatted, isInDataTable));
                    Add(MeasurementType.Athd, new ClsTHDMeasurement(instr, "", avgDisabled, dashFormatted, isInDataTable));
                    Add(MeasurementType.Vtif, new ClsTHDMeasurement(instr, "", avgEnabled, rmnFormatted, isInDataTable));
                    Add(MeasurementType.Atif, new ClsTHDMeasurement(instr, "", avgDisabled, dashFormatted, isInDataTable));
                    // Hr through AHr pass rmnNotFormatted and the literal false, so both of their
                    // last two booleans are false. This differs from the other non-empty-string
                    // entries above, which pass true in the fifth slot.
                    Add(MeasurementType.Hr, new ClsMeasInfo(instr, ":SEL:HRS", avgDisabled, rmnFormatted, rmnNotFormatted, false));
                    Add(MeasurementType.WHr, new ClsMeasInfo(instr, ":SEL:WHR", avgDisabled, rmnFormatted, rmnNotFormatted, false));
                    Add(MeasurementType.VAHr, new ClsMeasInfo(instr, ":SEL:VAH", avgDisabled, rmnFormatted, rmnNotFormatted, false));
                    Add(MeasurementType.VArHr, new ClsMeasInfo(instr, ":SEL:VRH", avgDisabled, rmnFormatted, rmnNotFormatted, false));
                    Add(MeasurementType.AHr, new ClsMeasInfo(instr, ":SEL:AHR", avgDisabled, rmnFormatted, rmnNotFormatted, false));
                    Add(MeasurementType.Wav, new ClsMeasInfo(instr, "", avgDisabled, rmnFormatted, rmnNotFormatted, isInDataTable));
                    Add(MeasurementType.PFav, new ClsMeasInfo(instr, "", avgDisabled, rmnFormatted, rmnNotFormatted, isInDataTable));
                    Add(MeasurementType.CVAr, new ClsMeasInfo(instr, "", avgDisabled, rmnFormatted, rmnNotFormatted, isInDataTable));
                    Add(MeasurementType.VAHf, new ClsMeasInfo(instr, "", avgDisabled, rmnFormatted, rmnNotFormatted, isInDataTable));
                    Add(MeasurementType.VArHf, new ClsMeasInfo(instr, "", avgDisabled, rmnFormatted, rmnNotFormatted, isInDataTable));
                    Add(MeasurementType.Wf, new ClsMeasInfo(instr, "", avgEnabled, dashFormatted, dashNotFormatted, isInDataTable));
                    Add(MeasurementType.VAf, new ClsMeasInfo(instr, "", avgEnabled, dashFormatted, dashNotFormatted, isInDataTable));
                    Add(MeasurementType.VArf, new ClsMeasInfo(instr, "", avgEnabled, dashFormatted, dashNotFormatted, isInDataTable));
                    Add(MeasurementType.Vf, new ClsMeasInfo(instr, "", avgEnabled, rmnFormatted, dashNotFormatted, isInDataTable));
                    Add(MeasurementType.Af, new ClsMeasInfo(instr, "", avgDisabled, dashFormatted, dashNotFormatted, isInDataTable));
                    Add(MeasurementType.PFf, new ClsMeasInfo(instr, "", avgEnabled, dashFormatted, dashNotFormatted, isInDataTable));
                    Add(MeasurementType.Vrmnf, new ClsMeasInfo(instr, "", avgEnabled, rmnFormatted, dashNotFormatted, isInDataTable));
                    Add(MeasurementType.Armnf, new ClsMeasInfo(instr, "", avgDisabled, dashFormatted, dashNotFormatted, isInDataTable));
                    // The harmonic entries pass the literal false as their last argument, the same
                    // value as notInDataTable, which keeps the empty-versus-non-empty pattern of
                    // this branch intact.
                    Add(MeasurementType.VHarm, new ClsHarmMeasurement(instr, ":SEL:VHM", avgEnabled, rmnFormatted, false));
                    Add(MeasurementType.AHarm, new ClsHarmMeasurement(instr, ":SEL:AHM", avgDisabled, dashFormatted, false));
                    break;
                // Uses the same 48 keys as the PM1000/PA1000 branch. However, Vrmn, Armn, Wav,
                // PFav, CVAr, VAHf, VArHf, Vf, Af, Wf, VAf, VArf and PFf each get their own string
                // here, where that branch passes an empty string and true as the last argument.
                // The same rule still holds: empty strings pair with isInDataTable, and non-empty
                // strings pair with false.
                case InstrumentType.PA4000:
                    Add(MeasurementType.Vrms, new ClsMeasInfo(instr, ":SEL:VLT", avgEnabled, rmnFormatted, true, notInDataTable));
                    Add(MeasurementType.Arms, new ClsMeasInfo(instr, ":SEL:AMP", avgDisabled, dashFormatted, true, notInDataTable));
                    Add(MeasurementType.Watts, new ClsMeasInfo(instr, ":SEL:WAT", avgEnabled, dashFormatted, true, notInDataTable));
                    Add(MeasurementType.VA, new ClsMeasInfo(instr, ":SEL:VAS", avgEnabled, dashFormatted, true, notInDataTable));
                    Add(MeasurementType.VAr, new ClsMeasInfo(instr, ":SEL:VAR", avgEnabled, dashFormatted, true, notInDataTable));
                    Add(MeasurementType.Freq, new ClsMeasInfo(instr, ":SEL:FRQ", avgDisabled, rmnFormatted, true, notInDataTable));
                    Add(MeasurementType.PF, new ClsMeasInfo(instr, ":SEL:PWF", avgEnabled, dashFormatted, true, notInDataTable));
                    Add(MeasurementType.Vpkp, new ClsMeasInfo(instr, ":SEL:VPK+", avgEnabled, rmnFormatted, true, notInDataTable));
                    Add(MeasurementType.Vpkn, new ClsMeasInfo(instr, ":SEL:VPK-", avgEnabled, rmnFormatted, true, notInDataTable));
                    Add(MeasurementType.Apkp, new ClsMeasInfo(instr, ":SEL:APK+", avgDisabled, dashFormatted, true, notInDataTable));
                    Add(MeasurementType.Apkn, new ClsMeasInfo(instr, ":SEL:APK-", avgDisabled, dashFormatted, true, notInDataTable));
                    Add(MeasurementType.Vpk, new ClsMeasInfo(instr, "", avgEnabled, rmnFormatted, dashNotFormatted, isInDataTable));
                    Add(MeasurementType.Apk, new ClsMeasInfo(instr, "", avgDisabled, dashFormatted, dashNotFormatted, isInDataTable));
                    Add(MeasurementType.Vdc, new ClsMeasInfo(instr, ":SEL:VDC", avgEnabled, rmnFormatted, true, notInDataTable));
                    Add(MeasurementType.Adc, new ClsMeasInfo(instr, ":SEL:ADC", avgDisabled, dashFormatted, true, notInDataTable));
                    Add(MeasurementType.Vrmn, new ClsMeasInfo(instr, ":SEL:VRMN", avgEnabled, rmnFormatted, true, notInDataTable));
                    Add(MeasurementType.Armn, new ClsMeasInfo(instr, ":SEL:ARMN", avgDisabled, dashFormatted, true, notInDataTable));
                    Add(MeasurementType.Vcf, new ClsMeasInfo(instr, ":SEL:VCF", avgEnabled, rmnFormatted, true, notInDataTable));
                    Add(MeasurementType.Acf, new ClsMeasInfo(instr, ":SEL:ACF", avgDisabled, dashFormatted, true, notInDataTable));
                    Add(MeasurementType.Z, new ClsMeasInfo(instr, ":SEL:IMP", avgEnabled, dashFormatted, true, notInDataTable));
                    Add(MeasurementType.R, new ClsMeasInfo(instr, ":SEL:RES", avgEnabled, dashFormatted, true, notInDataTable));
                    Add(MeasurementType.X, new ClsMeasInfo(instr, ":SEL:REA", avgEnabled, dashFormatted, true, notInDataTable));
                    Add(MeasurementType.Vdf, new ClsDisMeasurement(instr, "", avgEnabled, rmnFormatted, isInDataTable));
                    Add(MeasurementType.Adf, new ClsDisMeasurement(instr, "", avgDisabled, dashFormatted, isInDataTable));
                    Add(MeasurementType.Vthd, new ClsTHDMeasurement(instr, "", avgEnabled, rmnFormatted, isInDataTable));
                    Add(MeasurementType.Athd, new ClsTHDMeasurement(instr, "", avgDisabled, dashFormatted, isInDataTable));
                    Add(MeasurementType.Vtif, new ClsTHDMeasurement(instr, "", avgEnabled, rmnFormatted, isInDataTable));
                    Add(MeasurementType.Atif, new ClsTHDMeasurement(instr, "", avgDisabled, dashFormatted, isInDataTable));
                    Add(MeasurementType.Hr, new ClsMeasInfo(instr, ":SEL:HR", avgDisabled, rmnFormatted, rmnNotFormatted, false));
                    Add(MeasurementType.WHr, new ClsMeasInfo(instr, ":SEL:WHR", avgDisabled, rmnFormatted, rmnNotFormatted, false));
                    Add(MeasurementType.VAHr, new ClsMeasInfo(instr, ":SEL:VAH", avgDisabled, rmnFormatted, rmnNotFormatted, false));
                    Add(MeasurementType.VArHr, new ClsMeasInfo(instr, ":SEL:VRH", avgDisabled, rmnFormatted, rmnNotFormatted, false));
                    Add(MeasurementType.AHr, new ClsMeasInfo(instr, ":SEL:AHR", avgDisabled, rmnFormatted, rmnNotFormatted, false));
                    // Like Hr through AHr just above, these entries pass rmnNotFormatted and
                    // false, so both trailing booleans are false even though each has its own
                    // string.
                    Add(MeasurementType.Wav, new ClsMeasInfo(instr, ":SEL:WAV", avgDisabled, rmnFormatted, rmnNotFormatted, false));
                    Add(MeasurementType.PFav, new ClsMeasInfo(instr, ":SEL:PFAV", avgDisabled, rmnFormatted, rmnNotFormatted, false));
                    Add(MeasurementType.CVAr, new ClsMeasInfo(instr, ":SEL:CVAR", avgDisabled, rmnFormatted, rmnNotFormatted, false));
                    Add(MeasurementType.VAHf, new ClsMeasInfo(instr, ":SEL:VAHF", avgDisabled, rmnFormatted, rmnNotFormatted, false));
                    Add(MeasurementType.VArHf, new ClsMeasInfo(instr, ":SEL:VARHF", avgDisabled, rmnFormatted, rmnNotFormatted, false));
                    Add(MeasurementType.Vf, new ClsMeasInfo(instr, ":SEL:VF", avgEnabled, rmnFormatted, true, notInDataTable));
                    Add(MeasurementType.Af, new ClsMeasInfo(instr, ":SEL:AF", avgDisabled, dashFormatted, true, notInDataTable));
                    Add(MeasurementType.Wf, new ClsMeasInfo(instr, ":SEL:WF", avgEnabled, dashFormatted, true, notInDataTable));
                    Add(MeasurementType.VAf, new ClsMeasInfo(instr, ":SEL:VAF", avgEnabled, dashFormatted, true, notInDataTable));
                    Add(MeasurementType.VArf, new ClsMeasInfo(instr, ":SEL:VARF", avgEnabled, dashFormatted, true, notInDataTable));
                    Add(MeasurementType.PFf, new ClsMeasInfo(instr, ":SEL:PFF", avgEnabled, dashFormatted, true, notInDataTable));
                    // Only Vrmnf and Armnf keep an empty string among the entries from Vf onward,
                    // and so they are the only two of these passing isInDataTable.
                    Add(MeasurementType.Vrmnf, new ClsMeasInfo(instr, "", avgEnabled, rmnFormatted, dashNotFormatted, isInDataTable));
                    Add(MeasurementType.Armnf, new ClsMeasInfo(instr, "", avgDisabled, dashFormatted, dashNotFormatted, isInDataTable));
                    Add(MeasurementType.VHarm, new ClsHarmMeasurement(instr, ":SEL:VHM", avgEnabled, rmnFormatted, false));
                    Add(MeasurementType.AHarm, new ClsHarmMeasurement(instr, ":SEL:AHM", avgDisabled, dashFormatted, false));
                    break;
                // Also 48 keys, the same set as the two branches above, but here all six peak
                // entries (Vpk, Vpkp, Vpkn, Apk, Apkp, Apkn) carry their own strings. The entries
                // are added in a different order from the other branches, and nothing in this
                // class depends on that order.
                case InstrumentType.PM6000:
                    Add(MeasurementType.Watts, new ClsMeasInfo(instr, ":SEL:WAT", avgEnabled, dashFormatted, true, notInDataTable));
                    Add(MeasurementType.VA, new ClsMeasInfo(instr, ":SEL:VAS", avgEnabled, dashFormatted, true, notInDataTable));
                    Add(MeasurementType.VAr, new ClsMeasInfo(instr, ":SEL:VAR", avgEnabled, dashFormatted, true, notInDataTable));
                    Add(MeasurementType.Vrms, new ClsMeasInfo(instr, ":SEL:VLT", avgEnabled, rmnFormatted, true, notInDataTable));
                    Add(MeasurementType.Arms, new ClsMeasInfo(instr, ":SEL:AMP", avgDisabled, dashFormatted, true, notInDataTable));
                    Add(MeasurementType.PF, new ClsMeasInfo(instr, ":SEL:PWF", avgEnabled, dashFormatted, true, notInDataTable));
                    Add(MeasurementType.Vpk, new ClsMeasInfo(instr, ":SEL:VPK", avgEnabled, rmnFormatted, true, notInDataTable));
                    Add(MeasurementType.Vpkp, new ClsMeasInfo(instr, ":SEL:VPKP", avgEnabled, rmnFormatted, true, notInDataTable));
                    Add(MeasurementType.Vpkn, new ClsMeasInfo(instr, ":SEL:VPKN", avgEnabled, rmnFormatted, true, notInDataTable));
                    Add(MeasurementType.Apk, new ClsMeasInfo(instr, ":SEL:APK", avgDisabled, dashFormatted, true, notInDataTable));
                    Add(MeasurementType.Apkp, new ClsMeasInfo(instr, ":SEL:APKP", avgDisabled, dashFormatted, true, notInDataTable));
                    Add(MeasurementType.Apkn, new ClsMeasInfo(instr, ":SEL:APKN", avgDisabled, dashFormatted, true, notInDataTable));
                    Add(MeasurementType.Vcf, new ClsMeasInfo(instr, ":SEL:VCF", avgEnabled, rmnFormatted, true, notInDataTable));
                    Add(MeasurementType.Acf, new ClsMeasInfo(instr, ":SEL:ACF", avgDisabled, dashFormatted, true, notInDataTable));
                    Add(MeasurementType.Z, new ClsMeasInfo(instr, ":SEL:IMP", avgEnabled, dashFormatted, true, notInDataTable));
                    Add(MeasurementType.Vdf, new ClsDisMeasurement(instr, "", avgEnabled, rmnFormatted, isInDataTable));
                    Add(MeasurementType.Adf, new ClsDisMeasurement(instr, "", avgEnabled, rmnFormatted, isInDataTable));
                    Add(MeasurementType.Freq, new ClsMeasInfo(instr, ":SEL:FRQ", avgDisabled, rmnFormatted, true, notInDataTable));
                    Add(MeasurementType.Vrmn, new ClsMeasInfo(instr, ":SEL:VMN", avgEnabled, rmnFormatted, true, notInDataTable));
                    Add(MeasurementType.Armn, new ClsMeasInfo(instr, ":SEL:AMN", avgDisabled, dashFormatted, true, notInDataTable));
                    // Several strings from here on hold two parts joined by a semicolon. Each is
                    // passed to the constructor as one argument, and this class never splits or
                    // inspects it.
                    Add(MeasurementType.Wf, new ClsMeasInfo(instr, ":SEL:WAT;:SEL:FUN", avgEnabled, dashFormatted, true, notInDataTable));
                    Add(MeasurementType.VAf, new ClsMeasInfo(instr, ":SEL:VAS;:SEL:FUN", avgEnabled, dashFormatted, true, notInDataTable));
                    Add(MeasurementType.VArf, new ClsMeasInfo(instr, ":SEL:VAR;:SEL:FUN", avgEnabled, dashFormatted, true, notInDataTable));
                    Add(MeasurementType.Vf, new ClsMeasInfo(instr, ":SEL:VLT;:SEL:FUN", avgEnabled, rmnFormatted, true, notInDataTable));
                    Add(MeasurementType.Af, new ClsMeasInfo(instr, ":SEL:AMP;:SEL:FUN", avgDisabled, dashFormatted, true, notInDataTable));
                    Add(MeasurementType.PFf, new ClsMeasInfo(instr, ":SEL:PWF;:SEL:FUN", avgEnabled, dashFormatted, true, notInDataTable));
                    // R and X receive identical strings and identical booleans in this branch, so
                    // within this set only their dictionary keys tell them apart.
                    Add(MeasurementType.R, new ClsMeasInfo(instr, ":SEL:IMP;:SEL:FUN", avgEnabled, dashFormatted, true, notInDataTable));
                    Add(MeasurementType.X, new ClsMeasInfo(instr, ":SEL:IMP;:SEL:FUN", avgEnabled, dashFormatted, true, notInDataTable));
                    Add(MeasurementType.Vrmnf, new ClsMeasInfo(instr, ":SEL:VMN;:SEL:FUN", avgEnabled, rmnFormatted, true, notInDataTable));
                    Add(MeasurementType.Armnf, new ClsMeasInfo(instr, ":SEL:AMN;:SEL:FUN", avgDisabled, dashFormatted, true, notInDataTable));
                    Add(MeasurementType.Vdc, new ClsMeasInfo(instr, ":SEL:VDC", avgEnabled, rmnFormatted, true, notInDataTable));
                    Add(MeasurementType.VHarm, new ClsHarmMeasurement(instr, ":SEL:VHM", avgEnabled, rmnFormatted, false));
                    Add(MeasurementType.Adc, new ClsMeasInfo(instr, ":SEL:ADC", avgDisabled, dashFormatted, true, notInDataTable));
                    Add(MeasurementType.AHarm, new ClsHarmMeasurement(instr, ":SEL:AHM", avgDisabled, dashFormatted, false));
                    // From Hr to VArHf, the fifth argument is notInDataTable, which is false, the
                    // same value rmnNotFormatted gives elsewhere. Unlike the first two branches,
                    // Hr, AHr, PFav and CVAr here pair a non-empty string with isInDataTable as
                    // the last argument. WHr, VAHr and VArHr pair theirs with false.
                    Add(MeasurementType.Hr, new ClsMeasInfo(instr, ":SEL:TIM", avgDisabled, rmnFormatted, notInDataTable, isInDataTable));
                    Add(MeasurementType.WHr, new ClsMeasInfo(instr, ":SEL:WHR", avgDisabled, rmnFormatted, notInDataTable, false));
                    Add(MeasurementType.VAHr, new ClsMeasInfo(instr, ":SEL:VAH", avgDisabled, rmnFormatted, notInDataTable, false));
                    Add(MeasurementType.VArHr, new ClsMeasInfo(instr, ":SEL:VRH", avgDisabled, rmnFormatted, notInDataTable, false));
                    Add(MeasurementType.AHr, new ClsMeasInfo(instr, ":SEL:AHR", avgDisabled, rmnFormatted, notInDataTable, isInDataTable));
                    Add(MeasurementType.Wav, new ClsMeasInfo(instr, "", avgDisabled, rmnFormatted, notInDataTable, isInDataTable));
                    Add(MeasurementType.PFav, new ClsMeasInfo(instr, ":SEL:APF", avgDisabled, rmnFormatted, notInDataTable, isInDataTable));
                    Add(MeasurementType.CVAr, new ClsMeasInfo(instr, ":SEL:CVR", avgDisabled, rmnFormatted, notInDataTable, isInDataTable));
                    Add(MeasurementType.VAHf, new ClsMeasInfo(instr, "", avgDisabled, rmnFormatted, notInDataTable, isInDataTable));
                    Add(MeasurementType.VArHf, new ClsMeasInfo(instr, "", avgDisabled, rmnFormatted, notInDataTable, isInDataTable));
                    Add(MeasurementType.Vthd, new ClsTHDMeasurement(instr, "", avgEnabled, rmnFormatted, isInDataTable));
                    Add(MeasurementType.Athd, new ClsTHDMeasurement(instr, "", avgDisabled, dashFormatted, isInDataTable));
                    Add(MeasurementType.Vtif, new ClsTHDMeasurement(instr, "", avgEnabled, rmnFormatted, isInDataTable));
                    Add(MeasurementType.Atif, new ClsTHDMeasurement(instr, "", avgDisabled, dashFormatted, isInDataTable));
                    break;
                // Adds 44 entries: the key set of the earlier branches minus Vdf, Adf, Vtif and
                // Atif. For a set built for this model or for PM300, reading those four keys with
                // the indexer throws KeyNotFoundException, so code shared across models needs
                // TryGetValue or ContainsKey.
                case InstrumentType.PM3000:
                    Add(MeasurementType.Watts, new ClsMeasInfo(instr, ":SEL:WAT", avgEnabled, dashFormatted, true, notInDataTable));
                    Add(MeasurementType.VA, new ClsMeasInfo(instr, ":SEL:VAS", avgEnabled, dashFormatted, true, notInDataTable));
                    Add(MeasurementType.VAr, new ClsMeasInfo(instr, ":SEL:VAR", avgEnabled, dashFormatted, true, notInDataTable));
                    Add(MeasurementType.Vrms, new ClsMeasInfo(instr, ":SEL:VLT", avgEnabled, rmnFormatted, true, notInDataTable));
                    Add(MeasurementType.Arms, new ClsMeasInfo(instr, ":SEL:AMP", avgDisabled, dashFormatted, true, notInDataTable));
                    Add(MeasurementType.PF, new ClsMeasInfo(instr, ":SEL:PWF", avgEnabled, dashFormatted, true, notInDataTable));
                    // Here Vpkp, Vpkn, Apkp and Apkn get empty strings with dashNotFormatted and
                    // isInDataTable, while Vpk and Apk below carry the strings.
                    Add(MeasurementType.Vpkp, new ClsMeasInfo(instr, "", avgEnabled, rmnFormatted, dashNotFormatted, isInDataTable));
                    Add(MeasurementType.Vpkn, new ClsMeasInfo(instr, "", avgEnabled, rmnFormatted, dashNotFormatted, isInDataTable));
                    Add(MeasurementType.Apkp, new ClsMeasInfo(instr, "", avgDisabled, dashFormatted, dashNotFormatted, isInDataTable));
                    Add(MeasurementType.Apkn, new ClsMeasInfo(instr, "", avgDisabled, dashFormatted, dashNotFormatted, isInDataTable));
                    Add(MeasurementType.Vpk, new ClsMeasInfo(instr, ":SEL:VPK", avgEnabled, rmnFormatted, true, notInDataTable));
                    Add(MeasurementType.Apk, new ClsMeasInfo(instr, ":SEL:APK", avgDisabled, dashFormatted, true, notInDataTable));
                    Add(MeasurementType.Vcf, new ClsMeasInfo(instr, ":SEL:VCF", avgEnabled, rmnFormatted, true, notInDataTable));
                    Add(MeasurementType.Acf, new ClsMeasInfo(instr, ":SEL:ACF", avgDisabled, dashFormatted, true, notInDataTable));
                    Add(MeasurementType.Z, new ClsMeasInfo(instr, ":SEL:IMP", avgEnabled, dashFormatted, true, notInDataTable));
                    Add(MeasurementType.Vthd, new ClsTHDMeasurement(instr, "", avgEnabled, rmnFormatted, isInDataTable));
                    Add(MeasurementType.Athd, new ClsTHDMeasurement(instr, "", avgDisabled, dashFormatted, isInDataTable));
                    Add(MeasurementType.Freq, new ClsMeasInfo(instr, ":SEL:FRQ", avgDisabled, rmnFormatted, true, notInDataTable));
                    Add(MeasurementType.Vrmn, new ClsMeasInfo(instr, ":SEL:VMN", avgEnabled, rmnFormatted, true, notInDataTable));
                    Add(MeasurementType.Armn, new ClsMeasInfo(instr, ":SEL:AMN", avgDisabled, dashFormatted, true, notInDataTable));
                    Add(MeasurementType.Hr, new ClsMeasInfo(instr, ":SEL:TIM", avgDisabled, rmnFormatted, rmnNotFormatted, false));
                    Add(MeasurementType.WHr, new ClsMeasInfo(instr, ":SEL:WHR", avgDisabled, rmnFormatted, rmnNotFormatted, false));
                    Add(MeasurementType.VAHr, new ClsMeasInfo(instr, ":SEL:VAH", avgDisabled, rmnFormatted, rmnNotFormatted, false));
                    Add(MeasurementType.VArHr, new ClsMeasInfo(instr, ":SEL:VRH", avgDisabled, rmnFormatted, rmnNotFormatted, false));
                    Add(MeasurementType.AHr, new ClsMeasInfo(instr, ":SEL:AHR", avgDisabled, rmnFormatted, rmnNotFormatted, false));
                    // Wav, VAHf and VArHf pass notInDataTable rather than rmnNotFormatted in the
                    // fifth slot. Both are false, so these three match their neighbours in that
                    // slot and differ only in having an empty string and isInDataTable.
                    Add(MeasurementType.Wav, new ClsMeasInfo(instr, "", avgDisabled, rmnFormatted, notInDataTable, isInDataTable));
                    Add(MeasurementType.PFav, new ClsMeasInfo(instr, ":SEL:APF", avgDisabled, rmnFormatted, rmnNotFormatted, false));
                    Add(MeasurementType.CVAr, new ClsMeasInfo(instr, ":SEL:CVR", avgDisabled, rmnFormatted, rmnNotFormatted, false));
                    Add(MeasurementType.VAHf, new ClsMeasInfo(instr, "", avgDisabled, rmnFormatted, notInDataTable, isInDataTable));
                    Add(MeasurementType.VArHf, new ClsMeasInfo(instr, "", avgDisabled, rmnFormatted, notInDataTable, isInDataTable));
                    Add(MeasurementType.Wf, new ClsMeasInfo(instr, ":SEL:WAT;:SEL:FUN", avgEnabled, dashFormatted, true, notInDataTable));
                    Add(MeasurementType.VAf, new ClsMeasInfo(instr, ":SEL:VAS;:SEL:FUN", avgEnabled, dashFormatted, true, notInDataTable));
                    Add(MeasurementType.VArf, new ClsMeasInfo(instr, ":SEL:VAR;:SEL:FUN", avgEnabled, dashFormatted, true, notInDataTable));
                    Add(MeasurementType.PFf, new ClsMeasInfo(instr, ":SEL:PWF;:SEL:FUN", avgEnabled, dashFormatted, true, notInDataTable));
                    Add(MeasurementType.Vf, new ClsMeasInfo(instr, ":SEL:VLT;:SEL:FUN", avgEnabled, rmnFormatted, true, notInDataTable));
                    Add(MeasurementType.Af, new ClsMeasInfo(instr, ":SEL:AMP;:SEL:FUN", avgDisabled, dashFormatted, true, notInDataTable));
                    Add(MeasurementType.R, new ClsMeasInfo(instr, ":SEL:IMP;:SEL:FUN", avgEnabled, dashFormatted, true, notInDataTable));
                    Add(MeasurementType.X, new ClsMeasInfo(instr, ":SEL:IMP;:SEL:FUN", avgEnabled, dashFormatted, true, notInDataTable));
                    Add(MeasurementType.Vrmnf, new ClsMeasInfo(instr, ":SEL:VMN;:SEL:FUN", avgEnabled, rmnFormatted, true, notInDataTable));
                    Add(MeasurementType.Armnf, new ClsMeasInfo(instr, ":SEL:AMN;:SEL:FUN", avgDisabled, dashFormatted, true, notInDataTable));
                    // Vdc and Adc in this branch pair a non-empty string with dashNotFormatted and
                    // isInDataTable. In every other branch these two keys pass true and false
                    // instead.
                    Add(MeasurementType.Vdc, new ClsMeasInfo(instr, ":SEL:VDC", avgEnabled, rmnFormatted, dashNotFormatted, isInDataTable));
                    Add(MeasurementType.VHarm, new ClsHarmMeasurement(instr, ":SEL:VHM", avgEnabled, rmnFormatted, false));
                    Add(MeasurementType.Adc, new ClsMeasInfo(instr, ":SEL:ADC", avgDisabled, dashFormatted, dashNotFormatted, isInDataTable));
                    Add(MeasurementType.AHarm, new ClsHarmMeasurement(instr, ":SEL:AHM", avgDisabled, dashFormatted, false));
                    break;
                // Adds the same 44 keys as the PM3000 branch, so the same four lookups are
                // missing. Its paired strings for Wf through PFf use a different second part from
                // the ones in the PM3000 and PM6000 branches.
                case InstrumentType.PM300:
                    Add(MeasurementType.Watts, new ClsMeasInfo(instr, ":SEL:WAT", avgEnabled, dashFormatted, true, notInDataTable));
                    Add(MeasurementType.VA, new ClsMeasInfo(instr, ":SEL:VAS", avgEnabled, dashFormatted, true, notInDataTable));
                    Add(MeasurementType.VAr, new ClsMeasInfo(instr, ":SEL:VAR", avgEnabled, dashFormatted, true, notInDataTable));
                    Add(MeasurementType.Vrms, new ClsMeasInfo(instr, ":SEL:VLT", avgEnabled, rmnFormatted, true, notInDataTable));
                    Add(MeasurementType.Arms, new ClsMeasInfo(instr, ":SEL:AMP", avgDisabled, dashFormatted, true, notInDataTable));
                    Add(MeasurementType.PF, new ClsMeasInfo(instr, ":SEL:PWF", avgEnabled, dashFormatted, true, notInDataTable));
                    Add(MeasurementType.Vpkp, new ClsMeasInfo(instr, "", avgEnabled, rmnFormatted, dashNotFormatted, isInDataTable));
                    Add(MeasurementType.Vpkn, new ClsMeasInfo(instr, "", avgEnabled, rmnFormatted, dashNotFormatted, isInDataTable));
                    Add(MeasurementType.Apkp, new ClsMeasInfo(instr, "", avgDisabled, dashFormatted, dashNotFormatted, isInDataTable));
                    Add(MeasurementType.Apkn, new ClsMeasInfo(instr, "", avgDisabled, dashFormatted, dashNotFormatted, isInDataTable));
                    Add(MeasurementType.Vpk, new ClsMeasInfo(instr, ":SEL:VPK", avgEnabled, rmnFormatted, true, notInDataTable));
                    Add(MeasurementType.Apk, new ClsMeasInfo(instr, ":SEL:APK", avgDisabled, dashFormatted, true, notInDataTable));
                    Add(MeasurementType.Vcf, new ClsMeasInfo(instr, ":SEL:VCF", avgEnabled, rmnFormatted, true, notInDataTable));
                    Add(MeasurementType.Acf, new ClsMeasInfo(instr, ":SEL:ACF", avgDisabled, dashFormatted, true, notInDataTable));
                    Add(MeasurementType.Freq, new ClsMeasInfo(instr, ":SEL:FRQ", avgDisabled, rmnFormatted, true, notInDataTable));
                    Add(MeasurementType.Z, new ClsMeasInfo(instr, ":SEL:IMP", avgEnabled, dashFormatted, true, notInDataTable));
                    Add(MeasurementType.Vrmn, new ClsMeasInfo(instr, "", avgEnabled, rmnFormatted, dashNotFormatted, isInDataTable));
                    Add(MeasurementType.Armn, new ClsMeasInfo(instr, "", avgDisabled, dashFormatted, dashNotFormatted, isInDataTable));
                    // Hr has an empty string here with isInDataTable. WHr through AHr pass true
                    // and notInDataTable with their strings, matching the plain measurements
                    // rather than the false-false pattern of the first two branches.
                    Add(MeasurementType.Hr, new ClsMeasInfo(instr, "", avgDisabled, rmnFormatted, rmnNotFormatted, isInDataTable));
                    Add(MeasurementType.WHr, new ClsMeasInfo(instr, ":SEL:WHR", avgDisabled, rmnFormatted, true, notInDataTable));
                    Add(MeasurementType.VAHr, new ClsMeasInfo(instr, ":SEL:VAH", avgDisabled, rmnFormatted, true, notInDataTable));
                    Add(MeasurementType.VArHr, new ClsMeasInfo(instr, ":SEL:VRH", avgDisabled, rmnFormatted, true, notInDataTable));
                    Add(MeasurementType.AHr, new ClsMeasInfo(instr, ":SEL:AHR", avgDisabled, rmnFormatted, true, notInDataTable));
                    Add(MeasurementType.Wav, new ClsMeasInfo(instr, "", avgDisabled, rmnFormatted, notInDataTable, isInDataTable));
                    Add(MeasurementType.PFav, new ClsMeasInfo(instr, ":SEL:APF", avgDisabled, rmnFormatted, true, notInDataTable));
                    Add(MeasurementType.CVAr, new ClsMeasInfo(instr, "", avgDisabled, rmnFormatted, notInDataTable, isInDataTable));
                    Add(MeasurementType.VAHf, new ClsMeasInfo(instr, "", avgDisabled, rmnFormatted, notInDataTable, isInDataTable));
                    Add(MeasurementType.VArHf, new ClsMeasInfo(instr, "", avgDisabled, rmnFormatted, notInDataTable, isInDataTable));
                    Add(MeasurementType.Vdc, new ClsMeasInfo(instr, ":SEL:VDC", avgEnabled, rmnFormatted, true, notInDataTable));
                    Add(MeasurementType.Adc, new ClsMeasInfo(instr, ":SEL:ADC", avgDisabled, dashFormatted, true, notInDataTable));
                    Add(MeasurementType.R, new ClsMeasInfo(instr, ":SEL:RES", avgEnabled, dashFormatted, true, notInDataTable));
                    Add(MeasurementType.X, new ClsMeasInfo(instr, ":SEL:REA", avgEnabled, dashFormatted, true, notInDataTable));
                    Add(MeasurementType.Vthd, new ClsTHDMeasurement(instr, "", avgEnabled, rmnFormatted, isInDataTable));
                    Add(MeasurementType.Athd, new ClsTHDMeasurement(instr, "", avgDisabled, dashFormatted, isInDataTable));
                    // Same semicolon-joined form as in the PM6000 and PM3000 branches. Each string
                    // still arrives at the constructor as one argument.
                    Add(MeasurementType.Wf, new ClsMeasInfo(instr, ":SEL:WAT;:SEL:FND", avgEnabled, dashFormatted, true, notInDataTable));
                    Add(MeasurementType.VAf, new ClsMeasInfo(instr, ":SEL:VAS;:SEL:FND", avgEnabled, dashFormatted, true, notInDataTable));
                    Add(MeasurementType.VArf, new ClsMeasInfo(instr, ":SEL:VAR;:SEL:FND", avgEnabled, dashFormatted, true, notInDataTable));
                    Add(MeasurementType.Vf, new ClsMeasInfo(instr, ":SEL:VLT;:SEL:FND", avgEnabled, rmnFormatted, true, notInDataTable));
                    Add(MeasurementType.Af, new ClsMeasInfo(instr, ":SEL:AMP;:SEL:FND", avgDisabled, dashFormatted, true, notInDataTable));
                    Add(MeasurementType.PFf, new ClsMeasInfo(instr, ":SEL:PWF;:SEL:FND", avgEnabled, dashFormatted, true, notInDataTable));
                    Add(MeasurementType.Vrmnf, new ClsMeasInfo(instr, "", avgEnabled, rmnFormatted, dashNotFormatted, isInDataTable));
                    Add(MeasurementType.Armnf, new ClsMeasInfo(instr, "", avgDisabled, dashFormatted, dashNotFormatted, isInDataTable));
                    Add(MeasurementType.VHarm, new ClsHarmMeasurement(instr, ":SEL:VHM", avgEnabled, rmnFormatted, false));
                    Add(MeasurementType.AHarm, new ClsHarmMeasurement(instr, ":SEL:AHM", avgDisabled, dashFormatted, false));
                    // After any branch, or none, WHarm is added with an empty string and
                    // isInDataTable. The resulting total is 49 entries for PM1000, PA1000, PA4000
                    // and PM6000, 45 for PM3000 and PM300, and 1 for an unlisted model. A case
                    // that returned instead of breaking would leave WHarm out.
                    break;
            }

            // Add for ALL instruments
            Add(MeasurementType.WHarm, new ClsHarmMeasurement(instr, "", avgEnabled, dashFormatted, isInDataTable));
        }

        /// <summary>
        /// Starts from the private constructor, copies the instrument and both blanking flags, then
        /// adds every key with its value's DeepCopy. The clone holds exactly the entries this set
        /// holds at call time, including any changes made to them since construction, rather than
        /// the default list for the model. How deep each entry copy goes is up to each value's
        /// DeepCopy.
        /// </summary>
        public ClsMeasConfig DeepCopy()
        {
            // Makes sure a "hard" copy is made so the changes to one variable doesn't affect the other

            ClsMeasConfig newConfig = new ClsMeasConfig();
            // Both blanking flags are copied before the entries. They are independent bools, so
            // order does not matter, but leaving either out would silently reset it to false on
            // the clone.
            newConfig.IsAmpsBlanked = IsAmpsBlanked;
            newConfig.IsVoltsBlanked = IsVoltsBlanked;
            // Needed because the private constructor does not set the instrument, and Equals would
            // otherwise see the clone as built for a different model.
            newConfig.Instrument = Instrument;

            // Iterating this while adding to a separate dictionary is allowed; only modifying this
            // set during the loop would throw.
            foreach (KeyValuePair<MeasurementType, ClsMeasInfo> pair in this)
            {
                // Keys are enum values and are shared as they are. Only the values are cloned. Add
                // cannot throw here, because the source keys are already unique and newConfig
                // starts empty.
                newConfig.Add(pair.Key, pair.Value.DeepCopy());
            }

            return newConfig;
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Returns true only when obj is a non-null object of exactly this runtime type built for
        /// the same instrument, and every key of this set has a matching entry in obj for which
        /// ClsMeasInfo.Equals returns true. For example, take two PM300 sets that differ in one
        /// entry's value. The instrument check gives true, that key gives false, and the combined
        /// result stays false for the rest of the loop.
        /// </summary>
        public override bool Equals(object obj)
        {
            // Stays false when obj is null or of another type, since the block below is then
            // skipped.
            bool equal = false;
            // Compares runtime types with GetType rather than using is, so an instance of a class
            // derived from ClsMeasConfig never compares equal to a plain ClsMeasConfig.
            if (obj != null && GetType() == obj.GetType())
            {
                // The cast cannot fail after the exact type check above.
                ClsMeasConfig compareTo = (ClsMeasConfig)obj;
                // Seeds the result with instrument equality. If the models differ, the loop below
                // cannot bring the result back to true, because it only ANDs in further
                // conditions.
                equal = compareTo.Instrument == Instrument;

                // Iterate through list comparing values
                foreach (KeyValuePair<MeasurementType, ClsMeasInfo> pair in this)
                {
                    // A key held by this set but missing from the other set makes the result
                    // false, for example when comparing sets built for models with different
                    // entry lists.
                    ClsMeasInfo other;
                    // &= keeps walking after a mismatch instead of leaving the loop early. &&
                    // skips pair.Value.Equals when TryGetValue fails, so Equals is never called
                    // with the null that TryGetValue leaves in other.
                    equal &= compareTo.TryGetValue(pair.Key, out other) && pair.Value.Equals(other);
                }
            }

            // For a matching type, the value is the instrument comparison ANDed with every per-key
            // result. For a null or differently typed obj, it is the initial false.
            return equal;
        }

        /// <summary>
        /// Passes through the inherited object hash. Dictionary does not override GetHashCode, so
        /// the value depends on the instance, not on its contents.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        #endregion

    }
}
