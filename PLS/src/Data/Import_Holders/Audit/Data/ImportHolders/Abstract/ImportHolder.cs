/*
 * Collects imported cells keyed by column index, then copies each one into the derived class's
 * public field whose name equals the cell's header. Callers fill it through the explicitly
 * implemented IImportHolder interface, then call AssignImportedDataToFields. That method uses
 * reflection to convert each string to an enum, Guid, nullable or other convertible type.
 * GetAllFieldNames and GetFieldValue read the same public fields back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace PLS.Data.Import_Holders.Audit.Data.ImportHolders.Abstract
{
    /// <summary>
    /// The interface is implemented explicitly, so its members are reachable only through an
    /// IImportHolder reference.
    /// </summary>
    public abstract class ImportHolder : ImportHolder.IImportHolder
    {
        #region Nested Classes

        public class ImportValue
        {
            #region Properties

            public int Index { get; set; }
            public string Header { get; set; }
            public string Value { get; set; }

            #endregion

            #region Constructor

            public ImportValue(int index, string header, string value)
            {
                Index = index;
                Header = header;
                Value = value;
            }

            #endregion
        }

        public interface IImportHolder
        {
            IEnumerable<string> GetAllFieldNames();
            object GetFieldValue(string fieldName);
            ImportValue this[string header] { get; set; }
            ImportValue this[int index] { get; set; }
            void Add(int index, string header, string value);
            void Remove(int index);
            void AssignImportedDataToFields();
        }

        #endregion

        #region Variables

        /// <summary>
        /// Keyed by column index, so Add throws ArgumentException when an index is used twice.
        /// </summary>
        private Dictionary<int, ImportValue> ImportedData { get; } = new Dictionary<int, ImportValue>();

        /// <summary>
        /// Type.GetField(string) matches only public fields, case-sensitively, and returns null
        /// when none matches.
        /// </summary>
        private FieldInfo GetField(string name)
        {
            return GetType().GetField(name); // Retrieves a specified field of the type.
        }

        #endregion

        #region Interface Members

        IEnumerable<string> IImportHolder.GetAllFieldNames()
        {
            // GetFields lists public static fields as well as instance fields, including those
            // declared in derived classes.
            return GetType().GetFields().Select(fi => fi.Name);
        }

        object IImportHolder.GetFieldValue(string fieldName)
        {
            // An unknown name makes GetField return null, so the GetValue call throws
            // NullReferenceException.
            return GetType().GetField(fieldName).GetValue(this);
        }

        ImportValue IImportHolder.this[string header]
        {
            // First throws InvalidOperationException when no header matches. With duplicate
            // headers, the first entry enumerated wins.
            get => ImportedData.Values.First(iv => iv.Header == header);
            // Replaces the entry stored under the matching header's index. The new value's own
            // Index is not compared with that key.
            set => ImportedData[ImportedData.Values.First(iv => iv.Header == header).Index] = value;
        }

        ImportValue IImportHolder.this[int index]
        {
            get => ImportedData[index];
            set => ImportedData[index] = value;
        }

        void IImportHolder.Add(int index, string header, string value)
        {
            ImportedData.Add(index, new ImportValue(index, header, value));
        }

        void IImportHolder.Remove(int index)
        {
            ImportedData.Remove(index);
        }

        void IImportHolder.AssignImportedDataToFields()
        {
            // Cells with blank headers are skipped, and headers that match no public field are
            // ignored.
            foreach (var item in ImportedData.Values.Where(iv => !string.IsNullOrWhiteSpace(iv.Header)))
            {
                var field = GetField(item.Header);
                // If the header matches a field of this ImportHolder.
                if (field != null)
                {
                    try
                    {
                        object value;
                        /* Converts the imported string to the field's type where needed,
                         e.g. parses enums, Guids and nullable values. */
                        if (field.FieldType.BaseType == typeof(Enum))
                        {
                            // Enum.Parse accepts a member name or a numeric string. On text it
                            // cannot parse it throws ArgumentException, which the catch below does
                            // not handle.
                            value = Enum.Parse(field.FieldType, item.Value);
                        }
                        else if (field.FieldType == typeof(Guid))
                        {
                            value = Guid.Parse(item.Value);
                        }
                        else
                        {
                            var nullableType = Nullable.GetUnderlyingType(field.FieldType);
                            if (nullableType != null)
                            {
                                // For an int? field, "" or whitespace gives null, and "42" gives
                                // 42.
                                value = string.IsNullOrWhiteSpace(item.Value) ? null : Convert.ChangeType(item.Value, nullableType);
                            }
                            else
                            {
                                // Convert.ChangeType parses with the current culture. A
                                // FormatException from bad text propagates, because only
                                // InvalidCastException is wrapped below.
                                value = Convert.ChangeType(item.Value, field.FieldType);
                            }
                        }
                        field.SetValue(this, value);
                    }
                    catch (InvalidCastException ex)
                    {
                        // An InvalidCastException means the field's type has no conversion from
                        // string here. It is rethrown with the field type in the message and the
                        // original exception as inner.
                        throw new NotImplementedException($"A special case needs to be added to handle converting " + $"to {field.FieldType} in {nameof(IImportHolder.AssignImportedDataToFields)}.", ex);
                    }
                }
            }
        }

        #endregion
    }
}
