namespace PLS.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.2.0-61023")]
    public partial class WindowPodMeasurementMigration : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(WindowPodMeasurementMigration));
        
        string IMigrationMetadata.Id
        {
            get { return "202203091505148_WindowPodMeasurementMigration"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
    }
}
