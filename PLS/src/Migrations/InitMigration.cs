using System;
using System.CodeDom.Compiler;
using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Infrastructure;

namespace PLS.Migrations
{
    [GeneratedCode("EntityFramework.Migrations", "6.2.0-61023")]
    public sealed class InitMigration : DbMigration, IMigrationMetadata
    {
        public override void Up()
        {
            if (MigrationFlags.AlreadyInitialized)
            {
                MigrationFlags.AlreadyInitialized = false;
                return;
            }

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
            
            CreateTable(
                "dbo.PLSMeasurements",
                c => new
                    {
                        TimeStamp = c.Double(nullable: false),
                        StartTime = c.String(maxLength: 4000),
                        EndTime = c.String(maxLength: 4000),
                        StartPosition = c.String(maxLength: 4000),
                        Path = c.String(maxLength: 4000),
                        AmbientTemperature = c.Double(nullable: false),
                        IsSlotDie = c.Boolean(nullable: false),
                        HoleX = c.Double(nullable: false),
                        HoleY = c.Double(nullable: false),
                        PointHeight = c.Double(nullable: false),
                        PointWidth = c.Double(nullable: false),
                        Distance = c.Double(nullable: false),
                        CurMeasIndex = c.Int(nullable: false),
                        ABitCount = c.String(maxLength: 4000),
                        BBitCount = c.String(maxLength: 4000),
                        CBitCount = c.String(maxLength: 4000),
                        MotionStage = c.Int(nullable: false),
                        MeasIndex = c.Int(nullable: false),
                        ReturnCode = c.Int(nullable: false),
                        DefectType = c.Int(nullable: false),
                        DefectCode = c.String(maxLength: 4000),
                        Slit1_Distance = c.String(maxLength: 4000),
                        Slit1_Thickness = c.String(maxLength: 4000),
                        Slit2_Distance = c.String(maxLength: 4000),
                        Slit2_Thickness = c.String(maxLength: 4000),
                        Material_Thickness = c.Double(nullable: false),
                        IsDefect = c.Boolean(nullable: false),
                        Slit1_X = c.Double(nullable: false),
                        Slit1_Y = c.Double(nullable: false),
                        Slit2_X = c.Double(nullable: false),
                        Slit2_Y = c.Double(nullable: false),
                    })
                .PrimaryKey(t => t.TimeStamp);
            
        }
        
        public override void Down()
        {
            DropTable("dbo.PLSMeasurements");
            DropTable("dbo.EZDevices");
        }
        string IMigrationMetadata.Id
        {
            get { return "202203091502420_InitMigration"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }

        private readonly System.Resources.ResourceManager Resources = new System.Resources.ResourceManager(typeof(InitMigration));
    }
}
