/*
 * Holds one contact row of the reports database: a company's address and numbers, one person's
 * name and contact details, and a Deleted flag. ClsTestBase looks up a test's laboratory and
 * customer among these rows.
 */
namespace PowerStudio.Reports
{
    using System;
    using System.Collections.Generic;
    
public class Contact
{

    /// <summary>
    /// New contacts start not deleted.
    /// </summary>
    public Contact()
    {

        this.Deleted = false;

    }


    /// <summary>
    /// Key that a Tests row stores as LaboratoryId or CustomerId; ClsTestBase writes 0 there when
    /// the test has no such contact.
    /// </summary>
    public long Id { get; set; }

    public System.DateTime DateCreated { get; set; }

    /// <summary>
    /// The ContactType description: Customer, Laboratory or Manufacturer.
    /// </summary>
    public string Type { get; set; }

    public string CompanyName { get; set; }

    public string Address1st { get; set; }

    public string Address2nd { get; set; }

    public string Address3rd { get; set; }

    public string Address4th { get; set; }

    public string City { get; set; }

    public string StateOrRegion { get; set; }

    public string PostCode { get; set; }

    public string Country { get; set; }

    public string Telephone { get; set; }

    public string Fax { get; set; }

    public string Website { get; set; }

    public string CompanyEmail { get; set; }

    public string FirstName { get; set; }

    public string LastName { get; set; }

    public string MobilePhone { get; set; }

    public string PersonalEmail { get; set; }

    public string Notes { get; set; }

    public bool Deleted { get; set; }

}

}
