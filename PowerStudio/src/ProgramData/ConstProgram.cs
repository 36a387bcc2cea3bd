namespace PowerStudio.ProgramData
{
    /// <summary>
    /// Values are implicit and follow declaration order, 0 for CatNone up to 6 for CatEnergy;
    /// inserting a member shifts every later value.
    /// </summary>
    public enum MeasureAppCategoryID
    {
        CatNone,
        CatGeneral,
        CatLED,
        CatBallast,
        CatStandby,
        CatPWMDrive,
        CatEnergy
    }


    //This enum is used to modify the application behaviour based on the measurement application
    //relevant information send from measurement unit

    public enum MeasurementAppID
    {
        AppNone,
        AppDefault,
        AppACPower,
        AppInverterInput,
        AppInverterOutput,
        AppInverterEfficiency,
        AppBallastInput,
        AppBallastOutput1Ch,
        AppBallastOutput2Ch,
        AppBalastEfficiency2Ch,
        AppBalastEfficiency3Ch,
        AppLowPowerStandby,
        AppStandbyCompliance,
        AppPWMDriveOutput1Ch,
        AppPWMDriveOutput2Ch,
        AppPWMDriveEfficiency4Ch,
        AppPWMDriveEfficiency3Ch,
        AppPWMDriveEfficiency2Ch,
        AppEnergyConsumption
    }

    /// <summary>
    /// Values are implicit, GenNone = 0, so members must not be reordered.
    /// </summary>
    public enum MeasureAppGenericID
    {
        //
        // This enum is generic representation of actual enum Measurement App ID
        // This Enum is used to enable the keys and buttons based on Measurement Application type.
        // eg if new individual Inverter Input Application type comes then add the new application type only in Measurement App Id
        // Do not change the GenericAppId.
        //
        GenNone,
        GenDefault,
        GenACPower,
        GenInverterInput,
        GenInverterOutput,
        GenInverterEfficiency,
        GenBallastInput,
        GenBallastOutput,
        GenBalastEfficiency,
        GenLowPowerStandby,
        GenStandbyCompliance,
        GenPWMDriveOutput,
        GenPWMDriveEfficiency,
        GenEnergyConsumption
    }



}
