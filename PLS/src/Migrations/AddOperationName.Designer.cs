namespace PLS.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.4.4")]
    public sealed partial class AddOperationName : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(AddOperationName));
        
        string IMigrationMetadata.Id
        {
            get { return "202603301534293_AddOperationName"; }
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
