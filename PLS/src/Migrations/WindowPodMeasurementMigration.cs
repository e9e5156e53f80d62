/*
 * Changes the database schema for measurement records in both directions under Entity Framework 6
 * Code First migrations. Up adds thirty-six required columns to dbo.PLSMeasurements, six per group
 * for LHFR, LHRR, RHFR, RHRR, Trunk and Hood, and then removes the dbo.EZDevices table. Down
 * undoes both steps: it rebuilds that table's shape, then removes the same columns in the opposite
 * order. The migration runner calls Up when moving past this migration and Down when rolling back
 * below it, using the identifier and target model held by the other half of this partial class.
 */
namespace PLS.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class WindowPodMeasurementMigration : DbMigration
    {
        /// <summary>
        /// Applies the change. Every group follows the same six-column pattern, so adding a seventh
        /// group takes six matching AddColumn calls here and six matching DropColumn calls in Down.
        /// </summary>
        public override void Up()
        {
            // Each column is declared nullable: false, so the matching entity properties must be
            // non-nullable value types (double or int) for the model and the schema to agree.
            AddColumn("dbo.PLSMeasurements", "LHFRWindowDisplacement", c => c.Double(nullable: false));
            // WindowEval is the only integer column in each group; the other five are doubles.
            // Changing a type here without changing the model makes the next scaffolded migration
            // show an AlterColumn.
            AddColumn("dbo.PLSMeasurements", "LHFRWindowEval", c => c.Int(nullable: false));
            AddColumn("dbo.PLSMeasurements", "LHFRDoorOpeningSpeed", c => c.Double(nullable: false));
            AddColumn("dbo.PLSMeasurements", "LHFRNominal", c => c.Double(nullable: false));
            AddColumn("dbo.PLSMeasurements", "LHFRRadius", c => c.Double(nullable: false));
            AddColumn("dbo.PLSMeasurements", "LHFRDisplayValue", c => c.Double(nullable: false));
            // The second group repeats the first group's suffixes with the LHRR prefix. Every name
            // here must stay identical to the one dropped in Down, or a rollback would leave a
            // column behind or fail on a missing one.
            AddColumn("dbo.PLSMeasurements", "LHRRWindowDisplacement", c => c.Double(nullable: false));
            AddColumn("dbo.PLSMeasurements", "LHRRWindowEval", c => c.Int(nullable: false));
            AddColumn("dbo.PLSMeasurements", "LHRRDoorOpeningSpeed", c => c.Double(nullable: false));
            AddColumn("dbo.PLSMeasurements", "LHRRNominal", c => c.Double(nullable: false));
            AddColumn("dbo.PLSMeasurements", "LHRRRadius", c => c.Double(nullable: false));
            AddColumn("dbo.PLSMeasurements", "LHRRDisplayValue", c => c.Double(nullable: false));
            AddColumn("dbo.PLSMeasurements", "RHFRWindowDisplacement", c => c.Double(nullable: false));
            AddColumn("dbo.PLSMeasurements", "RHFRWindowEval", c => c.Int(nullable: false));
            AddColumn("dbo.PLSMeasurements", "RHFRDoorOpeningSpeed", c => c.Double(nullable: false));
            AddColumn("dbo.PLSMeasurements", "RHFRNominal", c => c.Double(nullable: false));
            AddColumn("dbo.PLSMeasurements", "RHFRRadius", c => c.Double(nullable: false));
            AddColumn("dbo.PLSMeasurements", "RHFRDisplayValue", c => c.Double(nullable: false));
            AddColumn("dbo.PLSMeasurements", "RHRRWindowDisplacement", c => c.Double(nullable: false));
            AddColumn("dbo.PLSMeasurements", "RHRRWindowEval", c => c.Int(nullable: false));
            AddColumn("dbo.PLSMeasurements", "RHRRDoorOpeningSpeed", c => c.Double(nullable: false));
            AddColumn("dbo.PLSMeasurements", "RHRRNominal", c => c.Double(nullable: false));
            AddColumn("dbo.PLSMeasurements", "RHRRRadius", c => c.Double(nullable: false));
            AddColumn("dbo.PLSMeasurements", "RHRRDisplayValue", c => c.Double(nullable: false));
            // Trunk and Hood use the same six suffixes as the four prefixed groups, including
            // DoorOpeningSpeed and WindowEval.
            AddColumn("dbo.PLSMeasurements", "TrunkWindowDisplacement", c => c.Double(nullable: false));
            AddColumn("dbo.PLSMeasurements", "TrunkWindowEval", c => c.Int(nullable: false));
            AddColumn("dbo.PLSMeasurements", "TrunkDoorOpeningSpeed", c => c.Double(nullable: false));
            AddColumn("dbo.PLSMeasurements", "TrunkNominal", c => c.Double(nullable: false));
            AddColumn("dbo.PLSMeasurements", "TrunkRadius", c => c.Double(nullable: false));
            AddColumn("dbo.PLSMeasurements", "TrunkDisplayValue", c => c.Double(nullable: false));
            AddColumn("dbo.PLSMeasurements", "HoodWindowDisplacement", c => c.Double(nullable: false));
            AddColumn("dbo.PLSMeasurements", "HoodWindowEval", c => c.Int(nullable: false));
            AddColumn("dbo.PLSMeasurements", "HoodDoorOpeningSpeed", c => c.Double(nullable: false));
            AddColumn("dbo.PLSMeasurements", "HoodNominal", c => c.Double(nullable: false));
            AddColumn("dbo.PLSMeasurements", "HoodRadius", c => c.Double(nullable: false));
            AddColumn("dbo.PLSMeasurements", "HoodDisplayValue", c => c.Double(nullable: false));
            // This runs after all the AddColumn calls. Dropping the table deletes its rows along
            // with it, and nothing in Up copies them elsewhere, so a later Down brings back an
            // empty table.
            DropTable("dbo.EZDevices");
        }
        
        /// <summary>
        /// Reverses Up when rolling back past this migration. It restores structure only; data
        /// removed by Up is not recovered.
        /// </summary>
        public override void Down()
        {
            // Recreates dbo.EZDevices with thirty-seven columns and a Guid primary key on Id.
            // String columns are capped at 4000 characters and may be null; every other column is
            // required. Because the table is created empty, the required columns need no default
            // values here.
            CreateTable(
                "dbo.EZDevices",
                c => new
                    {
                        Id = c.Guid(nullable: false),
                        DeviceNum = c.Int(nullable: false),
                        SlitNum = c.Int(nullable: false),
                        HasSensor1 = c.Boolean(nullable: false),
                        HasSensor2 = c.Boolean(nullable: false),
                        HasSensor3 = c.Boolean(nullable: false),
                        HasMotionStage = c.Boolean(nullable: false),
                        XCOM = c.Int(nullable: false),
                        YCOM = c.Int(nullable: false),
                        Sensor1ID = c.String(maxLength: 4000),
                        Sensor2ID = c.String(maxLength: 4000),
                        Sensor3ID = c.String(maxLength: 4000),
                        SensorCnt = c.Int(nullable: false),
                        IsEZDSensor1 = c.Boolean(nullable: false),
                        IsEZDSensor2 = c.Boolean(nullable: false),
                        Location = c.Byte(nullable: false),
                        Type = c.Byte(nullable: false),
                        IsRotationEnabled = c.Boolean(nullable: false),
                        Width = c.Double(nullable: false),
                        Height = c.Double(nullable: false),
                        Slit1_DSL_Large = c.Double(nullable: false),
                        Slit1_DSL_Small = c.Double(nullable: false),
                        IsDoesNotUseXY = c.Boolean(nullable: false),
                        LiveSensorName = c.String(maxLength: 4000),
                        Sensor2MaterialType = c.String(maxLength: 4000),
                        Sensor2Ingredient_Type = c.String(maxLength: 4000),
                        IsBypass = c.Boolean(nullable: false),
                        RunTime = c.Double(nullable: false),
                        RunUnit = c.Double(nullable: false),
                        ISLogUse = c.Boolean(nullable: false),
                        LogTag = c.String(maxLength: 4000),
                        LogFileName = c.String(maxLength: 4000),
                        FABQryDeviceID = c.Int(nullable: false),
                        UseFABOptical = c.Boolean(nullable: false),
                        ReferenceAngle = c.Double(nullable: false),
                        XPosition = c.Double(nullable: false),
                        YPosition = c.Double(nullable: false),
                    })
                .PrimaryKey(t => t.Id);
            
            // Removes the thirty-six columns in the reverse of the order Up added them, starting
            // with the Hood group. Dropping a column also discards every value stored in it, so
            // measurements recorded for these groups are lost on rollback.
            DropColumn("dbo.PLSMeasurements", "HoodDisplayValue");
            DropColumn("dbo.PLSMeasurements", "HoodRadius");
            DropColumn("dbo.PLSMeasurements", "HoodNominal");
            DropColumn("dbo.PLSMeasurements", "HoodDoorOpeningSpeed");
            DropColumn("dbo.PLSMeasurements", "HoodWindowEval");
            DropColumn("dbo.PLSMeasurements", "HoodWindowDisplacement");
            DropColumn("dbo.PLSMeasurements", "TrunkDisplayValue");
            DropColumn("dbo.PLSMeasurements", "TrunkRadius");
            DropColumn("dbo.PLSMeasurements", "TrunkNominal");
            DropColumn("dbo.PLSMeasurements", "TrunkDoorOpeningSpeed");
            DropColumn("dbo.PLSMeasurements", "TrunkWindowEval");
            DropColumn("dbo.PLSMeasurements", "TrunkWindowDisplacement");
            DropColumn("dbo.PLSMeasurements", "RHRRDisplayValue");
            DropColumn("dbo.PLSMeasurements", "RHRRRadius");
            DropColumn("dbo.PLSMeasurements", "RHRRNominal");
            DropColumn("dbo.PLSMeasurements", "RHRRDoorOpeningSpeed");
            DropColumn("dbo.PLSMeasurements", "RHRRWindowEval");
            DropColumn("dbo.PLSMeasurements", "RHRRWindowDisplacement");
            DropColumn("dbo.PLSMeasurements", "RHFRDisplayValue");
            DropColumn("dbo.PLSMeasurements", "RHFRRadius");
            DropColumn("dbo.PLSMeasurements", "RHFRNominal");
            DropColumn("dbo.PLSMeasurements", "RHFRDoorOpeningSpeed");
            DropColumn("dbo.PLSMeasurements", "RHFRWindowEval");
            DropColumn("dbo.PLSMeasurements", "RHFRWindowDisplacement");
            DropColumn("dbo.PLSMeasurements", "LHRRDisplayValue");
            DropColumn("dbo.PLSMeasurements", "LHRRRadius");
            DropColumn("dbo.PLSMeasurements", "LHRRNominal");
            DropColumn("dbo.PLSMeasurements", "LHRRDoorOpeningSpeed");
            DropColumn("dbo.PLSMeasurements", "LHRRWindowEval");
            DropColumn("dbo.PLSMeasurements", "LHRRWindowDisplacement");
            DropColumn("dbo.PLSMeasurements", "LHFRDisplayValue");
            DropColumn("dbo.PLSMeasurements", "LHFRRadius");
            DropColumn("dbo.PLSMeasurements", "LHFRNominal");
            DropColumn("dbo.PLSMeasurements", "LHFRDoorOpeningSpeed");
            DropColumn("dbo.PLSMeasurements", "LHFRWindowEval");
            // This is the first column Up added, so it is dropped last. Once it runs,
            // dbo.PLSMeasurements holds none of the six-per-group columns that Up introduced.
            DropColumn("dbo.PLSMeasurements", "LHFRWindowDisplacement");
        }
    }
}
