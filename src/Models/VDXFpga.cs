/*
 * Presents one VDX expansion card's FPGA register pages as bindable diagnostic properties and
 * drives the card's configuration over I2C. RefreshFPGA0 and RefreshFPGA1 each read a 256-byte
 * page into the base class's raw-data store under the keys F0 and F1. Every status property
 * decodes its bits, bytes or multi-byte values from those cached pages on each get, so shown
 * values change only after a successful refresh. The editable Config* properties hold pending
 * settings: RestoreConfigSettingsToCurrent seeds them from the decoded status, and
 * ApplyConfigurationSettings packs them into registers, writes them and polls until the status
 * page reports them. Relay commands expose apply, restore, counter reset, lock and unlock to the
 * UI, and a wait cursor is shown while the blocking I2C work runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Xml.Serialization;
using Model914.Diagnostics.Utilities;
using MvvmFoundation.Wpf;


namespace Model914.Diagnostics.Models
{
    // Must be public for serialization
    public class VDXFpga : FormattedData
    {
        // ---------------------------------------------------
        // CONSTANTS
        // ---------------------------------------------------

        #region Constants

        public const int FullPageSize = 256;

        // Data array constants
        private const string F0 = "F0";
        /// <summary>
        /// Keys for the two cached 256-byte pages. F0 is filled from the card's status address and
        /// F1 from address Slot + 1. Every decoding property indexes _rawData by one of these keys,
        /// so a key that was never filled cannot be decoded.
        /// </summary>
        private const string F1 = "F1";

        // Lock Status
        private const byte VDX_Lock   = 0;
        /// <summary>
        /// Compared against byte 0x06 of page F1: IsVDXLocked is true when it holds 0 and
        /// IsVDXUnlocked when it holds 171. Any other value makes both false. LockVDXConfig and
        /// UnlockVDXConfig write these values to that same offset at address Slot + 1, which is
        /// also the address RefreshFPGA1 reads.
        /// </summary>
        private const byte VDX_Unlock = 171;

        // A/D Warning level
        private const double ADCWarningLevel = 0.1;
        private const double ADCAlarmLevel = 0.2;

        // Serial Channel Timeout Constants
        private const double FPGA_SERIAL_TIMEOUT_MINIMUM = 0.512;
        /// <summary>
        /// In fixed-timeout mode (config bit 0x20) a channel reports LONG_TIMEOUT_485 when bit 0x08
        /// is set and SHORT_TIMEOUT_485 when it is clear. Outside that mode the 16-bit timeout
        /// register is multiplied by FPGA_SERIAL_TIMEOUT_MINIMUM, so a count of 100 gives 51.2.
        /// </summary>
        private const double SHORT_TIMEOUT_485 = 2;
        private const double LONG_TIMEOUT_485 = 1000;

        // VDX Register locations

        public const byte FPGA_REG_FAM_ID 					= 0x00;
        /// <summary>
        /// Byte offsets into the 256-byte F0 page. Values wider than a byte span consecutive
        /// offsets starting at the named LSB offset.
        /// </summary>
        public const byte FPGA_REG_PCB_ID                   = 0x01;
        public const byte FPGA_REG_FPGA_REV                 = 0x02;
        public const byte FPGA_REG_LED_HEADER_STATUS        = 0x03;
        /// <summary>
        /// One byte shared by the PCBA revision and the config version. HWRevision uses only its
        /// upper four bits.
        /// </summary>
        public const byte FPGA_REG_PCBA_REV_AND_CFG_VER     = 0x05;
        public const byte FPGA_REG_VID_EXP_LINK_STATUS      = 0x06;
        /// <summary>
        /// Serial activity byte: bits 0-3 are receive activity for channels 1 to 4, and bits 4-7
        /// are transmit activity for the same channels.
        /// </summary>
        public const byte FPGA_REG_SERIAL_DATA_ACT          = 0x07;
        /// <summary>
        /// Three consecutive config registers. ApplyConfigurationSettings writes them as R0, R1 and
        /// R2, then polls these offsets in the read-back page until all three match.
        /// </summary>
        public const byte FPGA_REG_CONFIG_SETTINGS_1        = 0x09;
        public const byte FPGA_REG_CONFIG_SETTINGS_2        = 0x0A;
        public const byte FPGA_REG_CONFIG_SETTINGS_3        = 0x0B;
        /// <summary>
        /// First byte of a four-byte count read with GetUInt32, covering offsets 0x14 through 0x17.
        /// </summary>
        public const byte FPGA_REG_EXP_LINK_LOSS_COUNTER    = 0x14;
        /// <summary>
        /// First byte of the eight-byte device DNA, covering 0x72 through 0x79 and ending just
        /// before the junction temperature pair.
        /// </summary>
        public const byte FPGA_REG_FPGA_DEV_DNA_LSB         = 0x72;
        /// <summary>
        /// Each analog reading is an LSB/MSB pair. The on-chip getters combine the pair into 16
        /// bits and shift out the low four bits before scaling.
        /// </summary>
        public const byte FPGA_REG_FPGA_JUNC_TEMP_LSB    	= 0x7A;
        public const byte FPGA_REG_FPGA_JUNC_TEMP_MSB    	= 0x7B;
        public const byte FPGA_REG_FPGA_CORE_VOLT_LSB  		= 0x7C;
        public const byte FPGA_REG_FPGA_CORE_VOLT_MSB  		= 0x7D;
        public const byte FPGA_REG_FPGA_AUX_VOLT_LSB		= 0x7E;
        public const byte FPGA_REG_FPGA_AUX_VOLT_MSB		= 0x7F;
        public const byte FPGA_REG_FPGA_BRAM_VOLT_LSB   	= 0x80;
        public const byte FPGA_REG_FPGA_BRAM_VOLT_MSB   	= 0x81;
        /// <summary>
        /// Each serial channel uses three consecutive bytes: a config byte (protocol, termination
        /// and timeout-mode bits) followed by the timeout LSB and MSB.
        /// </summary>
        public const byte FPGA_REG_CON_SER1_CONFIG          = 0x84;
        public const byte FPGA_REG_CON_SER1_TIMEOUT_LSB     = 0x85;
        public const byte FPGA_REG_CON_SER1_TIMEOUT_MSB     = 0x86;
        public const byte FPGA_REG_CON_SER2_CONFIG          = 0x87;
        public const byte FPGA_REG_CON_SER2_TIMEOUT_LSB     = 0x88;
        public const byte FPGA_REG_CON_SER2_TIMEOUT_MSB     = 0x89;
        public const byte FPGA_REG_CON_SER3_CONFIG          = 0x8A;
        public const byte FPGA_REG_CON_SER3_TIMEOUT_LSB     = 0x8B;
        public const byte FPGA_REG_CON_SER3_TIMEOUT_MSB     = 0x8C;
        public const byte FPGA_REG_CON_SER4_CONFIG          = 0x8D;
        public const byte FPGA_REG_CON_SER4_TIMEOUT_LSB     = 0x8E;
        public const byte FPGA_REG_CON_SER4_TIMEOUT_MSB     = 0x8F;
        public const byte FPGA_REG_REM_SER1_CONFIG          = 0x94;
        public const byte FPGA_REG_REM_SER1_TIMEOUT_LSB     = 0x95;
        public const byte FPGA_REG_REM_SER1_TIMEOUT_MSB     = 0x96;
        public const byte FPGA_REG_REM_SER2_CONFIG          = 0x97;
        public const byte FPGA_REG_REM_SER2_TIMEOUT_LSB     = 0x98;
        public const byte FPGA_REG_REM_SER2_TIMEOUT_MSB     = 0x99;
        public const byte FPGA_REG_REM_SER3_CONFIG          = 0x9A;
        public const byte FPGA_REG_REM_SER3_TIMEOUT_LSB     = 0x9B;
        public const byte FPGA_REG_REM_SER3_TIMEOUT_MSB     = 0x9C;
        public const byte FPGA_REG_REM_SER4_CONFIG          = 0x9D;
        public const byte FPGA_REG_REM_SER4_TIMEOUT_LSB     = 0x9E;
        public const byte FPGA_REG_REM_SER4_TIMEOUT_MSB     = 0x9F;
        /// <summary>
        /// Microcontroller block from 0xA0 to 0xB4: firmware revision, two reset-cause bytes, then
        /// LSB/MSB pairs for the rails, temperatures and references.
        /// </summary>
        private const byte FPGA_REG_UC_MICRO_FW_REV			= 0xA0;
        private const byte FPGA_REG_UC_CAUSE_OF_LAST_RESET_SRS0 = 0xA1;
        private const byte FPGA_REG_UC_CAUSE_OF_LAST_RESET_SRS1 = 0xA2;
        private const byte FPGA_REG_UC_1V0_RAIL_LSB         = 0xA3;
        private const byte FPGA_REG_UC_1V0_RAIL_MSB         = 0xA4;
        private const byte FPGA_REG_UC_1V2_RAIL_LSB         = 0xA5;
        private const byte FPGA_REG_UC_1V2_RAIL_MSB         = 0xA6;
        private const byte FPGA_REG_UC_2V5_RAIL_LSB         = 0xA7;
        private const byte FPGA_REG_UC_2V5_RAIL_MSB         = 0xA8;
        private const byte FPGA_REG_UC_VIN_RAIL_LSB         = 0xA9;
        private const byte FPGA_REG_UC_VIN_RAIL_MSB         = 0xAA;
        private const byte FPGA_REG_UC_DCDC_TEMP_LSB        = 0xAB;
        private const byte FPGA_REG_UC_DCDC_TEMP_MSB        = 0xAC;
        private const byte FPGA_REG_UC_MICRO_TEMP_LSB       = 0xAD;
        private const byte FPGA_REG_UC_MICRO_TEMP_MSB       = 0xAE;
        private const byte FPGA_REG_UC_BANDGAP_V_LSB        = 0xAF;
        private const byte FPGA_REG_UC_BANDGAP_V_MSB        = 0xB0;
        private const byte FPGA_REG_UC_V_REFH_LSB           = 0xB1;
        private const byte FPGA_REG_UC_V_REFH_MSB           = 0xB2;
        private const byte FPGA_REG_UC_V_REFL_LSB           = 0xB3;
        private const byte FPGA_REG_UC_V_REFL_MSB           = 0xB4;

        /// <summary>
        /// Four 16-byte ASCII fields at 0xC0, 0xD0, 0xE0 and 0xF0. Together they fill the last 64
        /// bytes of the page, so each field ends exactly where the next begins.
        /// </summary>
        public const byte FPGA_REG_BOARD_INFO_SNO        	= 0xC0;
        public const byte FPGA_REG_BOARD_INFO_DATE_CODE     = 0xD0;
        public const byte FPGA_REG_BOARD_INFO_ASYNO      	= 0xE0;
        public const byte FPGA_REG_BOARD_INFO_PCBNO      	= 0xF0;

        /// <summary>
        /// Register written with the lock or unlock value at address Slot + 1. Its offset equals
        /// the F1 offset that IsVDXLocked and IsVDXUnlocked inspect.
        /// </summary>
        private const byte VDX_EEPROM_LOCK_REG              = 0x06;

#endregion

        // ---------------------------------------------------
        // PRIVATE DATA MEMBERS
        // ---------------------------------------------------

        // Data array configuration (for use in both constructors)
        private static readonly Dictionary<string, int> RawDataConfigs = new Dictionary<string, int>
        { { F0, FullPageSize },{ F1, FullPageSize}
        };

        // Data member for I2C communications
        private CommController _myCommController;

        /// <summary>
        /// Selects the far-side addressing variant: status reads add 32 to the slot, config writes
        /// use base register 8 instead of 2, and packet counter resets use offset 135 instead of 7.
        /// </summary>
        private bool _isFarCard;
        private Utilities.Slots _slot;
        private VDXSerialControl _ch1SerControl;
        private VDXSerialControl _ch2SerControl;
        private VDXSerialControl _ch3SerControl;
        private VDXSerialControl _ch4SerControl;
        /// <summary>
        /// Driver voltage chosen in the UI, written unchanged as the second config register byte
        /// (R1) by ApplyConfigurationSettings.
        /// </summary>
        private int _tempDriverVoltage;

        /// <summary>
        /// Pending configuration edited through the UI. It stays separate from the decoded hardware
        /// state until ApplyConfigurationSettings writes it or RestoreConfigSettingsToCurrent
        /// overwrites it.
        /// </summary>
        private CardMode _configCardMode;
        private VideoEnableStatus _configVid1Status;
        private VideoIOStatus _configVid1IO;
        private VideoEnableStatus _configVid2Status;
        private VideoIOStatus _configVid2IO;
        
        private VideoLockStatus _configVideoLock;
        
        private SerialEnableStatus _configSerialStatus;
        private SerialPinState _configSer1;
        private SerialPinState _configSer2;
        private SerialPinState _configSer3;
        private SerialPinState _configSer4;
        private LEDHeaderOption _LEDHdrCfg;

        // Data members for GUI Buttons
        private RelayCommand _setConfigurationCommand;
        /// <summary>
        /// Each command is built on the first get of its property and reused after that.
        /// </summary>
        private RelayCommand _restoreCurrentSettingsCommand;
        private RelayCommand _resetPacketCountersCommand;
        private RelayCommand _setVDXLockCommand;
        private RelayCommand _setVDXUnlockCommand;
        private string _vdxLockStatusMessage = "";
        private string _vdxUnlockStatusMessage = "";



        // ---------------------------------------------------
        // CONSTRUCTORS
        // ---------------------------------------------------

        // Constructor for use in PaX code
        public VDXFpga(CommController comms, bool isFarSide, Utilities.Slots slot) : base(RawDataConfigs)
        {
            
            // The properties are set before the channel controllers are built because each
            // VDXSerialControl receives IsFarCard and MyCommController as they stand here.
            // Changing these properties later does not rebuild the four controllers.
            MyCommController = comms;
            IsFarCard = isFarSide;
            Slot = slot;
            // Channel numbers 1 to 4 line up with the four serial channel register groups decoded
            // below.
            _ch1SerControl = new VDXSerialControl(IsFarCard,MyCommController, 1, slot);
            _ch2SerControl = new VDXSerialControl(IsFarCard, MyCommController, 2, slot);
            _ch3SerControl = new VDXSerialControl(IsFarCard, MyCommController, 3, slot);
            _ch4SerControl = new VDXSerialControl(IsFarCard, MyCommController, 4, slot);
        }

        // ---------------------------------------------------
        // PROPERTIES (ALPHABETICALLY)
        // ---------------------------------------------------

        #region Properties

        public string DisplayName
        {
            get
            {
                // Depends on F0 data, because ExpChannel is decoded from the link status byte.
                // With bits 5-6 equal to 2 the name is "Exp 2- VDX".
                return "Exp " + ExpChannel + "- VDX";
            }
        }

        // Reference to the I2C communication controller
        public CommController MyCommController
        {
            // Shared by every read and write in this class and handed to the four channel
            // controllers at construction.
            get { return _myCommController; }
            set
            {
                _myCommController = value;
                OnMyPropertyChanged("MyCommController");
            }
        }

        // this is needed for Serialization
        public bool IsFarCard
        {
            get { return _isFarCard; }
            set
            {
                _isFarCard = value;
                OnMyPropertyChanged("IsFarCard");
            }
        }

        // this is needed for Serialization
        public Utilities.Slots Slot
        {
            // Its integer value is the base for every I2C address used here. Near-card status
            // reads use it as is, far-card status reads add 32, and config writes plus the F1 read
            // use Slot + 1.
            get { return _slot; }
            set
            {
                _slot = value;
                OnPropertyChanged("Slot");
            }
        }
        /// <summary>
        /// Setting this only replaces the reference and raises change notification. The new
        /// controller is not created from this card's slot or side.
        /// </summary>
        public VDXSerialControl Ch1SerialControl
        {
            get { return _ch1SerControl; }
            set
            {
                _ch1SerControl = value;
                OnPropertyChanged("Ch1SerialControl");
            }
        }
        public VDXSerialControl Ch2SerialControl
        {
            get { return _ch2SerControl; }
            set
            {
                _ch2SerControl = value;
                OnPropertyChanged("Ch2SerialControl");
            }
        }
        public VDXSerialControl Ch3SerialControl
        {
            get { return _ch3SerControl; }
            set
            {
                _ch3SerControl = value;
                OnPropertyChanged("Ch3SerialControl");
            }
        }
        public VDXSerialControl Ch4SerialControl
        {
            get { return _ch4SerControl; }
            set
            {
                _ch4SerControl = value;
                OnPropertyChanged("Ch4SerialControl");
            }
        }
        public string VDXLockStatusMessage
        {
            get { return _vdxLockStatusMessage; }
            set 
            { 
                _vdxLockStatusMessage = value;
                OnPropertyChanged("VDXLockStatusMessage");
            }
        }
        public string VDXUnlockStatusMessage
        {
            get { return _vdxUnlockStatusMessage; }
            set
            {
                _vdxUnlockStatusMessage = value;
                OnPropertyChanged("VDXUnlockStatusMessage");
            }
        }
        // F0 Data - Compiled Properties

        // Basic Info
        public string FamilyID
        {
            get
            {
                // Formats the byte as two uppercase hex digits, so 10 gives "0A". Like every F0
                // getter, it reflects the last successful RefreshFPGA0.
                return _rawData[F0][FPGA_REG_FAM_ID].ToString("X2");
            }
        }
        public string PCBID
        {
            get
            {
                return _rawData[F0][FPGA_REG_PCB_ID].ToString("X2");
            }
        }

        public string FPGARevision
        {
            get
            {
                // IsVDXLockNotUsed and the lock methods parse this string back as hex, so they
                // rely on the two-digit X2 format.
                return _rawData[F0][FPGA_REG_FPGA_REV].ToString("X2");
            }
        }
        public VdxPcbaRevision HWRevision
        {
            get
            {
                // Takes the upper nibble: a byte of 0x23 gives 2. A nibble with no matching
                // VdxPcbaRevision member yields Unknown instead of an undefined enum value.
                var rev = (_rawData[F0][FPGA_REG_PCBA_REV_AND_CFG_VER] & 0xF0) >> 4;
                if (Enum.IsDefined(typeof(VdxPcbaRevision), rev))
                {
                    return (VdxPcbaRevision)rev;
                }
                else
                {
                    return VdxPcbaRevision.Unknown;
                }
            }
        }

        // LED Header Stuff
        public bool LED_Header_pin2_state
        {
            get
            {
                // Bits 0 through 7 of the LED header status byte map in order to pins 2 through 9.
                // These pins read true when the bit is set, unlike the active-low link status LEDs
                // below.
                return (_rawData[F0][FPGA_REG_LED_HEADER_STATUS].BitIsSet(0));
            }
        }

        public bool LED_Header_pin3_state
        {
            get
            {
                return (_rawData[F0][FPGA_REG_LED_HEADER_STATUS].BitIsSet(1));
            }
        }

        public bool LED_Header_pin4_state
        {
            get
            {
                return (_rawData[F0][FPGA_REG_LED_HEADER_STATUS].BitIsSet(2));
            }
        }

        public bool LED_Header_pin5_state
        {
            get
            {
                return (_rawData[F0][FPGA_REG_LED_HEADER_STATUS].BitIsSet(3));
            }
        }

        public bool LED_Header_pin6_state
        {
            get
            {
                return (_rawData[F0][FPGA_REG_LED_HEADER_STATUS].BitIsSet(4));
            }
        }

        public bool LED_Header_pin7_state
        {
            get
            {
                return (_rawData[F0][FPGA_REG_LED_HEADER_STATUS].BitIsSet(5));
            }
        }
        public bool LED_Header_pin8_state
        {
            get
            {
                return (_rawData[F0][FPGA_REG_LED_HEADER_STATUS].BitIsSet(6));
            }
        }
        
        //LEDHeaderOption and LEDHdrCfg are same information. 
        public bool LED_Header_pin9_state
        {
            get
            {
                return (_rawData[F0][FPGA_REG_LED_HEADER_STATUS].BitIsSet(7));
            }
        }
        // Video 1/2 and Expansion Card LED Status
        // Note these values have to be inverted.  When the register is set to 1, the LED is OFF!!
        public bool Vid1Led
        {
            get
            {
                // With a link status byte of 0x02, Vid1Led is true (bit 0 clear) and Vid2Led is
                // false (bit 1 set).
                return (!_rawData[F0][FPGA_REG_VID_EXP_LINK_STATUS].BitIsSet(0));
            }
        }
        
        public bool Vid2Led
        {
            get
            {
                return (!_rawData[F0][FPGA_REG_VID_EXP_LINK_STATUS].BitIsSet(1));
            }
        }
                
        public bool ExpLinkValid
        {
            get
            {
                // Uses the same active-low convention: bit 2 clear reads as a valid link.
                return (!_rawData[F0][FPGA_REG_VID_EXP_LINK_STATUS].BitIsSet(2));
            }
        }
                
        public bool ExpFault
        {
            get
            {
                // Also inverted, so ExpFault is true whenever bit 3 of the link status byte is
                // clear.
                return (!_rawData[F0][FPGA_REG_VID_EXP_LINK_STATUS].BitIsSet(3));
            }
        }

        public uint ExpLinkLossCount
        {
            get
            {
                // Reads the four-byte counter starting at 0x14 as one unsigned value, decoded by
                // the base class helper.
                return (GetUInt32(_rawData[F0], FPGA_REG_EXP_LINK_LOSS_COUNTER));
            }
        }
        public bool IsConsole
        {
            get
            {
                // Bit 4 clear means console. RestoreConfigSettingsToCurrent turns this into
                // CardMode 0, and ApplyConfigurationSettings sets bit 0 of the written config byte
                // only for CardMode.Remote.
                return (!_rawData[F0][FPGA_REG_VID_EXP_LINK_STATUS].BitIsSet(4));
            }
        }

        
        //Exp LSB's must==3.  if 0 -> Dx/ if 1 -> Cx / if 2 -> Bx / if 3 -> Ax
        //                    -> A[2] = A, A[3] = B, A[0] = C, A[1] = D. 
        public short ExpChannel
        {
            get
            {
                // Masks bits 5 and 6 and shifts them down, giving 0 to 3. A byte of 0x40 yields 2,
                // and 0x60 yields 3.
                return ((short)((_rawData[F0][FPGA_REG_VID_EXP_LINK_STATUS] & 0x60) >> 5));
            }
        }

        
        // Serial Channel Data Action LED Data
        public bool Serial1Rx
        {
            get
            {
                // Rx and Tx activity are read directly from the serial activity byte, with no
                // inversion.
                return (_rawData[F0][FPGA_REG_SERIAL_DATA_ACT].BitIsSet(0));
            }
        }

        public bool Serial2Rx
        {
            get
            {
                return (_rawData[F0][FPGA_REG_SERIAL_DATA_ACT].BitIsSet(1));
            }
        }

        public bool Serial3Rx
        {
            get
            {
                return (_rawData[F0][FPGA_REG_SERIAL_DATA_ACT].BitIsSet(2));
            }
        }

        public bool Serial4Rx
        {
            get
            {
                return (_rawData[F0][FPGA_REG_SERIAL_DATA_ACT].BitIsSet(3));
            }
        }
        public bool Serial1Tx
        {
            get
            {
                return (_rawData[F0][FPGA_REG_SERIAL_DATA_ACT].BitIsSet(4));
            }
        }

        public bool Serial2Tx
        {
            get
            {
                return (_rawData[F0][FPGA_REG_SERIAL_DATA_ACT].BitIsSet(5));
            }
        }

        public bool Serial3Tx
        {
            get
            {
                return (_rawData[F0][FPGA_REG_SERIAL_DATA_ACT].BitIsSet(6));
            }
        }

        public bool Serial4Tx
        {
            get
            {
                return (_rawData[F0][FPGA_REG_SERIAL_DATA_ACT].BitIsSet(7));
            }
        }

        //This reads the current configuration from the hdr if NOT placed in reset mode.
        //Otherwise it reads the LED's directly.
        public bool SerialCh1ActLED
        {
            get
            {
                // Chooses which activity bit lights the LED from the channel's header pin state:
                // Rx shows only receive and Tx shows only transmit. Every other state, including
                // TxRx, shows either direction. With Rx bit set and Tx clear under TxRx, the
                // result is true.
                if (SerialCh1HeaderPinState == SerialPinState.Rx)
                {
                    return Serial1Rx;
                }
                if (SerialCh1HeaderPinState == SerialPinState.Tx)
                {
                    return Serial1Tx;
                }
                else
                {
                    return (Serial1Rx || Serial1Tx);
                }
            }
        }
        public bool SerialCh2ActLED
        {
            get
            {
                // Same selection as channel 1, using the channel 2 header state and activity bits
                // 1 and 5.
                if (SerialCh2HeaderPinState == SerialPinState.Rx)
                {
                    return Serial2Rx;
                }
                if (SerialCh2HeaderPinState == SerialPinState.Tx)
                {
                    return Serial2Tx;
                }
                else
                {
                    return (Serial2Rx || Serial2Tx);
                }
            }
        }
        public bool SerialCh3ActLED
        {
            get
            {
                // Same selection, using the channel 3 header state and activity bits 2 and 6.
                if (SerialCh3HeaderPinState == SerialPinState.Rx)
                {
                    return Serial3Rx;
                }
                if (SerialCh3HeaderPinState == SerialPinState.Tx)
                {
                    return Serial3Tx;
                }
                else
                {
                    return (Serial3Rx || Serial3Tx);
                }
            }
        }
        public bool SerialCh4ActLED
        {
            get
            {
                // Same selection, using the channel 4 header state and activity bits 3 and 7.
                if (SerialCh4HeaderPinState == SerialPinState.Rx)
                {
                    return Serial4Rx;
                }
                if (SerialCh4HeaderPinState == SerialPinState.Tx)
                {
                    return Serial4Tx;
                }
                else
                {
                    return (Serial4Rx || Serial4Tx);
                }
            }
        }


        // Config Settings
        public bool Vid1Enabled
        {
            get
            {
                // Bits 1 to 5 of config settings 1 are laid out the same way
                // ApplyConfigurationSettings builds R0, so a refresh after applying shows the
                // written choices here.
                return _rawData[F0][FPGA_REG_CONFIG_SETTINGS_1].BitIsSet(1);
            }
        }
        public bool Vid1IsInput
        {
            get
            {
                return _rawData[F0][FPGA_REG_CONFIG_SETTINGS_1].BitIsSet(2);
            }
        }
        public bool Vid2Enabled
        {
            get
            {
                return _rawData[F0][FPGA_REG_CONFIG_SETTINGS_1].BitIsSet(3);
            }
        }
        public bool Vid2IsInput
        {
            get
            {
                return _rawData[F0][FPGA_REG_CONFIG_SETTINGS_1].BitIsSet(4);
            }
        }
        public bool SerialChannelsEnabled
        {
            get
            {
                return _rawData[F0][FPGA_REG_CONFIG_SETTINGS_1].BitIsSet(5);
            }
        }

        // Driver Voltage Stuff
        public DriverVoltage DriverVoltage
        {
            get
            {
                // Only the low nibble is used. Values without a DriverVoltage member decode as
                // Unknown, and RestoreConfigSettingsToCurrent copies that Unknown value into
                // TempDriverVoltage as an integer.
                byte rev = (byte)((_rawData[F0][FPGA_REG_CONFIG_SETTINGS_2] & 0x0F));
                if (Enum.IsDefined(typeof(DriverVoltage), (int)rev))
                {
                    return (DriverVoltage)rev;
                }
                else
                {
                    return (DriverVoltage.Unknown);
                }

            }
        }

        public int TempDriverVoltage
        {
            // Unlike DriverVoltage, this is never read from hardware. It holds the integer that
            // ApplyConfigurationSettings casts to a byte and writes as R1.
            get { return _tempDriverVoltage; }
            set
            {
                _tempDriverVoltage = value;
                OnPropertyChanged("TempDriverVoltage");
            }
        }

        // Serial Header Configuration
        public SerialPinState SerialCh1HeaderPinState
        {
            get
            {
                // Channel 1 uses bits 0-1 of config settings 3. A two-bit value with no
                // SerialPinState member falls back to TxRx, so the getter always returns a named
                // state.
                byte rev = (byte)(_rawData[F0][FPGA_REG_CONFIG_SETTINGS_3] & 0x03);
                if (Enum.IsDefined(typeof(SerialPinState), (int)rev))
                {
                    return (SerialPinState)rev;
                }
                else
                {
                    return (SerialPinState.TxRx);
                }

            }
        }

        public SerialPinState SerialCh2HeaderPinState
        {
            get
            {
                // Channel 2 uses bits 2-3. A byte of 0x0C gives 3, which decodes only if
                // SerialPinState defines 3 and otherwise becomes TxRx.
                byte rev = (byte)((_rawData[F0][FPGA_REG_CONFIG_SETTINGS_3] & 0x0C) >> 2);
                if (Enum.IsDefined(typeof(SerialPinState), (int)rev))
                {
                    return (SerialPinState)rev;
                }
                else
                {
                    return (SerialPinState.TxRx);
                }
            }
        }

        public SerialPinState SerialCh3HeaderPinState
        {
            get
            {
                // Channel 3 uses bits 4-5, shifted down by 4.
                byte rev = (byte)((_rawData[F0][FPGA_REG_CONFIG_SETTINGS_3] & 0x30) >> 4);
                if (Enum.IsDefined(typeof(SerialPinState), (int)rev))
                {
                    return (SerialPinState)rev;
                }
                else
                {
                    return (SerialPinState.TxRx);
                }
            }
        }

        public SerialPinState SerialCh4HeaderPinState
        {
            get
            {
                // Channel 4 uses the top two bits. ApplyConfigurationSettings packs ConfigSer4
                // into the same position with a shift of 6.
                byte rev = (byte)((_rawData[F0][FPGA_REG_CONFIG_SETTINGS_3] & 0xC0) >> 6);
                if (Enum.IsDefined(typeof(SerialPinState), (int)rev))
                {
                    return (SerialPinState)rev;
                }
                else
                {
                    return (SerialPinState.TxRx);
                }
            }
        }

        public LEDHeaderOption LEDHeaderState
        {
            get
            {
                // Bit 6 of config settings 1 selects the option: clear is OPTA and set is OPTB.
                // ApplyConfigurationSettings sets this bit only when LEDHdrCfg is OPTB.
                if (_rawData[F0][FPGA_REG_CONFIG_SETTINGS_1].BitIsSet(6) == false)
                {
                    return LEDHeaderOption.OPTA;
                }
                else
                {
                    return (LEDHeaderOption.OPTB);
                }
            }
        }
        // Device DNA
        public ulong DeviceDNA
        {
            get
            {
                // Eight bytes starting at 0x72 are combined into one 64-bit value by the base
                // class helper.
                return (GetUInt64(_rawData[F0], FPGA_REG_FPGA_DEV_DNA_LSB));
            }
        }
        public string DeviceDNAString
        {
            get
            {
                // Formats the DNA as 16 hex digits split into groups of four, for example "0x0123
                // 4567 89AB CDEF".
                return ("0x" + string.Join(" ", DeviceDNA.ToString("X16").SplitInParts(4)));
            }
        }



        //This is the On Chip Temperature Sensor's reading
        [Category("A/D Values"), Description("The internal temperature reading. [122-123]"), DisplayName("On Chip Temperature (°C)"), TypeConverter(typeof(ExpandableObjectConverter))]
        public AnalogTag OnChipTemp
        {
            get
            {
                // Multiplier applied to the 12-bit count left after the shift below.
                double scaleFactor = 0.123040771484375;
                // Combines the pair, drops the low four bits, scales, subtracts 273.15 and rounds
                // to a whole number. A count of 2400 gives 295.30 − 273.15 = 22.15, shown as 22.
                double measured = Math.Round((_rawData[F0].ToUInt16(FPGA_REG_FPGA_JUNC_TEMP_LSB, false) >> 4) * scaleFactor - 273.15);

                // A new tag is built on every get, so its alarm and warning limits are fixed here
                // rather than stored.
                return new AnalogTag("On Chip Temp", "°C") { HighAlarm = 100, HighWarning = 95, Measured = measured, LowWarning = -35, LowAlarm = -40 };
            }
        }

        [Category("A/D Values"), Description("The internal voltage reading. [124-125]"), DisplayName("Vcc Internal (V)"), TypeConverter(typeof(ExpandableObjectConverter))]
        public AnalogTag VccInt
        {
            get
            {
                double scaleFactor = 0.000732421875;

                // The 16-bit pair is shifted right by 4 and scaled, then rounded to two decimals.
                // A count of 1365 gives 0.99976, shown as 1.0 and therefore inside the 0.9 to 1.1
                // warning band.
                return new AnalogTag("Vcc Int", "V") { HighAlarm = 1.2, HighWarning = 1.1, Measured = ScaleAnalogValue((_rawData[F0].ToUInt16(FPGA_REG_FPGA_CORE_VOLT_LSB, false) >> 4), scaleFactor, 2), LowWarning = 0.9, LowAlarm = 0.8 };
            }
        }

        // 126, page F0
        [Category("A/D Values"), Description("The auxilary voltage reading. [126-127]"), DisplayName("Vcc Aux (V)"), TypeConverter(typeof(ExpandableObjectConverter))]
        public AnalogTag VccAux
        {
            get
            {
                double scaleFactor = 0.000732421875;

                // Same conversion as VccInt, with limits placed around a higher nominal level.
                return new AnalogTag("Vcc Aux", "V") { HighAlarm = 2.16, HighWarning = 1.98, Measured = ScaleAnalogValue((_rawData[F0].ToUInt16(FPGA_REG_FPGA_AUX_VOLT_LSB, false) >> 4), scaleFactor, 2), LowWarning = 1.62, LowAlarm = 1.44 };
            }
        }

        // 128, Page F0
        [Category("A/D Values"), Description("The BRAM voltage reading. [128-129]"), DisplayName("Vcc BRAM (V)"), TypeConverter(typeof(ExpandableObjectConverter))]
        public AnalogTag VccBRAM
        {
            get
            {
                double scaleFactor = 0.000732421875;

                // Same conversion and the same limits as VccInt.
                return new AnalogTag("Vcc BRAM", "V") { HighAlarm = 1.2, HighWarning = 1.1, Measured = ScaleAnalogValue((_rawData[F0].ToUInt16(FPGA_REG_FPGA_BRAM_VOLT_LSB, false) >> 4), scaleFactor, 2), LowWarning = 0.9, LowAlarm = 0.8 };
            }
        }

        // Serial Connections Information - Connector Number associations
        public SerialProtocol SerCon1Protocol
        {
            get
            {
                // The tests run in order, so bit 0x40 wins over the others: 0x41 reads as TTL, not
                // RS232. If none of bits 0x40, 0x01 or 0x02 is set, the protocol defaults to
                // RS485.
                if ((_rawData[F0][FPGA_REG_CON_SER1_CONFIG] & 0x40) != 0)
                {
                    return SerialProtocol.TTL;
                }
                if ((_rawData[F0][FPGA_REG_CON_SER1_CONFIG] & 0x01) != 0)
                {
                    return SerialProtocol.RS232;
                }
                if ((_rawData[F0][FPGA_REG_CON_SER1_CONFIG] & 0x02) != 0)
                {
                    return SerialProtocol.RS422;
                }
                else
                {
                    return SerialProtocol.RS485;
                }
            }
        }
        public string SerCon1TermStatus
        {
            get
            {
                // Termination is bit 0x04 of the channel's config byte, reported as text rather
                // than a bool.
                if ((_rawData[F0][FPGA_REG_CON_SER1_CONFIG] & 0x04) == 0)
                {
                    return "Disabled";
                }
                else
                {
                    return ("Enabled");
                }
            }
        }

        public double SerCon1Timeout
        {
            get
            {
                // Bit 0x20 selects a fixed timeout chosen by bit 0x08. Otherwise the timeout
                // registers give a multiple of the minimum step.
                if ((_rawData[F0][FPGA_REG_CON_SER1_CONFIG] & 0x20) != 0)
                {
                    if ((_rawData[F0][FPGA_REG_CON_SER1_CONFIG] & 0x08) != 0)
                    {
                        return (LONG_TIMEOUT_485);
                    }
                    else
                    {
                        return (SHORT_TIMEOUT_485);
                    }
                }
                else
                {
                    // Reads the two timeout bytes starting at the channel's LSB offset as one
                    // 16-bit count. A count of 0 yields a timeout of 0.
                    return GetUInt16(_rawData[F0], FPGA_REG_CON_SER1_TIMEOUT_LSB) * FPGA_SERIAL_TIMEOUT_MINIMUM;
                }
            }
        }
        public SerialProtocol SerCon2Protocol
        {
            get
            {
                // Decoding identical to channel 1, applied to the channel 2 config byte.
                if ((_rawData[F0][FPGA_REG_CON_SER2_CONFIG] & 0x40) != 0)
                {
                    return SerialProtocol.TTL;
                }
                if ((_rawData[F0][FPGA_REG_CON_SER2_CONFIG] & 0x01) != 0)
                {
                    return SerialProtocol.RS232;
                }
                if ((_rawData[F0][FPGA_REG_CON_SER2_CONFIG] & 0x02) != 0)
                {
                    return SerialProtocol.RS422;
                }
                else
                {
                    return SerialProtocol.RS485;
                }
            }
        }
        public string SerCon2TermStatus
        {
            get
            {
                if ((_rawData[F0][FPGA_REG_CON_SER2_CONFIG] & 0x04) == 0)
                {
                    return "Disabled";
                }
                else
                {
                    return ("Enabled");
                }
            }
        }

        public double SerCon2Timeout
        {
            get
            {
                // Same timeout rules as channel 1, using the channel 2 registers.
                if ((_rawData[F0][FPGA_REG_CON_SER2_CONFIG] & 0x20) != 0)
                {
                    if ((_rawData[F0][FPGA_REG_CON_SER2_CONFIG] & 0x08) != 0)
                    {
                        return (LONG_TIMEOUT_485);
                    }
                    else
                    {
                        return (SHORT_TIMEOUT_485);
                    }
                }
                else
                {
                    return GetUInt16(_rawData[F0], FPGA_REG_CON_SER2_TIMEOUT_LSB) * FPGA_SERIAL_TIMEOUT_MINIMUM;
                }
            }
        }
        public SerialProtocol SerCon3Protocol
        {
            get
            {
                // Decoding identical to channel 1, applied to the channel 3 config byte.
                if ((_rawData[F0][FPGA_REG_CON_SER3_CONFIG] & 0x40) != 0)
                {
                    return SerialProtocol.TTL;
                }
                if ((_rawData[F0][FPGA_REG_CON_SER3_CONFIG] & 0x01) != 0)
                {
                    return SerialProtocol.RS232;
                }
                if ((_rawData[F0][FPGA_REG_CON_SER3_CONFIG] & 0x02) != 0)
                {
                    return SerialProtocol.RS422;
                }
                else
                {
                    return SerialProtocol.RS485;
                }
            }

        }
        public string SerCon3TermStatus
        {
            get
            {
                if ((_rawData[F0][FPGA_REG_CON_SER3_CONFIG] & 0x04) == 0)
                {
                    return "Disabled";
                }
                else
                {
                    return ("Enabled");
                }
            }
        }

        public double SerCon3Timeout
        {
            get
            {
                // Same timeout rules, using the channel 3 registers.
                if ((_rawData[F0][FPGA_REG_CON_SER3_CONFIG] & 0x20) != 0)
                {
                    if ((_rawData[F0][FPGA_REG_CON_SER3_CONFIG] & 0x08) != 0)
                    {
                        return (LONG_TIMEOUT_485);
                    }
                    else
                    {
                        return (SHORT_TIMEOUT_485);
                    }
                }
                else
                {
                    return GetUInt16(_rawData[F0], FPGA_REG_CON_SER3_TIMEOUT_LSB) * FPGA_SERIAL_TIMEOUT_MINIMUM;
                }
            }
        }

        public SerialProtocol SerCon4Protocol
        {
            get
            {
                // Decoding identical to channel 1, applied to the channel 4 config byte.
                if ((_rawData[F0][FPGA_REG_CON_SER4_CONFIG] & 0x40) != 0)
                {
                    return SerialProtocol.TTL;
                }
                if ((_rawData[F0][FPGA_REG_CON_SER4_CONFIG] & 0x01) != 0)
                {
                    return SerialProtocol.RS232;
                }
                if ((_rawData[F0][FPGA_REG_CON_SER4_CONFIG] & 0x02) != 0)
                {
                    return SerialProtocol.RS422;
                }
                else
                {
                    return SerialProtocol.RS485;
                }
            }
        }
        public string SerCon4TermStatus
        {
            get
            {
                if ((_rawData[F0][FPGA_REG_CON_SER4_CONFIG] & 0x04) == 0)
                {
                    return "Disabled";
                }
                else
                {
                    return ("Enabled");
                }
            }
        }

        public double SerCon4Timeout
        {
            get
            {
                // Same timeout rules, using the channel 4 registers.
                if ((_rawData[F0][FPGA_REG_CON_SER4_CONFIG] & 0x20) != 0)
                {
                    if ((_rawData[F0][FPGA_REG_CON_SER4_CONFIG] & 0x08) != 0)
                    {
                        return (LONG_TIMEOUT_485);
                    }
                    else
                    {
                        return (SHORT_TIMEOUT_485);
                    }
                }
                else
                {
                    return GetUInt16(_rawData[F0], FPGA_REG_CON_SER4_TIMEOUT_LSB) * FPGA_SERIAL_TIMEOUT_MINIMUM;
                }
            }
        }
        //163, page F0
        [Category("A/D Values"), Description("The voltage reading from the 1.0VDC rail on the diagnostics card (V)."), DisplayName("Voltage 1.0V Rail (V)"), TypeConverter(typeof(ExpandableObjectConverter))]
        public AnalogTag Voltage1
        {
            get
            {
                // Multiplier for the microcontroller rail counts. These readings are not shifted
                // by 4 like the on-chip ones.
                double scaleFactor = 0.0032258064516129032;

                // A count of 310 gives 310 × 0.0032258 ≈ 1.0, which sits between the 0.9 and 1.1
                // warning limits.
                return new AnalogTag("1.0V Rail", "V") { HighAlarm = 1.2, HighWarning = 1.1, Measured = ScaleAnalogValue(_rawData[F0].ToUInt16(FPGA_REG_UC_1V0_RAIL_LSB, false), scaleFactor, 2), LowWarning = 0.9, LowAlarm = 0.8 };
            }
        }

        // 165, F0 page
        [Category("A/D Values"), Description("The voltage reading from the 1.2VDC rail on the diagnostics card (V)."), DisplayName("Voltage 1.2V Rail (V)"), TypeConverter(typeof(ExpandableObjectConverter))]
        public AnalogTag Voltage12
        {
            get
            {
                double scaleFactor = 0.0032258064516129032;

                // Same multiplier as the 1.0 V rail. A count of 372 gives about 1.2.
                return new AnalogTag("1.2V Rail", "V") { HighAlarm = 1.44, HighWarning = 1.3199999999999998, Measured = ScaleAnalogValue(_rawData[F0].ToUInt16(FPGA_REG_UC_1V2_RAIL_LSB, false), scaleFactor, 2), LowWarning = 1.08, LowAlarm = 0.96 };
            }
        }

        //167, F0 page
        [Category("A/D Values"), Description("The voltage reading from the 1.8VDC rail on the diagnostics card (V)."), DisplayName("Voltage 1.8V Rail (V)"), TypeConverter(typeof(ExpandableObjectConverter))]
        public AnalogTag Voltage18
        {
            get
            {
                double scaleFactor = 0.0032258064516129032;

                // Reads the register pair declared at 0xA7-0xA8 and checks it against limits set
                // around 1.8 V.
                return new AnalogTag("1.8V Rail", "V") { HighAlarm = 2.16, HighWarning = 1.98, Measured = ScaleAnalogValue(_rawData[F0].ToUInt16(FPGA_REG_UC_2V5_RAIL_LSB, false), scaleFactor, 2), LowWarning = 1.62, LowAlarm = 1.44 };
            }
        }

        // F0, Page 177
        [Category("A/D Values"), Description("The voltage reading from the 3.3VDC rail on the diagnostics card (V)."), DisplayName("Voltage 3.3Vrefh Rail (V)"), TypeConverter(typeof(ExpandableObjectConverter))]
        public AnalogTag Voltage33
        {
            get
            {
                double scaleFactor = 0.0032258064516129032;

                // Reads the pair at 0xB1-0xB2 with the rail multiplier. A count of 1023 gives
                // exactly 3.3.
                return new AnalogTag("3.3V Rail", "V") { HighAlarm = 3.96, HighWarning = 3.63, Measured = ScaleAnalogValue(_rawData[F0].ToUInt16(FPGA_REG_UC_V_REFH_LSB, false), scaleFactor, 2), LowWarning = 2.9699999999999998, LowAlarm = 2.6399999999999997 };
            }
        }

        //169, F0 Page
        [Category("A/D Values"), Description("The voltage reading from the Vin VDC rail on the diagnostics card (V)."), DisplayName("Voltage Vin Rail (V)"), TypeConverter(typeof(ExpandableObjectConverter))]
        public AnalogTag VoltageVin
        {
            get
            {
                double scaleFactor = 0.015173237753882914;

                // Uses its own larger multiplier. A count of 791 gives about 12.00, which is below
                // the 12.7 high warning.
                return new AnalogTag("Vin Rail", "V") { HighAlarm = 13, HighWarning = 12.7, Measured = ScaleAnalogValue(_rawData[F0].ToUInt16(FPGA_REG_UC_VIN_RAIL_LSB, false), scaleFactor, 2), LowWarning = 4.5, LowAlarm = 4.3 };
            }
        }
        // 160, F0 Page
        public string MicroFWRev
        {
            get
            {
                // Returned as two hex digits, like the FPGA revision.
                return _rawData[F0][FPGA_REG_UC_MICRO_FW_REV].ToString("X2");
            }
        }
        // 161 - 162, F0 Page - determines the reset cause
        public ResetCause CauseOfLastMicroReset
        {
            get
            {
                // The low byte is checked first as a plain value, and only if it matches no
                // ResetCause member is the high byte tried, shifted into bits 8-15. For example,
                // lo 0 and hi 0x02 give 0x200 when that member exists.
                var lo = _rawData[F0][FPGA_REG_UC_CAUSE_OF_LAST_RESET_SRS0];
                var hi = _rawData[F0][FPGA_REG_UC_CAUSE_OF_LAST_RESET_SRS1];
                var lobyte = (int)lo;
                var hibyte = hi << 8;
                if (Enum.IsDefined(typeof(ResetCause), lobyte))
                {
                    return (ResetCause)lobyte;
                }
                if (Enum.IsDefined(typeof(ResetCause), hibyte))
                {
                    return (ResetCause)hibyte;
                }
                // Returned when neither byte alone matches a ResetCause member.
                return (ResetCause.Unknown);
            }
        }

        // 192, F0 Page
        [Category("Card Info"), DisplayName("Serial Number")]
        public string SerialNumber
        {
            get
            {
                // Decodes all 16 bytes as ASCII with no trimming, so padding bytes stay in the
                // string.
                return Encoding.ASCII.GetString(_rawData[F0], FPGA_REG_BOARD_INFO_SNO, 16);
            }
            // Assignments are ignored, so the value always comes from the F0 page.
            set
            {
                //This property is just here to get arround an error due to serialization
            }
        }
        // 208, F0 Page

        [Category("Card Info"), DisplayName("Date Code")]
        public string DateCode
        {
            get
            {
                // Same 16-byte ASCII decoding as the serial number, starting at 0xD0.
                return Encoding.ASCII.GetString(_rawData[F0], FPGA_REG_BOARD_INFO_DATE_CODE, 16);
            }
            set
            {
                //This property is just here to get arround an error due to serialization
            }
        }
        // 224, F0 Page
        [Category("Card Info"), DisplayName("Assembly Number")]
        public string AssemblyNumber
        {
            get
            {
                // Same 16-byte ASCII decoding, starting at 0xE0.
                return Encoding.ASCII.GetString(_rawData[F0], FPGA_REG_BOARD_INFO_ASYNO, 16);
            }
            set
            {
                //This property is just here to get arround an error due to serialization
            }
        }
        // 240, F0 Page
        [Category("Card Info"), DisplayName("PCB Number")]
        public string PcbNumber
        {
            get
            {
                // Same 16-byte ASCII decoding, starting at 0xF0, ending on the last byte of the
                // page.
                return Encoding.ASCII.GetString(_rawData[F0], FPGA_REG_BOARD_INFO_PCBNO, 16);
            }
            set
            {
                //This property is just here to get arround an error due to serialization
            }
        }

        public bool IsVDXLocked
        {
            // Reads the lock byte from the F1 page, so it reflects the state only after
            // RefreshFPGA1.
            get { return (VDX_Lock == _rawData[F1][FPGA_REG_VID_EXP_LINK_STATUS]); }
        }

        public bool IsVDXUnlocked
        {
            get { return(VDX_Unlock == _rawData[F1][FPGA_REG_VID_EXP_LINK_STATUS]); }
        }

        public bool IsVDXLockNotUsed
        {
            // Parses the hex revision string, so "A4" gives 164, which is below 0xA5 (165), and
            // the result is true.
            get { return (Convert.ToUInt16(FPGARevision,16) < 0xA5); }
        }

        public bool ShowVDXConfigOptns
        {
            // Config options are offered when the card reports the unlock value or when its
            // revision is below 0xA5.
            get { return  IsVDXUnlocked || IsVDXLockNotUsed; }
        }

// Option #1 for individual configurations
        public CardMode ConfigCardMode
        {
            // Pending card mode from the UI. The card is unchanged until
            // ApplyConfigurationSettings writes bit 0 of R0.
            get { return _configCardMode; }
            set
            {
                _configCardMode = value;
                OnPropertyChanged("ConfigCardMode");
            }
        }

        public VideoEnableStatus ConfigVid1Status
        {
            // Written as bit 1 of R0 when applied.
            get { return _configVid1Status; }
            set
            {
                _configVid1Status = value;
                OnPropertyChanged("ConfigVid1Status");
            }
        }
        public VideoIOStatus ConfigVid1IO
        {
            // Written as bit 2 of R0 when applied.
            get { return _configVid1IO; }
            set
            {
                _configVid1IO = value;
                OnPropertyChanged("ConfigVid1IO");
            }
        }
        public VideoEnableStatus ConfigVid2Status
        {
            // Written as bit 3 of R0 when applied.
            get { return _configVid2Status; }
            set
            {
                _configVid2Status = value;
                OnPropertyChanged("ConfigVid2Status");
            }
        }
        public VideoIOStatus ConfigVid2IO
        {
            // Written as bit 4 of R0 when applied.
            get { return _configVid2IO; }
            set
            {
                _configVid2IO = value;
                OnPropertyChanged("ConfigVid2IO");
            }
        }
        public VideoLockStatus ConfigVideoLock
        {
            get { return _configVideoLock; }
            set
            {
                _configVideoLock = value;
                OnPropertyChanged("ConfigVideoLock");
            }
        }

        public SerialEnableStatus ConfigSerialStatus
        {
            // Written as bit 5 of R0 when applied.
            get { return _configSerialStatus; }
            set
            {
                _configSerialStatus = value;
                OnPropertyChanged("ConfigSerialStatus");
            }
        }

        public SerialPinState ConfigSer1
        {
            // Two-bit field packed into bits 0-1 of R2. ConfigSer2 to ConfigSer4 take the next
            // pairs up.
            get { return _configSer1; }
            set
            {
                _configSer1 = value;
                OnPropertyChanged("ConfigSer1");
            }
        }
        public SerialPinState ConfigSer2
        {
            get { return _configSer2; }
            set
            {
                _configSer2 = value;
                OnPropertyChanged("ConfigSer2");
            }
        }
        public SerialPinState ConfigSer3
        {
            get { return _configSer3; }
            set
            {
                _configSer3 = value;
                OnPropertyChanged("ConfigSer3");
            }
        }
        public SerialPinState ConfigSer4
        {
            get { return _configSer4; }
            set
            {
                _configSer4 = value;
                OnPropertyChanged("ConfigSer4");
            }
        }
        //LEDHdrCfg is the value that gets written to the LED Header 
        //Not a status of the available LED's
        public LEDHeaderOption LEDHdrCfg
        {
            // Pending header choice. Only OPTB sets bit 6 of R0, so any other value writes OPTA.
            get { return _LEDHdrCfg; }
            set
            {
                _LEDHdrCfg = value;
                OnMyPropertyChanged("LEDHdrCfg");
            }
        }




        #endregion
        // ---------------------------------------------------
        // PUBLIC METHODS
        // ---------------------------------------------------

#region Public Methods

        // Reads data from the FPGA via the I2C bus
        public bool RefreshFPGA0(bool isFarCard)
        {
            // Near cards are read at the plain slot number and far cards at 32 plus it, so slot 3
            // on the far side reads address 35.
            var slot =  (int)(isFarCard ? (Utilities.Slots)(32 + (int)Slot) : Slot);

            bool success = true;
            var data = new byte[FullPageSize];

            // read complete data of Page0 in a single I2C transaction
            success &= MyCommController.I2CRead(slot, 0, FullPageSize, out data);

            // On failure the previous F0 page is kept, so the properties keep showing the last
            // good data.
            if (success) this[F0] = data;
            return success;
        }

        // Reads Page1 of the FPGA via the I2C bus
        public bool RefreshFPGA1(bool isFarCard)
        {
            // Always reads address Slot + 1, the same address used for writes and lock changes,
            // whatever the isFarCard argument is.
            var slot = (int)Slot + 1;

            bool success = true;
            var data = new byte[FullPageSize];

            // read complete data of Page1 in a single I2C transaction
            success &= MyCommController.I2CRead(slot, 0, FullPageSize, out data);

            // The F1 page is replaced only on success, which leaves the lock properties at their
            // previous values after a failed read.
            if (success) this[F1] = data;
            return success;
        }

        public void RestoreConfigSettingsToCurrent()
        {
            // Copies the decoded hardware state into the pending Config* properties, so it needs a
            // current F0 page. IsConsole true maps to CardMode 0.
            ConfigCardMode = (CardMode)((IsConsole) ? 0 : 1);
            ConfigVid1Status = (VideoEnableStatus)((Vid1Enabled) ? 1 : 0);
            ConfigVid1IO = (VideoIOStatus)((Vid1IsInput) ? 1 : 0);
            ConfigVid2Status = (VideoEnableStatus)((Vid2Enabled) ? 1 : 0);
            ConfigVid2IO = (VideoIOStatus)((Vid2IsInput) ? 1 : 0);
            ConfigSerialStatus = (SerialEnableStatus)((SerialChannelsEnabled) ? 1 : 0);
            // Passes the decoded DriverVoltage through as its integer value, so applying without
            // edits writes the same nibble back.
            TempDriverVoltage = (int)DriverVoltage;
            ConfigSer1 = SerialCh1HeaderPinState;
            ConfigSer2 = SerialCh2HeaderPinState;
            ConfigSer3 = SerialCh3HeaderPinState;
            ConfigSer4 = SerialCh4HeaderPinState;

        }

        // This method is to ease the rescaling of analog values based on COTS
        private double ScaleAnalogValue(double adCounts, double scaleFactor, int numDecimals)
        {
            // Multiplies and rounds. ScaleAnalogValue(1365, 0.000732421875, 2) gives 1.0.
            return Math.Round(adCounts * scaleFactor, numDecimals);
        }

        // Writes config to the FPGA via the I2C bus
        private bool ApplyConfigurationSettings()
        {
            // The cursor is cleared at the end. Every step in between blocks the calling thread.
            SetCursorToWait();
            // All writes and the first read-back go to Slot + 1.
            int fpgaAddr = 1 + (int)Slot;
            // The final polling reads use the status address, the same one RefreshFPGA0 uses.
            var slot = (int)(IsFarCard ? (Utilities.Slots)(32 + (int)Slot) : Slot);
            // The three config bytes and the control register sit at base, base+1, base+2 and
            // base+3, which is 2 to 5 on a near card and 8 to 11 on a far card.
            int baseAddr = IsFarCard ? 8 : 2;

            bool success = true;
            byte R0 = 0;
            byte R1 = 0;
            byte R2 = 0;
            var data = new byte[100];


            // set bits, assume register is clear first
            R0 = (ConfigCardMode == CardMode.Remote) ? R0.SetBit(0) : R0.ClearBit(0);
            // Each bit is set or cleared from one pending property, giving the same layout the F0
            // getters decode.
            R0 = (ConfigVid1Status == VideoEnableStatus.Enabled) ? R0.SetBit(1) : R0.ClearBit(1);
            R0 = (ConfigVid1IO == VideoIOStatus.Input) ? R0.SetBit(2) : R0.ClearBit(2);
            R0 = (ConfigVid2Status == VideoEnableStatus.Enabled) ? R0.SetBit(3) : R0.ClearBit(3);
            R0 = (ConfigVid2IO == VideoIOStatus.Input) ? R0.SetBit(4) : R0.ClearBit(4);
            R0 = (ConfigSerialStatus == SerialEnableStatus.Enabled) ? R0.SetBit(5) : R0.ClearBit(5);
            R0 = (LEDHdrCfg == LEDHeaderOption.OPTB) ? R0.SetBit(6) : R0.ClearBit(6);

            // With &= each write still runs after an earlier failure, and a single failure makes
            // the final result false.
            success &= MyCommController.I2CWrite(fpgaAddr, 1, baseAddr, R0);
            // Set Driver voltage of transceivers
            R1 = (byte)TempDriverVoltage;
            // The pending driver voltage is truncated to a byte and written to base+1.
            success &= MyCommController.I2CWrite(fpgaAddr, 1, baseAddr + 1, R1);

            // Serial Header Configuration
            R2 = (byte)(((int)ConfigSer4 << 6) | ((int)ConfigSer3 << 4) | ((int)ConfigSer2 << 2) | (int)ConfigSer1);
            // Packs two bits per channel, with channel 4 at the top. Raw values 1, 0, 2, 3 for
            // channels 1 to 4 give 0xC0 | 0x20 | 0x00 | 0x01 = 0xE1.
            success &= MyCommController.I2CWrite(fpgaAddr, 1, baseAddr + 2, R2);

            // Write to the register to force a power up reset after all EEPROM register are updated
            int ctrlReg = baseAddr + 3;
            byte ctrlVal = data[ctrlReg];

            ctrlVal = 0x00;
            // Clears the control register, then reads it back from the write address to confirm
            // the 0 before the reset value is written.
            success &= MyCommController.I2CWrite(fpgaAddr, 1, ctrlReg, ctrlVal);
            // Verify Setting is updated before any resets
            success &= MyCommController.I2CRead(fpgaAddr, 0, 100, out data);
            // Writes 1 only if the whole run has succeeded so far and the read-back shows 0 at the
            // control offset, after a pause.
            if (success && (data[ctrlReg] == ctrlVal))
            {
                ctrlVal = 0x01;
                MyCommController.Delay(3000);
                success &= MyCommController.I2CWrite(fpgaAddr, 1, ctrlReg, ctrlVal);
            }
            // Wait for Reset and Validate I2C operational on baseAddr
            DateTime start = DateTime.Now.AddSeconds(10);
            bool baseAddrOn = false;
            // Polls the status address for up to about 10 seconds, with no delay between reads. It
            // exits early once the three config bytes equal R0, R1 and R2.
            while ((DateTime.Now < start) && (!baseAddrOn))
            {
                MyCommController.I2CRead(slot, 0, 100, out data);
                if (data[FPGA_REG_CONFIG_SETTINGS_1] == R0 && data[FPGA_REG_CONFIG_SETTINGS_2] == R1 && data[FPGA_REG_CONFIG_SETTINGS_3] == R2)
                    baseAddrOn = true;
            }
            FreeCursor();
            // True only if every write succeeded and the status page showed the written values
            // before the deadline.
            return (success && baseAddrOn);
        }

        // This is what actually clears the register to reset the numbers
        // Clear bit 0, sleep > 1.024ms, set bit 0, Sleep while updated
        // See DNE3050 datasheet pg 44
        public bool ResetPacketCounters()
        {
            bool success = true;
            SetCursorToWait();
            int fpgaAddr = 1 + (int)Slot;
            // Packet counter control is offset 135 on a far card and 7 on a near card, written at
            // Slot + 1.
            int eepromOfs = IsFarCard ? 135 : 7;
            // Writes 0, pauses, writes 1, pauses longer, then writes 0 again, following the
            // sequence described above.
            success &= MyCommController.I2CWrite(fpgaAddr, 1, eepromOfs, 0x00);
            MyCommController.Delay(1000);
            success &= MyCommController.I2CWrite(fpgaAddr, 1, eepromOfs, 0x01);
            MyCommController.Delay(10000);
            success &= MyCommController.I2CWrite(fpgaAddr, 1, eepromOfs, 0x00);
            FreeCursor();
            // False if any of the three writes failed. The command bound to this shows an error
            // box in that case.
            return success;
        }

        // Locks DX0200
        private bool LockVDXConfig()
        {
            // The wait cursor stays up through the write and the pause that follows it.
            SetCursorToWait();
            int fpgaAddr = 1 + (int)Slot;
            int Reg = VDX_EEPROM_LOCK_REG;
            bool success = true;
            byte data = 0x00;

            // On revision 0xA5 or later the lock value is written. On earlier revisions the
            // default 0x00 is written, which equals VDX_Lock, so both paths write 0.
            if (Convert.ToInt16(FPGARevision, 16) >= 0xA5)
            {
                data = VDX_Lock;
            }

            success &= MyCommController.I2CWrite(fpgaAddr, 1, Reg, data);
            // The pause follows the write, so the caller does not return until it ends. The result
            // is ignored by SetVDXLockCommand.
            MyCommController.Delay(10000);
            FreeCursor();
            return (success);
        }

        //Unlocks DX0200
        private bool UnlockVDXConfig()
        {
            // Mirrors LockVDXConfig but writes the unlock value.
            SetCursorToWait();
            int fpgaAddr = 1 + (int)Slot;
            int Reg = VDX_EEPROM_LOCK_REG;
            bool success = true;
            byte data = 0x00;

            // Only revision 0xA5 or later gets 171. Earlier revisions receive 0x00, the same byte
            // IsVDXLocked treats as locked.
            if (Convert.ToInt16(FPGARevision, 16) >= 0xA5)
            {
                data = VDX_Unlock;
            }

            success &= MyCommController.I2CWrite(fpgaAddr, 1, Reg, data);
            MyCommController.Delay(10000);
            FreeCursor();
            return (success);
        }

        private void SetCursorToWait()
        {
            // Dispatcher.Invoke runs the change on the UI thread and waits for it, so this works
            // when the I2C work runs on another thread.
            Application.Current.Dispatcher.Invoke(new Action(delegate
            {
                Mouse.OverrideCursor = Cursors.Wait;
            }));
        }

        private void FreeCursor()
        {
            Application.Current.Dispatcher.Invoke(new Action(delegate
            {
                // Setting OverrideCursor to null hands cursor choice back to the elements under
                // the mouse.
                Mouse.OverrideCursor = null;
            }));
        }
        #endregion


#region Buitton Controls for Enabling and Disabling the register Configuration//

        //----------------------------------------APPLY-CHANGES--
        //For Applying the configuration selected.
        public RelayCommand SetConfigurationCommand
        {
            get
            {
                // Built on first access and cached, so bindings reuse one command instance.
                if (_setConfigurationCommand == null)
                {
                    _setConfigurationCommand = new RelayCommand(
                            () =>
                            {
                                // The bool returned by ApplyConfigurationSettings is discarded, so
                                // a failed or timed-out apply shows no message.
                                ApplyConfigurationSettings();
                            });
                }
                return _setConfigurationCommand;
            }
        }

        public RelayCommand RestoreCurrentSettingsCommand
        {
            get
            {
                if (_restoreCurrentSettingsCommand == null)
                {
                    _restoreCurrentSettingsCommand = new RelayCommand(
                            () =>
                            {
                                // Reverts the pending edits to the values decoded from the last F0
                                // page, without touching the card.
                                RestoreConfigSettingsToCurrent();
                            });
                }
                return _restoreCurrentSettingsCommand;
            }
        }

        public RelayCommand ResetPacketCountersCommand
        {

            get
            {
                if (_resetPacketCountersCommand == null)
                {
                    // The only command here that reports failure, showing a modal error box when
                    // ResetPacketCounters returns false.
                    _resetPacketCountersCommand = new RelayCommand(
                        () => { if (!ResetPacketCounters()) MessageBox.Show("Command Error!", "Error", MessageBoxButton.OK, MessageBoxImage.Error); });
                }
            return _resetPacketCountersCommand;
            }
        }

        public RelayCommand SetVDXLockCommand
        {
            get
            {
                if (_setVDXLockCommand == null)
                {
                    _setVDXLockCommand = new RelayCommand(
                            () =>
                            {
                                // The lock result is discarded. The new state shows only after
                                // RefreshFPGA1 rereads the F1 page.
                                LockVDXConfig();
                            }
                        );
                }
                return _setVDXLockCommand;
            }
        }

        public RelayCommand SetVDXUnlockCommand
        {
            get
            {
                if (_setVDXUnlockCommand == null)
                {
                    _setVDXUnlockCommand = new RelayCommand(
                            () =>
                            {
                                // As with locking, the result is discarded, and IsVDXUnlocked
                                // changes only after the next F1 refresh.
                                UnlockVDXConfig();
                            }
                        );
                }
                return _setVDXUnlockCommand;
            }
        }

        #endregion
    }
}
