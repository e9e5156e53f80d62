/*
 * Creates dbo.PLSVinTrackings with one row per VIN of up to 32 characters, holding two required
 * boolean flags and a required integer. Vin is the primary key and also gets a named unique index.
 */
namespace PLS.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class AddVinTracking : DbMigration
    {
        public override void Up()
        {
            CreateTable(
                "dbo.PLSVinTrackings",
                c => new
                    {
                        Vin = c.String(nullable: false, maxLength: 32),
                        Discone = c.Boolean(nullable: false),
                        Disctwo = c.Boolean(nullable: false),
                        Romer = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Vin)
                .Index(t => t.Vin, unique: true, name: "IX_PLSVinTracking_Vin");
            
        }
        
        public override void Down()
        {
            // The named index is dropped before the table that holds it.
            DropIndex("dbo.PLSVinTrackings", "IX_PLSVinTracking_Vin");
            DropTable("dbo.PLSVinTrackings");
        }
    }
}
