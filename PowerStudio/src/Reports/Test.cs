/*
 * Holds one row of the reports database's Tests table, which ClsTestBase adds or updates when
 * storing a test and reads back to reopen it; the row keeps the details and conditions, the
 * results file keeps the rest.
 */
namespace PowerStudio.Reports
{
    using System;
    using System.Collections.Generic;
    
public class Test
{

    /// <summary>
    /// New tests start not deleted.
    /// </summary>
    public Test()
    {

        this.Deleted = false;

    }


    public long Id { get; set; }

    public Nullable<System.DateTime> DateTime { get; set; }

    /// <summary>
    /// Holds ClsTestBase.TestTypeName; TestTypeFromString reads it back, giving NONE for an unknown
    /// name.
    /// </summary>
    public string TestType { get; set; }

    /// <summary>
    /// Names the file that holds the test's results.
    /// </summary>
    public System.Guid ResultsGuid { get; set; }

    public long ProductId { get; set; }

    public bool Deleted { get; set; }

    public string TestOfficer { get; set; }

    public Nullable<double> Temp { get; set; }

    public Nullable<double> Humid { get; set; }

    public string TempUnits { get; set; }

    public Nullable<double> TempDev { get; set; }

    public Nullable<double> HumidDev { get; set; }

    public long LaboratoryId { get; set; }

    public long CustomerId { get; set; }

    public string Notes { get; set; }

    public string SWVer { get; set; }



    public virtual Product Product { get; set; }

}

}
