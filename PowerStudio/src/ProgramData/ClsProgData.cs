using PowerLink;
using PowerStudio.Error;

namespace PowerStudio.ProgramData
	{
	/// <summary>
	/// Static class containing some of the most important program's data, made global for the purpose of easy access.
	/// </summary>
	public static class ClsProgData
		{
		/// <summary>
		/// Both shared fields are created when the class is first used. Init is a separate call
		/// that the caller must make.
		/// </summary>
		public static void Init()
			{
			MeasurementApps.Init();
			ModeSettings.Init();
			}

		/// <summary>
		/// An object holding all measurement applications
		/// </summary>
		public static ClsMeasurementApps MeasurementApps = new ClsMeasurementApps();

		/// <summary>
		///  An object holding info about measurement capabilities (instrument modes)
		/// </summary>
		public static ClsModeSettings ModeSettings = new ClsModeSettings();
		}
	}
