/*
 * Process-wide flags and a database path shared through static properties; flags start false and
 * the path starts null.
 */
namespace PLS.Migrations
{
    public static class MigrationFlags
    {
        public static bool AlreadyInitialized { get; set; }
        public static bool EmptyDatabase { get; set; }

        public static string DatabaseFilepath { get; set; }
    }
}
