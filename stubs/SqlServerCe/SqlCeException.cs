// Stand-in for System.Data.SqlServerCe (SQL Server Compact 4.0): SqlCeException, SqlCeError and
// SqlCeErrorCollection, the types that the PLSDataContext copies of 003, 004 and 006 catch and read
// (Errors, HResult, ErrorParameters). The SQL Server Compact engine itself is not here.
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;

namespace System.Data.SqlServerCe
{
    public class SqlCeException : DbException
    {
        public SqlCeException(string message, params SqlCeError[] errors)
            : base(message)
        {
            Errors = new SqlCeErrorCollection(errors);
        }

        public SqlCeErrorCollection Errors { get; }
    }

    public class SqlCeError
    {
        public SqlCeError(int hResult, params string[] errorParameters)
        {
            HResult = hResult;
            ErrorParameters = errorParameters;
        }

        public int HResult { get; }

        public string[] ErrorParameters { get; }
    }

    public class SqlCeErrorCollection : IEnumerable
    {
        private readonly List<SqlCeError> errors;

        internal SqlCeErrorCollection(IEnumerable<SqlCeError> errors)
        {
            this.errors = new List<SqlCeError>(errors);
        }

        public IEnumerator GetEnumerator()
        {
            return errors.GetEnumerator();
        }
    }
}
