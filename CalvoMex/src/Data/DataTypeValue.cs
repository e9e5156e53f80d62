using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;

using CalvoMex.DataTypes;
using CalvoMex.Enums;

namespace CalvoMex.Data
{
    /// <summary>
    /// Value descriptor supporting common atomic types from .NET.
    /// </summary>
    [DataContract]
    public struct DataTypeValue : ICloneable, IEquatable<DataTypeValue>
    {
        #region Properties

        /// <summary>
        /// Data type of the <see cref="Value"/>.
        /// </summary>
        [DataMember]
        public DataType DataType
        {
            get;
            private set;
        }

        /// <summary>
        /// Value of the <see cref="DataType"/>.
        /// </summary>
        [DataMember]
        public object Value
        {
            get => _value;

            set
            {
                _value = value;
                // Setting Value always re-derives DataType, so the two cannot drift apart; a null
                // or unsupported value throws here and leaves _value already replaced.
                DataType = DataTypeFromValue(_value);
            }
        }
        private object _value;

        #endregion //Properties

        #region Constructors

        /// <summary>
        /// Constructs a <see cref="DataTypeValue"/> derrived from <paramref name="value"/>.
        /// </summary>
        /// <param name="value">Value to use for determining value and <see cref="DataType"/>.</param>
        public DataTypeValue(object value)
        {
            _value = value;
            // A null value throws here because DataTypeFromValue calls GetType on it; there is no
            // null DataTypeValue built through this constructor.
            DataType = DataTypeFromValue(value);
        }

        /// <summary>
        /// Constructs a <see cref="DataTypeValue"/>.
        /// </summary>
        /// <param name="dataType">Data type of the <paramref name="value"/></param>
        /// <param name="value">Value of this object which must be the same type as <paramref name="dataType"/>.</param>
        public DataTypeValue(DataType dataType, object value) : this(value)
        {
            // Lets a caller pin the DataType when inference from the value gave Unknown but the
            // value's runtime type matches the requested type exactly.
            if (DataType == DataType.Unknown && DataTypeEnum.ToType(dataType) == value.GetType())
                DataType = dataType;
            // Any other mismatch between the requested and inferred type is rejected, so DataType
            // always describes Value.
            if (dataType != DataType)
                throw new ArgumentException("Must be representative of value", nameof(dataType));
        }

        #endregion //Constructors

        #region Methods

        /// <summary>
        /// Allows deconstruction of <see cref="DataTypeValue"/>.
        /// </summary>
        /// <param name="dataType">Associated data type of <see cref="Value"/>.</param>
        /// <param name="value">Value of the type described by <see cref="DataType"/>.</param>
        public void Deconstruct(out DataType dataType, out object value)
        {
            dataType = DataType;
            value = Value;
        }

        /// <summary>
        /// Returns the combned <see cref="Value"/> as a string.
        /// </summary>
        /// <returns>Empty string or string of the <see cref="Value"/>.</returns>
        public override string ToString() => Value?.ToString() ?? string.Empty;

        private static DataType DataTypeFromValue(object value)
        {
            // Enums are checked first because Convert.GetTypeCode on an enum returns its
            // underlying integer code, which would map it to a plain integer type.
            if (value.GetType().IsEnum &&
                DataTypeEnum.TryToDataType(value.GetType(), out DataType enumDataType))
                return enumDataType;
            // Covers IConvertible primitives through their TypeCode; types without one fall
            // through to the lookup by runtime type.
            if (DataTypeEnum.TryToDataType(Convert.GetTypeCode(value), out DataType convertibleDataType))
                return convertibleDataType;
            if (DataTypeEnum.TryToDataType(value.GetType(), out DataType typeDataType))
                return typeDataType;

            throw new NotSupportedException($"{value.GetType()} is not supported for {nameof(DataTypeValue)} objects.");
        }

        /// <summary>
        /// Converts <paramref name="value"/> to a new <see cref="DataTypeEnum"/> using <paramref name="convertType"/>.
        /// </summary>
        /// <param name="value">Value to convert.</param>
        /// <param name="convertType">Type to convert to.</param>
        /// <returns>Converted value.</returns>
        /// <exception cref="ArgumentException">Cannot convert <paramref name="value"/>.</exception>
        public static DataTypeValue ConvertToDataType(object value, DataType convertType)
        {
            // Failures from each attempt are collected so the final ArgumentException carries all
            // of them as an AggregateException.
            var exceptions = new System.Collections.Generic.List<Exception>();
            // Enum targets are tried first with Enum.ToObject, which accepts the underlying
            // integer or a boxed enum of the same width.
            if (DataTypeEnum.ToType(convertType).IsEnum)
            {
                try
                {
                    return new DataTypeValue(convertType, Enum.ToObject(DataTypeEnum.ToType(convertType), value));
                }
                catch (Exception ex) { exceptions.Add(ex); }
            }
            // A null value only enters this branch; CanConvertFrom receives a null type and, if
            // conversion succeeds, the DataTypeValue constructor still rejects a null result.
            if (value is IConvertible || value == null)
            {
                try
                {
                    Type convertTargetType = DataTypeEnum.ToType(convertType) ?? throw new ArgumentException($"Cannot convert {nameof(IConvertible)} to {DataType.Unknown}.",
                                                                                                             nameof(convertType));
                    var typeConverter = TypeDescriptor.GetConverter(convertTargetType);
                    // A TypeConverter is preferred, so a string such as "12" parses into an int;
                    // Convert.ChangeType is the fallback.
                    if (typeConverter.CanConvertFrom(value?.GetType()))
                        return new DataTypeValue(convertType, typeConverter.ConvertFrom(value));

                    return new DataTypeValue(convertType, Convert.ChangeType(value, convertTargetType));
                }
                catch (Exception ex) { exceptions.Add(ex); }
            }
            else if (value != null)
            {
                try
                {
                    var convertTargetType = DataTypeEnum.ToType(convertType) ?? throw new ArgumentException($"Cannot convert to {DataType.Unknown}.", nameof(convertType));
                    var fromConverter = TypeDescriptor.GetConverter(value.GetType());
                    var toConverter = TypeDescriptor.GetConverter(convertTargetType);
                    // For non-convertible values the source type's converter is asked first, then
                    // the target type's converter.
                    if (fromConverter.CanConvertTo(convertTargetType))
                        return new DataTypeValue(convertType, fromConverter.ConvertTo(value, convertTargetType));
                    else if (toConverter.CanConvertFrom(value.GetType()))
                        return new DataTypeValue(convertType, toConverter.ConvertFrom(value));
                    else
                        throw new InvalidCastException($"No {typeof(TypeConverter)} for converting {value.GetType()} to {convertTargetType}.");
                }
                catch (Exception ex) { exceptions.Add(ex); }
            }
            // Last resort for date types and identical types. A null value reaching here throws
            // NullReferenceException rather than ArgumentException.
            if (DataTypeEnum.TryToDataType(value.GetType(), out DataType convertFrom))
            {
                if (convertFrom == convertType)
                    return new DataTypeValue(value);
                else if (value is DateTimeOffset dates && DataTypeEnum.ToType(convertType) == typeof(DateTimeOffset))
                    return new DataTypeValue(convertType, dates);
                else if (value is DateTime onlyDate && DataTypeEnum.ToType(convertType) == typeof(DateTimeOffset))
                    return new DataTypeValue(convertType, (DateTimeOffset)onlyDate);
                else if (value is DateTimeOffset date && convertType == DataType.DotNET_DateTime)
                    return new DataTypeValue(convertType, date.UtcDateTime);
                throw new ArgumentException($"Cannot convert {convertFrom} to {convertType}.", nameof(convertType), new AggregateException(exceptions));
            }
            throw new ArgumentException($"{value} of Type {value.GetType()} is not supported for conversion.", nameof(value), new AggregateException(exceptions));
        }

        /// <summary>
        /// Attempts to convert <paramref name="value"/> to a new <see cref="DataTypeEnum"/> using <paramref name="convertType"/>.
        /// </summary>
        /// <param name="value">Value to convert.</param>
        /// <param name="convertType">Type to convert to.</param>
        /// <param name="convertedValue"><paramref name="value"/> converted to <paramref name="convertType"/>.</param>
        /// <returns>True, succeeded; False, failed.</returns>
        public static bool TryConvertToDataType(object value, DataType convertType, out DataTypeValue convertedValue)
        {
            // Any exception, including a null value, becomes a false result with a default
            // DataTypeValue.
            try
            {
                convertedValue = ConvertToDataType(value, convertType);
                return true;
            }
            catch
            {
                convertedValue = default;
                return false;
            }
        }

        #endregion //Methods

        #region Clone

        /// <summary>
        /// Deep copy of the <see cref="Value"/> and <see cref="DataType"/>.
        /// </summary>
        /// <returns>Like valued <see cref="DataTypeValue"/>.</returns>
        public DataTypeValue Clone()
        {
            object valueClone;
            // Boxed value types are copied when reassigned, so sharing the box is enough for a
            // value copy.
            if (Value is ValueType)
                valueClone = Value;
            else if (Value is ICloneable cloneable)
            {
                valueClone = cloneable.Clone();
                // A Clone that returns the same reference is treated as a failure, except for
                // string, whose Clone returns itself by design and is immutable.
                if (valueClone == Value && cloneable.GetType() != typeof(string))
                    throw new NotImplementedException("ICloneable did not create a clone!" + $" ({cloneable.GetType()})");
            }
            else throw new InvalidOperationException("Value must be ValueType or ICloneable, otherwise side-effects will occur!");

            // If the clone's type no longer matches DataType, the constructor throws, and this is
            // reported as a faulty Clone implementation.
            try
            {
                return new DataTypeValue(DataType, valueClone);
            }
            catch (NotSupportedException ex) { throw new NotImplementedException("ICloneable did not create a clone!", ex); }
            catch (ArgumentException ex) { throw new NotImplementedException("ICloneable did not create a clone!", ex); }
        }

        /// <summary>
        /// Returns a <see cref="ValueType"/> <see cref="Enum"/> constant.
        /// </summary>
        /// <typeparam name="TEnum">A <see cref="ValueType"/> <see cref="Enum"/> type.</typeparam>
        /// <returns>An enumerated constant that is equivalent to the numeric value or name specified in value.</returns>
        public TEnum Get<TEnum>() where TEnum : struct, Enum
            => DataType switch
            {
                // Each case first unboxes to the exact stored enum wrapper type, so an enum of any
                // other type throws InvalidCastException before conversion to TEnum.
                DataType.Enum8 => (TEnum)Enum.ToObject(typeof(TEnum), (byte)(sbyte)(CalvoMex.DataTypes.Enum.Enum8)Value),
                DataType.UEnum8 => (TEnum)Enum.ToObject(typeof(TEnum), (sbyte)(byte)(CalvoMex.DataTypes.Enum.UEnum8)Value),
                DataType.Enum16 => (TEnum)Enum.ToObject(typeof(TEnum), (short)(CalvoMex.DataTypes.Enum.Enum16)Value),
                DataType.UEnum16 => (TEnum)Enum.ToObject(typeof(TEnum), (ushort)(CalvoMex.DataTypes.Enum.UEnum16)Value),
                DataType.Enum32 => (TEnum)Enum.ToObject(typeof(TEnum), (int)(CalvoMex.DataTypes.Enum.Enum32)Value),
                DataType.UEnum32 => (TEnum)Enum.ToObject(typeof(TEnum), (uint)(CalvoMex.DataTypes.Enum.UEnum32)Value),
                DataType.Enum64 => (TEnum)Enum.ToObject(typeof(TEnum), (long)(CalvoMex.DataTypes.Enum.Enum64)Value),
                DataType.UEnum64 => (TEnum)Enum.ToObject(typeof(TEnum), (ulong)(CalvoMex.DataTypes.Enum.UEnum64)Value),
                _ => throw new InvalidOperationException("Not an enumerated constant.")
            };

        /// <inheritdoc cref="Clone()" />
        object ICloneable.Clone() => Clone();

        #endregion //Clone

        public static implicit operator (DataType dataType, object value)(DataTypeValue typedValue) => (typedValue.DataType, typedValue.Value);

        #region Value Type Implementation

        public override bool Equals(object obj) => obj is DataTypeValue value && Equals(value);
        public bool Equals(DataTypeValue other) => DataType == other.DataType && EqualityComparer<object>.Default.Equals(Value, other.Value);
        /// <summary>
        /// Combines DataType and Value hashes in the same way Equals compares them, so equal
        /// instances hash equally.
        /// </summary>
        public override int GetHashCode() => (unchecked(-1382053921 * -1521134295) + DataType.GetHashCode()) * -1521134295 + EqualityComparer<object>.Default.GetHashCode(Value);
        public static bool operator ==(DataTypeValue left, DataTypeValue right) => left.Equals(right);
        public static bool operator !=(DataTypeValue left, DataTypeValue right) => !(left == right);

        #endregion //Value Type Implementation
    }
}
