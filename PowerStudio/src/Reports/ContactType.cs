/*
 * Kinds of report contact, each value carrying a Description attribute with its display label;
 * zero means none.
 */
namespace PowerStudio.Reports
{
	public enum ContactType
	{
		[System.ComponentModel.Description("None")]					None = 0,
		[System.ComponentModel.Description("Customer")]				CustomerContact = 1,
		[System.ComponentModel.Description("Laboratory")]			LaboratoryContact = 2,
		[System.ComponentModel.Description("Manufacturer")]			ManufacturerContact = 3
	}
}
