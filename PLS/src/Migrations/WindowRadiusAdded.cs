/*
 * Extends the measurements table with six window-radius columns and lets that change be rolled
 * back; the migration's id and target metadata come from the companion partial class.
 */
namespace PLS.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class WindowRadiusAdded : DbMigration
    {
        /// <summary>
        /// Adds six non-nullable double columns, one per window position, to dbo.PLSMeasurements.
        /// </summary>
        public override void Up()
        {
            AddColumn("dbo.PLSMeasurements", "LHFRWindowRadius", c => c.Double(nullable: false));
            AddColumn("dbo.PLSMeasurements", "LHRRWindowRadius", c => c.Double(nullable: false));
            AddColumn("dbo.PLSMeasurements", "RHFRWindowRadius", c => c.Double(nullable: false));
            AddColumn("dbo.PLSMeasurements", "RHRRWindowRadius", c => c.Double(nullable: false));
            AddColumn("dbo.PLSMeasurements", "TrunkWindowRadius", c => c.Double(nullable: false));
            AddColumn("dbo.PLSMeasurements", "HoodWindowRadius", c => c.Double(nullable: false));
        }
        
        /// <summary>
        /// Drops the six columns that Up added, in reverse order, restoring the earlier schema; any
        /// radius values stored in them are discarded.
        /// </summary>
        public override void Down()
        {
            DropColumn("dbo.PLSMeasurements", "HoodWindowRadius");
            DropColumn("dbo.PLSMeasurements", "TrunkWindowRadius");
            DropColumn("dbo.PLSMeasurements", "RHRRWindowRadius");
            DropColumn("dbo.PLSMeasurements", "RHFRWindowRadius");
            DropColumn("dbo.PLSMeasurements", "LHRRWindowRadius");
            DropColumn("dbo.PLSMeasurements", "LHFRWindowRadius");
        }
    }
}
