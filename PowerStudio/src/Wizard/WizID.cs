/*
 * Wizard identifiers numbered upward from zero in declared order, so inserting an entry shifts
 * every later value.
 */
namespace PowerStudio.Wizard
{
	public enum WizID: int {
		None = 0,

		LED,
		LedInput,
		LedOutput,
		LedEfficiency,
		
		Ballast,
		BallastInput,
		BallastOutput,
		BallastEfficiency,
		
		Standby,
		StandbyLowPower,
		StandbyCompliance,

		PWMDrive,
		PWMDriveOutput,
		PWMDriveEfficiency,

		Energy,
		EnergyConsumption,

		General,

		ACPower,
	}
	
}
