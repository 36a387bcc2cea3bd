/*
 * Ways current is sensed, with explicit values and zero meaning none.
 */
namespace PowerStudio.Wizard
{
	public enum CurrentSense
	{
		None = 0,
		DirectMeasure = 1,
		CurrentTransformer = 2,
		VoltageOutputTransducer = 3
	}
}
