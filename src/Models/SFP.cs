/*
 * Holds two 256-byte register tables read over I2C and exposes them as read-only, attributed
 * properties for a property grid. The A0 table supplies identity strings, wavelength and a
 * calibration flag. The A2 table supplies thresholds and live readings, which each AnalogTag
 * getter scales in one of two ways depending on that flag: with unit slope and zero offset, or
 * with calibration constants stored in A2 itself. RefreshSFPA0 should therefore run before
 * A2-derived values are trusted. Every getter rebuilds its result from the current bytes; the only
 * cached value is the reflected list of tag properties used by the alarm and warning checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Model914.Diagnostics.Utilities;
using System.ComponentModel;

namespace Model914.Diagnostics.Models
{
    [Serializable]
    [DefaultProperty("RxPwr")]
    public class SFP : FormattedData
    {
        #region "Public Constants"

        /// <summary>
        /// Key strings naming the two tables; the same keys index _rawData in the getters and the
        /// base indexer in the refresh methods.
        /// </summary>
        private const string A0 = "A0";
        private const string A2 = "A2";
        /// <summary>
        /// Each table is read as a whole 256-byte block from offset 0, and every offset used by the
        /// getters below falls inside that length.
        /// </summary>
        public const int RawDataLengthA0 = 256;
        public const int RawDataLengthA2 = 256;

        //Have optional configurations
        private static readonly Dictionary<string, int> RawDataConfigs = new Dictionary<string, int>
        { { A0, RawDataLengthA0 }, { A2, RawDataLengthA2 } };

        #endregion

        #region "Private Variables"

        /// <summary>
        /// Set by the constructor; both refresh methods call through it, so a null controller makes
        /// them throw a NullReferenceException.
        /// </summary>
        private CommController _myCommController = null;
        /// <summary>
        /// Stays null until the first alarm or warning query fills it through
        /// InitializeAnalogTagList, then is reused for the object's lifetime.
        /// </summary>
        private List<PropertyInfo> _analogTags = null;

        #endregion

        #region "Constructor"

        /// <summary>
        /// Passes the table key-to-length map to the base constructor.
        /// </summary>
        public SFP(CommController comms) : base(RawDataConfigs)
        {
            MyCommController = comms;
        }

        #endregion

        #region "Public Properties"

        public CommController MyCommController
        {
            get { return _myCommController; }
            set { _myCommController = value; OnPropertyChanged("MyCommController"); }
        }

        #region "Table A0"

        [CategoryAttribute("Identifier"),
        Description("SFP Identifier. Table A0, Byte[0]"),
        DisplayName("SFP Identifier")]
        public byte Identifier
        {
            // Reads straight from the current A0 buffer; the empty setter discards assignments, so
            // the value only changes after RefreshSFPA0 stores new bytes.
            get { return _rawData[A0][0]; }
            set { }
        }

        [CategoryAttribute("Serial ID"),
        Description("SFP Vendor Name. Table A0, Bytes[20-35]"),
        DisplayName("Vendor Name")]
        public string VendorName
        {
            // Decodes exactly 16 bytes as ASCII, so any padding bytes remain in the returned
            // string; the part number, serial number and date code getters follow the same
            // fixed-width pattern.
            get { return Encoding.ASCII.GetString(_rawData[A0], 20, 16); }
            set { }
        }

        [CategoryAttribute("Serial ID"),
        Description("SFP Vendor Part Number. Table A0h, Bytes[40-55]"),
        DisplayName("Vendor Part Number")]
        public string VendorPN
        {
            get { return Encoding.ASCII.GetString(_rawData[A0], 40, 16); }
            set { }
        }

        [CategoryAttribute("Serial ID"),
        Description("Nominal Laser Wavelength (nm). Table A0h, Bytes[60-61]"),
        DisplayName("Wavelength (nm)")]
        public ushort Wavelength
        {
            // The ToUInt16 extension combines the two bytes at offsets 60 and 61 into a single
            // wavelength value in nanometres.
            get { return _rawData[A0].ToUInt16(60, true); }
            set { }
        }

        [CategoryAttribute("Serial ID"),
        Description("Vendor Serial Number. Table A0h, Bytes[68-83]"),
        DisplayName("Serial Number")]
        public string VendorSN
        {
            get { return Encoding.ASCII.GetString(_rawData[A0], 68, 16); }
            set { }
        }

        [CategoryAttribute("Serial ID"),
        Description("Vendor's manufacturing date code. Table A0h, Bytes[84-91]"),
        DisplayName("Date Code")]
        public string DateCode
        {
            get { return Encoding.ASCII.GetString(_rawData[A0], 84, 8); }
            set { }
        }

        [CategoryAttribute("General Control/Status Bits"),
        Description("Indicates that the SFP reports calibrated diagnostic values as opposed to A/D counts. Table A0h, Byte[92:5]"),
        DisplayName("Internally Calibrated")]
        public bool InternallyCalibrated
        {
            // Bit 5 of byte 92 decides how every A2 getter scales its counts: set means slope 1
            // and offset 0, clear means slope and offset read from A2. Because the flag lives in
            // A0, stale A0 bytes change how fresh A2 readings are interpreted.
            get { return _rawData[A0][92].BitIsSet(5); }
            set { }
        }

        #endregion

        #region "Table A2"

        [CategoryAttribute("A/D Values"),
        Description("Internally measured module temperature (°C). Bytes[96-97]"),
        DisplayName("Temperature (°C)"),
        TypeConverter(typeof(ExpandableObjectConverter))]
        public AnalogTag Temperature
        {
            get
            {
                // When the flag is clear, the slope comes from two A2 bytes (an integer part plus
                // a 1/256 fraction), and the offset is the signed 16-bit value stored right after
                // them, added in raw counts before scaling.
                double slope = InternallyCalibrated ? 1.0 : CalculateExternallylCalibratedSlope(84);
                double offset = InternallyCalibrated ? 0.0 : _rawData[A2].ToInt16(86, true);
                // Readings are signed here, so below-zero temperatures work. With internal
                // calibration, 6400 counts × 1/256 gives 25.000 °C, and −256 counts gives −1.000
                // °C.
                const double scaleFactor = (1.0 / 256.0);   //The temperatures stored in signed 8.8 fixed precision
                const int numDecimals = 3;

                // Each threshold comes from a fixed A2 pair: high alarm at 0, low alarm at 2, high
                // warning at 4 and low warning at 6. The live reading sits at 96.
                return new AnalogTag("Temperature", "°C")
                {
                    HighAlarm = ScaleAnalogValue(_rawData[A2].ToInt16(0, true), scaleFactor, slope, offset, numDecimals),
                    HighWarning = ScaleAnalogValue(_rawData[A2].ToInt16(4, true), scaleFactor, slope, offset, numDecimals),
                    Measured = ScaleAnalogValue(_rawData[A2].ToInt16(96, true), scaleFactor, slope, offset, numDecimals),
                    LowWarning = ScaleAnalogValue(_rawData[A2].ToInt16(6, true), scaleFactor, slope, offset, numDecimals),
                    LowAlarm = ScaleAnalogValue(_rawData[A2].ToInt16(2, true), scaleFactor, slope, offset, numDecimals)
                };
            }
            private set { }
        }

        [CategoryAttribute("A/D Values"),
        Description("Internally measured tranceiver supply voltage (V). Bytes[98-99]"),
        DisplayName("Voltage (V)"),
        TypeConverter(typeof(ExpandableObjectConverter))]
        public AnalogTag Voltage
        {
            get
            {
                double slope = InternallyCalibrated ? 1.0 : CalculateExternallylCalibratedSlope(88);
                double offset = InternallyCalibrated ? 0.0 : _rawData[A2].ToInt16(90, true);
                // Unlike temperature, all five values are read unsigned. Example with internal
                // calibration: 33000 counts × 100e-6 gives 3.300 V.
                const double scaleFactor = (100e-6);   //The voltages stored in unsigned multiple of 100uV
                const int numDecimals = 3;

                return new AnalogTag("Voltage", "V")
                {
                    HighAlarm = ScaleAnalogValue(_rawData[A2].ToUInt16(8, true), scaleFactor, slope, offset, numDecimals),
                    HighWarning = ScaleAnalogValue(_rawData[A2].ToUInt16(12, true), scaleFactor, slope, offset, numDecimals),
                    Measured = ScaleAnalogValue(_rawData[A2].ToUInt16(98, true), scaleFactor, slope, offset, numDecimals),
                    LowWarning = ScaleAnalogValue(_rawData[A2].ToUInt16(14, true), scaleFactor, slope, offset, numDecimals),
                    LowAlarm = ScaleAnalogValue(_rawData[A2].ToUInt16(10, true), scaleFactor, slope, offset, numDecimals)
                };
            }
            private set { }
        }

        [CategoryAttribute("A/D Values"),
        Description("Internally measured Transmit Bias Current (mA). Bytes[100-101]"),
        DisplayName("Tx Bias Current (mA)"),
        TypeConverter(typeof(ExpandableObjectConverter))]
        public AnalogTag TxBias
        {
            get
            {
                double slope = InternallyCalibrated ? 1.0 : CalculateExternallylCalibratedSlope(76);
                double offset = InternallyCalibrated ? 0.0 : _rawData[A2].ToInt16(78, true);
                // Example with internal calibration: 3000 counts × 2e-3 gives 6.000 mA. The
                // thresholds sit at 16–23 and the reading at 100.
                const double scaleFactor = (2e-3);   //The bias currents stored in unsigned multiple of 2uA
                const int numDecimals = 3;

                return new AnalogTag("Tx Bias", "mA")
                {
                    HighAlarm = ScaleAnalogValue(_rawData[A2].ToUInt16(16, true), scaleFactor, slope, offset, numDecimals),
                    HighWarning = ScaleAnalogValue(_rawData[A2].ToUInt16(20, true), scaleFactor, slope, offset, numDecimals),
                    Measured = ScaleAnalogValue(_rawData[A2].ToUInt16(100, true), scaleFactor, slope, offset, numDecimals),
                    LowWarning = ScaleAnalogValue(_rawData[A2].ToUInt16(22, true), scaleFactor, slope, offset, numDecimals),
                    LowAlarm = ScaleAnalogValue(_rawData[A2].ToUInt16(18, true), scaleFactor, slope, offset, numDecimals)
                };
            }
            private set { }
        }

        [CategoryAttribute("A/D Values"),
        Description("Internally measured Transmit Output Power (dBm). Bytes[102-103]"),
        DisplayName("Tx Output Power (dBm)"),
        TypeConverter(typeof(ExpandableObjectConverter))]
        public AnalogTag TxPwr
        {
            get
            {
                double slope = InternallyCalibrated ? 1.0 : CalculateExternallylCalibratedSlope(80);
                double offset = InternallyCalibrated ? 0.0 : _rawData[A2].ToInt16(82, true);
                const double scaleFactor = (0.1e-3);   //The transmit power is stores in unsigned multiple of 0.1uW
                const int numDecimals = 3;

                // Each value is first scaled to mW and rounded to 9 decimals, so small powers
                // survive, and only then converted to dBm and rounded to 3 decimals. Example: 5000
                // counts × 0.1e-3 = 0.5 mW, and 10·log10(0.5) = −3.010 dBm. A zero count gives 0
                // mW and negative infinity.
                return new AnalogTag("Tx Power", "dBm")
                {
                    HighAlarm = ConvertTodBm(ScaleAnalogValue(_rawData[A2].ToUInt16(24, true), scaleFactor, slope, offset, 9), numDecimals),
                    HighWarning = ConvertTodBm(ScaleAnalogValue(_rawData[A2].ToUInt16(28, true), scaleFactor, slope, offset, 9), numDecimals),
                    Measured = ConvertTodBm(ScaleAnalogValue(_rawData[A2].ToUInt16(102, true), scaleFactor, slope, offset, 9), numDecimals),
                    LowWarning = ConvertTodBm(ScaleAnalogValue(_rawData[A2].ToUInt16(30, true), scaleFactor, slope, offset, 9), numDecimals),
                    LowAlarm = ConvertTodBm(ScaleAnalogValue(_rawData[A2].ToUInt16(26, true), scaleFactor, slope, offset, 9), numDecimals),
                };
            }
            private set { }
        }

        [CategoryAttribute("A/D Values"),
        Description("Internally measured Receive Input Power (dBm). Bytes[104-105]"),
        DisplayName("Rx Input Power (dBm)"),
        TypeConverter(typeof(ExpandableObjectConverter))]
        public AnalogTag RxPwr
        {
            get
            {
                // Only the internally calibrated case uses the linear ScaleAnalogValue path. With
                // external calibration, each count instead goes through the polynomial in
                // CalculateExternallyCalibratedRxPower before the dBm conversion.
                if (InternallyCalibrated)
                {
                    const double slope = 1.0;
                    const double offset = 0.0;
                    const double scaleFactor = (0.1e-3);   //The receive power is stores in unsigned multiple of 0.1uW
                    const int numDecimals = 3;

                    return new AnalogTag("Rx Power", "dBm")
                    {
                        HighAlarm = ConvertTodBm(ScaleAnalogValue(_rawData[A2].ToUInt16(32, true), scaleFactor, slope, offset, 9), numDecimals),
                        HighWarning = ConvertTodBm(ScaleAnalogValue(_rawData[A2].ToUInt16(36, true), scaleFactor, slope, offset, 9), numDecimals),
                        Measured = ConvertTodBm(ScaleAnalogValue(_rawData[A2].ToUInt16(104, true), scaleFactor, slope, offset, 9), numDecimals),
                        LowWarning = ConvertTodBm(ScaleAnalogValue(_rawData[A2].ToUInt16(38, true), scaleFactor, slope, offset, 9), numDecimals),
                        LowAlarm = ConvertTodBm(ScaleAnalogValue(_rawData[A2].ToUInt16(34, true), scaleFactor, slope, offset, 9), numDecimals),
                    };
                }
                else
                {
                    const int numDecimals = 3;

                    return new AnalogTag("Rx Power", "dBm")
                    {
                        //Don't use the calculator function here, just convert straight to SFP because we need to decide early if we have 
                        //a significat reading - after dBm it's harder to tell
                        HighAlarm = ConvertTodBm(CalculateExternallyCalibratedRxPower(_rawData[A2].ToUInt16(32, true)), numDecimals),
                        HighWarning = ConvertTodBm(CalculateExternallyCalibratedRxPower(_rawData[A2].ToUInt16(36, true)), numDecimals),
                        Measured = ConvertTodBm(CalculateExternallyCalibratedRxPower(_rawData[A2].ToUInt16(104, true)), numDecimals),
                        LowWarning = ConvertTodBm(CalculateExternallyCalibratedRxPower(_rawData[A2].ToUInt16(38, true)), numDecimals),
                        LowAlarm = ConvertTodBm(CalculateExternallyCalibratedRxPower(_rawData[A2].ToUInt16(34, true)), numDecimals),
                    };
                }
            }
            private set { }
        }

        public bool AnalogAlarmActive
        {
            get
            {
                // The reflected property list is built on first use. After that, each call
                // evaluates every AnalogTag getter, which recomputes all five values from the raw
                // bytes.
                if (_analogTags == null) InitializeAnalogTagList();
                // True when at least one tag reports an active alarm. The list holds every public
                // AnalogTag-typed property, so a newly added tag property is included without
                // further changes.
                return _analogTags.Where(p => ((AnalogTag)p.GetValue(this, null)).AlarmActive == true).Count() > 0;
            }
        }

        public bool AnalogWarningActive
        {
            get
            {
                if (_analogTags == null) InitializeAnalogTagList();
                return _analogTags.Where(p => ((AnalogTag)p.GetValue(this, null)).WarningActive == true).Count() > 0;
            }
        }

        #endregion

        #endregion

        #region "Public Functions"

        /// <summary>
        /// Updated the internal byte[] for Table A0
        /// </summary>
        /// <param name="isFarCard"></param>
        /// <returns></returns>
        public bool RefreshSFPA0(bool isFarCard)
        {
            // The A0 and A2 tables have separate I2C addresses. The far card uses 88 for A0 and 89
            // for A2, the near card 56 and 57.
            int portSelection = isFarCard ? 88 : 56;
            bool success = true;
            byte[] measurements = new byte[256];

            // Reads 256 bytes starting at offset 0; the out argument replaces the buffer allocated
            // just above.
            success &= MyCommController.I2CRead(portSelection, 0, 256, out measurements);

            // The stored table is replaced only when the read succeeds, so a failed refresh leaves
            // the previous A0 bytes in place and returns false.
            if (success) this[A0] = measurements;
            return success;
        }

        /// <summary>
        /// Updated the internal byte[] for Table A2
        /// </summary>
        /// <param name="isFarCard"></param>
        /// <returns></returns>
        public bool RefreshSFPA2(bool isFarCard)
        {
            // Same sequence as RefreshSFPA0 against the A2 address. Refreshing A2 alone keeps the
            // calibration flag from the last A0 read.
            int portSelection = isFarCard ? 89 : 57;
            bool success = true;
            byte[] measurements = new byte[256];

            success &= MyCommController.I2CRead(portSelection, 0, 256, out measurements);

            if (success) this[A2] = measurements;
            return success;
        }

        #endregion

        #region "Internal Functions"

        /// <summary>
        /// Parses all AnalogTag properties into a list so that we can do generic stuff to them w/out re-writing
        /// the updates 1000x times
        /// </summary>
        private void InitializeAnalogTagList()
        {
            // Matches on the exact declared type AnalogTag, and GetType() returns the runtime
            // type, so AnalogTag properties declared on a derived class are included too.
            _analogTags = GetType().GetProperties().Where(p => p.PropertyType == typeof(AnalogTag)).ToList();
        }

        private double CalculateExternallylCalibratedSlope(int startIndex)
        {
            // Integer part plus a 1/256 fraction. Example: bytes 1 and 128 give 1 + 128/256 = 1.5.
            return _rawData[A2][startIndex] + (_rawData[A2][startIndex + 1] / 256.0);
        }

        /// <summary>
        /// Calculates the Receive power (in mW) from an Externally Calibrated SFP and Analog Voltage
        /// </summary>
        /// <param name="adCounts"></param>
        /// <returns></returns>
        private double CalculateExternallyCalibratedRxPower(ushort adCounts)
        {
            // Five single-precision coefficients stored from offset 56 in steps of 4, highest
            // order first.
            var poly4 = _rawData[A2].ToSingle(56, true);
            var poly3 = _rawData[A2].ToSingle(60, true);
            var poly2 = _rawData[A2].ToSingle(64, true);
            var poly1 = _rawData[A2].ToSingle(68, true);
            var poly0 = _rawData[A2].ToSingle(72, true);

            // Evaluates the fourth-order polynomial in the A/D count, then multiplies by 0.0001 to
            // reach mW, the same 0.1 µW step the internal path uses. Example: with only poly1 = 1,
            // a count of 5000 gives 5000 × 0.0001 = 0.5 mW.
            return (poly4 * Math.Pow(adCounts, 4) + poly3 * Math.Pow(adCounts, 3) + poly2 * Math.Pow(adCounts, 2) + poly1 * adCounts + poly0) * 0.0001;
        }

        private double ScaleAnalogValue(double ADCounts, double scaleFactor, double slope, double offset, int numDecimals)
        {
            // Slope and offset act on raw counts, then the unit scale is applied, then rounding.
            // Example: slope 1.5, offset 10, 100 counts and scale 2e-3 give (150 + 10) × 0.002 =
            // 0.320.
            return Math.Round((slope * ADCounts + offset) * scaleFactor, numDecimals);
        }

        private double ConvertTodBm(double mW, int numDecimals)
        {
            // Zero input gives negative infinity and negative input gives NaN; Math.Round passes
            // both through unchanged.
            return Math.Round(10 * Math.Log10(mW), numDecimals);
        }
        #endregion

    }
}
