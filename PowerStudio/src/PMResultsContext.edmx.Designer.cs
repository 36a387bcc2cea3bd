#pragma warning disable 1591

namespace PowerStudio
{
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    public partial class PMResultsEntities : global::System.Data.Entity.DbContext
    {
        /// <summary>
        /// Initializes a new instance of PMResultsEntities
        /// </summary>
        public PMResultsEntities()
            : base("name=PMResultsEntities")
        {
        }

        protected override void OnModelCreating(global::System.Data.Entity.DbModelBuilder modelBuilder)
        {
          
            throw new global::System.Data.Entity.Infrastructure.UnintentionalCodeFirstException();
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public global::System.Data.Entity.DbSet<Instrument> InstrumentSet { get; set; }

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public global::System.Data.Entity.DbSet<Group> GroupSet { get; set; }

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public global::System.Data.Entity.DbSet<Channel> ChannelSet { get; set; }

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public global::System.Data.Entity.DbSet<Accessory> AccessorySet { get; set; }

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public global::System.Data.Entity.DbSet<MeasResult> MeasResultSet { get; set; }

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public global::System.Data.Entity.DbSet<Session> SessionSet { get; set; }

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public global::System.Data.Entity.DbSet<MeasChannel> MeasChannelSet { get; set; }

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public global::System.Data.Entity.DbSet<VoltHarms> VoltHarmsSet { get; set; }

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public global::System.Data.Entity.DbSet<AmpHarms> AmpHarmsSet { get; set; }
    }
}

#pragma warning restore 1591
