// Stand-in for the ExcelDataReader 2.x API in namespace Excel (ExcelReaderFactory.CreateOpenXmlReader,
// IExcelDataReader.AsDataSet and Dispose), as PLS/src/Controls/Summary/ShiftBarControl.xaml.cs calls it.
// It hands on to the served ExcelDataReader 3.6.0: AsDataSet makes one DataTable a sheet from the
// 3.6.0 reader's rows, the first row included, an empty cell as DBNull.
using System;
using System.Data;
using System.IO;

namespace Excel
{
    public interface IExcelDataReader : IDisposable
    {
        DataSet AsDataSet();
    }

    public static class ExcelReaderFactory
    {
        /// <summary>A reader of the .xlsx workbook in the stream.</summary>
        public static IExcelDataReader CreateOpenXmlReader(Stream fileStream)
        {
            return new OpenXmlReader(ExcelDataReader.ExcelReaderFactory.CreateOpenXmlReader(fileStream));
        }

        private class OpenXmlReader : IExcelDataReader
        {
            private readonly ExcelDataReader.IExcelDataReader reader;

            public OpenXmlReader(ExcelDataReader.IExcelDataReader reader)
            {
                this.reader = reader;
            }

            public DataSet AsDataSet()
            {
                var dataSet = new DataSet();
                reader.Reset();
                do
                {
                    var table = new DataTable(reader.Name);
                    while (reader.Read())
                    {
                        while (table.Columns.Count < reader.FieldCount)
                            table.Columns.Add(null, typeof(object));
                        var row = table.NewRow();
                        for (int i = 0; i < reader.FieldCount; i++)
                            row[i] = reader.GetValue(i) ?? DBNull.Value;
                        table.Rows.Add(row);
                    }
                    dataSet.Tables.Add(table);
                }
                while (reader.NextResult());
                return dataSet;
            }

            public void Dispose()
            {
                reader.Dispose();
            }
        }
    }
}
