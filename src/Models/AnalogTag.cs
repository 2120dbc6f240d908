/*
 * Holds one analog reading (Measured) with a description, units and four thresholds, and derives
 * range, warning and alarm flags by comparing the reading with those thresholds. The
 * System.ComponentModel attributes hide the description, units and reading from property grids and
 * give the thresholds and flags readable labels. As an IConvertible the tag can be passed to
 * Convert, and every successful conversion works from Measured; the targets that ToByte and the
 * other throwing methods below cover raise InvalidCastException.
 */
using System;
using System.ComponentModel;

namespace Model914.Diagnostics.Models
{
    public class AnalogTag : IConvertible
    {
        public AnalogTag(string description, string units)
        {
            Description = description;
            Units = units;
        }

        public AnalogTag(string description) : this(description, string.Empty)
        {
        }

        public AnalogTag() : this("AnalogTag")
        {
        }

        [Browsable(false)]
        public string Description { get; set; }

        [Browsable(false)]
        public string Units { get; set; }

        [DisplayName("High Alarm")]
        public double HighAlarm { get; set; }

        [DisplayName("High Warning")]
        public double HighWarning { get; set; }

        [Browsable(false)]
        public double Measured { get; set; }

        [DisplayName("Low Warning")]
        public double LowWarning { get; set; }

        [DisplayName("Low Alarm")]
        public double LowAlarm { get; set; }

        [DisplayName("In Range")]
        public bool InRange
        {
            // The warning bounds are inclusive here, so a reading equal to HighWarning or
            // LowWarning still counts as in range; for any non-NaN reading InRange is exactly the
            // negation of WarningActive.
            get { return Measured <= HighWarning && Measured >= LowWarning; }
        }

        [DisplayName("Alarm Active")]
        public bool AlarmActive
        {
            // The alarm bounds include the threshold itself: with HighAlarm 90, a reading of 90
            // raises the alarm, while with HighWarning 80 a reading of 80 raises no warning.
            get { return Measured >= HighAlarm || Measured <= LowAlarm; }
        }

        [DisplayName("Warning Active")]
        public bool WarningActive
        {
            get { return Measured > HighWarning || Measured < LowWarning; }
        }

        public override string ToString()
        {
            return Measured.ToString();
        }

        public TypeCode GetTypeCode()
        {
            return TypeCode.Object;
        }

        public bool ToBoolean(IFormatProvider provider)
        {
            // Any non-zero reading, negative ones included, converts to true.
            if (Measured == 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        public byte ToByte(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        public char ToChar(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        public DateTime ToDateTime(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        public decimal ToDecimal(IFormatProvider provider)
        {
            // Convert.ToDecimal can throw OverflowException when the reading is NaN, infinite or
            // too large for a decimal.
            return Convert.ToDecimal(Measured);
        }

        public double ToDouble(IFormatProvider provider)
        {
            return Measured;
        }

        public short ToInt16(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        public int ToInt32(IFormatProvider provider)
        {
            // Convert.ToInt32 rounds to the nearest integer, sending halves to the even neighbour
            // (2.5 gives 2, 3.5 gives 4), and throws OverflowException outside the int range.
            return Convert.ToInt32(Measured);
        }

        public long ToInt64(IFormatProvider provider)
        {
            // The same rounding as ToInt32 applies, with the long range as the overflow limit.
            return Convert.ToInt64(Measured);
        }

        public sbyte ToSByte(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        public float ToSingle(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        /// <summary>
        /// The provider is not used; the reading is formatted with the current culture, as in
        /// ToString().
        /// </summary>
        public string ToString(IFormatProvider provider)
        {
            return Measured.ToString();
        }

        public object ToType(Type conversionType, IFormatProvider provider)
        {
            // Because the conversion starts from the double reading, a byte or float target
            // requested here succeeds even though ToByte and ToSingle throw, and integral targets
            // round as in ToInt32.
            return Convert.ChangeType(Measured, conversionType);
        }

        public ushort ToUInt16(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        public uint ToUInt32(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        public ulong ToUInt64(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }
    }
}
