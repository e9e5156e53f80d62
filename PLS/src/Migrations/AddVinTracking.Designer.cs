namespace PLS.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.4.4")]
    public sealed partial class AddVinTracking : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(AddVinTracking));
        
        string IMigrationMetadata.Id
        {
            get { return "202609182138491_AddVinTracking"; }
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
