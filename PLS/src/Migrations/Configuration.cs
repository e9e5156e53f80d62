/*
 * Ties EF6 migrations to PLSDataContext with automatic migrations off, so only explicit migration
 * classes change the schema; Seed adds no data.
 */
namespace PLS.Migrations
{
    using System.Data.Entity.Migrations;
    using PLS.Data;

    internal sealed class Configuration : DbMigrationsConfiguration<PLSDataContext>
    {
        public Configuration()
        {
            AutomaticMigrationsEnabled = false;
            ContextKey = "PLS.Data.PLSDataContext";
        }

        protected override void Seed(PLSDataContext context)
        {
        }
    }
}
