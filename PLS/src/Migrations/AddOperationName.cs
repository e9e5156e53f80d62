/*
 * Adds an optional OperationName text column of up to 4000 characters to dbo.PLSMeasurements;
 * existing rows get null, and Down drops the column.
 */
namespace PLS.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class AddOperationName : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.PLSMeasurements", "OperationName", c => c.String(maxLength: 4000, nullable: true));
        }
        
        public override void Down()
        {
            DropColumn("dbo.PLSMeasurements", "OperationName");
        }
    }
}
