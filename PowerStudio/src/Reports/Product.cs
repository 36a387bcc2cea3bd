/*
 * Data class describing a product record: identifying and rating fields as text, a creation date,
 * a manufacturer Contact referenced by ManufacturerId, and its Tests.
 */
namespace PowerStudio.Reports
{
    using System;
    using System.Collections.Generic;
    
public class Product
{

    public Product()
    {

        // New products start with Deleted false and an empty Tests set, so tests can be added
        // without a null check.
        this.Deleted = false;

        this.Tests = new HashSet<Test>();

    }


    public long Id { get; set; }

    public long ManufacturerId { get; set; }

    public System.DateTime DateCreated { get; set; }

    public string Description { get; set; }

    public string Model { get; set; }

    public string SerialNum { get; set; }

    public string Notes { get; set; }

    public bool Deleted { get; set; }

    public string HardwareRev { get; set; }

    public string FirmwareVer { get; set; }

    public string PartNumber { get; set; }

    public string RatedVoltage { get; set; }

    public string RatedFrequency { get; set; }

    public string DocsReference { get; set; }

    public string ConfigDescription { get; set; }



    public virtual Contact Manufacturer { get; set; }

    public virtual ICollection<Test> Tests { get; set; }

}

}
