/*
 * Names the two chart scaling modes, None and Log.
 */
namespace PowerStudio.Chart2D
{
    public enum ChartScalingEnum
    {
        None,
        Log
    };
}
