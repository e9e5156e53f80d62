using System;
using System.Collections.Generic;
using System.Linq;
using ClosedXML.Excel;
using CalvoMex.Properties;
using CalvoMex.UI.Windows;
using System.IO;
using System.Windows;

namespace CalvoMex.MeasurementHeader.Model
{
    /// <summary>
    /// Represents the header of a measurement file.
    /// </summary>
    public class Header
    {
        /// <summary>
        /// Filename of the header when it is saved.
        /// </summary>
        public const string FILENAME_HEADER = "header.csv";

        /// <summary>
        /// The list of date-time values in this header.
        /// </summary>
        public IReadOnlyList<DateTimeFieldValue> DateTimeValues { get; }

        /// <summary>
        /// The list of string values in this header.
        /// </summary>
        public IReadOnlyList<StringFieldValue> StringValues { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="Header"/> class.
        /// </summary>
        /// <param name="dateTimeValue">A list of date-time values.</param>
        /// <param name="stringValue">A list of string values.</param>
        private Header(IReadOnlyList<DateTimeFieldValue> dateTimeValue, IReadOnlyList<StringFieldValue> stringValue)
        {
            // The lists are stored as given. CreateFrom hands in fresh copies, so nothing outside
            // can change them.
            StringValues = stringValue ?? throw new ArgumentNullException(nameof(stringValue));
            DateTimeValues = dateTimeValue ?? throw new ArgumentNullException(nameof(dateTimeValue));
        }

        /// <summary>
        /// Write this header to the workbook.
        /// </summary>
        /// <param name="worksheet">The worksheet to which to write the header.</param>
        public void WriteToXlsxWorksheet(ref IXLWorksheet worksheet)
        {
            // Both kinds are merged so that the columns follow the field index whatever the kind.
            var worksheetLines = new List<(int Index, string Label, string Content)>();
            foreach (var stringValue in StringValues)
            {
                var line = (stringValue.Header.Index, stringValue.Header.Label, stringValue.String);
                worksheetLines.Add(line);
            }
            foreach (var dateTimeValue in DateTimeValues)
            {
                // Dates are written as text in their own format, so the cell holds a string, not a
                // date.
                var line = (dateTimeValue.Header.Index, dateTimeValue.Header.Label, dateTimeValue.DateTime.ToString(dateTimeValue.DateTimeFormat));
                worksheetLines.Add(line);
            }
            worksheetLines.Sort((lhs, rhs) => { return lhs.Index.CompareTo(rhs.Index); });
            // Row 1 holds labels and row 2 holds values, one column per field from A. For example,
            // three fields fill A1:C2.
            int currentRow = 1;
            int currentColumn = 1;
            foreach (var field in worksheetLines)
            {
                worksheet.Row(currentRow).Cell(currentColumn).Value = field.Label;
                worksheet.Row(currentRow + 1).Cell(currentColumn).Value = field.Content;
                currentColumn += 1;
            }
        }

        /// <summary>
        /// Write this header to the Stream.
        /// </summary>
        /// <param name="headerStream">Content of the header.</param>
        public void WriteToStream(Stream headerStream)
        {
            string data = "";
            var lines = new List<(int Index, string Label, string Content)>();
            foreach (var stringValue in StringValues)
            {
                var line = (stringValue.Header.Index, stringValue.Header.Label, stringValue.String);
                lines.Add(line);
            }
            foreach (var dateTimeValue in DateTimeValues)
            {
                int index = dateTimeValue.Header.Index;
                string label = dateTimeValue.Header.Label;
                DateTime Datetime = dateTimeValue.DateTime;
                lines.Add((index, label, Datetime.ToString(dateTimeValue.DateTimeFormat)));
            }
            lines.Sort((lhs, rhs) => { return lhs.Index.CompareTo(rhs.Index); });

            foreach (var line in lines)
            {
                string field = line.Label;
                // Each label is wrapped in double quotes. For example, labels Operator and Date
                // give "Operator","Date".
                data = data + "\"" + field + "\",";
            }
            // Drops the trailing comma. With no fields the whole output is a single "\n", which
            // ReadFromStream reads back as null.
            if (data.EndsWith(","))
            {
                data = data.Remove(data.Length - 1, 1);
            }
            data += "\n";
            foreach (var line in lines)
            {
                string field = line.Content;
                data = data + "\"" + field + "\",";
            }
            if (data.EndsWith(","))
            {
                data = data.Remove(data.Length - 1, 1);
            }

            headerStream.Flush();
            headerStream.Position = 0;
            // Byte count rather than character count, because non-ASCII characters take several
            // bytes in UTF-8. For example, "A" then "x", each quoted, gives 7 bytes.
            var sLen = System.Text.Encoding.UTF8.GetBytes(data).Length;
            // Truncates the stream to the new length so that leftovers of longer earlier content
            // vanish. The stream must be seekable and writable.
            headerStream.SetLength(sLen);
            headerStream.Write(System.Text.Encoding.UTF8.GetBytes(data), 0, sLen);
        }

        /// <summary>
        /// Create a header with the specified content.
        /// </summary>
        /// <param name="dateTimeValues">A list of date-time values.</param>
        /// <param name="stringsValues">A list of string values.</param>
        /// <returns>The new header.</returns>
        public static Header CreateFrom(IEnumerable<DateTimeFieldValue> dateTimeValues,
            IEnumerable<StringFieldValue> stringsValues)
        {
            if (dateTimeValues == null)
            {
                throw new ArgumentNullException(nameof(dateTimeValues));
            }
            if (stringsValues == null)
            {
                throw new ArgumentNullException(nameof(stringsValues));
            }

            // Copies both sequences, so the header does not change if the caller's lists do.
            return new Header(dateTimeValues.ToList().AsReadOnly(), stringsValues.ToList().AsReadOnly());
        }

        /// <summary>
        /// Reads the specified file as a <see cref="Header"/>. Expects a line of labels followed by a line of values.
        /// </summary>
        /// <param name="headerStream">The template stream to read.</param>
        /// <returns>
        /// Returns the file's content as a <see cref="Header"/>.
        /// </returns>
        public static Header ReadFromStream(Stream headerStream)
        {
            // Left undisposed. Disposing a StreamReader closes its stream, and the caller keeps
            // using that stream for later saves.
            var sr = new StreamReader(headerStream);
            var listString = new List<string>();
            int i = 0;
            // Always reads from the start, whatever the caller's position.
            sr.BaseStream.Position = 0;
            var line = sr.ReadLine();
            while (line != null)
            {
                listString.Add(line);
                line = sr.ReadLine();
            }
            // Fewer than two lines gives null, not an empty header. Lines after the second are
            // ignored.
            if (listString.Count <= 1)
            {
                return null;
            }

            // Splitting on "," between quotes keeps commas inside values. For example, "A","B"
            // splits into "A and B", and the stray outer quotes are trimmed next.
            var labels = new List<string>(listString[0].Split(new[] { "\",\"" }, StringSplitOptions.None));
            for (int k = 0; k < labels.Count(); k++)
            {
                labels[k] = labels[k].Trim().Trim('"');
            }

            var data = new List<string>(listString[1].Split(new[] { "\",\"" }, StringSplitOptions.None));
            // A column-count mismatch shows the error dialog itself and returns null.
            if (labels.Count() != data.Count())
            {
                EZMDialogView.Show(strings.A_HeaderFormatException_255, strings.A_Warning_255, MessageBoxButton.OK, MessageBoxImage.Error);
                return null;
            }
            var sValues = new List<StringFieldValue>();
            var dtValues = new List<DateTimeFieldValue>();
            foreach (string value in data)
            {
                // Removes every double quote in the value, not just the outer ones, then trims.
                String correctedString = string.Join("", value.Split('"')).Trim();
                DateTime checkIfDateTime;
                // A value's kind is inferred from its text: anything that parses as a date in the
                // current culture becomes a date value with a null format, whichever field it came
                // from.
                if (DateTime.TryParse(correctedString, out checkIfDateTime))
                {
                    // The index is the column position, so read order equals file order.
                    var header = new FieldHeader(i, labels[i]);
                    var dateTimeFieldValue = new DateTimeFieldValue(header, null, checkIfDateTime);
                    dtValues.Add(dateTimeFieldValue);
                    i++;
                }
                else
                {
                    var header = new FieldHeader(i, labels[i]);
                    var stringFieldValue = new StringFieldValue(header, correctedString);
                    sValues.Add(stringFieldValue);
                    i++;
                }
            }
            return new Header(dtValues, sValues);
        }
    }
}
