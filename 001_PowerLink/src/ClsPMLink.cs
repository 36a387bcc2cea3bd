using System;
using NationalInstruments.VisaNS;
using System.ComponentModel;
using PowerLink.Logger;

namespace PowerLink
{
  public enum InstrumentType { NONE, PM1000, PA4000, PM6000, PM3000, PM300, PA1000 };

  public enum ResType { NOMINAL, MIN, MAX };

  public enum CommStatus { OK, WRITE_ERROR, READ_ERROR, POLL_ERROR, VISA_ERROR, UNKNOWN_ERROR };

  public enum MeasStatus { OK, VOLTAGE_OVR, CURRENT_OVR, VOLTANDAMP_OVR, VOLTORAMP_OVR, POLL_TIMEOUT, COM_ERROR, UNKNOWN };

  public enum MeasurementType { Vrms, Arms, Watts, VA, VAr, Freq, PF, Vpkp, Vpkn, Vpk, Apkp, Apkn, Apk, Vdc, Adc, Vrmn, Armn, Vcf, Acf, Z, R, X, 
      Hr, WHr, VAHr, VArHr, AHr, Wav, PFav, CVAr, VAHf, VArHf, Vf, Af, Wf, VAf, VArf, PFf, Vrmnf, Armnf, Vthd, Athd, Vdf, Adf, Vtif, Atif,
      VHarm, AHarm, WHarm, Vrng, Arng};

  /// <summary>
  /// Several names share a value so that each instrument can use its own labels. For example,
  /// Internal1A, External and PA1Internal1A are all 1. A switch on these values can only tell 0, 1
  /// and 2 apart.
  /// </summary>
  public enum Shunt { Internal = 0, Internal30A = 0, PM6Mellato30A = 0, PA1Internal20A = 0, Internal1A = 1, PM6Mellato1A = 1, PA1Internal1A = 1, External = 1, PA4External = 2, PM6External = 2, PA1External = 2 }; // for nomenclature on different instruments

  public enum StartMethod { Manual, Clock, Level };

  internal enum Waveform { Sine = 0, Square = 1, Triangle = 2, Saw = 3, Custom = 4 };

  /// <summary>
  /// PM6 names overlap with the generic ones: PM6_2MHz equals AUTO at 0, and PM6_10MHz equals HIGH
  /// at 1. PM6_5kHz and the names after it count up from 4 in steps of one.
  /// </summary>
  public enum Filter { HIGH = 1, LOW = 2, AUTO = 0, PM1LOWPASS = 3, 
  PM6_2MHz = 0, PM6_10MHz = 1, PM6_2kHz = 4, PM6_5kHz, PM6_10kHz, PM6_20kHz, PM6_50kHz, PM6_100kHz, PM6_200kHz, PM6_500kHz, PM6_1MHz, FIXED
                                                  
  };

  

public enum FreqRange { DEFAULT = 0, F10TO1MHZ = 0, F1TO100HZ = 1, F0P1TO10HZ = 2, LOW = 3, FULL = 4 };

/// <summary>
/// EXT, EXT1 and AUTO are all 2, and SLOWEXT equals EXT2, so these pairs cannot be told apart after
/// conversion.
/// </summary>
public enum FreqSource { VOLTAGE = 0, CURRENT = 1, EXT1 = 2, EXT = 2, AUTO = 2, EXT2 = 3, SLOWEXT = 3 };

/// <summary>
/// Channel numbers start at 1, matching the instrument's numbering.
/// </summary>
public enum InstChNum { Ch1 = 1, Ch2 = 2, Ch3 = 3, Ch4 = 4, Ch5 = 5, Ch6 = 6 };

public enum Mode { NORMAL = 0, AM = 1, PWM = 2, INRUSH = 3, SBY = 4, INT = 5, CH = 6, VF = 7, LPCOMPL = 8 };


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
        _3P7W = 5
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
