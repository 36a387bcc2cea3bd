using System;
using NationalInstruments.VisaNS;
using System.ComponentModel;
using PowerLink.Logger;

namespace PowerLink
{
  /// <summary>
  /// PowerStudio names other instruments too: those after PA1000 have values of their own and no
  /// PowerLink driver. Its presets name the six driven models by slot (Instr1 to Instr6 are 1 to 6),
  /// and PM3000A and PM4000_PM6000 are the models that InstrTypeFromName reads as PM3000 and PM6000.
  /// </summary>
  public enum InstrumentType { NONE, PM1000, PA4000, PM6000, PM3000, PM300, PA1000,
      Am8, Ami, DigitalPower, DigitalPowerMeter, DryCal, EMSTATXN, InnovativeIPA, Inverter, MX15, Mellato, ND, Noisetek,
      Norma, Other, PM2000, PM2100, PM3003, PM3004, PM3100A, PM3100A_PLUS, PM320E, PM330, PM5000, PM5100, PM5300,
      PM5500, PM6100_PM7100, PM7000, PM8000, PMM, PMMFull, PW3335, PWCA05, PWRElite_DM5, PWRNODE, PWpro, PX5_120,
      PX5_150, Pac263, Pm8, Pm8xx, Pmi, PowerAnalyzer, PowerMeter, RPM, RPMNxG, SC, SHUNT, SPM, UMC, WTRID,
      WattMeter, Zimmer50A, Zimmer5A, _3192, _3193, _373xxx, processAnalyzer,
      Instr1_WT230 = PM1000, Instr2_WT500 = PA4000, Instr3_WT3000 = PM6000, Instr4_WT330 = PM3000,
      Instr5_WT5000 = PM300, Instr6_WT310 = PA1000, PM3000A = PM3000, PM4000_PM6000 = PM6000 };

  /// <summary>
  /// PowerStudio's names: Normal, Avg, TYPICAL and eMN_MVB read the nominal value, Low the
  /// minimum and High the maximum.
  /// </summary>
  public enum ResType { NOMINAL, MIN, MAX, Normal = NOMINAL, Avg = NOMINAL, TYPICAL = NOMINAL, eMN_MVB = NOMINAL,
      Low = MIN, High = MAX };

  /// <summary>
  /// PowerStudio's names follow the PowerLink ones; ERR_NOT_CONNECTED has a value of its own.
  /// </summary>
  public enum CommStatus { OK, WRITE_ERROR, READ_ERROR, POLL_ERROR, VISA_ERROR, UNKNOWN_ERROR, ERR_NOT_CONNECTED,
      NoError = OK, NotWriteable = WRITE_ERROR, NotReadable = READ_ERROR, NotResponding = POLL_ERROR,
      CommsSystemError = VISA_ERROR, UnknownError = UNKNOWN_ERROR };

  /// <summary>
  /// PowerStudio's names: StatusVAOver is voltage and current over range, StatusVoltCurrOver
  /// voltage or current. StatusDisabled, StatusProcessing and measNONE have values of their own.
  /// </summary>
  public enum MeasStatus { OK, VOLTAGE_OVR, CURRENT_OVR, VOLTANDAMP_OVR, VOLTORAMP_OVR, POLL_TIMEOUT, COM_ERROR, UNKNOWN,
      StatusDisabled, StatusProcessing, measNONE, StatusNormal = OK, StatusVoltOver = VOLTAGE_OVR,
      StatusCurrOver = CURRENT_OVR, StatusVAOver = VOLTANDAMP_OVR, StatusVoltCurrOver = VOLTORAMP_OVR,
      StatusConnectionError = COM_ERROR };

  public enum MeasurementType { Vrms, Arms, Watts, VA, VAr, Freq, PF, Vpkp, Vpkn, Vpk, Apkp, Apkn, Apk, Vdc, Adc, Vrmn, Armn, Vcf, Acf, Z, R, X, 
      Hr, WHr, VAHr, VArHr, AHr, Wav, PFav, CVAr, VAHf, VArHf, Vf, Af, Wf, VAf, VArf, PFf, Vrmnf, Armnf, Vthd, Athd, Vdf, Adf, Vtif, Atif,
      VHarm, AHarm, WHarm, Vrng, Arng,
      // Worksheet rows that no instrument measures
      FreqRes, ErrorStatusL1, ErrorStatusL2, FrequencyEfficiency, InputEfficiency, OutputEfficiency, ThreePhaseEfficiency};

  /// <summary>
  /// Several names share a value so that each instrument can use its own labels. For example,
  /// Internal1A, External and PA1Internal1A are all 1. A switch on these values can only tell 0, 1
  /// and 2 apart.
  /// </summary>
  public enum Shunt { Internal = 0, Internal30A = 0, PM6Mellato30A = 0, PA1Internal20A = 0, Internal1A = 1, PM6Mellato1A = 1, PA1Internal1A = 1, External = 1, PA4External = 2, PM6External = 2, PA1External = 2, // for nomenclature on different instruments
      Normal = Internal, _1A = Internal1A, I1A = Internal1A, pm1A = Internal1A, Twentieth1A = Internal1A }; // PowerStudio's names

  public enum StartMethod { Manual, Clock, Level };

  internal enum Waveform { Sine = 0, Square = 1, Triangle = 2, Saw = 3, Custom = 4 };

  /// <summary>
  /// PM6 names overlap with the generic ones: PM6_2MHz equals AUTO at 0, and PM6_10MHz equals HIGH
  /// at 1. PM6_5kHz and the names after it count up from 4 in steps of one.
  /// </summary>
  public enum Filter { HIGH = 1, LOW = 2, AUTO = 0, PM1LOWPASS = 3, 
  PM6_2MHz = 0, PM6_10MHz = 1, PM6_2kHz = 4, PM6_5kHz, PM6_10kHz, PM6_20kHz, PM6_50kHz, PM6_100kHz, PM6_200kHz, PM6_500kHz, PM6_1MHz, FIXED,
  FilterNormal = AUTO, FilterWide = HIGH, FilterHz500 = LOW // PowerStudio's names
                                                  
  };

  

public enum FreqRange { DEFAULT = 0, F10TO1MHZ = 0, F1TO100HZ = 1, F0P1TO10HZ = 2, LOW = 3, FULL = 4 };

/// <summary>
/// EXT, EXT1 and AUTO are all 2, and SLOWEXT equals EXT2, so these pairs cannot be told apart after
/// conversion.
/// </summary>
public enum FreqSource { VOLTAGE = 0, CURRENT = 1, EXT1 = 2, EXT = 2, AUTO = 2, EXT2 = 3, SLOWEXT = 3,
    UrangeU1Freq = VOLTAGE, IrangeI1Freq = CURRENT }; // PowerStudio's names

/// <summary>
/// Channel numbers start at 1, matching the instrument's numbering.
/// </summary>
public enum InstChNum { Ch1 = 1, Ch2 = 2, Ch3 = 3, Ch4 = 4, Ch5 = 5, Ch6 = 6,
    // PowerStudio's names. Channel1and2 is where a wizard's three-phase group starts.
    ChNum1 = Ch1, ChNum2 = Ch2, ChNum3 = Ch3, eIC_1 = Ch1, pmChannelAC1 = Ch1, pmChannelAC2 = Ch2, Channel1and2 = Ch1 };

/// <summary>
/// PowerStudio's names follow. Its standby compliance presets run QuickLowPower, and its energy
/// presets run ElectronicLoad for the integrated results (time, Wh, Ah, VArh), which only INT gives.
/// CTRIPPLE and the modes of instruments without a PowerLink driver have values of their own.
/// </summary>
public enum Mode { NORMAL = 0, AM = 1, PWM = 2, INRUSH = 3, SBY = 4, INT = 5, CH = 6, VF = 7, LPCOMPL = 8,
    CTRIPPLE = 9, Harmonics = 10, Meter = 11, PowerQuality = 12, System = 13,
    Normal = NORMAL, RMS = NORMAL, Ballast = AM, PWMDrive = PWM, Inrush = INRUSH, Standby = SBY, Integrator = INT,
    ElectronicLoad = INT, IEC_CH = CH, IEC_VF = VF, Stb_Compl = LPCOMPL, QuickLowPower = LPCOMPL };


public enum Wiring
    {
        NONE = 0,
        [Description("1p2w")]
        _1P2W = 1,
        [Description("1p3w")]
        _1P3W = 2,
        [Description("3p3w")]
        _3P3W = 3,
        [Description("3p4w")]
        _3P4W = 4,
        [Description("3p7w")]
        _3P7W = 5,
        // PowerStudio's names. _3_3 spans six channels and has a value of its own; CurrentAddSingle
        // and pmW1 add the currents of two channels, as 1p3w does. Each alias repeats the
        // [Description], since ToString may give either name of a value.
        _3_3 = 6,
        Undefined = NONE,
        Unwired = NONE,
        [Description("1p2w")]
        WiringSingle1Phase = _1P2W,
        [Description("1p2w")]
        Single = _1P2W,
        [Description("1p2w")]
        _1 = _1P2W,
        [Description("1p2w")]
        pmW1ph1 = _1P2W,
        [Description("1p3w")]
        CurrentAddSingle = _1P3W,
        [Description("1p3w")]
        _2 = _1P3W,
        [Description("1p3w")]
        pmW1 = _1P3W,
        [Description("3p3w")]
        _3 = _3P3W,
        [Description("3p3w")]
        Delta_3 = _3P3W,
        [Description("3p3w")]
        ThreePhase3Wire = _3P3W,
        [Description("3p4w")]
        _1_1_1 = _3P4W,
        [Description("3p4w")]
        Star_3 = _3P4W,
        [Description("3p4w")]
        ThreePhase4Wire = _3P4W
    };
  


  internal interface IPMLink
  {
    event EventHandler AmpsRangeChangedEvent;

    event EventHandler NewDataAvailableEvent;

    event EventHandler ConfigCompleteEvent;

    ClsPMIdentity Identity { get;set; }

    void Connect();

    void ResetAveraging(int n);

    void ResetInstrument();

    void PostConfig(bool ForceUpload = false);

    void TakeReadings();

    CommStatus WriteConfig(int group);

    CommStatus GetReadings();

  }
}
