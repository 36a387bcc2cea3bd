using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.Entity;
using System.IO;

using PowerStudio.Logger;
using PowerStudio.Error;

namespace PowerStudio.Reports
{
    /// <summary>
    /// Helpers for the reports database; each reading method opens and disposes its own context, so
    /// nothing is cached between calls.
    /// </summary>
    static class ClsReportsDatabase
    {
        public static void SetInitialiser()
        {
            // Must run before the first PMReportsContainer is used, because Entity Framework runs
            // the registered initialiser once per context type on first use.
            Database.SetInitializer(new Initialiser());
        }

        /// <summary>
        /// Read a product description
        /// </summary>
        /// <returns>The description of the tested product, otherwise an empty string</returns>
        public static string ProductDescription(long TestId)
        {
            // An empty string is returned when the id matches no test or the test has no product.
            string strRes = "";
                        
            using (PMReportsContainer aPMReportsContainer = new PMReportsContainer()){
                Test aTest = aPMReportsContainer.Tests.Find(TestId);

                if ((aTest != null) && (aTest.Product != null))
                {
                    strRes = aTest.Product.Description;
                }
            }            

            return strRes;
        }
        /// <summary>
        /// Read tester name
        /// </summary>
        /// <returns>The test officer of the test</returns>
        public static string TestOfficer(long TestId)
        {
            string strRes = "";
                        
            using (PMReportsContainer aPMReportsContainer = new PMReportsContainer())
            {
                // TestId must exist: Find returns null for an unknown id, and the property access
                // then throws.
                strRes = aPMReportsContainer.Tests.Find(TestId).TestOfficer;
            }

            return strRes;
        }

        public static void GenerateDatabase()
        {
            try
            {
                // Initialize(true) below re-runs Initialiser even if it already ran in this
                // process, so the tables are created in the new file.
                PMReportsContainer aPMReportsContainer = new PMReportsContainer();

                // Deleting the file first means CreateIfNotExists always builds a new database, so
                // all stored contacts, products and tests are lost. If DataDirectory is not set,
                // ToString throws and control goes to the catch below.
                string database = Path.Combine(AppDomain.CurrentDomain.GetData("DataDirectory").ToString(), "PMReports.dbf");

                // delete it directly form the filesystem
                File.Delete(database);

                // Create the database if it doesn't exist
                aPMReportsContainer.Database.CreateIfNotExists();

                // force an initialise
                aPMReportsContainer.Database.Initialize(true);

                aPMReportsContainer.SaveChanges();
            }
            catch (Exception ex)
            {
                // Any failure, such as a file in use, is logged as a warning and shown to the
                // user; it is not rethrown.
                ClsLogger.Error("GenerateDatabase", "", ex.Message, ClsLogger.Levels.WARN);
                ClsGlobal.aErrorWindow.DoMsg(ClsError.StudioErrorEnum.REPORTS_DATABASE_WRITE);
                ClsGlobal.aErrorWindow.Show();
            }
        }
  
    
        public class Initialiser :
             IDatabaseInitializer<PMReportsContainer>
        {
            /// <summary>
            /// Only missing tables are created. An existing table is never altered, so a column
            /// added to a CREATE statement below will not reach databases that already have that
            /// table.
            /// </summary>
            public void InitializeDatabase(PMReportsContainer context)
            {
                // Any exception ends the check without a report, and tables after the failing
                // statement are not created. Names are matched case-sensitively, so a table
                // differing only in case is not found and its CREATE fails.
                try
                {
                    //The PMReportsContainer will automatically create a database using Code-First 
                    //if the actual database does not exist. However, because the database will now be persistant and installed
                    //read-only from the plugin and mainexe installers, it must be up-to-date with the latest schema.
                    //If it does not exist, the database is created (this code should never run, since 
                    //the installer should install it) but if it already exists then its 
                    //schema may be older than that of the application. However, the context.Database.CreateIfNotExists()
                    //method does not check for this. Hence, there is a need to ensure the schema is upto date by
                    //if one or more tables are missing then these will be added to the database

                    StringBuilder sql = new StringBuilder();

                    //Returns a list of table names in the currently loaded database
                    List<string> tables = context.Database.SqlQuery<string>("SELECT Name FROM sqlite_master WHERE (type = 'table')").ToList<string>();

                    //---------------

                    if (!tables.Contains("Contacts"))
                    {
                        sql.Append("CREATE TABLE 'Contacts' (");
                        // In SQLite an 'integer PRIMARY KEY' column aliases the rowid, so new rows
                        // get an Id without one being supplied.
                        sql.Append("[Id] integer PRIMARY KEY, ");
                        sql.Append("[DateCreated] datetime NOT NULL, ");
                        sql.Append("[Type] nvarchar(255) NOT NULL, ");
                        sql.Append("[CompanyName] nvarchar(255) NULL, ");
                        sql.Append("[Address1st] nvarchar(255) NULL, ");
                        sql.Append("[Address2nd] nvarchar(255) NULL, ");
                        sql.Append("[Address3rd] nvarchar(255) NULL, ");
                        sql.Append("[Address4th] nvarchar(255) NULL, ");
                        sql.Append("[City] nvarchar(255) NULL, ");
                        sql.Append("[StateOrRegion] nvarchar(255) NULL, ");
                        sql.Append("[PostCode] nvarchar(255) NULL, ");
                        sql.Append("[Country] nvarchar(255) NULL, ");
                        sql.Append("[Telephone] nvarchar(255) NULL, ");
                        sql.Append("[Fax] nvarchar(255) NULL, ");
                        sql.Append("[Website] nvarchar(255) NULL, ");
                        sql.Append("[CompanyEmail] nvarchar(255) NULL, ");
                        sql.Append("[FirstName] nvarchar(255) NULL, ");
                        sql.Append("[LastName] nvarchar(255) NULL, ");
                        sql.Append("[MobilePhone] nvarchar(255) NULL, ");
                        sql.Append("[PersonalEmail] nvarchar(255) NULL, ");
                        sql.Append("[Notes] nvarchar(1000)  NULL, ");
                        sql.Append("[Deleted] bit NOT NULL )");

                        context.Database.ExecuteSqlCommand(sql.ToString());
                    }

                    //---------------

                    if (!tables.Contains("Products"))
                    {
                        // The builder still holds the Contacts statement if that table was just
                        // created; without Clear the two statements would be sent as one.
                        sql.Clear();
                        sql.Append("CREATE TABLE 'Products' (");
                        sql.Append("[Id] integer PRIMARY KEY, ");
                        sql.Append("[DateCreated] datetime NOT NULL, ");
                        sql.Append("[ManufacturerId] int NOT NULL, ");
                        sql.Append("[Description] nvarchar(255) NOT NULL, ");
                        sql.Append("[Model] nvarchar(255) NULL, ");
                        sql.Append("[PartNumber] nvarchar(255) NULL, ");
                        sql.Append("[SerialNum] nvarchar(255) NULL, ");
                        sql.Append("[HardwareRev] nvarchar(255) NULL, ");
                        sql.Append("[FirmwareVer] nvarchar(255) NULL, ");
                        sql.Append("[RatedVoltage] nvarchar(255) NULL, ");
                        sql.Append("[RatedFrequency] nvarchar(255) NULL, ");
                        sql.Append("[DocsReference] nvarchar(255) NULL, ");
                        sql.Append("[ConfigDescription] nvarchar(255) NULL, ");
                        sql.Append("[Notes] nvarchar(1000)  NULL, ");
                        sql.Append("[Deleted] bit NOT NULL )");

                        context.Database.ExecuteSqlCommand(sql.ToString());
                    }

                    //---------------

                    if (!tables.Contains("Tests"))
                    {
                        sql.Clear();
                        sql.Append("CREATE TABLE 'Tests' (");
                        sql.Append("[Id] integer PRIMARY KEY, ");
                        sql.Append("[DateTime] datetime NULL, ");
                        sql.Append("[TestType] nvarchar(255) NOT NULL, ");
                        sql.Append("[ResultsGuid] uniqueidentifier  NOT NULL, ");
                        // ProductId links a test to its Products row. No foreign key is declared,
                        // so the database does not check that the product exists.
                        sql.Append("[ProductId] int NOT NULL, ");
                        sql.Append("[Deleted] bit NOT NULL, ");
                        sql.Append("[TestOfficer] nvarchar(255) NULL, ");
                        sql.Append("[Temp] float NULL, ");
                        sql.Append("[Humid] float NULL, ");
                        sql.Append("[TempUnits] nvarchar(255) NOT NULL, ");
                        sql.Append("[TempDev] float NULL, ");
                        sql.Append("[HumidDev] float NULL, ");
                        sql.Append("[LaboratoryId] int NOT NULL, ");
                        sql.Append("[CustomerId] int NOT NULL, ");
                        sql.Append("[Notes] nvarchar(1000) NULL, ");
                        sql.Append("[SWVer] nvarchar(255) NOT NULL )");

                        context.Database.ExecuteSqlCommand(sql.ToString());
                    }
                    
                    //---------------
                }
                catch { }
            }
        }
    }
}
