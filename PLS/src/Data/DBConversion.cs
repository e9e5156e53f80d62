using System.Data;
using System.Data.Common;

namespace PLS.Data
{
    /// <summary>
    /// Brings an old daily database up to date: files from older versions have no MPESTimeStamp
    /// column in PLSMeasurements, and after the conversion they read that column as null.
    /// </summary>
    public class DBConversion
    {
        private const string Table = "PLSMeasurements";
        private const string Column = "MPESTimeStamp";

        public DBConversion()
        {
        }

        /// <summary>
        /// Converts the database behind the connection when it still lacks the column.
        /// </summary>
        public DBConversion(string databasefile, DbConnection connection, PLSDataContext context)
        {
            if (FieldCheck(databasefile, connection))
            {
                using (DbCommand command = connection.CreateCommand())
                {
                    command.CommandText = "ALTER TABLE [" + Table + "] ADD [" + Column + "] float NULL";
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// True when the database still needs the conversion (no MPESTimeStamp column).
        /// </summary>
        public bool FieldCheck(string databasefile, DbConnection connection)
        {
            if (connection.State != ConnectionState.Open)
            {
                connection.Open();
            }
            using (DbCommand command = connection.CreateCommand())
            {
                command.CommandText = "SELECT COUNT(*) FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = @table AND COLUMN_NAME = @column";
                DbParameter table = command.CreateParameter();
                table.ParameterName = "@table";
                table.Value = Table;
                command.Parameters.Add(table);
                DbParameter column = command.CreateParameter();
                column.ParameterName = "@column";
                column.Value = Column;
                command.Parameters.Add(column);
                return System.Convert.ToInt32(command.ExecuteScalar()) == 0;
            }
        }
    }
}
