/*
 * Turns register pages read from an FPGA over I2C into typed diagnostic values, and writes
 * configuration choices back to the device. RefreshFPGA0, RefreshFPGA1 and RefreshConsoleFPGA1
 * each read a 256-byte page and store it under the key F0, F1 or consoleF1. Most read-only
 * properties decode bits or multi-byte fields from those stored pages on every get, so their
 * values change only after a refresh. Many decoders choose a register or bit by comparing FWNumber
 * and FPGARevision, which are hex strings built from page F0 and parsed back to numbers. The
 * settable Config and Setting properties only hold pending choices; the private Apply, Lock and
 * Unlock methods encode them into register writes with fixed delays and a wait cursor, and are
 * reached through the lazily built RelayCommands.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using MvvmFoundation.Wpf;
using Model914.Diagnostics.Utilities;

namespace Model914.Diagnostics.Models
{
    public class FPGA : FormattedData
    {
        /// <summary>
        /// Page keys passed to the base constructor, each with a byte count of 256. consoleF1 has
        /// no entry here; in this class it is assigned only by RefreshConsoleFPGA1.
        /// </summary>
        private static readonly Dictionary<string, int> RawDataConfigs =
            new Dictionary<string, int> // I2C read settings, each config and address to be read
            {
                {F0, 256},
                {F1, 256}
            };
        /// <summary>
        /// Byte count of every full-page read in the Refresh methods and of the video read-back.
        /// The far-card reads in the Ch*GenStatus properties and in ApplyConfigurationSettings
        /// request 255 bytes instead.
        /// </summary>
        public const int FullPageSize = 256;

        /// <summary>
        /// Dictionary keys for the stored pages. F0 holds the page read by RefreshFPGA0, F1 the
        /// page from RefreshFPGA1, and consoleF1 the Secondary page from RefreshConsoleFPGA1, which
        /// IsHDELocked inspects.
        /// </summary>
        private const String F0 = "F0";
        private const String F1 = "F1";
        private const String consoleF1 = "consoleF1";
        
        private const byte FOS_ENABLED = 0x01;
        /// <summary>
        /// Values written to FPGA_REG_UNLOCK on the Secondary index by LockHDEConfig and
        /// UnlockHDEConfig. IsHDELocked treats a read-back of 0x00 at that register as locked.
        /// </summary>
        private const Byte HDE_Lock = 0x00;
        private const Byte HDE_Unlock = 0xAB;
        
        /// <summary>
        /// Bit positions within one byte for header pins 2 to 9, so pin n maps to bit n − 2. The
        /// same positions decode the pin-level and direction registers and build the direction byte
        /// in ApplyConfigurationSettings.
        /// </summary>
        private const int BIT_LED_HEADER_J9_PIN2 = 0;
        private const int BIT_LED_HEADER_J9_PIN3 = 1;
        private const int BIT_LED_HEADER_J9_PIN4 = 2;
        private const int BIT_LED_HEADER_J9_PIN5 = 3;
        private const int BIT_LED_HEADER_J9_PIN6 = 4;
        private const int BIT_LED_HEADER_J9_PIN7 = 5;
        private const int BIT_LED_HEADER_J9_PIN8 = 6;
        private const int BIT_LED_HEADER_J9_PIN9 = 7;

        /// <summary>
        /// Bit tested in FPGA_REG_ENET_LINK_FAULT_PASS_THRU_STAT by LinkFaultPassThroughStat.
        /// </summary>
        public const int BIT_LINK_FAULT_PASS_THROUGH_STAT = 2;

        //FPGA registers (offset by 32 bytes from microsemi registers)
        public const byte FPGA_REG_FPGA_REVISION = 0x02;
        /// <summary>
        /// These values are used directly as indexes into the stored F0 byte array, so each must
        /// stay below the 256-byte page size.
        /// </summary>
        public const byte FPGA_REG_SFP_XCVR_STATUS = 0x03;
        public const byte FPGA_REG_PCBA_REV_AND_CFG_VER = 0x05;
        public const byte FPGA_REG_VID_OPT_LINK_STATUS = 0x06;
        public const byte FPGA_REG_SERIAL_DATA_ACTIVITY = 0x07;
        public const byte FPGA_REG_CONFIGURATION_VERSION = 0x08;
        public const byte FPGA_REG_VID_CONFIGURATION = 0x09;
        public const byte FPGA_REG_FEATURE_SET_STATUS = 0x0E;
        public const byte FPGA_REG_CON_ENET_SETTINGS = 0x0F;
        public const byte FPGA_REG_REM_LED_HEADER_INOUT_STATE = 0x1B;
        public const byte FPGA_REG_VID_CLOCKING = 0x1C;
        public const byte FPGA_REG_REM_ENET_SETTINGS = 0x1D;
        public const byte FPGA_REG_ENET_LINK_FAULT_PASS_THRU_STAT = 0x1E;
        public const byte FPGA_REG_LED_HEADER_HILO_VALUES = 0x1F;
        public const byte FPGA_REG_EXP_DATA_ACTIVITY = 0x9C;

        /// <summary>
        /// The four CRC error bytes and the two FOS error bytes are scattered across the page.
        /// CRCErrorCount and FOSErrorCount reassemble them, and ResetFOSErrorCounter writes zero to
        /// the two FOS registers.
        /// </summary>
        public const byte FPGA_REG_CRC_ERROR_7TO0 = 0x13;
        public const byte FPGA_REG_CRC_ERROR_15TO8 = 0x5F;
        public const byte FPGA_REG_CRC_ERROR_23TO16 = 0x63;
        public const byte FPGA_REG_CRC_ERROR_31TO24 = 0x67;
        public const byte FPGA_REG_FOS_ERROR_7TO0 = 0x64;
        public const byte FPGA_REG_FOS_ERROR_15TO8 = 0x65;
        /// <summary>
        /// Has the same value, 0x06, as FPGA_REG_VID_OPT_LINK_STATUS, but it is written on the
        /// Secondary index and read from the consoleF1 page, not page F0.
        /// </summary>
        private const byte FPGA_REG_UNLOCK = 0x06;
        //Requires FPGA 1
        private const byte FPGA_REG_UC_MICRO_FW_REV = 0x40;
        /// <summary>
        /// These are offsets into page F1. MicroFWRev, CauseOfLastMicroReset and the rail voltage
        /// properties read them. Each telemetry value is decoded from its LSB register by ToUInt16,
        /// with false as the second argument.
        /// </summary>
        private const byte FPGA_REG_UC_CAUSE_OF_LAST_RESET_SRS0 = 0x41;
        private const byte FPGA_REG_UC_CAUSE_OF_LAST_RESET_SRS1 = 0x42;
        private const byte FPGA_REG_UC_1V0_RAIL_LSB = 0x43;
        private const byte FPGA_REG_UC_1V0_RAIL_MSB = 0x44;
        private const byte FPGA_REG_UC_1V2_RAIL_LSB = 0x45;
        private const byte FPGA_REG_UC_1V2_RAIL_MSB = 0x46;
        private const byte FPGA_REG_UC_2V5_RAIL_LSB = 0x47;
        private const byte FPGA_REG_UC_2V5_RAIL_MSB = 0x48;
        private const byte FPGA_REG_UC_VIN_RAIL_LSB = 0x49;
        private const byte FPGA_REG_UC_VIN_RAIL_MSB = 0x4A;
        private const byte FPGA_REG_UC_DCDC_TEMP_LSB = 0x4B;
        private const byte FPGA_REG_UC_DCDC_TEMP_MSB = 0x4C;
        private const byte FPGA_REG_UC_MICRO_TEMP_LSB = 0x4D;
        private const byte FPGA_REG_UC_MICRO_TEMP_MSB = 0x4E;
        private const byte FPGA_REG_UC_BANDGAP_V_LSB = 0x4F;
        private const byte FPGA_REG_UC_BANDGAP_V_MSB = 0x50;
        private const byte FPGA_REG_UC_V_REFH_LSB = 0x51;
        private const byte FPGA_REG_UC_V_REFH_MSB = 0x52;
        private const byte FPGA_REG_UC_V_REFL_LSB = 0x53;
        private const byte FPGA_REG_UC_V_REFL_MSB = 0x54;
        //0x55+ unused

        private const double ADCWarningLevel = 0.1;
        private const double ADCAlarmLevel = 0.2;

        /// <summary>
        /// Assigns the controller and side through the property setters, so both raise change
        /// notifications during construction. No page is read here, so decoded values reflect the
        /// device only after a refresh.
        /// </summary>
        public FPGA(CommController comms, bool isFarSide) : base(RawDataConfigs)
        {
            MyCommController = comms;
            IsFarCard = isFarSide;
        }

        #region Properties

        /// <summary>
        /// Every I2C read and write in this class goes through this controller. It must be set
        /// before any Refresh, Apply, Lock or Unlock call and before any far-card generator status
        /// read.
        /// </summary>
        private CommController _myCommController;
        public CommController MyCommController
        {
            get { return _myCommController; }
            set
            {
                _myCommController = value;
                OnMyPropertyChanged("MyCommController");
            }
        }

        /// <summary>
        /// Selects far-side behaviour in V1ClockSpeed, the Ch*GenStatus properties and the remote
        /// configuration write. The Refresh methods, ResetPacketCounters and PHYWRITE take their
        /// own isFarCard argument instead.
        /// </summary>
        private bool _isFarCard;
        public bool IsFarCard
        {
            get { return _isFarCard; }
            set
            {
                _isFarCard = value;
                OnMyPropertyChanged("IsFarCard");
            }
        }

        /// <summary>
        /// Returns the register byte as two uppercase hex digits, e.g. 0xC2 gives "C2". The version
        /// checks parse it back with base 16, which gives 194.
        /// </summary>
        public String FPGARevision { get { return _rawData[F0][FPGA_REG_FPGA_REVISION].ToString("X2"); } }

        // Link Element Byte Count
        public uint DeMuxPacketCount { get { return GetUInt32( _rawData[F0], 32 ); } }
        /// <summary>
        /// The counters read fixed byte offsets of page F0 through the base GetUInt32 and GetUInt16
        /// helpers. Some offsets back more than one property: 144 also feeds PacketsDroppedCounter
        /// and EthernetRxDropped, and 128 feeds EthernetTxDropped.
        /// </summary>
        public uint MuxPacketCount { get { return GetUInt32( _rawData[F0], 36 ); } }

        public uint LinkLossCount { get { return GetUInt32( _rawData[F0], 40 ); } }

        /// <summary>
        /// Copies the four CRC bytes into a new array in the order their register names give, bits
        /// 7–0 first, so GetUInt32 can decode them as one contiguous value. The source registers
        /// 0x13, 0x5F, 0x63 and 0x67 are not adjacent.
        /// </summary>
        public uint CRCErrorCount
        {
            get
            {
                var temp = new byte[]
                               {
                                   _rawData[F0][FPGA_REG_CRC_ERROR_7TO0], _rawData[F0][FPGA_REG_CRC_ERROR_15TO8],
                                   _rawData[F0][FPGA_REG_CRC_ERROR_23TO16], _rawData[F0][FPGA_REG_CRC_ERROR_31TO24]
                               };

                return GetUInt32(temp, 0);
            }
        }

        /// <summary>
        /// Reassembles the two FOS error bytes at 0x64 and 0x65 the same way, low byte first by
        /// name, and decodes them with GetUInt16.
        /// </summary>
        public UInt16 FOSErrorCount
        {
            get
            {
                var temp = new byte[] { _rawData[F0][FPGA_REG_FOS_ERROR_7TO0], _rawData[F0][FPGA_REG_FOS_ERROR_15TO8] };
                return GetUInt16(temp, 0);
            }
        }

        public uint RxFifoUnderFlowSerial { get { return GetUInt32( _rawData[F0], 104 ); } }
        public uint RxFifoUnderFlowVideo1 { get { return GetUInt32( _rawData[F0], 108 ); } }
        public uint RxFifoUnderFlowVideo2 { get { return GetUInt32( _rawData[F0], 112 ); } }

        public uint TxFifoUnderFlowSerial { get { return GetUInt32( _rawData[F0], 124 ); } }
        public uint TxFifoUnderFlowVideo1 { get { return GetUInt32( _rawData[F0], 128 ); } }
        public uint TxFifoUnderFlowVideo2 { get { return GetUInt32( _rawData[F0], 132 ); } }

        public uint MuxFifoUnderFlowSerial { get { return GetUInt32( _rawData[F0], 144 ); } }
        public uint MuxFifoUnderFlowVideo1 { get { return GetUInt32( _rawData[F0], 148 ); } }
        public uint MuxFifoUnderFlowVideo2 { get { return GetUInt32( _rawData[F0], 152 ); } }

        public uint DemuxFifoUnderFlowSerial { get { return GetUInt32( _rawData[F0], 164 ); } }
        public uint DemuxFifoUnderFlowVideo1 { get { return GetUInt32( _rawData[F0], 168 ); } }
        public uint DemuxFifoUnderFlowVideo2 { get { return GetUInt32( _rawData[F0], 172 ); } }

        public ushort RxEOPCountSerial { get { return GetUInt16( _rawData[F0], 184 ); } }
        public ushort RxEOPCountVideo1 { get { return GetUInt16( _rawData[F0], 186 ); } }
        public ushort RxEOPCountVideo2 { get { return GetUInt16( _rawData[F0], 188 ); } }

        // Fill Level Section
        public ushort SerialTxFillLevel { get { return GetUInt16( _rawData[F0], 44 ); } }
        public ushort SerialRxFillLevel { get { return GetUInt16( _rawData[F0], 46 ); } }
        public ushort V1TxFillLevel { get { return GetUInt16( _rawData[F0], 48 ); } }
        public ushort V1RxFillLevel { get { return GetUInt16( _rawData[F0], 50 ); } }
        public ushort V2TxFillLevel { get { return GetUInt16( _rawData[F0], 52 ); } }
        public ushort V2RxFillLevel { get { return GetUInt16( _rawData[F0], 54 ); } }
        public ushort V3TxFillLevel { get { return GetUInt16(_rawData[F0], 56); } }
        public ushort V3RxFillLevel { get { return GetUInt16(_rawData[F0], 58); } }

        public ushort EthernetTxFillLevel { get { return GetUInt16( _rawData[F0], 60 ); } }
        public ushort EthernetRxFillLevel { get { return GetUInt16( _rawData[F0], 62 ); } }

        // Additional Tx, packetizer pack
        public ushort TxDisablePacketizer { get { return GetUInt16( _rawData[F0], 208 ); } }
        //When In Progress
        public ushort RxReadAllowedCounter { get { return GetUInt16( _rawData[F0], 208 ); } }

        /// <summary>
        /// The after-write levels occupy offsets 64 to 72. Offset 72 is also where the four bytes
        /// of EthernetTxPacketCount start.
        /// </summary>
        public ushort SerialRxFillLevelAfterWrite { get { return GetUInt16( _rawData[F0], 64 ); } }
        public ushort V1RxFillLevelAfterWrite { get { return GetUInt16( _rawData[F0], 66 ); } }
        public ushort V2RxFillLevelAfterWrite { get { return GetUInt16( _rawData[F0], 68 ); } }
        public ushort V3RxFillLevelAfterWrite { get { return GetUInt16( _rawData[F0], 70 ); } }
        public ushort EthernetRxFillLevelAfterWrite { get { return GetUInt16( _rawData[F0], 72 ); } }

        /// <summary>
        /// Per-channel clock counters. Offsets 80–90 hold increments and positive shifts, and
        /// 92–102 hold decrements and negative shifts. V1ClockSpeed to V3ClockSpeed and
        /// PixcoC1Error to PixcoC3Error read from these same offsets.
        /// </summary>
        public ushort V1ClockInc { get { return GetUInt16( _rawData[F0], 80 ); } }
        public ushort V1PosShifts { get { return GetUInt16( _rawData[F0], 82 ); } }
        public ushort V1NegShifts { get { return GetUInt16(_rawData[F0], 94); } }
        public ushort V1ClockDec { get { return GetUInt16(_rawData[F0], 92);}}

        public ushort V2ClockInc { get { return GetUInt16(_rawData[F0], 84);} }
        public ushort V2PosShifts { get { return GetUInt16( _rawData[F0], 86 ); } }
        public ushort V2NegShifts { get { return GetUInt16(_rawData[F0], 98); } }
        public ushort V2ClockDec { get { return GetUInt16(_rawData[F0], 96); } }

        public ushort V3ClockInc { get { return GetUInt16(_rawData[F0], 88); } }
        public ushort V3PosShifts { get { return GetUInt16(_rawData[F0], 90); } }
        public ushort V3NegShifts { get { return GetUInt16(_rawData[F0], 102); } }
        public ushort V3ClockDec { get { return GetUInt16(_rawData[F0], 100); } }
              
        // Link Status section
        public bool Serial1Rx { get { return _rawData[F0][FPGA_REG_SERIAL_DATA_ACTIVITY].BitIsSet(0); } }
        /// <summary>
        /// FPGA_REG_SERIAL_DATA_ACTIVITY packs four Rx bits (0–3) and four Tx bits (4–7). LSExp1Rx,
        /// LSExp2Rx, LSExp1Tx and LSExp2Tx read bits 2, 3, 6 and 7 of the same byte.
        /// </summary>
        public bool Serial2Rx { get { return _rawData[F0][FPGA_REG_SERIAL_DATA_ACTIVITY].BitIsSet(1); } }
        public bool Serial3Rx { get { return _rawData[F0][FPGA_REG_SERIAL_DATA_ACTIVITY].BitIsSet(2); } }
        public bool Serial4Rx { get { return _rawData[F0][FPGA_REG_SERIAL_DATA_ACTIVITY].BitIsSet(3); } }

        public bool Serial1Tx { get { return _rawData[F0][FPGA_REG_SERIAL_DATA_ACTIVITY].BitIsSet(4); } }
        public bool Serial2Tx { get { return _rawData[F0][FPGA_REG_SERIAL_DATA_ACTIVITY].BitIsSet(5); } }
        public bool Serial3Tx { get { return _rawData[F0][FPGA_REG_SERIAL_DATA_ACTIVITY].BitIsSet(6); } }
        public bool Serial4Tx { get { return _rawData[F0][FPGA_REG_SERIAL_DATA_ACTIVITY].BitIsSet(7); } }

        /// <summary>
        /// These flags are inverted: each returns true when its bit in FPGA_REG_VID_OPT_LINK_STATUS
        /// is clear. For example, a byte of 0xFE makes only Vid1Led true among the five LED flags.
        /// </summary>
        public bool Vid1Led { get { return !_rawData[F0][FPGA_REG_VID_OPT_LINK_STATUS].BitIsSet( 0 ); } }
        public bool Vid2Led { get { return !_rawData[F0][FPGA_REG_VID_OPT_LINK_STATUS].BitIsSet(1); } }
        public bool Vid3Led { get { return !_rawData[F0][FPGA_REG_VID_OPT_LINK_STATUS].BitIsSet(2); } }
        public bool LinkLed { get { return !_rawData[F0][FPGA_REG_VID_OPT_LINK_STATUS].BitIsSet(3); } }

        public bool LinkFaultLed { get { return !_rawData[F0][FPGA_REG_VID_OPT_LINK_STATUS].BitIsSet(4); } }

        /// <summary>
        /// Builds a new VideoChStatus from the whole F0 page and a 1-based channel number on every
        /// get, so each access returns a new object.
        /// </summary>
        public VideoChStatus Ch1Status { get { return new VideoChStatus( _rawData[F0], 1 ); } }
        public VideoChStatus Ch2Status { get { return new VideoChStatus( _rawData[F0], 2 ); } }
        public VideoChStatus Ch3Status { get { return new VideoChStatus( _rawData[F0], 3 ); } }

        // PLL section
        public ushort V1ClockSpeed { get { return IsFarCard ? GetUInt16( _rawData[F0], 80 ) : GetUInt16( _rawData[F0], 82 ); } }
        /// <summary>
        /// V1ClockSpeed, just above, reads offset 80 on the far card and 82 on the near card. V2
        /// and V3 use one offset for both sides.
        /// </summary>
        public ushort V2ClockSpeed { get { return GetUInt16( _rawData[F0], 84 ); } }
        public ushort V3ClockSpeed { get { return GetUInt16( _rawData[F0], 88 ); } }

        /// <summary>
        /// Each value is a signed 21-bit field decoded by the base Get21BitSigned. It starts at the
        /// same offset as the matching channel's ClockDec field.
        /// </summary>
        public int PixcoC1Error { get { return Get21BitSigned( _rawData[F0], 92 ); } }
        public int PixcoC2Error { get { return Get21BitSigned( _rawData[F0], 96 ); } }
        public int PixcoC3Error { get { return Get21BitSigned( _rawData[F0], 100 ); } }

        public ushort RxEOPCountVideo3 { get { return GetUInt16( _rawData[F0], 190 ); } }

        // RX Data Errors
        public ushort RxV1ErrorCount { get { return GetUInt16( _rawData[F0], 194 ); } }
        /// <summary>
        /// These counters sit four bytes apart at 194, 198 and 202, and only two bytes of each are
        /// decoded.
        /// </summary>
        public ushort RxV2ErrorCount { get { return GetUInt16( _rawData[F0], 198 ); } }
        public ushort RxV3ErrorCount { get { return GetUInt16( _rawData[F0], 202 ); } }

       /// <summary>
       /// User-entered threshold with a default of 1000. ApplyVidConfigurationSettings truncates it
       /// to a ushort and writes its two bytes to register 0x40.
       /// </summary>
       private double _vidErrThreshSettingCh1 = 1000;
       public double VidErrThreshSettingCh1
        {
            get
            {
                return _vidErrThreshSettingCh1;
            }
            set
            {
                _vidErrThreshSettingCh1 = value;
                OnPropertyChanged("VidErrThreshSettingCh1");
            }
        }

        //Ethernet Status
        public byte ConsoleEthernetSettings { get { return _rawData[F0][15]; } }
        /// <summary>
        /// Offset 29 is 0x1D, the same byte as FPGA_REG_REM_ENET_SETTINGS. Likewise, offset 15
        /// above is FPGA_REG_CON_ENET_SETTINGS.
        /// </summary>
        public byte RemoteEthernetSettings { get { return _rawData[F0][29]; } }


        /// <summary>
        /// Reads byte 13 when IsConsole is true and byte 12 otherwise. Auto-negotiation is reported
        /// as on when bit 4 is clear.
        /// </summary>
        public bool AutoNegotiateStatus
        {
            get
            {
                if ( !IsConsole )
                    return !_rawData[F0][12].BitIsSet( 4 );
                else
                    return !_rawData[F0][13].BitIsSet( 4 );
                  
            }
        }

        private EthernetForceSetting _autoNegotiateSetting = EthernetForceSetting.AutoNegEnabled;
        public EthernetForceSetting AutoNegotiateSetting { get { return _autoNegotiateSetting; } set { _autoNegotiateSetting = value; OnMyPropertyChanged("AutoNegotiateSetting");} }


        private EthernetSpeedSyncSetting _linkSpeedSyncSetting;
        public EthernetSpeedSyncSetting LinkSpeedSyncSetting { get { return _linkSpeedSyncSetting; }
            set { _linkSpeedSyncSetting = value; OnMyPropertyChanged("LinkSpeedSyncSetting"); }}

        private EthernetLfptSetting _linkFaultPassThroughSetting;
        public EthernetLfptSetting LinkFaultPassThroughSetting { get { return _linkFaultPassThroughSetting; }
            set { _linkFaultPassThroughSetting = value; OnMyPropertyChanged("LinkFaultPassThroughSetting"); }
        }
        private TradeHD_SDIforGbESetting _tradeHDforGbESetting;
        public TradeHD_SDIforGbESetting TradeHDforGbESetting {
            get { return _tradeHDforGbESetting; }
            set { _tradeHDforGbESetting = value; OnMyPropertyChanged("TradeHDforGbESetting"); }
        }

        /// <summary>
        /// True when bit 5 of FPGA_REG_VID_OPT_LINK_STATUS is clear, using the same inverted
        /// convention as the LED flags.
        /// </summary>
        public bool PacketDropped { get { return !_rawData[F0][FPGA_REG_VID_OPT_LINK_STATUS].BitIsSet(5); } }
        public uint PacketsDroppedCounter { get { return GetUInt32( _rawData[F0], 144 ); } }

        public UInt64 DeviceDNA { get { return GetUInt64( _rawData[F0], 160 ); } }
        /// <summary>
        /// Formats the value as exactly 16 uppercase hex digits with leading zeros kept, passes the
        /// string to SplitInParts with 4, and joins the parts with spaces after a single "0x"
        /// prefix.
        /// </summary>
        public String DeviceDNAString { get { return "0x" + String.Join( " ", DeviceDNA.ToString( "X16" ).SplitInParts( 4 ) ); } }

        // Integrated ADC Section
        [Category( "A/D Values" )]
        [Description( @"The internal temperature reading. [168-169]" )]
        [DisplayName( "On Chip Temperature (°C)" )]
        [TypeConverter( typeof( ExpandableObjectConverter ) )]
        public AnalogTag OnChipTemp
        {
            get
            {
                var totalLsbDegreesKelvin = 0.123040771484375;
                // Takes the 16-bit word at 168, drops its low 4 bits, multiplies by about 0.123 K
                // per count and subtracts 273.15. For example, a shifted value of 2400 gives
                // 295.30 K, which is 22.15 °C and rounds to 22. Math.Round with no digits rounds
                // halves to even.
                var deg = Math.Round(((_rawData[F0].ToUInt16(168, false) >> 4) * totalLsbDegreesKelvin) - 273.15);                
                return new AnalogTag( "On Chip Temp", "°C" ) { HighAlarm = 100, HighWarning = 95, Measured = deg, LowWarning = -35, LowAlarm = -40};
            }
        }

        /// <summary>
        /// Like the temperature, the supply readings drop the low 4 bits of their 16-bit word and
        /// scale by 0.000732421875 (3/4096) V per count, rounded to 2 decimals. For example, a
        /// shifted value of 1365 gives 0.9998, shown as 1.
        /// </summary>
        [Category( "A/D Values" )]
        [Description( @"The internal voltage reading. [170-171]" )]
        [DisplayName( "Vcc Internal (V)" )]
        [TypeConverter( typeof( ExpandableObjectConverter ) )]
        public AnalogTag VccInt
        { get { return new AnalogTag( "Vcc Int", "V" ) { HighAlarm = 1.2, HighWarning = 1.1, Measured = ScaleAnalogValue((_rawData[F0].ToUInt16(170, false) >> 4), 0.000732421875, 2), LowWarning = .9, LowAlarm = .8 }; } }
     
        /// <summary>
        /// Uses the same scaling as VccInt, from offset 172. Only the limits differ, here 1.44 V to
        /// 2.16 V.
        /// </summary>
        [Category( "A/D Values" )]
        [Description( @"The auxilary voltage reading. [172-173]" )]
        [DisplayName( "Vcc Aux (V)" )]
        [TypeConverter( typeof( ExpandableObjectConverter ) )]
        public AnalogTag VccAux
        { get { return new AnalogTag( "Vcc Aux", "V" ) { HighAlarm = 2.16, HighWarning = 1.98, Measured = ScaleAnalogValue((_rawData[F0].ToUInt16(172, false) >> 4), 0.000732421875, 2), LowWarning = 1.62, LowAlarm = 1.44 }; } }


        /// <summary>
        /// The BRAM supply uses offset 174 with the same limits as VccInt.
        /// </summary>
        [Category( "A/D Values" )]
        [Description( @"The BRAM voltage reading. [174-175]" )]
        [DisplayName( "Vcc BRAM (V)" )]
        [TypeConverter( typeof( ExpandableObjectConverter ) )]
        public AnalogTag VccBRAM
        { get { return new AnalogTag( "Vcc BRAM", "V" ) { HighAlarm = 1.2, HighWarning = 1.1, Measured = ScaleAnalogValue((_rawData[F0].ToUInt16(174, false) >> 4), 0.000732421875, 2), LowWarning = 0.9, LowAlarm = 0.8 }; } }

        /// <summary>
        /// Most of the Allowed and Input flags below are ANDed with this bit, so they read false
        /// while it is clear.
        /// </summary>
        public bool FeaturesValid { get { return _rawData[F0][FPGA_REG_FEATURE_SET_STATUS].BitIsSet(0); } }

        #region Console Feature Setting Read Backs

        //Console Ethernet Features
        public bool Is10BTAllowed
        {
            // Inverted: 10BT is allowed when bit 1 of the configuration version byte is clear and
            // the feature set is valid. 100BT and 1000BT use bits 2 and 3 in the same way.
            get { return !_rawData[F0][FPGA_REG_CONFIGURATION_VERSION].BitIsSet( 1 ) & _rawData[F0][FPGA_REG_FEATURE_SET_STATUS].BitIsSet( 0 ); }
        }

        public bool Is100BTAllowed
        {
            get { return !_rawData[F0][FPGA_REG_CONFIGURATION_VERSION].BitIsSet(2) & _rawData[F0][FPGA_REG_FEATURE_SET_STATUS].BitIsSet(0); }
        }

        public bool Is1000BTAllowed
        {
            get { return !_rawData[F0][FPGA_REG_CONFIGURATION_VERSION].BitIsSet(3) & _rawData[F0][FPGA_REG_FEATURE_SET_STATUS].BitIsSet(0); }
        }

        public bool IsConsole
        {
            // 00 -> Console is not allowed
            // 01 -> Console is allowed (as defined by HW)
            // 10 & 11 -> Dynamically configurable (SW only)
            get
            {
                // Three register layouts are chosen by firmware number and FPGA revision. The
                // first branch applies to FW ≥ 3 with revision ≥ 194, FW 0 with revision ≥ 178, or
                // FW 4 at any revision; it reads bit 6 of register 0x06, inverted. Otherwise,
                // revision ≥ 160 uses inverted bit 0 of register 0x08 gated by FeaturesValid, and
                // older revisions use that bit alone. For example, FW "03" with revision "C1"
                // (193) takes the second branch.
                if ((Convert.ToInt16(FWNumber, 16) >= 3 && Convert.ToInt16(FPGARevision, 16) >= 194) || (((Convert.ToInt16(FWNumber, 16) == 0) && (Convert.ToInt16(FPGARevision, 16) >= 178)) || (Convert.ToInt16(FWNumber, 16) == 4)))
                    return !_rawData[F0][FPGA_REG_VID_OPT_LINK_STATUS].BitIsSet(6);
                else if ( Convert.ToInt16( FPGARevision, 16 ) >= 160 )
                    return !_rawData[F0][FPGA_REG_CONFIGURATION_VERSION].BitIsSet( 0 ) & _rawData[F0][FPGA_REG_FEATURE_SET_STATUS].BitIsSet( 0 );
                else
                    return !_rawData[F0][FPGA_REG_CONFIGURATION_VERSION].BitIsSet( 0 );
            }
        }

        public bool ShowLatestSerialConfig
        {
           get
           {
               // True for Rev9, Rev10 or Unknown. Rev9 itself can be derived from the
               // microcontroller firmware digit inside HWRevision, so this result also depends on
               // page F1.
               var test = HWRevision;
               return (test == PCBARevision.Rev9 || test == PCBARevision.Rev10 || test == PCBARevision.Unknown);
           }
        }

        public bool HideVoltages
        {
            get
            {
               // Takes the high hex digit of MicroFWRev. For example, "B3" gives 0xB3 >> 4 = 11,
               // which hides the voltages; HWRevision uses the same test to report Rev9.
               var test = Convert.ToUInt16(MicroFWRev, 16) >> 4;
               return (test == 11);
            }
        }

   

        #endregion Console Feature Setting Read Backs

        #region Remote Feature Setting Read Backs

        //Remote Video Features
        public bool IsV13GAllowed { get { return _rawData[F0][FPGA_REG_VID_CONFIGURATION].BitIsSet( 3 ) & _rawData[F0][FPGA_REG_FEATURE_SET_STATUS].BitIsSet( 0 ); } }
        /// <summary>
        /// Video 1 capabilities are bits 1–3 of FPGA_REG_VID_CONFIGURATION. Video 2 and 3 read the
        /// next two bytes, 0x0A and 0x0B, with the same bit layout.
        /// </summary>
        public bool IsV1HDAllowed { get { return _rawData[F0][FPGA_REG_VID_CONFIGURATION].BitIsSet( 2 ) & _rawData[F0][FPGA_REG_FEATURE_SET_STATUS].BitIsSet( 0 ); } }
        public bool IsV1SDAllowed { get { return _rawData[F0][FPGA_REG_VID_CONFIGURATION].BitIsSet(1) & _rawData[F0][FPGA_REG_FEATURE_SET_STATUS].BitIsSet(0); } }

        //Input must always be allowed
        public bool IsV1Input
        {
            get
            {
                // Uses the same version gate as IsConsole. Newer parts take the input flag from
                // bit 6 of byte 0x12 without the FeaturesValid check. Older parts use bit 0 of
                // FPGA_REG_VID_CONFIGURATION gated by FeaturesValid.
                if ((Convert.ToInt16(FWNumber, 16) >= 3 && Convert.ToInt16(FPGARevision, 16) >= 194) || (((Convert.ToInt16(FWNumber, 16) == 0) && (Convert.ToInt16(FPGARevision, 16) >= 178)) || (Convert.ToInt16(FWNumber, 16) == 4)))
                    return _rawData[F0][0x12].BitIsSet(6);
                else
                    return _rawData[F0][FPGA_REG_VID_CONFIGURATION].BitIsSet(0) &
                       _rawData[F0][FPGA_REG_FEATURE_SET_STATUS].BitIsSet(0);
            }
        }

        /// <summary>
        /// Offset 0x05 + 23 is 0x1C, the same byte as FPGA_REG_VID_CLOCKING. Bits 1, 2 and 3 carry
        /// the gain, bypass and squelch flags.
        /// </summary>
        public bool EqGainState { get { return _rawData[F0][FPGA_REG_PCBA_REV_AND_CFG_VER + 23].BitIsSet(1); } }
        public bool IsEqBypassEnabled { get { return _rawData[F0][FPGA_REG_PCBA_REV_AND_CFG_VER + 23].BitIsSet(2); } }
        public bool IsSquelchAdjEnabled { get { return _rawData[F0][FPGA_REG_PCBA_REV_AND_CFG_VER + 23].BitIsSet(3); } }

        //FOS Features
        public bool IsFOSManual { get { return _rawData[F0][FPGA_REG_SFP_XCVR_STATUS].BitIsSet(7); } }

        /// <summary>
        /// Fiber B is reported whenever bit 6 is clear, whether or not manual mode (bit 7) is set.
        /// </summary>
        public bool IsFOSFiberB { get { return !_rawData[F0][FPGA_REG_SFP_XCVR_STATUS].BitIsSet(6); } }

        public String FOSMode
        {
            get
            {
                // Bit 7 clear means automatic, regardless of bit 6. With bit 7 set, bit 6 set
                // selects fiber A and bit 6 clear selects fiber B. For example, 0xC0 gives "Manual
                // Fiber A" and 0x80 gives "Manual Fiber B".
                if ( !_rawData[F0][FPGA_REG_SFP_XCVR_STATUS].BitIsSet( 7 ) )
                    return "Auto/Programmable";

                else if (_rawData[F0][FPGA_REG_SFP_XCVR_STATUS].BitIsSet(6))
                    return "Manual Fiber A";
                
                else
                    return "Manual Fiber B";
            }
        }

        //Video 2 Features
        public bool IsV23GAllowed { get { return _rawData[F0][FPGA_REG_VID_CONFIGURATION + 1].BitIsSet( 3 ) & _rawData[F0][FPGA_REG_FEATURE_SET_STATUS].BitIsSet( 0 ); } }
        public bool IsV2HDAllowed { get { return _rawData[F0][FPGA_REG_VID_CONFIGURATION + 1].BitIsSet( 2 ) & _rawData[F0][FPGA_REG_FEATURE_SET_STATUS].BitIsSet( 0 ); } }
        public bool IsV2SDAllowed { get { return _rawData[F0][FPGA_REG_VID_CONFIGURATION + 1].BitIsSet(1) & _rawData[F0][FPGA_REG_FEATURE_SET_STATUS].BitIsSet(0); } }
        //Input must always be allowed
        public bool IsV2Input { get { return _rawData[F0][FPGA_REG_VID_CONFIGURATION + 1].BitIsSet(0) & _rawData[F0][FPGA_REG_FEATURE_SET_STATUS].BitIsSet(0); } }

        //Video 3 Features
        public bool IsV33GAllowed { get { return _rawData[F0][FPGA_REG_VID_CONFIGURATION + 2].BitIsSet(3) & _rawData[F0][FPGA_REG_FEATURE_SET_STATUS].BitIsSet(0); } }
        public bool IsV3HDAllowed { get { return _rawData[F0][FPGA_REG_VID_CONFIGURATION + 2].BitIsSet(2) & _rawData[F0][FPGA_REG_FEATURE_SET_STATUS].BitIsSet(0); } }
        public bool IsV3SDAllowed { get { return _rawData[F0][FPGA_REG_VID_CONFIGURATION + 2].BitIsSet(1) & _rawData[F0][FPGA_REG_FEATURE_SET_STATUS].BitIsSet(0); } }
        //Input must always be allowed
        public bool IsV3Input { get { return _rawData[F0][FPGA_REG_VID_CONFIGURATION + 2].BitIsSet(0) & _rawData[F0][FPGA_REG_FEATURE_SET_STATUS].BitIsSet(0); } }

        #endregion Remote Feature Setting Read Backs

        #region Ethernet Features (from Con section)


        [Category( "Ethernet Info" )]
        [DisplayName("Master/Slave Status")]
        public EthernetMSSetting MSStatus
        {
            get
            {
                //Ethernet feature section in FPGA changed at rev 160 from Remote to Console, update stored bit
                // 00 -> Console is not allowed
                // 01 -> Console is allowed (as defined by HW)
                // 10 & 11 -> Dynamically configurable (SW only)
                int offset;

                // Chooses the byte that holds the Ethernet bits. If bit 0 of the configuration
                // version byte is set, or the feature set is not valid, it is
                // FPGA_REG_FEATURE_SET_STATUS itself. Otherwise it is the console byte 0x0F or the
                // remote byte 0x1D, depending on IsConsole. The preference and Enabled properties
                // below repeat this choice.
                if (_rawData[F0][FPGA_REG_CONFIGURATION_VERSION].BitIsSet( 0 ) || !_rawData[F0][FPGA_REG_FEATURE_SET_STATUS].BitIsSet( 0 ))
                    offset = FPGA_REG_FEATURE_SET_STATUS;
                else
                    offset = IsConsole ? FPGA_REG_CON_ENET_SETTINGS : FPGA_REG_REM_ENET_SETTINGS;


                // Bit 4 clear means automatic master/slave selection.
                if ( !_rawData[F0][offset].BitIsSet( 4 ) )
                    return EthernetMSSetting.Auto;

                else
                    return EthernetMSSetting.Manual;
            }
        }

        [Category( "Ethernet Info" )]
        [DisplayName("Master/Slave Preference")]
        public EthernetMSPreference MSPreference
        {
            get
            {
                //Ethernet feature section in FPGA changed at rev 160 from Remote to Console, update stored bit
                // 00 -> Console is not allowed
                // 01 -> Console is allowed (as defined by HW)
                // 10 & 11 -> Dynamically configurable (SW only)
                int offset;

                if (_rawData[F0][FPGA_REG_CONFIGURATION_VERSION].BitIsSet(0) || !_rawData[F0][FPGA_REG_FEATURE_SET_STATUS].BitIsSet(0))
                    offset = FPGA_REG_FEATURE_SET_STATUS;
                else
                    offset = IsConsole ? FPGA_REG_CON_ENET_SETTINGS : FPGA_REG_REM_ENET_SETTINGS;

                // Bit 3 set means master is preferred.
                if ( _rawData[F0][offset].BitIsSet( 3 ) )
                    return EthernetMSPreference.Master;

                else
                    return EthernetMSPreference.Slave;
            }
        }

        [Category( "Ethernet Info" )]
        [DisplayName("1000BT Enabled")]
        public bool Is1000BTEnabledFull
        {
            get
            {
                //Ethernet feature section in FPGA changed at rev 160 from Remote to Console, update stored bit
                // 00 -> Console is not allowed
                // 01 -> Console is allowed (as defined by HW)
                // 10 & 11 -> Dynamically configurable (SW only)
                int offset;
                if (_rawData[F0][FPGA_REG_CONFIGURATION_VERSION].BitIsSet(0) || !_rawData[F0][FPGA_REG_FEATURE_SET_STATUS].BitIsSet(0))
                    offset = FPGA_REG_FEATURE_SET_STATUS;
                else
                    offset = IsConsole ? FPGA_REG_CON_ENET_SETTINGS : FPGA_REG_REM_ENET_SETTINGS;

                // The enable bits are active-low. Bits 0–2 cover full-duplex 10/100/1000BT and
                // bits 5–7 cover half duplex, so a selected byte of 0x00 reports every speed
                // enabled.
                return !_rawData[F0][offset].BitIsSet( 2 );
            }
        }

        [Category( "Ethernet Info" )]
        [DisplayName("100BT Enabled")]
        public bool Is100BTEnabledFull
        {
            get
            {
                //Ethernet feature section in FPGA changed at rev 160 from Remote to Console, update stored bit
                // 00 -> Console is not allowed
                // 01 -> Console is allowed (as defined by HW)
                // 10 & 11 -> Dynamically configurable (SW only)
                int offset;
                if (_rawData[F0][FPGA_REG_CONFIGURATION_VERSION].BitIsSet(0) || !_rawData[F0][FPGA_REG_FEATURE_SET_STATUS].BitIsSet(0))
                    offset = FPGA_REG_FEATURE_SET_STATUS;
                else
                    offset = IsConsole ? FPGA_REG_CON_ENET_SETTINGS : FPGA_REG_REM_ENET_SETTINGS;
                
                return !_rawData[F0][offset].BitIsSet( 1 );
            }
        }

        [Category( "Ethernet Info" )]
        [DisplayName("10BT Enabled")]
        public bool Is10BTEnabledFull
        {
            get
            {
                //Ethernet feature section in FPGA changed at rev 160 from Remote to Console, update stored bit
                // 00 -> Console is not allowed
                // 01 -> Console is allowed (as defined by HW)
                // 10 & 11 -> Dynamically configurable (SW only)
                int offset;
                if (_rawData[F0][FPGA_REG_CONFIGURATION_VERSION].BitIsSet(0) || !_rawData[F0][FPGA_REG_FEATURE_SET_STATUS].BitIsSet(0))
                    offset = FPGA_REG_FEATURE_SET_STATUS;
                else
                    offset = IsConsole ? FPGA_REG_CON_ENET_SETTINGS : FPGA_REG_REM_ENET_SETTINGS;

                return !_rawData[F0][offset].BitIsSet( 0 );
            }
        }

        [Category( "Ethernet Info" )]
        [DisplayName("1000BT Enabled")]
        public bool Is1000BTEnabledHalf
        {
            get
            {
                //Ethernet feature section in FPGA changed at rev 160 from Remote to Console, update stored bit
                // 00 -> Console is not allowed
                // 01 -> Console is allowed (as defined by HW)
                // 10 & 11 -> Dynamically configurable (SW only)
                int offset;
                if (_rawData[F0][FPGA_REG_CONFIGURATION_VERSION].BitIsSet(0) || !_rawData[F0][FPGA_REG_FEATURE_SET_STATUS].BitIsSet(0))
                    offset = FPGA_REG_FEATURE_SET_STATUS;
                else
                    offset = IsConsole ? FPGA_REG_CON_ENET_SETTINGS : FPGA_REG_REM_ENET_SETTINGS;
                
                // Half-duplex 1000BT uses bit 7 of the same selected byte. The 100BT and 10BT
                // half-duplex flags below use bits 6 and 5.
                return !_rawData[F0][offset].BitIsSet( 7 );
            }
        }

        [Category( "Ethernet Info" )]
        [DisplayName("100BT Enabled")]
        public bool Is100BTEnabledHalf
        {
            get
            {
                //Ethernet feature section in FPGA changed at rev 160 from Remote to Console, update stored bit
                // 00 -> Console is not allowed
                // 01 -> Console is allowed (as defined by HW)
                // 10 & 11 -> Dynamically configurable (SW only)
                int offset;
                if (_rawData[F0][FPGA_REG_CONFIGURATION_VERSION].BitIsSet(0) || !_rawData[F0][FPGA_REG_FEATURE_SET_STATUS].BitIsSet(0))
                    offset = FPGA_REG_FEATURE_SET_STATUS;
                else
                    offset = IsConsole ? FPGA_REG_CON_ENET_SETTINGS : FPGA_REG_REM_ENET_SETTINGS;

                return !_rawData[F0][offset].BitIsSet( 6 );
            }
        }

        [Category( "Ethernet Info" )]
        [DisplayName("10BT Enabled")]
        public bool Is10BTEnabledHalf
        {
            get
            {
                //Ethernet feature section in FPGA changed at rev 160 from Remote to Console, update stored bit
                // 00 -> Console is not allowed
                // 01 -> Console is allowed (as defined by HW)
                // 10 & 11 -> Dynamically configurable (SW only)
                int offset;
                if (_rawData[F0][FPGA_REG_CONFIGURATION_VERSION].BitIsSet(0) || !_rawData[F0][FPGA_REG_FEATURE_SET_STATUS].BitIsSet(0))
                    offset = FPGA_REG_FEATURE_SET_STATUS;
                else
                    offset = IsConsole ? FPGA_REG_CON_ENET_SETTINGS : FPGA_REG_REM_ENET_SETTINGS;

                return !_rawData[F0][offset].BitIsSet( 5 );
            }
        }

        public uint EthernetTxDropped { get { return GetUInt32( _rawData[F0], 128 ); } }
        public uint EthernetRxDropped { get { return GetUInt32( _rawData[F0], 144 ); } }

        public uint EthernetTxPacketCount { get { return GetUInt32( _rawData[F0], 72 ); } }
        public uint EthernetRxPacketCount { get { return GetUInt32( _rawData[F0], 76 ); } }

        #endregion Ethernet Features

        #region Microcontroller LED Header State Bits

        /// <summary>
        /// Bit n − 2 of FPGA_REG_LED_HEADER_HILO_VALUES gives the level of pin n; a set bit means
        /// high.
        /// </summary>
        [Category("LED Header Info")]
        [Description( @"The state of LED header pin 2. False = low, true = high" )]
        [DisplayName("Pin 2 Output Value")]
        public bool LED_HEADER_PIN2_STATE { get { return  _rawData[F0][FPGA_REG_LED_HEADER_HILO_VALUES].BitIsSet(BIT_LED_HEADER_J9_PIN2); } }

        [Category("LED Header Info")]
        [Description( @"The state of LED header pin 3. False = low, true = high" )]
        [DisplayName("Pin 3 Output Value")]
        public bool LED_HEADER_PIN3_STATE
        {
            get { return _rawData[F0][FPGA_REG_LED_HEADER_HILO_VALUES].BitIsSet(BIT_LED_HEADER_J9_PIN3); }
        }

        [Category("LED Header Info")]
        [Description( @"The state of LED header pin 4. False = low, true = high" )]
        [DisplayName("Pin 4 Output Value")]
        public bool LED_HEADER_PIN4_STATE
        {
            get { return _rawData[F0][FPGA_REG_LED_HEADER_HILO_VALUES].BitIsSet(BIT_LED_HEADER_J9_PIN4); }
        }

        [Category("LED Header Info")]
        [Description( @"The state of LED header pin 5. False = low, true = high" )]
        [DisplayName("Pin 5 Output Value")]
        public bool LED_HEADER_PIN5_STATE
        {
            get { return _rawData[F0][FPGA_REG_LED_HEADER_HILO_VALUES].BitIsSet(BIT_LED_HEADER_J9_PIN5); }
        }

        [Category("LED Header Info")]
        [Description( @"The state of LED header pin 6. False = low, true = high" )]
        [DisplayName("Pin 6 Output Value")]
        public bool LED_HEADER_PIN6_STATE
        {
            get { return _rawData[F0][FPGA_REG_LED_HEADER_HILO_VALUES].BitIsSet(BIT_LED_HEADER_J9_PIN6); }
        }

        [Category("LED Header Info")]
        [Description( @"The state of LED header pin 7. False = low, true = high" )]
        [DisplayName("Pin 7 Output Value")]
        public bool LED_HEADER_PIN7_STATE
        {
            get { return _rawData[F0][FPGA_REG_LED_HEADER_HILO_VALUES].BitIsSet(BIT_LED_HEADER_J9_PIN7); }
        }

        [Category("LED Header Info")]
        [Description( @"The state of LED header pin 8. False = low, true = high" )]
        [DisplayName("Pin 8 Output Value")]
        public bool LED_HEADER_PIN8_STATE
        {
            get { return _rawData[F0][FPGA_REG_LED_HEADER_HILO_VALUES].BitIsSet(BIT_LED_HEADER_J9_PIN8); }
        }

        [Category("LED Header Info")]
        [Description( @"The state of LED header pin 9. False = low, true = high" )]
        [DisplayName("Pin 9 Output Value")]
        public bool LED_HEADER_PIN9_STATE
        {
            get { return _rawData[F0][FPGA_REG_LED_HEADER_HILO_VALUES].BitIsSet(BIT_LED_HEADER_J9_PIN9); }
        }

        /// <summary>
        /// The raw direction byte. Each per-pin property below tests one bit of it, and a set bit
        /// means input.
        /// </summary>
        [Category("LED Header Info")]
        [Description( @"The remote card LED header direction bits" )]
        [DisplayName("Remote Header Direction Byte")]
        public Byte REM_LED_HEADER_DIR_BYTE
        {
            get { return _rawData[F0][FPGA_REG_REM_LED_HEADER_INOUT_STATE]; }
        }

        [Category("LED Header Info")]
        [Description( @"The remote card's LED header pin 2 direction. False = Output, True = Input" )]
        [DisplayName("Pin 2 Direction")]
        public bool REM_LED_HEADER_PIN2_DIR
        {
            get { return _rawData[F0][FPGA_REG_REM_LED_HEADER_INOUT_STATE].BitIsSet(BIT_LED_HEADER_J9_PIN2); }
        }

        [Category("LED Header Info")]
        [Description( @"The remote card's LED header pin 3 direction. False = Output, True = Input" )]
        [DisplayName("Pin 3 Direction")]
        public bool REM_LED_HEADER_PIN3_DIR
        {
            get { return _rawData[F0][FPGA_REG_REM_LED_HEADER_INOUT_STATE].BitIsSet(BIT_LED_HEADER_J9_PIN3); }
        }

        [Category("LED Header Info")]
        [Description( @"The remote card's LED header pin 4 direction. False = Output, True = Input" )]
        [DisplayName("Pin 4 Direction")]
        public bool REM_LED_HEADER_PIN4_DIR
        {
            get { return _rawData[F0][FPGA_REG_REM_LED_HEADER_INOUT_STATE].BitIsSet(BIT_LED_HEADER_J9_PIN4); }
        }

        [Category("LED Header Info")]
        [Description( @"The remote card's LED header pin 5 direction. False = Output, True = Input" )]
        [DisplayName("Pin 5 Direction")]
        public bool REM_LED_HEADER_PIN5_DIR
        {
            get { return _rawData[F0][FPGA_REG_REM_LED_HEADER_INOUT_STATE].BitIsSet(BIT_LED_HEADER_J9_PIN5); }
        }

        [Category("LED Header Info")]
        [Description( @"The remote card's LED header pin 6 direction. False = Output, True = Input" )]
        [DisplayName("Pin 6 Direction")]
        public bool REM_LED_HEADER_PIN6_DIR
        {
            get { return _rawData[F0][FPGA_REG_REM_LED_HEADER_INOUT_STATE].BitIsSet(BIT_LED_HEADER_J9_PIN6); }
        }

        [Category("LED Header Info")]
        [Description( @"The remote card's LED header pin 7 direction. False = Output, True = Input" )]
        [DisplayName("Pin 7 Direction")]
        public bool REM_LED_HEADER_PIN7_DIR
        {
            get { return _rawData[F0][FPGA_REG_REM_LED_HEADER_INOUT_STATE].BitIsSet(BIT_LED_HEADER_J9_PIN7); }
        }

        [Category("LED Header Info")]
        [Description( @"The remote card's LED header pin 8 direction. False = Output, True = Input" )]
        [DisplayName("Pin 8 Direction")]
        public bool REM_LED_HEADER_PIN8_DIR
        {
            get { return _rawData[F0][FPGA_REG_REM_LED_HEADER_INOUT_STATE].BitIsSet(BIT_LED_HEADER_J9_PIN8); }
        }

        [Category("LED Header Info")]
        [Description( @"The remote card's LED header pin 9 direction. False = Output, True = Input" )]
        [DisplayName("Pin 9 Direction")]
        public bool REM_LED_HEADER_PIN9_DIR
        {
            get { return _rawData[F0][FPGA_REG_REM_LED_HEADER_INOUT_STATE].BitIsSet(BIT_LED_HEADER_J9_PIN9); }
        }

        [Category( "Ethernet Features" )]
        [DisplayName( "Link Fault Pass Through Status" )]
        public bool LinkFaultPassThroughStat
        {
            get
            {
                return _rawData[F0][FPGA_REG_ENET_LINK_FAULT_PASS_THRU_STAT].BitIsSet( BIT_LINK_FAULT_PASS_THROUGH_STAT );
            }
        }

        #endregion Microcontroller LED Header State Bits
    #endregion Properties

        /// <summary>
        /// The low nibble of byte 5 as two hex digits, so it ranges from "00" to "0F". The high
        /// nibble of the same byte is the PCBA revision decoded by HWRevision.
        /// </summary>
        public String FWNumber { get { return (_rawData[F0][5] & 0x0F).ToString("X2"); } }
        public PCBARevision HWRevision
        {
            get
            {
                // The high nibble of byte 5, from 0 to 15. Values with no PCBARevision member give
                // Unknown.
                var pcbaRev = (_rawData[F0][FPGA_REG_PCBA_REV_AND_CFG_VER] & 0xF0) >> 4;
                if ( Enum.IsDefined( typeof( PCBARevision ), pcbaRev ) )
                {
                    // A Rev8 board is reported as Rev9 when the high hex digit of MicroFWRev is 11
                    // (e.g. "B0"). That value comes from page F1, so this result also depends on
                    // RefreshFPGA1.
                    if (pcbaRev == Convert.ToUInt16(PCBARevision.Rev8))
                    {
                        var test = Convert.ToUInt16(MicroFWRev, 16) >> 4;
                        return (test == 11) ? PCBARevision.Rev9 : PCBARevision.Rev8;
                    }
                    else
                        return (PCBARevision) pcbaRev;
                }
                return PCBARevision.Unknown;
            }
        }
        public ConfigurationVersion Version
        {
            get
            {
               // Reads bits 4 and 5 of the configuration version byte, giving 0 to 3; for example,
               // 0x20 yields 2. Codes with no ConfigurationVersion member give Unknown.
               var rev= (_rawData[F0][FPGA_REG_CONFIGURATION_VERSION] & 0x30)>>4;
               if (Enum.IsDefined(typeof(ConfigurationVersion), rev))
                   return (ConfigurationVersion) rev;
               else
               {
                   return ConfigurationVersion.Unknown;
               }
            }
        }

        public bool LSExp1Rx { get { return _rawData[F0][FPGA_REG_SERIAL_DATA_ACTIVITY].BitIsSet(2); } }
        public bool LSExp2Rx { get { return _rawData[F0][FPGA_REG_SERIAL_DATA_ACTIVITY].BitIsSet(3); } }
        public bool LSExp3Rx { get { return _rawData[F0][FPGA_REG_EXP_DATA_ACTIVITY].BitIsSet(0); } }
        public bool LSExp4Rx { get { return _rawData[F0][FPGA_REG_EXP_DATA_ACTIVITY].BitIsSet(1); } }

        public bool LSExp1Tx { get { return _rawData[F0][FPGA_REG_SERIAL_DATA_ACTIVITY].BitIsSet(6); } }
        public bool LSExp2Tx { get { return _rawData[F0][FPGA_REG_SERIAL_DATA_ACTIVITY].BitIsSet(7); } }
        public bool LSExp3Tx { get { return _rawData[F0][FPGA_REG_EXP_DATA_ACTIVITY].BitIsSet(2); } }
        public bool LSExp4Tx { get { return _rawData[F0][FPGA_REG_EXP_DATA_ACTIVITY].BitIsSet(3); } }

        public bool IsHDELocked
        {
            get
            {

                var fwNum = Convert.ToUInt16(FWNumber, 16);
                var fpgaRev = Convert.ToUInt16(FPGARevision, 16);
                // The version gate is FW below 4 with revision ≥ 234 (0xEA), or FW 4 and above
                // with revision ≥ 186 (0xBA). Because && short-circuits, the consoleF1 page is
                // read only when the gate passes, and 0x00 at register 0x06 there means locked.
                return ((fwNum < 4 && fpgaRev >= 234) || (fwNum >= 4 && fpgaRev >= 186)) && _rawData[consoleF1][FPGA_REG_UNLOCK] == 0;
            }
        }

        /// <summary>
        /// Applies the same version gate as IsHDELocked, without reading the lock byte.
        /// </summary>
        public bool ShowHDELockView
        {
            get
            {
                var fwNum = Convert.ToUInt16(FWNumber, 16);
                var fpgaRev = Convert.ToUInt16(FPGARevision, 16);
                return (fwNum < 4 && fpgaRev >= 234) || (fwNum >= 4 && fpgaRev >= 186);
            }
        }


        #region Diagnostics Card / Microcontroller Telemetry Information File 1
        //Requires FPGA 1

        #region Voltages / Temperatures
        [Category( "A/D Values" )]
        [Description( @"The voltage reading from the 1.0VDC rail on the diagnostics card (V)." )]
        [DisplayName( "Voltage 1.0V Rail (V)" )]
        [TypeConverter( typeof( ExpandableObjectConverter ) )]
        public AnalogTag Voltage1
        {get { return new AnalogTag("1.0V Rail", "V") { HighAlarm = 1.2, HighWarning = 1.1, Measured = ScaleAnalogValue(_rawData[F1].ToUInt16(FPGA_REG_UC_1V0_RAIL_LSB, false), 0.00322580645161290, 2), LowWarning = 0.9, LowAlarm = 0.8  }; }}
        /// <summary>
        /// Rail voltages from page F1 use the full 16-bit word at the LSB register, with no shift,
        /// times about 1/310 V per count; for example, 372 counts give 1.2 V. These limits are the
        /// 1.0 V rail's 0.8–1.2 window scaled by 1.2: 0.96, 1.08, 1.32 and 1.44.
        /// </summary>
        [Category( "A/D Values" )]
        [Description( @"The voltage reading from the 1.2VDC rail on the diagnostics card (V)." )]
        [DisplayName( "Voltage 1.2V Rail (V)" )]
        [TypeConverter( typeof( ExpandableObjectConverter ) )]
        public AnalogTag Voltage12
        {get { return new AnalogTag("1.2V Rail", "V") { HighAlarm = 1.2 * 1.2, HighWarning = 1.1 * 1.2, Measured = ScaleAnalogValue(_rawData[F1].ToUInt16(FPGA_REG_UC_1V2_RAIL_LSB, false), 0.00322580645161290, 2), LowWarning = 0.9 * 1.2, LowAlarm = 0.8 * 1.2 };}}
       
        /// <summary>
        /// The 2.5 V rail limits are the values 1.6–2.4 scaled by 1.25: 2.0, 2.25, 2.75 and 3.0 V.
        /// </summary>
        [Category( "A/D Values" )]
        [Description( @"The voltage reading from the 2.5VDC rail on the diagnostics card (V)." )]
        [DisplayName( "Voltage 2.5V Rail (V)" )]
        [TypeConverter( typeof( ExpandableObjectConverter ) )]
        public AnalogTag Voltage25
        { get { return new AnalogTag( "2.5V Rail", "V" ) { HighAlarm = 2.4 * 1.25, HighWarning = 2.2 * 1.25, Measured = ScaleAnalogValue(_rawData[F1].ToUInt16(FPGA_REG_UC_2V5_RAIL_LSB, false), 0.00322580645161290, 2), LowWarning = 1.8 * 1.25, LowAlarm = 1.6 * 1.25 }; } }
        
        /// <summary>
        /// Reads the V_REFH pair at 0x51–0x52 with the same factor. The limits are 80–120 % of 3.3
        /// V, from 2.64 V to 3.96 V.
        /// </summary>
        [Category( "A/D Values" )]
        [Description( @"The voltage reading from the 3.3VDC rail on the diagnostics card (V)." )]
        [DisplayName( "Voltage 3.3Vrefh Rail (V)" )]
        [TypeConverter( typeof( ExpandableObjectConverter ) )]
        public AnalogTag Voltage33
        {get { return new AnalogTag("3.3V Rail", "V") { HighAlarm = 3.3 * 1.2, HighWarning = 3.3 * 1.1, Measured = ScaleAnalogValue(_rawData[F1].ToUInt16(FPGA_REG_UC_V_REFH_LSB, false), 0.00322580645161290, 2), LowWarning = 3.3 * 0.9, LowAlarm = 3.3 * 0.8 };}}

        /// <summary>
        /// Vin uses a larger factor of about 0.01517 V per count. For example, 791 counts give
        /// 12.00 V, which lies between the 4.5 V low warning and the 12.7 V high warning.
        /// </summary>
        [Category( "A/D Values" )]
        [Description( @"The voltage reading from the Vin VDC rail on the diagnostics card (V)." )]
        [DisplayName( "Voltage Vin Rail (V)" )]
        [TypeConverter( typeof( ExpandableObjectConverter ) )]
        public AnalogTag VoltageVin
        {get { return new AnalogTag("Vin Rail", "V") { HighAlarm = 13, HighWarning = 12.7, Measured = ScaleAnalogValue(_rawData[F1].ToUInt16(FPGA_REG_UC_VIN_RAIL_LSB, false), 0.015173237753882914, 2), LowWarning = 4.5, LowAlarm = 4.3 };}}
        #endregion Voltages / Temperatures


        /// <summary>
        /// The microcontroller firmware byte as two hex digits. HideVoltages and HWRevision parse
        /// its high digit.
        /// </summary>
        public String MicroFWRev { get { return _rawData[F1][FPGA_REG_UC_MICRO_FW_REV].ToString( "X2" ); } }

        public ResetCause CauseOfLastMicroReset
        {
            get
            {
                var lsb = _rawData[F1][FPGA_REG_UC_CAUSE_OF_LAST_RESET_SRS0];
                var msb = _rawData[F1][FPGA_REG_UC_CAUSE_OF_LAST_RESET_SRS1];

                Int32 lsbValue = lsb;
                Int32 msbValue = msb << 8;

                // Tests SRS0 first and tests SRS1 only if SRS0 matches no ResetCause member. SRS1
                // is shifted into bits 8–15, so a value of 0x02 there is looked up as 0x0200. The
                // two bytes are never combined, so at most one cause is reported.
                if ( Enum.IsDefined( typeof( ResetCause ), lsbValue ) )
                    return (ResetCause) lsbValue;
                else if ( Enum.IsDefined( typeof( ResetCause ), msbValue ) )
                    return (ResetCause) msbValue;
                else return ResetCause.Unknown;
            }
        }

        #endregion Diagnostics Card / Microcontroller Telemetry Information File 1

        /// <summary>
        /// Bit 0 of byte 1 of page F0.
        /// </summary>
        public bool NearSideControl { get { return _rawData[F0][1].BitIsSet( 0 ); } }
        public bool FarSideControl { get { return _rawData[F0][1].BitIsSet(129); } }

        #region Non Persistent Video Generator Diagnostics

        public VideoGeneratorStatus Ch1GenStatus
        {
            get
            {
                // On the far card, every get makes a fresh 255-byte read from the Secondary index
                // at offset 0 instead of using page F1, so each access costs an I2C transaction.
                // The near card decodes the stored F1 page.
                if (IsFarCard)
                {
                    var gifarStatus = new byte[255];
                    // The array allocated above is replaced by the out argument of the read.
                    MyCommController.I2CRead(FPGA1Index.Secondary.ToInt(), 0, 255, out gifarStatus);
                    return new VideoGeneratorStatus(gifarStatus, 1, IsFarCard, IsConsole);
                }
                return new VideoGeneratorStatus(_rawData[F1], 1, IsFarCard, IsConsole);
            }
        }

        /// <summary>
        /// Same as Ch1GenStatus, for channel 2.
        /// </summary>
        public VideoGeneratorStatus Ch2GenStatus
        {
            get
            {
                if (IsFarCard)
                {
                    var gifarStatus = new byte[255];
                    MyCommController.I2CRead(FPGA1Index.Secondary.ToInt(), 0, 255, out gifarStatus);
                    return new VideoGeneratorStatus(gifarStatus, 2, IsFarCard, IsConsole);
                }
                return new VideoGeneratorStatus(_rawData[F1], 2, IsFarCard, IsConsole);
            }
        }

        /// <summary>
        /// Same as Ch1GenStatus, for channel 3.
        /// </summary>
        public VideoGeneratorStatus Ch3GenStatus
        {
            get
            {
                if (IsFarCard)
                {
                    var gifarStatus = new byte[255];
                    MyCommController.I2CRead(FPGA1Index.Secondary.ToInt(), 0, 255, out gifarStatus);
                    return new VideoGeneratorStatus(gifarStatus, 3, IsFarCard, IsConsole);
                }
                return new VideoGeneratorStatus(_rawData[F1], 3, IsFarCard, IsConsole);
            }
        }
        #endregion Non Persistent Video Generator Diagnostics

        #region Configuration Options

        //Pins
        private LEDHeaderPinDirection _config_pin2;
        /// <summary>
        /// Pending direction for each header pin. ApplyConfigurationSettings sets the pin's bit for
        /// Output and clears it for any other value.
        /// </summary>
        public LEDHeaderPinDirection Config_pin2
        { get { return _config_pin2; }  set {_config_pin2 = value; OnPropertyChanged("Config_pin2");}}

        private LEDHeaderPinDirection _config_pin3;
        public LEDHeaderPinDirection Config_pin3
        { get { return _config_pin3; }  set {_config_pin3 = value; OnPropertyChanged("Config_pin3");}}

        private LEDHeaderPinDirection _config_pin4;
        public LEDHeaderPinDirection Config_pin4
        { get { return _config_pin4; }  set {_config_pin4 = value; OnPropertyChanged("Config_pin4");}}

        private LEDHeaderPinDirection _config_pin5;
        public LEDHeaderPinDirection Config_pin5
        { get { return _config_pin5; }  set {_config_pin5 = value; OnPropertyChanged("Config_pin5");}}

        private LEDHeaderPinDirection _config_pin6;
        public LEDHeaderPinDirection Config_pin6
        { get { return _config_pin6; }  set {_config_pin6 = value; OnPropertyChanged("Config_pin6");}}

        private LEDHeaderPinDirection _config_pin7;
        public LEDHeaderPinDirection Config_pin7
        { get { return _config_pin7; }  set {_config_pin7 = value; OnPropertyChanged("Config_pin7");}}

        private LEDHeaderPinDirection _config_pin8;
        public LEDHeaderPinDirection Config_pin8
        { get { return _config_pin8; }  set {_config_pin8 = value; OnPropertyChanged("Config_pin8");}}

        private LEDHeaderPinDirection _config_pin9;
        public LEDHeaderPinDirection Config_pin9
        { get { return _config_pin9; }  set {_config_pin9 = value; OnPropertyChanged("Config_pin9");}}

        //CardMode
        private CardMode _configCardMode;
        /// <summary>
        /// Pending card mode. ApplyConfigurationSettings sets bit 0 of the remote configuration
        /// byte when this is Remote.
        /// </summary>
        public CardMode ConfigCardMode
        {get { return _configCardMode; } set {_configCardMode = value; OnPropertyChanged("ConfigCardMode");}}

        //EqGain
        private EqGainStatus _configEqGain;
        /// <summary>
        /// Boost maps to bit 4 of the remote configuration byte. EqBypass and SquelchAdj below map
        /// to bits 5 and 6.
        /// </summary>
        public EqGainStatus ConfigEqGain
        { get { return _configEqGain; } set { _configEqGain = value; OnPropertyChanged("ConfigEqGain"); } }

        //EqBypass
        private EqBypassStatus _configEqBypass;
        public EqBypassStatus ConfigEqBypass
        { get { return _configEqBypass; } set { _configEqBypass = value; OnPropertyChanged("ConfigEqBypass"); } }

        //SquelchAdj
        private SquelchAdjStatus _configSquelchAdj;
        public SquelchAdjStatus ConfigSquelchAdj
        { get { return _configSquelchAdj; } set { _configSquelchAdj = value; OnPropertyChanged("ConfigSquelchAdj"); } }


        //FOSConfig
        private FOSModeStatus _fOSModeConfig;
        /// <summary>
        /// Read by ApplyFOSConfigurationSettings: Manual clears bit 1, and any other value sets it.
        /// </summary>
        public FOSModeStatus FOSModeConfig
        { get { return _fOSModeConfig; } set { _fOSModeConfig = value; OnPropertyChanged("FOSModeConfig"); } }

        private FOSFiberStatus _fOSFiberConfig;
        /// <summary>
        /// In ApplyFOSConfigurationSettings, Fib_B clears bit 2 and any other value sets it.
        /// </summary>
        public FOSFiberStatus FOSFiberConfig
        { get { return _fOSFiberConfig; } set { _fOSFiberConfig = value; OnPropertyChanged("FOSFiberConfig"); } }

        private FOSStatus _fOSConfig;
        /// <summary>
        /// In the read-modify-write inside ApplyConfigurationSettings, only Enabled sets bit 0 of
        /// register 0x19; any other value clears it.
        /// </summary>
        public FOSStatus FOSConfig
        { get { return _fOSConfig; } set { _fOSConfig = value; OnPropertyChanged("FOSConfig"); } }

        public bool ShowFOS
        {
            get
            {
                // Matches the FOS gate in ApplyConfigurationSettings: FW below 4 needs revision
                // 226 (0xE2), and FW 4 and above needs revision 180 (0xB4).
                var fwNum = Convert.ToUInt16(FWNumber, 16);
                var fpgaRev = Convert.ToUInt16(FPGARevision, 16);
                return (fwNum < 4 && fpgaRev >= 226) || (fwNum >= 4 && fpgaRev >= 180);
            }
        }

        public bool IsRemSpeedSyncAllowed
        {
            get
            {
                // Thresholds are 233 and 185 for the two firmware ranges. For example, FW "04"
                // with revision "B9" (185) passes.
                var fwNum = Convert.ToUInt16(FWNumber, 16);
                var fpgaRev = Convert.ToUInt16(FPGARevision, 16);
                return (fwNum < 4 && fpgaRev >= 233) || (fwNum >= 4 && fpgaRev >= 185);
            }
        }

        private VideoIOStatus _configVid1IO;
        /// <summary>
        /// Input sets bit 1 of the remote configuration byte in ApplyConfigurationSettings.
        /// </summary>
        public VideoIOStatus ConfigVid1IO
        {

            get { return _configVid1IO; }
            set { _configVid1IO = value; OnPropertyChanged("ConfigVid1IO"); }

        }

        private VideoIOStatus _configVid2IO;
        public VideoIOStatus ConfigVid2IO
        {
            get { return _configVid2IO; }
            set { _configVid2IO = value; OnPropertyChanged("ConfigVid2IO"); }

        }

        private VideoIOStatus _configVid3IO;
        public VideoIOStatus ConfigVid3IO
        {
            get { return _configVid3IO; }
            set { _configVid3IO = value; OnPropertyChanged("ConfigVid3IO"); }
        }

        private VideoIOStatus _configVid4IO;
        public VideoIOStatus ConfigVid4IO
        {
            get { return _configVid4IO; }
            set { _configVid4IO = value; OnPropertyChanged("ConfigVid4IO"); }
        }

        #endregion Configuration Options

        #region Functions

        /// <summary>
        /// Reads a full page from offset 0 of the near or far FPGA0 index. The stored page is
        /// replaced only when the read succeeds, so a failed read keeps the previous values and
        /// returns false.
        /// </summary>
        public bool RefreshFPGA0(bool isFarCard)
        {
            var index = isFarCard ? FPGA0Index.Far.ToInt() : FPGA0Index.Near.ToInt();
            var myData = true;

            var tempVar = new byte[FullPageSize];
            myData &= MyCommController.I2CRead(index, 0x00, FullPageSize, out tempVar);
            if (myData) this[F0] = tempVar;
            return myData;
        }

        /// <summary>
        /// Same pattern for page F1, using SecFar for the far card and Secondary for the near card.
        /// </summary>
        public bool RefreshFPGA1(bool isFarCard)
        {
            var index = isFarCard ? FPGA1Index.SecFar.ToInt() : FPGA1Index.Secondary.ToInt();
            var myData = true;

            var tempVar = new byte[FullPageSize];
            myData &= MyCommController.I2CRead(index, 0x00, FullPageSize, out tempVar);
            if (myData) this[F1] = tempVar;
            return myData;
        }

        /// <summary>
        /// Reads the Secondary index in either case and stores the result as consoleF1, the page
        /// IsHDELocked checks.
        /// </summary>
        public bool RefreshConsoleFPGA1(bool isFarCard)
        {
            const int index = (int)FPGA1Index.Secondary;
            var myData = true;

            var tempVar = new byte[FullPageSize];
            myData &= MyCommController.I2CRead(index, 0x00, FullPageSize, out tempVar);
            if (myData) this[consoleF1] = tempVar;
            return myData;
        }

        public bool ResetPacketCounters(bool isFarCard)
        {
            bool myWrite = true;

            int index = (int)FPGA1Index.Secondary;
            // Pulses the register 0 → 1 → 0 with 100 ms between writes. The far register 0x87 is
            // the near register 0x07 plus 0x80, the same offset PHYWRITE uses. Returns true only
            // if all three writes succeed.
            int reg = isFarCard ? 0x87 : 0x07;

            myWrite &= MyCommController.I2CWrite(index, 0x01, reg, 0x00);
            MyCommController.Delay(100);
            myWrite &= MyCommController.I2CWrite(index, 0x01, reg, 0x01);
            MyCommController.Delay(100);
            myWrite &= MyCommController.I2CWrite(index, 0x01, reg, 0x00);
            return myWrite;
        }

        /// <summary>
        /// Clears the two FOS error bytes on the near FPGA0 index, waiting 3 s between them while
        /// the wait cursor is shown. The method returns nothing, so callers get no write status.
        /// </summary>
        public void ResetFOSErrorCounter()
        {
            var myWrite = true;

            SetCursorToWait();

            var index = (int) FPGA0Index.Near;
            int reg1 = FPGA_REG_FOS_ERROR_7TO0;
            int reg2 = FPGA_REG_FOS_ERROR_15TO8;

            myWrite &= MyCommController.I2CWrite(index, 0x01, reg1, 0x00);
            MyCommController.Delay(3000);
            MyCommController.I2CWrite(index, 0x01, reg2, 0x00);

            FreeCursor();
        }

        public bool PHYWRITE(bool isFarCard, ushort data, int phyAddr)
        {
            int index = (int)FPGA1Index.Secondary;
            int reg = isFarCard ? 0x9C : 0x1C;
            bool myData = true;
            // & binds tighter than |, so this is (phyAddr & 31) | 0x20. The address keeps its low
            // 5 bits and gains bit 5; for example, 5 and 37 both give 0x25.
            var phyAddress = (Byte)(31 & phyAddr | 0x20);
            // Byte order follows BitConverter, which puts the low byte first on little-endian
            // hosts. So data 0x1234 writes 0x34 to reg and 0x12 to reg + 1.
            var dataBytesArray = BitConverter.GetBytes(data);

            
            // The non-short-circuit & runs all three writes even if an earlier one fails. reg + 2
            // is zeroed here, before the address is written to it.
            myData &= MyCommController.I2CWrite(index, 0x01, reg, dataBytesArray[0]) &
                      MyCommController.I2CWrite(index, 0x01, reg + 1, dataBytesArray[1]) &
                      MyCommController.I2CWrite(index, 0x01, reg + 2, 0x00);
            // 20 ms pauses surround the address write. The register base is 0x1C for the near card
            // and 0x9C for the far card.
            MyCommController.Delay(20);
            myData &= MyCommController.I2CWrite(index, 0x01, reg + 2, phyAddress);
            MyCommController.Delay(20);

            // Clearing the base register is the final step of the sequence.
            myData &= MyCommController.I2CWrite(index, 0x01, reg, 0x00);

            return myData;
        }

        #region Microcontroller ADC Telemetry Scaling

        // This function is used to apply the voltage scaling factor to the analog to digital conversion such that the voltage is represented in human readable format.
        private double ScaleAnalogValue(double adCounts, double scaleFactor, int numDecimals)
        {
            // Multiplies, then rounds to numDecimals using Math.Round's default half-to-even rule.
            // For example, 310 counts × 0.0032258 gives 1.00.
            return Math.Round(adCounts * scaleFactor, numDecimals);
        }

        #endregion Microcontroller ADC Telemetry Scaling

        #region Configuration Commits

        /// <summary>
        /// Writes the threshold and confirms it by reading it back within a 10-second window. Each
        /// pass block-writes two bytes to register 0x40 of the near FPGA1 index with up to three
        /// retries, waits 3 s, reads the whole page with up to three retries, and compares bytes
        /// 0x40 and 0x41. A match ends the loop with success, and a mismatch breaks out at once so
        /// the method returns false. Failed writes or reads let the loop run again until the
        /// deadline.
        /// </summary>
        private bool ApplyVidConfigurationSettings()
        {
                SetCursorToWait();

              
                var myWrite = true;

                // Casting the double to ushort drops the fraction. For example, 1000.7 becomes
                // 1000 (0x03E8), which is sent as E8 03 on little-endian hosts.
                var eqErrorSetting = BitConverter.GetBytes((ushort) VidErrThreshSettingCh1);


                
                var timeOut = DateTime.Now.AddSeconds(10);
                var myReadBack = false;

                while (DateTime.Now < timeOut && !myReadBack)
                {

               
                        var thisReg = 0x40;
                        myWrite = MyCommController.I2CBlockWrite((int) FPGA1Index.Near, 0x02, thisReg, eqErrorSetting);

                        // Counts retries, so each pass makes up to four write attempts including
                        // the first.
                        var tries = (Byte) 0x00;
                        while (tries < 3 && !myWrite)
                        {
                            myWrite = MyCommController.I2CBlockWrite((int)FPGA1Index.Near, 0x02, thisReg, eqErrorSetting);
                            tries++;
                        }

                 
                        if (myWrite)
                        {
                            // With this 3-second wait, only a few passes fit inside the 10-second
                            // window.
                            MyCommController.Delay(3000);

                            tries = 0x00;

                            var readBack = new Byte[FullPageSize];
                            myWrite = myWrite & MyCommController.I2CRead( FPGA1Index.Near.ToInt(), 0x00, FullPageSize, out readBack );

                            while (tries < 3 && !myWrite)
                            {
                                myWrite = MyCommController.I2CRead( FPGA1Index.Near.ToInt(), 0x00, FullPageSize, out readBack );
                                tries++;
                            }


                            // readBack holds the array from the read's out argument. A null array
                            // is treated the same as a failed read.
                            if ( myWrite && readBack != null)
                            {
                                myReadBack = true;
                                if (readBack[0x40] != eqErrorSetting[0] || readBack[0x41] != eqErrorSetting[1])
                                {
                                    myReadBack = false; 
                                    break; //read back does not match the written value
                                }
                            }
                        }
                }

                FreeCursor();

                // Success requires a matching read-back; after that, the last write/read status is
                // returned.
                if (myReadBack == false) return false;

                return myWrite;
        }

        /// <summary>
        /// Commits the pending header pin directions, the FOS enable bit and the remote
        /// configuration byte, in that order and each behind its own firmware/revision gate, while
        /// the wait cursor is shown. Returns the AND of the write and read results, including the
        /// far-card latch check.
        /// </summary>
        private Boolean ApplyConfigurationSettings()
            {
                SetCursorToWait();

                var index = (int) FPGA1Index.Near;
                // Uses register 0x0A (0x05 + 5) when IsConsole is true and 0x0B (0x05 + 6)
                // otherwise, both on the near FPGA1 index.
                var reg = IsConsole ? FPGA_REG_PCBA_REV_AND_CFG_VER + 5 : FPGA_REG_PCBA_REV_AND_CFG_VER + 6;
                bool myWrite = true;

                var thisConfig = (Byte) 0x00;
                var thisRegMap = (Byte) 0x00;
                var thisVidRegMap = (Byte) 0x00;
                var readBack = new Byte[FullPageSize];

            //Console Pins 
                thisConfig = Config_pin2 == LEDHeaderPinDirection.Output ? thisConfig.SetBit(BIT_LED_HEADER_J9_PIN2) : thisConfig.ClearBit(BIT_LED_HEADER_J9_PIN2);
                // Output sets the pin's bit. For example, pins 2 and 9 as outputs with the rest as
                // inputs give 0x81.
                thisConfig = Config_pin3 == LEDHeaderPinDirection.Output ? thisConfig.SetBit(BIT_LED_HEADER_J9_PIN3) : thisConfig.ClearBit(BIT_LED_HEADER_J9_PIN3);
                thisConfig = Config_pin4 == LEDHeaderPinDirection.Output ? thisConfig.SetBit(BIT_LED_HEADER_J9_PIN4) : thisConfig.ClearBit(BIT_LED_HEADER_J9_PIN4);
                thisConfig = Config_pin5 == LEDHeaderPinDirection.Output ? thisConfig.SetBit(BIT_LED_HEADER_J9_PIN5) : thisConfig.ClearBit(BIT_LED_HEADER_J9_PIN5);
                thisConfig = Config_pin6 == LEDHeaderPinDirection.Output ? thisConfig.SetBit(BIT_LED_HEADER_J9_PIN6) : thisConfig.ClearBit(BIT_LED_HEADER_J9_PIN6);
                thisConfig = Config_pin7 == LEDHeaderPinDirection.Output ? thisConfig.SetBit(BIT_LED_HEADER_J9_PIN7) : thisConfig.ClearBit(BIT_LED_HEADER_J9_PIN7);
                thisConfig = Config_pin8 == LEDHeaderPinDirection.Output ? thisConfig.SetBit(BIT_LED_HEADER_J9_PIN8) : thisConfig.ClearBit(BIT_LED_HEADER_J9_PIN8);
                thisConfig = Config_pin9 == LEDHeaderPinDirection.Output ? thisConfig.SetBit(BIT_LED_HEADER_J9_PIN9) : thisConfig.ClearBit(BIT_LED_HEADER_J9_PIN9);

                myWrite &= MyCommController.I2CWrite(index, 0x1, reg, thisConfig);

                // && binds tighter than ||, so this reads (FW < 4 and revision ≥ 226) or (FW ≥ 4
                // and revision ≥ 180), the same test as ShowFOS.
                if ( Convert.ToInt16( FWNumber, 16 ) < 4 && Convert.ToInt16( FPGARevision, 16 ) >= 226 || Convert.ToInt16( FWNumber, 16 ) >= 4 && Convert.ToInt16( FPGARevision, 16 ) >= 180)
                {

                    //fosstate
                    var thisFosReg = 0x19;
                    // Read-modify-write: one byte is read from register 0x19 so that only bit 0
                    // changes and the other bits are written back as read.
                    myWrite &= MyCommController.I2CRead( index, thisFosReg, (0x01), out readBack );


                    if (myWrite)
                    {
                        thisRegMap = readBack[0];
                        thisRegMap = FOSConfig == FOSStatus.Enabled ? thisRegMap.SetBit(0) : thisRegMap.ClearBit(0);
                        myWrite &= MyCommController.I2CWrite(index, 0x1, thisFosReg, thisRegMap);

                    }
                }

            //Remote Config registers
            if (Convert.ToInt16(FWNumber, 16) >= 3 && Convert.ToInt16(FPGARevision, 16) >= 194 || ((Convert.ToInt16(FWNumber, 16) == 0) && (Convert.ToInt16(FPGARevision, 16) >= 178)) || (Convert.ToInt16(FWNumber, 16) == 4))
            {
                // Builds the remote configuration byte: bit 0 for Remote card mode, bit 1 for
                // video 1 input, and bits 4–6 for EQ boost, EQ bypass and squelch. Bits 2, 3 and 7
                // stay clear. For example, Remote with video 1 as input and the rest off gives
                // 0x03.
                var regMap = ConfigCardMode == CardMode.Remote ? (byte)0x01 : (byte) 0x00;
                regMap = ConfigVid1IO == VideoIOStatus.Input ? regMap.SetBit(1) : regMap.ClearBit(1);

                regMap = ConfigEqGain == EqGainStatus.Boost ? regMap.SetBit(4) : regMap.ClearBit(4);
                regMap = ConfigEqBypass == EqBypassStatus.Enabled ? regMap.SetBit(5) : regMap.ClearBit(5);
                regMap = ConfigSquelchAdj == SquelchAdjStatus.Enabled ? regMap.SetBit(6) : regMap.ClearBit(6);

                if (IsFarCard)
                {
                    // Far card: the byte is written to register 0x82 of the Secondary index.
                    myWrite &= MyCommController.I2CWrite(FPGA1Index.Secondary.ToInt(), 0x01, 0x82, regMap);

                    // Arming sequence: writes 0 to register 0x83 and reads the page back. Only if
                    // that 0 is confirmed does it wait 3 s and write 1, so the device sees a
                    // 0-to-1 change.
                    const Int32 gifarArmReg = 0x83;
                    byte gifarArmByte = 0x00;
                    myWrite &= MyCommController.I2CWrite(FPGA1Index.Secondary.ToInt(), 0x01, gifarArmReg, gifarArmByte);
                    myWrite &= MyCommController.I2CRead( FPGA1Index.Secondary.ToInt(), 0x00, 255, out readBack );
                    if ( myWrite && readBack[gifarArmReg] == gifarArmByte )
                    {
                        gifarArmByte = 0x01;
                        MyCommController.Delay(3000);
                        myWrite &= MyCommController.I2CWrite(FPGA1Index.Secondary.ToInt(), 0x01, gifarArmReg, gifarArmByte);
                    }

                    //Check to see if gifar was latched
                    var timeOut = DateTime.Now.AddSeconds(10);
                    const Int32 gifarReg = 0x60;
                    var readBackIsGood = false;
                    // Polls for up to 10 s, passing 0x60 as the read's first argument, until byte
                    // 1 of the returned page equals regMap. Reads repeat back to back with no
                    // pause.
                    while (DateTime.Now < timeOut && !readBackIsGood)
                    {
                        MyCommController.I2CRead(gifarReg, 0x00, 255, out readBack);
                        if (readBack[1] == regMap) readBackIsGood = true;
                    }
                    // If the deadline passes without a match, the method returns false even when
                    // every write succeeded.
                    myWrite &= readBackIsGood;
                    
                    

                }
                
                else
                {
                    // Near card: writes the byte to register 0x01 of the near FPGA1 index, then
                    // waits 3 s.
                    myWrite &= MyCommController.I2CWrite(FPGA1Index.Near.ToInt(), 0x01, 0x01, regMap);
                    MyCommController.Delay(3000);
                }
            }
            else
            {
                // Versions outside the gate still wait 3 s but write no remote configuration byte.
                MyCommController.Delay(3000);
            }

            FreeCursor();
            return myWrite;
        }

        private Boolean ApplyFOSConfigurationSettings()
        {
            SetCursorToWait();

            var index = (int) FPGA1Index.Near;
            const int reg = 0x19;
            var myWrite = true;
            // Starts from 0x01, so bit 0 is always set. Bit 1 set selects the automatic mode
            // decoder and bit 2 set selects fiber A. For example, Manual with Fib_B writes 0x01,
            // and automatic with fiber A writes 0x07. Unlike ApplyConfigurationSettings, this
            // overwrites the whole byte at 0x19.
            var fosStatusWrite = (Byte) 0x01;

            // Gate: FW 1 or 3 with revision ≥ 226, or FW 4 with revision ≥ 180. Other firmware
            // numbers, such as 0 or 2, write nothing, but the method still waits 3 s and returns
            // true.
            if ( Convert.ToInt16( FWNumber, 16 ) == 1 && Convert.ToInt16( FPGARevision, 16 ) >= 226 ||
                 Convert.ToInt16( FWNumber, 16 ) == 3 && Convert.ToInt16( FPGARevision, 16 ) >= 226 ||
                 Convert.ToInt16( FWNumber, 16 ) == 4 && Convert.ToInt16( FPGARevision, 16 ) >= 180 )
            {
                fosStatusWrite = FOSModeConfig == FOSModeStatus.Manual
                    ? fosStatusWrite.ClearBit( 1 )
                    : fosStatusWrite.SetBit( 1 ); // clears manual to enable mode decoder
                //clears fiber B to commit to fiber A if in manual mode, otherwise this has no effect since mode decoder defines fiber path
                fosStatusWrite = FOSFiberConfig == FOSFiberStatus.Fib_B
                    ? fosStatusWrite.ClearBit( 2 )
                    : fosStatusWrite.SetBit( 2 );

                myWrite &= MyCommController.I2CWrite( index, 0x1, reg, fosStatusWrite );
            }
    
            MyCommController.Delay(3000);
            FreeCursor();

            return myWrite;

        }

        private Boolean LockHDEConfig()
        {
            SetCursorToWait();

            var index = (int)FPGA1Index.Secondary;

            var reg = FPGA_REG_UNLOCK;
            var myWrite = true;

            // Starts from HDE_Lock (0x00), and the revision check assigns the same value, so every
            // revision gets 0x00 at register 0x06 of the Secondary index, followed by a 2-second
            // wait.
            var setLock = HDE_Lock;

            var convertedFpgaRev = Convert.ToInt16(FPGARevision, 16);
            
            if ( convertedFpgaRev >= 165)
                setLock = HDE_Lock;


            myWrite &= MyCommController.I2CWrite(index, 0x1, reg, setLock);
            MyCommController.Delay(2000);

            FreeCursor();

            return myWrite;
        }

        private bool UnlockHDEConfig()
        {
            SetCursorToWait();

            var index = (int)FPGA1Index.Secondary;


            var reg = FPGA_REG_UNLOCK;
            var myWrite = true;

            var setUnlock = HDE_Lock;

            var convertedFpgaRev = Convert.ToInt16(FPGARevision, 16);

            // Revision 165 (0xA5) and later receive 0xAB. Older revisions receive 0x00, the same
            // byte LockHDEConfig writes.
            if (convertedFpgaRev >= 165)
                setUnlock = HDE_Unlock;


            // IsHDELocked shows the new state only after RefreshConsoleFPGA1 reads the page again.
            myWrite &= MyCommController.I2CWrite(index, 0x1, reg, setUnlock);
            MyCommController.Delay(2000);

            FreeCursor();

            return myWrite;
        }

        private void SetCursorToWait()
        {
            // Dispatcher.Invoke runs the change synchronously on the UI thread, so this can be
            // called from another thread. Mouse.OverrideCursor applies to the whole application
            // until FreeCursor sets it back to null.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                Mouse.OverrideCursor = Cursors.Wait;
            }));
        }

        /// <summary>
        /// Setting the override to null restores normal cursors. Each method that calls
        /// SetCursorToWait calls this before it returns normally.
        /// </summary>
        private void FreeCursor()
        {
            Application.Current.Dispatcher.Invoke(new Action(() => { Mouse.OverrideCursor = null; }));
        }

        #endregion Configuration Commits
        #endregion Functions
        #region Commands

        private RelayCommand _setConfigurationCommand;
        /// <summary>
        /// Created on first get and cached, so the view always binds the same instance. The bool
        /// result of the apply method is discarded.
        /// </summary>
        public RelayCommand SetConfigurationCommand
        {
            get
            {
                if (_setConfigurationCommand == null)
                {
                    _setConfigurationCommand
                        = new RelayCommand(() => ApplyConfigurationSettings());
                }

                return _setConfigurationCommand;
            }
        }

        private RelayCommand _setFOSConfigurationCommand;
        /// <summary>
        /// Same lazy pattern for the FOS commit; its result is also discarded.
        /// </summary>
        public RelayCommand SetFOSConfigurationCommand
        {
            get
            {
                if (_setFOSConfigurationCommand == null)
                {
                    _setFOSConfigurationCommand
                        = new RelayCommand(() => ApplyFOSConfigurationSettings());
                }

                return _setFOSConfigurationCommand;
            }
        }

        private RelayCommand _applyVidConfigCommand;
        /// <summary>
        /// Same lazy pattern for the video threshold commit, which can block for up to about 10
        /// seconds plus retry time.
        /// </summary>
        public RelayCommand ApplyVidConfigCommand
        {
            get
            {
                if (_applyVidConfigCommand == null)
                {
                    _applyVidConfigCommand = new RelayCommand(() =>
                        {

                            ApplyVidConfigurationSettings();
           
                    });
                }
            

                return _applyVidConfigCommand;
            }
        }

        private RelayCommand _setHDELockCommand;
        /// <summary>
        /// Same lazy pattern for writing the HDE lock byte.
        /// </summary>
        public RelayCommand SetHDELockCommand
        {
            get
            {
                if (_setHDELockCommand == null)
                {
                    _setHDELockCommand
                        = new RelayCommand(() => LockHDEConfig());
                }

                return _setHDELockCommand;
            }
        }

        private RelayCommand _setHDEUnlockCommand;
        /// <summary>
        /// Same lazy pattern for writing the unlock byte, which depends on FPGARevision.
        /// </summary>
        public RelayCommand SetHDEUnlockCommand
        {
            get
            {
                if (_setHDEUnlockCommand == null)
                {
                    _setHDEUnlockCommand
                        = new RelayCommand(() => UnlockHDEConfig());
                }

                return _setHDEUnlockCommand;
            }
        }

        #endregion Commands
    }
}
