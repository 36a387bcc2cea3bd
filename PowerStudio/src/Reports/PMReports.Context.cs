/*
 * Entity Framework context opened through the PMReportsContainer connection string entry, exposing
 * Contacts, Tests and Products sets.
 */
using System.Data.Entity;
using System.Data.Entity.Infrastructure;

namespace PowerStudio.Reports
{
    public class PMReportsContainer : DbContext
    {
        public PMReportsContainer()
            : base("name=PMReportsContainer")
        {
        }
    
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Throwing here stops Entity Framework from building a model from the classes, so the
            // model has to come from the metadata named in the connection string.
            throw new UnintentionalCodeFirstException();
        }
    
        public DbSet<Contact> Contacts { get; set; }
        public DbSet<Test> Tests { get; set; }
        public DbSet<Product> Products { get; set; }
    }
}
