/*
 * Converts the scanner enums to and from their integer values and expands a flags value into its
 * set members. CoreScannerComImpl uses these helpers to build COM arguments and to read status
 * codes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CalvoMex.BarcodeInput.Scanner
{
    internal static class EnumExtensions
    {
        public static ScannerCommand ToScannerCommandEnum(this int scannerCommandValue)
        {
            return scannerCommandValue.ToEnum<int, ScannerCommand>();
        }

        public static int ToValue(this ScannerCommand scannerCommand)
        {
            return scannerCommand.ToValue<ScannerCommand, int>();
        }

        public static ScannerStatus ToStatusEnum(this int statusValue)
        {
            return statusValue.ToEnum<int, ScannerStatus>();
        }

        public static int ToValue(this ScannerStatus status)
        {
            return status.ToValue<ScannerStatus, int>();
        }

        public static Application ToApplicationEnum(this int applicationValue)
        {
            return applicationValue.ToEnum<int, Application>();
        }

        public static int ToValue(this Application application)
        {
            return application.ToValue<Application, int>();
        }

        public static IEnumerable<TEnum> GetFlags<TEnum>(this Enum value)
            where TEnum : struct, IComparable, IFormattable, IConvertible
        {
            // Tests every member of the value's enum type with HasFlag, so a zero-valued member
            // and any combined member whose bits are all set are yielded too; Cast unboxes each
            // one, so TEnum must be the enum's underlying type or enumeration throws
            // InvalidCastException.
            return Enum.GetValues(value.GetType()).OfType<Enum>().Where(value.HasFlag).Cast<TEnum>();
        }

        private static TEnum ToEnum<TValue, TEnum>(this TValue value)
            where TValue : struct, IComparable, IFormattable, IConvertible, IComparable<TValue>, IEquatable<TValue>
            where TEnum : struct, IComparable, IFormattable, IConvertible
        {
            // Boxing and then unboxing succeeds only when TEnum's underlying type is exactly
            // TValue; an int outside the defined members still converts without error.
            return (TEnum)(object)value;
        }

        private static TValue ToValue<TEnum, TValue>(this TEnum enumValue)
            where TEnum : struct, IComparable, IFormattable, IConvertible
            where TValue : struct, IComparable, IFormattable, IConvertible, IComparable<TValue>, IEquatable<TValue>
        {
            return (TValue)(object)enumValue;
        }
    }
}
