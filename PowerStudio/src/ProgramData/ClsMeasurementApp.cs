/*
 * Describes one measurement application by its specific ID, a generic ID shared by its
 * channel-count variants, a category, an instrument type and the group configuration it uses. The
 * constructor gets the generic ID in two steps: GenericName turns the specific ID into generic
 * display text, and GenID parses that text back. Because of this, the two switch tables must keep
 * identical spellings. The static methods are paired lookups between enum values and display
 * strings (AppName and AppID, CatName and CatID, GenericName and GenID), and unmatched input falls
 * to "None" or a *None enum value. DeepCopy clones the object and gives the clone the result of
 * the group configuration's own DeepCopy.
 */
using System.Windows;
using PowerLink;

namespace PowerStudio.ProgramData
{
    public class ClsMeasurementApp
    {
        /// <summary>
        /// Created in the constructor from the instrument type. The public setter can replace it
        /// with another instance or with null, and DeepCopy then calls DeepCopy on whatever is
        /// stored.
        /// </summary>
        private ClsGroupConfig _Groups;     //group settings for the app

        /// <summary>
        /// None of the four identity fields from here down has a setter, so after construction they
        /// change only in a clone made by MemberwiseClone, which copies their values unchanged.
        /// </summary>
        private MeasurementAppID _ID;
        /// <summary>
        /// Derived from _ID in the constructor, so it stays in step with _ID. Several specific IDs
        /// share one generic value: AppBallastOutput1Ch and AppBallastOutput2Ch both give
        /// GenBallastOutput.
        /// </summary>
        private MeasureAppGenericID _GenericID;
        /// <summary>
        /// Taken as given from the caller; nothing checks that the category fits _ID.
        /// </summary>
        private MeasureAppCategoryID _CategoryID;
        private InstrumentType _Instrument;
        private int _RequiredChannelCount = 1;  //the number of channels required in each group for group alignment

        public ClsMeasurementApp(MeasurementAppID id, MeasureAppCategoryID cat, InstrumentType instrType)
        {
            _ID = id;
            // Worked example: AppPWMDriveEfficiency3Ch gives "PWM Drive Efficiency" from
            // GenericName, which GenID maps to GenPWMDriveEfficiency. An ID with no case in
            // GenericName gives "None", which has no case in GenID, so it falls to GenNone.
            _GenericID = GenID(GenericName(_ID));
            _CategoryID = cat;
            _Instrument = instrType;

            // Each new app starts with a fresh group configuration built for the given instrument
            // type.
            _Groups = new ClsGroupConfig(instrType);
        }

        public ClsGroupConfig Groups
        {
            get { return _Groups; }
            set { _Groups = value; }
        }

        /// <summary>
        /// Starts at 1, and the setter accepts any int, including zero or negative values, without
        /// checking.
        /// </summary>
        public int RequiredChannelCount
        {
            get { return _RequiredChannelCount; }
            set { _RequiredChannelCount = value; }
        }

        public MeasurementAppID ID
        {
            get { return _ID; }
        }

        public MeasureAppGenericID GenericID
        {
            get { return _GenericID; }
        }

        public MeasureAppCategoryID CategoryID
        {
            get { return _CategoryID; }
        }

        public InstrumentType Instrument
        {
            get { return _Instrument; }
        }

        /// <summary>
        /// Returns a clone whose identity fields and RequiredChannelCount match this object.
        /// </summary>
        public ClsMeasurementApp DeepCopy()
        {
            // MemberwiseClone copies every field shallowly, so at this point new_app._Groups still
            // refers to the same object as _Groups.
            var new_app = (ClsMeasurementApp)MemberwiseClone();
            // Replaces that shared reference with the group configuration's own DeepCopy result.
            // If Groups has been set to null, this call throws a NullReferenceException.
            new_app._Groups = _Groups.DeepCopy();
            return new_app;
        }

        /// <summary>
        /// Gives the display name of a specific app, with the channel count in brackets. AppID is
        /// its inverse, so a listed ID comes back unchanged from AppID(AppName(id)), while any
        /// unlisted value, AppNone included, becomes "None" and then AppNone.
        /// </summary>
        public static string AppName(MeasurementAppID id)
        {
            switch (id)
            {
                case MeasurementAppID.AppDefault:
                    return "Default";
                case MeasurementAppID.AppACPower:
                    return "AC Power";
                case MeasurementAppID.AppInverterInput:
                    return "Inverter Input";
                case MeasurementAppID.AppInverterOutput:
                    return "Inverter Output";
                case MeasurementAppID.AppInverterEfficiency:
                    return "Inverter Efficiency";
                case MeasurementAppID.AppBallastInput:
                    return "Ballast Input";
                case MeasurementAppID.AppBallastOutput1Ch:
                    return "Ballast Output [1ch]";
                case MeasurementAppID.AppBallastOutput2Ch:
                    return "Ballast Output [2ch]";
                case MeasurementAppID.AppBalastEfficiency3Ch:
                    return "Ballast Efficiency [3ch]";
                case MeasurementAppID.AppBalastEfficiency2Ch:
                    return "Ballast Efficiency [2ch]";
                case MeasurementAppID.AppLowPowerStandby:
                    return "Low Power Standby";
                case MeasurementAppID.AppStandbyCompliance:
                    return "Full Compliance Standby";
                case MeasurementAppID.AppPWMDriveOutput2Ch:
                    return "PWM Drive Output [2ch]";
                case MeasurementAppID.AppPWMDriveOutput1Ch:
                    return "PWM Drive Output [1ch]";
                case MeasurementAppID.AppPWMDriveEfficiency4Ch:
                    return "PWM Drive Efficiency [4ch]";
                case MeasurementAppID.AppPWMDriveEfficiency3Ch:
                    return "PWM Drive Efficiency [3ch]";
                case MeasurementAppID.AppPWMDriveEfficiency2Ch:
                    return "PWM Drive Efficiency [2ch]";
                case MeasurementAppID.AppEnergyConsumption:
                    return "Energy Consumption";
                default:
                    return "None";
            }
        }

        /// <summary>
        /// Works like AppName but drops the channel suffix, so variants collapse:
        /// AppBalastEfficiency2Ch and AppBalastEfficiency3Ch both give "Ballast Efficiency". The
        /// returned strings are the keys GenID expects, which is how the constructor turns an ID
        /// into a generic ID.
        /// </summary>
        public static string GenericName(MeasurementAppID id)
        {
            switch (id)
            {
                case MeasurementAppID.AppDefault:
                    return "Default";
                case MeasurementAppID.AppACPower:
                    return "AC Power";
                case MeasurementAppID.AppInverterInput:
                    return "Inverter Input";
                case MeasurementAppID.AppInverterOutput:
                    return "Inverter Output";
                case MeasurementAppID.AppInverterEfficiency:
                    return "Inverter Efficiency";
                case MeasurementAppID.AppBallastInput:
                    return "Ballast Input";
                case MeasurementAppID.AppBallastOutput1Ch:
                case MeasurementAppID.AppBallastOutput2Ch:
                    return "Ballast Output";
                case MeasurementAppID.AppBalastEfficiency2Ch:
                case MeasurementAppID.AppBalastEfficiency3Ch:
                    return "Ballast Efficiency";
                case MeasurementAppID.AppLowPowerStandby:
                    return "Low Power Standby";
                case MeasurementAppID.AppStandbyCompliance:
                    return "Full Compliance Standby";
                case MeasurementAppID.AppPWMDriveOutput1Ch:
                case MeasurementAppID.AppPWMDriveOutput2Ch:
                    return "PWM Drive Output";
                case MeasurementAppID.AppPWMDriveEfficiency4Ch:
                case MeasurementAppID.AppPWMDriveEfficiency3Ch:
                case MeasurementAppID.AppPWMDriveEfficiency2Ch:
                    return "PWM Drive Efficiency";
                case MeasurementAppID.AppEnergyConsumption:
                    return "Energy Consumption";
                default:
                    return "None";
            }
        }

        /// <summary>
        /// Parses the strings produced by AppName. A C# string switch compares exactly and
        /// case-sensitively, so "ac power" or a generic name such as "Ballast Output" returns
        /// AppNone, and a null name also reaches the default case.
        /// </summary>
        public static MeasurementAppID AppID(string name)
        {
            switch (name)
            {
                case "Default":
                    return MeasurementAppID.AppDefault;
                case "AC Power":
                    return MeasurementAppID.AppACPower;
                case "Inverter Input":
                    return MeasurementAppID.AppInverterInput;
                case "Inverter Output":
                    return MeasurementAppID.AppInverterOutput;
                case "Inverter Efficiency":
                    return MeasurementAppID.AppInverterEfficiency;
                case "Ballast Input":
                    return MeasurementAppID.AppBallastInput;
                case "Ballast Output [1ch]":
                    return MeasurementAppID.AppBallastOutput1Ch;
                case "Ballast Output [2ch]":
                    return MeasurementAppID.AppBallastOutput2Ch;
                case "Ballast Efficiency [3ch]":
                    return MeasurementAppID.AppBalastEfficiency3Ch;
                case "Ballast Efficiency [2ch]":
                    return MeasurementAppID.AppBalastEfficiency2Ch;
                case "Low Power Standby":
                    return MeasurementAppID.AppLowPowerStandby;
                case "Full Compliance Standby":
                    return MeasurementAppID.AppStandbyCompliance;
                case "PWM Drive Output [2ch]":
                    return MeasurementAppID.AppPWMDriveOutput2Ch;
                case "PWM Drive Output [1ch]":
                    return MeasurementAppID.AppPWMDriveOutput1Ch;
                case "PWM Drive Efficiency [4ch]":
                    return MeasurementAppID.AppPWMDriveEfficiency4Ch;
                case "PWM Drive Efficiency [3ch]":
                    return MeasurementAppID.AppPWMDriveEfficiency3Ch;
                case "PWM Drive Efficiency [2ch]":
                    return MeasurementAppID.AppPWMDriveEfficiency2Ch;
                case "Energy Consumption":
                    return MeasurementAppID.AppEnergyConsumption;
                default:
                    return MeasurementAppID.AppNone;
            }
        }

        /// <summary>
        /// Display names for categories, each of which CatID maps back; any unlisted value becomes
        /// "None" and then CatNone.
        /// </summary>
        public static string CatName(MeasureAppCategoryID id)
        {
            switch (id)
            {
                case MeasureAppCategoryID.CatGeneral:
                    return "General";
                case MeasureAppCategoryID.CatLED:
                    return "LED";
                case MeasureAppCategoryID.CatBallast:
                    return "Ballast";
                case MeasureAppCategoryID.CatStandby:
                    return "Standby Measurements";
                case MeasureAppCategoryID.CatPWMDrive:
                    return "PWM Drive";
                case MeasureAppCategoryID.CatEnergy:
                    return "Energy Measurements";
                default:
                    return "None";
            }
        }

        /// <summary>
        /// Inverse of GenericName, matched exactly. Bracketed specific names such as "Ballast
        /// Output [2ch]" are not keys here, so they give GenNone.
        /// </summary>
        public static MeasureAppGenericID GenID(string name)
        {
            switch (name)
            {
                case "Default":
                    return MeasureAppGenericID.GenDefault;
                case "AC Power":
                    return MeasureAppGenericID.GenACPower;
                case "Inverter Input":
                    return MeasureAppGenericID.GenInverterInput;
                case "Inverter Output":
                    return MeasureAppGenericID.GenInverterOutput;
                case "Inverter Efficiency":
                    return MeasureAppGenericID.GenInverterEfficiency;
                case "Ballast Input":
                    return MeasureAppGenericID.GenBallastInput;
                case "Ballast Output":
                    return MeasureAppGenericID.GenBallastOutput;
                case "Ballast Efficiency":
                    return MeasureAppGenericID.GenBalastEfficiency;
                case "Low Power Standby":
                    return MeasureAppGenericID.GenLowPowerStandby;
                case "Full Compliance Standby":
                    return MeasureAppGenericID.GenStandbyCompliance;
                case "PWM Drive Output":
                    return MeasureAppGenericID.GenPWMDriveOutput;
                case "PWM Drive Efficiency":
                    return MeasureAppGenericID.GenPWMDriveEfficiency;
                case "Energy Consumption":
                    return MeasureAppGenericID.GenEnergyConsumption;
                default:
                    return MeasureAppGenericID.GenNone;
            }
        }

        /// <summary>
        /// Parses CatName output. Any name not among the six listed, including "None" and null,
        /// returns CatNone.
        /// </summary>
        public static MeasureAppCategoryID CatID(string name)
        {
            switch (name)
            {
                case "General":
                    return MeasureAppCategoryID.CatGeneral;
                case "LED":
                    return MeasureAppCategoryID.CatLED;
                case "Ballast":
                    return MeasureAppCategoryID.CatBallast;
                case "Standby Measurements":
                    return MeasureAppCategoryID.CatStandby;
                case "PWM Drive":
                    return MeasureAppCategoryID.CatPWMDrive;
                case "Energy Measurements":
                    return MeasureAppCategoryID.CatEnergy;
                default:
                    return MeasureAppCategoryID.CatNone;
            }
        }
    }
}
