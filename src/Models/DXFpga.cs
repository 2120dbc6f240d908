/*
 * Models one DX expansion card's FPGA and microcontroller for a diagnostics view. Register pages
 * are read over I2C through a CommController and cached in two 256-byte pages, F0 and F1, held by
 * the FormattedData base. The read-only properties decode their values from those cached bytes on
 * every get, so they show whatever the pages held at the last successful RefreshFPGA0 (F0) or
 * RefreshUnlock (F1). Console/remote mode, LED panel mode and the lock byte are written back
 * through RelayCommands. Each of these runs a blocking write, delay and read-back sequence while a
 * wait cursor is shown. Six DXSerialControl objects share this card's comm controller, slot and
 * far-side flag.
 */
using MvvmFoundation.Wpf;
using Model914.Diagnostics.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;

namespace Model914.Diagnostics.Models
{
    public class DXFpga : FormattedData
    {
        /// <summary>
        /// Byte length of each cached page. It also sizes the RefreshUnlock read, and the card-info
        /// text fields take FullPageSize/16 = 16 bytes each.
        /// </summary>
        public const int FullPageSize = 256;

        /// <summary>
        /// Values for the console/remote register. ApplyConfigurationSettings writes the same
        /// values as literals. Only bit 0 matters to IsConsole: 0x01 has it set and 0xFE has it
        /// clear.
        /// </summary>
        public const byte REMOTE = 0xFE;
        public const byte CONSOLE = 0x01;

		/// <summary>
		/// Keys of the two cached pages in _rawData. RefreshFPGA0 fills F0 from the card's comm
		/// address, and RefreshUnlock fills F1 from the slot address.
		/// </summary>
		private const string F0 = "F0";
		private const string F1 = "F1";

		/// <summary>
		/// Values of register 0xC5 in page F1. IsDXLocked treats 0x00 as locked only on FPGA
		/// revision 163 or later, while IsDXUnlocked treats 0xAB as unlocked on any revision.
		/// </summary>
		private const byte DX_Lock = 0x00;
		private const byte DX_Unlock = 0xAB;
		private const double ADCWarningLevel = 0.1;
		private const double ADCAlarmLevel = 0.2;

        /// <summary>
        /// Passed to the base constructor so that both pages are registered with their sizes before
        /// any refresh runs, which lets the getters index them early.
        /// </summary>
        private static readonly Dictionary<string, int> RawDataConfigs = new Dictionary<string, int>
		                                                                 {
																			 {F0, FullPageSize},
			                                                                 {F1, FullPageSize}
		                                                                 };

		private CommController _myCommController;
		/// <summary>
		/// Chooses the read address: the slot number plus 32 when true, the slot number itself when
		/// false. For example, slot value 3 reads from 35 on the far card.
		/// </summary>
		private bool _isFarCard;
		private Slots _slot;
		private DXSerialControl _ch1SerControl;
		private DXSerialControl _ch2SerControl;
		private DXSerialControl _ch3SerControl;
		private DXSerialControl _ch4SerControl;
		private DXSerialControl _ch5SerControl;
		private DXSerialControl _ch6SerControl;
        /// <summary>
        /// Panel mode selected for ApplyDXPanelConfigurationSettings. Default is written as 0x00
        /// and any other value as 0x01.
        /// </summary>
        private DXLEDPanelModeStatus _dxLEDPanelConfig;
        private string _dxLockStatusMessage = "";
        private string _dxUnlockStatusMessage = "";

        #region Constants

        #region Exp Registers

        /// <summary>
        /// Offsets into page F0 for identity and status bytes. The exception is
        /// FPGA_REG_UNLOCK_BYTE, which is looked up in page F1.
        /// </summary>
        public const byte FPGA_REG_FAM_ID  = 0x00;
        public const byte FPGA_REG_PCB_ID  = 0x01;
        public const byte FPGA_REG_FPGA_REV = 0x02;
        public const byte FPGA_REG_LED_HEADER_STATUS = 0x03;
        public const byte FPGA_REG_PCBA_REV_AND_CFG_VER = 0x05;
        public const byte FPGA_REG_VISIBLE_LED_STATUS_RX = 0x06;
        public const byte FPGA_REG_VISIBLE_LED_STATUS_TX = 0x07;
        public const byte FPGA_REG_CONSOLE_REMOTE = 0x09;
        public const byte FPGA_REG_UNLOCK_BYTE = 0xC5;
        public const byte FPGA_REG_LED_OUTPUT_CFG = 0xB8;
        /// <summary>
        /// Each serial register group holds the config byte at +0, the timeout LSB at +1 and the
        /// timeout config at +3. A channel's console and remote groups sit 4 bytes apart (0x10 and
        /// 0x14 for channel 1). Groups for channels 1 to 3 step by 8 from 0x10, and channels 4 to 6
        /// restart at 0x82.
        /// </summary>
        public const byte FPGA_REG_CON_SER1_CONFIG = 0x10;
        public const byte FPGA_REG_CON_SER1_TIMEOUT_LSB = 0x11;
        public const byte FPGA_REG_CON_SER1_TIMEOUT_CFG = 0x13;
        
        public const byte FPGA_REG_CON_SER2_CONFIG = 0x18;
        public const byte FPGA_REG_CON_SER2_TIMEOUT_LSB = 0x19;
        public const byte FPGA_REG_CON_SER2_TIMEOUT_CFG = 0x1B;
        
        
        public const byte FPGA_REG_CON_SER3_CONFIG = 0x20;
        public const byte FPGA_REG_CON_SER3_TIMEOUT_LSB = 0x21;
        public const byte FPGA_REG_CON_SER3_TIMEOUT_CFG = 0x23;
        

        public const byte FPGA_REG_CON_SER4_CONFIG = 0x82;
        public const byte FPGA_REG_CON_SER4_TIMEOUT_LSB = 0x83;
        public const byte FPGA_REG_CON_SER4_TIMEOUT_CFG = 0x85;
        

        public const byte FPGA_REG_CON_SER5_CONFIG = 0x8A;
        public const byte FPGA_REG_CON_SER5_TIMEOUT_LSB = 0x8B;
        public const byte FPGA_REG_CON_SER5_TIMEOUT_CFG = 0x8D;
        

        public const byte FPGA_REG_CON_SER6_CONFIG = 0x92;
        public const byte FPGA_REG_CON_SER6_TIMEOUT_LSB = 0x93;
        public const byte FPGA_REG_CON_SER6_TIMEOUT_CFG = 0x95;
       

        /// <summary>
        /// Remote-side register groups. The SerConN properties read these instead of the console
        /// groups when IsConsole is false.
        /// </summary>
        public const byte FPGA_REG_REM_SER1_CONFIG = 0x14;
        public const byte FPGA_REG_REM_SER1_TIMEOUT_LSB = 0x15;
        public const byte FPGA_REG_REM_SER1_TIMEOUT_CFG = 0x17;

        public const byte FPGA_REG_REM_SER2_CONFIG = 0x1C;
        public const byte FPGA_REG_REM_SER2_TIMEOUT_LSB = 0x1D;
        public const byte FPGA_REG_REM_SER2_TIMEOUT_CFG = 0x1F;


        public const byte FPGA_REG_REM_SER3_CONFIG = 0x24;
        public const byte FPGA_REG_REM_SER3_TIMEOUT_LSB = 0x25;
        public const byte FPGA_REG_REM_SER3_TIMEOUT_CFG = 0x27;


        public const byte FPGA_REG_REM_SER4_CONFIG = 0x86;
        public const byte FPGA_REG_REM_SER4_TIMEOUT_LSB = 0x87;
        public const byte FPGA_REG_REM_SER4_TIMEOUT_CFG = 0x89;


        public const byte FPGA_REG_REM_SER5_CONFIG = 0x8E;
        public const byte FPGA_REG_REM_SER5_TIMEOUT_LSB = 0x8F;
        public const byte FPGA_REG_REM_SER5_TIMEOUT_CFG = 0x91;


        public const byte FPGA_REG_REM_SER6_CONFIG = 0x96;
        public const byte FPGA_REG_REM_SER6_TIMEOUT_LSB = 0x97;
        public const byte FPGA_REG_REM_SER6_TIMEOUT_CFG = 0x99;

        /// <summary>
        /// The DNA is read as a 64-bit value starting at this offset. The analog pairs that follow
        /// hold 16-bit readings whose low 4 bits are dropped by a shift before scaling.
        /// </summary>
        public const byte FPGA_REG_FPGA_DEV_DNA_LSB = 0x72;
        public const byte FPGA_REG_FPGA_JUNC_TEMP_LSB = 0x7A;   //122
        public const byte FPGA_REG_FPGA_JUNC_TEMP_MSB = 0x7B;   //123
        public const byte FPGA_REG_FPGA_CORE_VOLT_LSB = 0x7C;   //124
        public const byte FPGA_REG_FPGA_CORE_VOLT_MSB = 0x7D;   //125
        public const byte FPGA_REG_FPGA_AUX_VOLT_LSB = 0x7E;    //126
        public const byte FPGA_REG_FPGA_AUX_VOLT_MSB = 0x7F;    //127
        public const byte FPGA_REG_FPGA_BRAM_VOLT_LSB = 0x80;   //128
        public const byte FPGA_REG_FPGA_BRAM_VOLT_MSB = 0x81;   //129

        #endregion

        #region uC Registers

        /// <summary>
        /// Microcontroller values exposed in page F0, except V_REFH, which Voltage33V2 reads from
        /// page F1. These rail readings are scaled as whole 16-bit counts with no shift.
        /// </summary>
        private const byte FPGA_REG_UC_MICRO_FW_REV = 0xA0;   //160
        private const byte FPGA_REG_UC_CAUSE_OF_LAST_RESET_SRS0 = 0xA1;   //161
        private const byte FPGA_REG_UC_CAUSE_OF_LAST_RESET_SRS1 = 0xA2;   //162
        private const byte FPGA_REG_UC_1V0_RAIL_LSB = 0xA3;   //163
        private const byte FPGA_REG_UC_1V0_RAIL_MSB = 0xA4;   //164
        private const byte FPGA_REG_UC_3V3_RAIL_LSB = 0xA5;   //165
        private const byte FPGA_REG_UC_3V3_RAIL_MSB = 0xA6;   //166
        private const byte FPGA_REG_UC_1V8_RAIL_LSB = 0xA7;   //167
        private const byte FPGA_REG_UC_1V8_RAIL_MSB = 0xA8;   //168
        private const byte FPGA_REG_UC_VIN_RAIL_LSB = 0xA9;   //169
        private const byte FPGA_REG_UC_VIN_RAIL_MSB = 0xAA;   //170
        private const byte FPGA_REG_UC_DCDC_TEMP_LSB = 0xAB;  //171
        private const byte FPGA_REG_UC_DCDC_TEMP_MSB = 0xAC;  //172
        private const byte FPGA_REG_UC_MICRO_TEMP_LSB = 0xAD;  //173
        private const byte FPGA_REG_UC_MICRO_TEMP_MSB = 0xAE;  //174
        private const byte FPGA_REG_UC_BANDGAP_V_LSB = 0xAF;  //175
        private const byte FPGA_REG_UC_BANDGAP_V_MSB = 0xB0;  //176
        private const byte FPGA_REG_UC_V_REFH_LSB = 0xB1;  //177
        private const byte FPGA_REG_UC_V_REFH_MSB = 0xB2;  //178
        private const byte FPGA_REG_UC_V_REFL_LSB = 0xB3;  //179
        private const byte FPGA_REG_UC_V_REFL_MSB = 0xB4;  //180
        
        #endregion

		#region Specified EEPROM address: 0x50

		/// <summary>
		/// Start offsets of the 16-byte ASCII card-info fields in page F0. The four fields lie back
		/// to back, from 0x30 up to 0x6F.
		/// </summary>
		public const byte FPGA_REG_BOARD_INFO_SNO = 0x30;
		public const byte FPGA_REG_BOARD_INFO_DATE_CODE = 0x40;
		public const byte FPGA_REG_BOARD_INFO_ASYNO = 0x50;
		public const byte FPGA_REG_BOARD_INFO_PCBNO = 0x60;

		#endregion

        /// <summary>
        /// A programmable timeout is its 16-bit count times 0.2667. The two fixed values are
        /// returned when the programmable bit is clear: 1000 if bit 0 of the timeout config is set,
        /// 2 otherwise.
        /// </summary>
        private const double FPGA_SERIAL_TIMEOUT_MINIMUM = 0.2667;
        private const double SHORT_TIMEOUT_485 = 2;
        private const double LONG_TIMEOUT_485 = 1000;

        /// <summary>
        /// Length of the RefreshFPGA0 read: 255 bytes, one less than FullPageSize.
        /// </summary>
        private const int BYTES_TO_READ = 0xFF;

        #endregion

        /// <summary>
        /// MyCommController and IsFarCard must be set before the six channel controls are built,
        /// because the constructor hands their values to each control. Each control gets its own
        /// copy of the far-side flag, so a later change to IsFarCard does not reach them.
        /// </summary>
        public DXFpga(CommController comms, bool isFarSide, Slots slot) : base(RawDataConfigs)
        {
            MyCommController = comms;
			IsFarCard = isFarSide;
			Slot = slot;
			_ch1SerControl = new DXSerialControl(IsFarCard, MyCommController, 1, slot);
			_ch2SerControl = new DXSerialControl(IsFarCard, MyCommController, 2, slot);
			_ch3SerControl = new DXSerialControl(IsFarCard, MyCommController, 3, slot);
			_ch4SerControl = new DXSerialControl(IsFarCard, MyCommController, 4, slot);
			_ch5SerControl = new DXSerialControl(IsFarCard, MyCommController, 5, slot);
			_ch6SerControl = new DXSerialControl(IsFarCard, MyCommController, 6, slot);
        }

        public string DisplayName
        {
            // Derived from page F0 on each get. For example, an ExpChannel of 2 gives "LS Exp 2-
            // DX".
            get { return "LS Exp " + ExpChannel + "- DX"; }
        }

        public CommController MyCommController
        {
            get { return _myCommController; }
            set
            {
                _myCommController = value;
                OnMyPropertyChanged("MyCommController");
            }
        }

        public bool IsFarCard
        {
            get { return _isFarCard; }
            set
            {
                _isFarCard = value;
                OnMyPropertyChanged("IsFarCard");
            }
        }

        public Slots Slot
        {
            get { return _slot; }
            set
            {
                _slot = value;
                OnPropertyChanged("Slot");
            }
        }

		/// <summary>
		/// Channel 1's control, built in the constructor. Assigning a new control replaces it and
		/// raises change notification. Ch2 to Ch6 follow the same pattern.
		/// </summary>
		public DXSerialControl Ch1SerialControl
		{
			get { return _ch1SerControl; }
			set
			{
				_ch1SerControl = value;
				OnPropertyChanged("Ch1SerialControl");
			}
		}

		public DXSerialControl Ch2SerialControl
		{
			get { return _ch2SerControl; }
			set
			{
				_ch2SerControl = value;
				OnPropertyChanged("Ch2SerialControl");
			}
		}

		public DXSerialControl Ch3SerialControl
		{
			get { return _ch3SerControl; }
			set
			{
				_ch3SerControl = value;
				OnPropertyChanged("Ch3SerialControl");
			}
		}

		public DXSerialControl Ch4SerialControl
		{
			get { return _ch4SerControl; }
			set
			{
				_ch4SerControl = value;
				OnPropertyChanged("Ch4SerialControl");
			}
		}

		public DXSerialControl Ch5SerialControl
		{
			get { return _ch5SerControl; }
			set
			{
				_ch5SerControl = value;
				OnPropertyChanged("Ch5SerialControl");
			}
		}

		public DXSerialControl Ch6SerialControl
		{
			get { return _ch6SerControl; }
			set
			{
				_ch6SerControl = value;
				OnPropertyChanged("Ch6SerialControl");
			}
		}

        public string DXLockStatusMessage
        {
            get { return _dxLockStatusMessage; }
            set
            {
                _dxLockStatusMessage = value;
                OnPropertyChanged("DXLockStatusMessage");
            }
        }

        public string DXUnlockStatusMessage
        {
            get { return _dxUnlockStatusMessage; }
            set
            {
                _dxUnlockStatusMessage = value;
                OnPropertyChanged("DXUnlockStatusMessage");
            }
        }

        public string FamilyID
        {
			// Formats a single byte as two uppercase hex digits, so 0x0A gives "0A". PCBID and
			// FPGARevision below are formatted the same way.
			get { return (_rawData[F0][FPGA_REG_FAM_ID].ToString("X2")); }
        }

        public string PCBID
        {
			get { return (_rawData[F0][FPGA_REG_PCB_ID].ToString("X2")); }
        }

        public string FPGARevision
        {
            // The version checks parse this string back with base 16, so the result always lies
            // between 0 and 255. For example, "A3" gives 163.
            get { return (_rawData[F0][FPGA_REG_FPGA_REV].ToString("X2")); }
        }

        public DxPcbaRevision HWRevision
		{
			get
			{
				// Keeps the upper nibble. For example, 0x3A becomes 3, which is returned as that
				// enum member if it is defined, otherwise as Unknown.
				int value = (_rawData[F0][FPGA_REG_PCBA_REV_AND_CFG_VER] & 0xF0) >> 4;

				if (Enum.IsDefined(typeof(DxPcbaRevision), value))
				{
					return (DxPcbaRevision)value;
				}
				else
				{
					return DxPcbaRevision.Unknown;
				}
			}
		}

        public bool IsDXLocked
        {
            get 
            {
                // Needs both pages: the revision comes from F0 and the lock byte from F1.
                UInt16 fpVersion = Convert.ToUInt16(FPGARevision, 16);
                
                // Only FPGAs at revision 163 or later report locked. On older revisions this is
                // false whatever the byte holds.
                return _rawData[F1][FPGA_REG_UNLOCK_BYTE] == DX_Lock && fpVersion >= 163;
            }
        }

        public bool IsDXUnlocked
        {
            // No revision check here, so a revision below 163 still reads as unlocked when the F1
            // byte is 0xAB.
            get { return _rawData[F1][FPGA_REG_UNLOCK_BYTE] == DX_Unlock; }
        }

        public bool IsDXLockNotUsed
        {
            get
            {
                UInt16 fpVersion = Convert.ToUInt16(FPGARevision, 16);

                // Revisions below 163 have no lock register in use. For example, "A2" gives 162,
                // which makes this true.
                return fpVersion < 163; 
            }
        }

        public bool ShowDxConfigOptions
        {
            // Config options show when the card is unlocked or predates the lock. For example,
            // revision 162 shows them whatever the unlock byte holds.
            get { return IsDXUnlocked || IsDXLockNotUsed; }
        }

        public bool LED_Header_pin2_state
        {
			// Bits 0 to 7 of the header status byte map to pins 2 to 9. A set bit reads as true,
			// unlike the inverted serial LED bits below.
			get { return (_rawData[F0][FPGA_REG_LED_HEADER_STATUS].BitIsSet(0)); }
        }

        public bool LED_Header_pin3_state
        {
            get { return (_rawData[F0][FPGA_REG_LED_HEADER_STATUS].BitIsSet(1)); }
        }

        public bool LED_Header_pin4_state
        {
            get { return (_rawData[F0][FPGA_REG_LED_HEADER_STATUS].BitIsSet(2)); }
        }

        public bool LED_Header_pin5_state
        {
            get { return (_rawData[F0][FPGA_REG_LED_HEADER_STATUS].BitIsSet(3)); }
        }

        public bool LED_Header_pin6_state
        {
            get { return (_rawData[F0][FPGA_REG_LED_HEADER_STATUS].BitIsSet(4)); }
        }

        public bool LED_Header_pin7_state
        {
            get { return (_rawData[F0][FPGA_REG_LED_HEADER_STATUS].BitIsSet(5)); }
        }

        public bool LED_Header_pin8_state
        {
            get { return (_rawData[F0][FPGA_REG_LED_HEADER_STATUS].BitIsSet(6)); }
        }

        public bool LED_Header_pin9_state
        {
            get { return (_rawData[F0][FPGA_REG_LED_HEADER_STATUS].BitIsSet(7)); }
        }

        public bool IsDXLEDOutputPanelMode
        {
            get 
            {
                // Looks only at bit 0. ApplyDXPanelConfigurationSettings instead compares the
                // whole byte at this register when it checks its write.
                if (_rawData[F0][FPGA_REG_LED_OUTPUT_CFG].BitIsSet(0))
                {
                    return true;
                }
                return false;
            }
        }

        public bool IsDXLEDPanelModeAllowed
        {
            get
            {
                UInt16 fpVersion = Convert.ToUInt16(FPGARevision, 16);

                //LED Panel Mode is available at FPGA version 0xA2 (162)
                return fpVersion >= 162;
            }
        }

        /// <summary>
        /// Written by the UI and read only when the panel configuration command runs. It is not
        /// loaded from the card.
        /// </summary>
        public DXLEDPanelModeStatus DXLEDPanelConfig
		{
			get { return (_dxLEDPanelConfig); }
			set
			{
				_dxLEDPanelConfig = value;
				OnPropertyChanged("DXLEDPanelConfig");
			}
		}

        public bool ExpLinkValid
        {
            // Inverted bit: a clear bit 6 of the RX status byte means the link is valid.
            get { return (!_rawData[F0][FPGA_REG_VISIBLE_LED_STATUS_RX].BitIsSet(6)); }
        }

        public bool ExpFault
        {
            // Also inverted: this returns true when bit 7 of the RX status byte is clear.
            get { return (!_rawData[F0][FPGA_REG_VISIBLE_LED_STATUS_RX].BitIsSet(7)); }
        }

        public bool IsConsole
        {
            get
            {
               // Bit 0 of register 0x09. It decides whether each SerConN property reads the
               // console or the remote register group. RestoreConfigSettingsToCurrent also uses
               // it.
               if (_rawData[F0][FPGA_REG_CONSOLE_REMOTE].BitIsSet(0))
                {
                   return true;
                }
                return false;
            }
        }

        public Int16 ExpChannel
        {
            // The top two bits of the TX status byte give a channel from 0 to 3. For example, 0x80
            // becomes 2. The low six bits of the same byte carry Serial1Tx to Serial6Tx.
            get { return ((Int16)((_rawData[F0][FPGA_REG_VISIBLE_LED_STATUS_TX] & 0xC0) >> 6)); }
        }

        public bool Serial1Rx
        {
            // Bits 0 to 5 of the RX status byte map to channels 1 to 6, and a clear bit reads as
            // activity. For example, 0xFE makes only Serial1Rx true.
            get { return (!_rawData[F0][FPGA_REG_VISIBLE_LED_STATUS_RX].BitIsSet(0)); }
        }
        public bool Serial2Rx
        {
            get { return (!_rawData[F0][FPGA_REG_VISIBLE_LED_STATUS_RX].BitIsSet(1)); }
        }
        public bool Serial3Rx
        {
            get { return (!_rawData[F0][FPGA_REG_VISIBLE_LED_STATUS_RX].BitIsSet(2)); }
        }
        public bool Serial4Rx
        {
            get { return (!_rawData[F0][FPGA_REG_VISIBLE_LED_STATUS_RX].BitIsSet(3)); }
        }
        public bool Serial5Rx
        {
            get { return (!_rawData[F0][FPGA_REG_VISIBLE_LED_STATUS_RX].BitIsSet(4)); }
        }
        public bool Serial6Rx
        {
            get { return (!_rawData[F0][FPGA_REG_VISIBLE_LED_STATUS_RX].BitIsSet(5)); }
        }
        public bool Serial1Tx
        {
            // TX counterpart of the RX flags, using bits 0 to 5 of the TX status byte with the
            // same inversion.
            get { return (!_rawData[F0][FPGA_REG_VISIBLE_LED_STATUS_TX].BitIsSet(0)); }
        }
        public bool Serial2Tx
        {
            get { return (!_rawData[F0][FPGA_REG_VISIBLE_LED_STATUS_TX].BitIsSet(1)); }
        }
        public bool Serial3Tx
        {
            get { return (!_rawData[F0][FPGA_REG_VISIBLE_LED_STATUS_TX].BitIsSet(2)); }
        }
        public bool Serial4Tx
        {
            get { return (!_rawData[F0][FPGA_REG_VISIBLE_LED_STATUS_TX].BitIsSet(3)); }
        }
        public bool Serial5Tx
        {
            get { return (!_rawData[F0][FPGA_REG_VISIBLE_LED_STATUS_TX].BitIsSet(4)); }
        }
        public bool Serial6Tx
        {
            get { return (!_rawData[F0][FPGA_REG_VISIBLE_LED_STATUS_TX].BitIsSet(5)); }
        }

        private int _tempDriverVoltage;
        public int TempDriverVoltage
        {
            get { return _tempDriverVoltage; }
            set
            {
                _tempDriverVoltage = value;
                OnPropertyChanged("TempDriverVoltage");
            }
        }

        public UInt64 DeviceDNA
        {
            // Read from page F0 at the DNA offset through the base-class GetUInt64 helper.
            get { return (GetUInt64(_rawData[F0], FPGA_REG_FPGA_DEV_DNA_LSB)); }
        }

        public string DeviceDNAString
        {
            // "X16" pads to 16 uppercase hex digits, so leading zero nibbles are kept. The pieces
            // from SplitInParts(4) are joined with spaces after "0x".
            get { return "0x" + String.Join(" ", DeviceDNA.ToString("X16").SplitInParts(4)); }
        }

        #region Analog Readings

        /// <summary>
        /// The internal temperature reading using the on-chip temperature sensor. [122-123]
        /// </summary>
        [Category("A/D Values")]
        [Description("The internal temperature reading. [122-123]")]
        [DisplayName("On Chip Temperature (°C)")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public AnalogTag OnChipTemp
        {
            get
            {
                // Multiplying counts by this factor gives kelvin, and the code then subtracts
                // 273.15. For example, 2600 counts × 0.123040771484375 ≈ 319.906, minus 273.15 ≈
                // 46.76, which rounds to 47.
                double TemperatureScale = 123.040771484375 / 1000;
                // The shift keeps the top 12 bits of the 16-bit reading. Math.Round with no digits
                // rounds to a whole degree, with midpoints going to the even value.
                double temp = Math.Round(((_rawData[F0].ToUInt16(FPGA_REG_FPGA_JUNC_TEMP_LSB, false) >> 4) * TemperatureScale) - 273.15);
                AnalogTag tag = new AnalogTag("On Chip Temp", "°C");
                tag.HighAlarm = 100;
                tag.HighWarning = 95;
                tag.Measured = temp;
                tag.LowWarning = -(35);
                tag.LowAlarm = -(40);

                return tag;
            }
        }

        /// <summary>
        /// The internal voltage supply using a stable 1.0V supply. [124-125]
        /// </summary>
        [Category("A/D Values")]
        [Description("The internal voltage reading. [124-125]")]
        [DisplayName("Vcc Internal (V)")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public AnalogTag VccInt
        {
            get
            {
                AnalogTag tag = new AnalogTag("Vcc Int", "V");
                tag.HighAlarm = 1.2;
                tag.HighWarning = 1.1;
				// After the shift the count is scaled and rounded to two decimals. For example,
				// 0x5560 shifts to 1366, and 1366 × 0.000732421875 ≈ 1.0005, which gives 1.0.
				tag.Measured = ScaleAnalogValue((_rawData[F0].ToUInt16(FPGA_REG_FPGA_CORE_VOLT_LSB, false) >> 4), 0.000732421875, 2);
                tag.LowWarning = 0.9;
                tag.LowAlarm = 0.8;

                return tag;
            }
        }

        /// <summary>
        /// The auxilliary voltage supply using a stable 1.8V supply. [126-127]
        /// </summary>
        [Category("A/D Values")]
        [Description("The auxilary voltage reading. [126-127]")]
        [DisplayName("Vcc Aux (V)")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public AnalogTag VccAux
        {
            get
            {
                AnalogTag tag = new AnalogTag("Vcc Aux", "V");
                tag.HighAlarm = 2.16;
                tag.HighWarning = 1.98;
				// Same scaling as VccInt. For example, 2458 counts × 0.000732421875 ≈ 1.8003,
				// which rounds to 1.8 and falls inside the 1.62 to 1.98 warning band.
				tag.Measured = ScaleAnalogValue((_rawData[F0].ToUInt16(FPGA_REG_FPGA_AUX_VOLT_LSB, false) >> 4), 0.000732421875, 2);
                tag.LowWarning = 1.62;
                tag.LowAlarm = 1.44;

                return tag;
            }
        }

        /// <summary>
        /// The Block RAM supply voltage using a stable 1.0V supply. [128-129]
        /// </summary>
        [Category("A/D Values")]
        [Description("The BRAM voltage reading. [128-129]")]
        [DisplayName("Vcc BRAM (V)")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public AnalogTag VccBRAM
        {
            get
            {
                AnalogTag tag = new AnalogTag("Vcc BRAM", "V");
                tag.HighAlarm = 1.2;
                tag.HighWarning = 1.1;
				// Same register layout, scale and thresholds as VccInt, but read from the BRAM
				// pair 0x80 and 0x81.
				tag.Measured = ScaleAnalogValue((_rawData[F0].ToUInt16(FPGA_REG_FPGA_BRAM_VOLT_LSB, false) >> 4), 0.000732421875, 2);
                tag.LowWarning = 0.9;
                tag.LowAlarm = 0.8;

                return tag;
            }
        }

        #endregion

        #region Console Card Serial Settings

        #region Serial Setting Get Functions

        public SerialProtocol SerCon1Protocol
        {
            get
            {
                // Selects channel 1's console or remote config byte from page F0 according to
                // IsConsole.
                byte recordAddress;
                if (IsConsole)
                {
                    recordAddress = FPGA_REG_CON_SER1_CONFIG;
                }
                else
                {
                    recordAddress = FPGA_REG_REM_SER1_CONFIG;
                }

                // Masking with 0x56 keeps bits 1, 2, 4 and 6, so the termination bit (0) and the
                // pinout bit (5) do not change the protocol. For example, 0x67 masks to 0x46,
                // which is RS485. Any pattern not listed, such as 0x00 or 0x42, falls back to
                // DISABL.
                switch (_rawData[F0][recordAddress] & 0x56)
                {
                    case 0x04:
                        return SerialProtocol.DISABL;
                    case 0x40:
                        return SerialProtocol.RS232;
                    case 0x44:
                        return SerialProtocol.RS422;
                    case 0x46:
                        return SerialProtocol.RS485;
                    case 0x54:
                        return SerialProtocol.TTL;
                    default:
                        return SerialProtocol.DISABL;
                }
            }
        }

        public string SerCon1Pinout
        {
            get
            {
                byte recordAddress;
                if (IsConsole)
                {
                    recordAddress = FPGA_REG_CON_SER1_CONFIG;
                }
                else
                {
                    recordAddress = FPGA_REG_REM_SER1_CONFIG;
                }

                // Bit 5 of the same config byte selects the pinout. For example, 0x20 gives
                // "Option B".
                var bit = _rawData[F0][recordAddress].BitIsSet(5);

                if (bit == false)
                {
                    return "Option A";
                }
                else
                {
                    return "Option B";
                }
            }
        }

        public string SerCon1TermStatus
        {
            get
            {
                byte recordAddress;
                if (IsConsole)
                {
                    recordAddress = FPGA_REG_CON_SER1_CONFIG;
                }
                else
                {
                    recordAddress = FPGA_REG_REM_SER1_CONFIG;
                }

                // Bit 0 of the config byte is the termination flag. For example, 0x41 gives
                // "Enabled" while the protocol still decodes as RS232.
                var bit = _rawData[F0][recordAddress].BitIsSet(0);

                if (bit == false)
                {
                    return "Disabled";
                }
                else
                {
                    return "Enabled";
                }
            }
        }

        public double SerCon1Timeout
        {
            get
            {
                byte timeoutCfgRegisterAddress;
                if (IsConsole)
                {
                    timeoutCfgRegisterAddress = FPGA_REG_CON_SER1_TIMEOUT_CFG;
                }
                else
                {
                    timeoutCfgRegisterAddress = FPGA_REG_REM_SER1_TIMEOUT_CFG;
                }

                // Bit 1 of the timeout config selects the programmable count and takes priority
                // over bit 0.
                if (_rawData[F0][timeoutCfgRegisterAddress].BitIsSet(1))
                {
                    byte timeoutRegisterAddress;
                    if (IsConsole)
                    {
                        timeoutRegisterAddress = FPGA_REG_CON_SER1_TIMEOUT_LSB;
                    }
                    else
                    {
                        timeoutRegisterAddress = FPGA_REG_REM_SER1_TIMEOUT_LSB;
                    }
                    
                    // Reads the 16-bit count at the LSB offset through the base helper. For
                    // example, a count of 30 gives 30 × 0.2667 = 8.001.
                    return GetUInt16(_rawData[F0], timeoutRegisterAddress) * FPGA_SERIAL_TIMEOUT_MINIMUM;
                }
                // With bit 1 clear, bit 0 chooses between the fixed values. For example, config
                // 0x01 gives 1000, and 0x00 gives 2.
                if (_rawData[F0][timeoutCfgRegisterAddress].BitIsSet(0))
                {
                    return LONG_TIMEOUT_485;
                }
                return SHORT_TIMEOUT_485;
            }
        }



        public SerialProtocol SerCon2Protocol
        {
            get
            {
                byte recordAddress;
                if (IsConsole)
                {
                    recordAddress = FPGA_REG_CON_SER2_CONFIG;
                }
                else
                {
                    recordAddress = FPGA_REG_REM_SER2_CONFIG;
                }

                // Channel 2 uses the same mask and mapping as channel 1, applied to register 0x18
                // (console) or 0x1C (remote).
                switch (_rawData[F0][recordAddress] & 0x56)
                {
                    case 0x04:
                        return SerialProtocol.DISABL;
                    case 0x40:
                        return SerialProtocol.RS232;
                    case 0x44:
                        return SerialProtocol.RS422;
                    case 0x46:
                        return SerialProtocol.RS485;
                    case 0x54:
                        return SerialProtocol.TTL;
                    default:
                        return SerialProtocol.DISABL;
                }
            }
        }

        public string SerCon2Pinout
        {
            get
            {
                byte recordAddress;
                if (IsConsole)
                {
                    recordAddress = FPGA_REG_CON_SER2_CONFIG;
                }
                else
                {
                    recordAddress = FPGA_REG_REM_SER2_CONFIG;
                }

                // Channel 2's pinout comes from bit 5 of its selected config byte.
                var bit = _rawData[F0][recordAddress].BitIsSet(5);

                if (bit == false)
                {
                    return "Option A";
                }
                else
                {
                    return "Option B";
                }
            }
        }

        public string SerCon2TermStatus
        {
            get
            {
                byte recordAddress;
                if (IsConsole)
                {
                    recordAddress = FPGA_REG_CON_SER2_CONFIG;
                }
                else
                {
                    recordAddress = FPGA_REG_REM_SER2_CONFIG;
                }

                // Channel 2's termination comes from bit 0 of its selected config byte.
                var bit = _rawData[F0][recordAddress].BitIsSet(0);

                if (bit == false)
                {
                    return "Disabled";
                }
                else
                {
                    return "Enabled";
                }
            }
        }

        public double SerCon2Timeout
        {
            get
            {
                byte timeoutCfgRegisterAddress;
                if (IsConsole)
                {
                    timeoutCfgRegisterAddress = FPGA_REG_CON_SER2_TIMEOUT_CFG;
                }
                else
                {
                    timeoutCfgRegisterAddress = FPGA_REG_REM_SER2_TIMEOUT_CFG;
                }

                // Channel 2 timeout: with bit 1 set it uses the count at 0x19 or 0x1D times
                // 0.2667, otherwise one of the two fixed values.
                if (_rawData[F0][timeoutCfgRegisterAddress].BitIsSet(1))
                {
                    byte timeoutRegisterAddress;
                    if (IsConsole)
                    {
                        timeoutRegisterAddress = FPGA_REG_CON_SER2_TIMEOUT_LSB;
                    }
                    else
                    {
                        timeoutRegisterAddress = FPGA_REG_REM_SER2_TIMEOUT_LSB;
                    }
                    
                    return GetUInt16(_rawData[F0], timeoutRegisterAddress) * FPGA_SERIAL_TIMEOUT_MINIMUM;
                }
                if (_rawData[F0][timeoutCfgRegisterAddress].BitIsSet(0))
                {
                    return LONG_TIMEOUT_485;
                }
                return SHORT_TIMEOUT_485;
            }
        }


        public SerialProtocol SerCon3Protocol
        {
            get
            {
                byte recordAddress;
                if (IsConsole)
                {
                    recordAddress = FPGA_REG_CON_SER3_CONFIG;
                }
                else
                {
                    recordAddress = FPGA_REG_REM_SER3_CONFIG;
                }

                // Channel 3 decodes its protocol from 0x20 (console) or 0x24 (remote) with the
                // same 0x56 mask.
                switch (_rawData[F0][recordAddress] & 0x56)
                {
                    case 0x04:
                        return SerialProtocol.DISABL;
                    case 0x40:
                        return SerialProtocol.RS232;
                    case 0x44:
                        return SerialProtocol.RS422;
                    case 0x46:
                        return SerialProtocol.RS485;
                    case 0x54:
                        return SerialProtocol.TTL;
                    default:
                        return SerialProtocol.DISABL;
                }
            }
        }

        public string SerCon3Pinout
        {
            get
            {
                byte recordAddress;
                if (IsConsole)
                {
                    recordAddress = FPGA_REG_CON_SER3_CONFIG;
                }
                else
                {
                    recordAddress = FPGA_REG_REM_SER3_CONFIG;
                }

                // Channel 3's pinout comes from bit 5 of its selected config byte.
                var bit = _rawData[F0][recordAddress].BitIsSet(5);

                if (bit == false)
                {
                    return "Option A";
                }
                else
                {
                    return "Option B";
                }
            }
        }

        public string SerCon3TermStatus
        {
            get
            {
                byte recordAddress;
                if (IsConsole)
                {
                    recordAddress = FPGA_REG_CON_SER3_CONFIG;
                }
                else
                {
                    recordAddress = FPGA_REG_REM_SER3_CONFIG;
                }

                // Channel 3's termination comes from bit 0 of its selected config byte.
                var bit = _rawData[F0][recordAddress].BitIsSet(0);

                if (bit == false)
                {
                    return "Disabled";
                }
                else
                {
                    return "Enabled";
                }
            }
        }

        public double SerCon3Timeout
        {
            get
            {
                byte timeoutCfgRegisterAddress;
                if (IsConsole)
                {
                    timeoutCfgRegisterAddress = FPGA_REG_CON_SER3_TIMEOUT_CFG;
                }
                else
                {
                    timeoutCfgRegisterAddress = FPGA_REG_REM_SER3_TIMEOUT_CFG;
                }

                // Channel 3 timeout: the config byte is at 0x23 or 0x27, and the count at 0x21 or
                // 0x25.
                if (_rawData[F0][timeoutCfgRegisterAddress].BitIsSet(1))
                {
                    byte timeoutRegisterAddress;
                    if (IsConsole)
                    {
                        timeoutRegisterAddress = FPGA_REG_CON_SER3_TIMEOUT_LSB;
                    }
                    else
                    {
                        timeoutRegisterAddress = FPGA_REG_REM_SER3_TIMEOUT_LSB;
                    }
                    
                    return GetUInt16(_rawData[F0], timeoutRegisterAddress) * FPGA_SERIAL_TIMEOUT_MINIMUM;
                }
                if (_rawData[F0][timeoutCfgRegisterAddress].BitIsSet(0))
                {
                    return LONG_TIMEOUT_485;
                }
                return SHORT_TIMEOUT_485;
            }
        }



        public SerialProtocol SerCon4Protocol
        {
            get
            {
                byte recordAddress;
                if (IsConsole)
                {
                    recordAddress = FPGA_REG_CON_SER4_CONFIG;
                }
                else
                {
                    recordAddress = FPGA_REG_REM_SER4_CONFIG;
                }

                // Channel 4 starts the second register block: 0x82 (console) or 0x86 (remote),
                // decoded with the same mask.
                switch (_rawData[F0][recordAddress] & 0x56)
                {
                    case 0x04:
                        return SerialProtocol.DISABL;
                    case 0x40:
                        return SerialProtocol.RS232;
                    case 0x44:
                        return SerialProtocol.RS422;
                    case 0x46:
                        return SerialProtocol.RS485;
                    case 0x54:
                        return SerialProtocol.TTL;
                    default:
                        return SerialProtocol.DISABL;
                }
            }
        }

        public string SerCon4Pinout
        {
            get
            {
                byte recordAddress;
                if (IsConsole)
                {
                    recordAddress = FPGA_REG_CON_SER4_CONFIG;
                }
                else
                {
                    recordAddress = FPGA_REG_REM_SER4_CONFIG;
                }

                // Channel 4's pinout comes from bit 5 of its selected config byte.
                var bit = _rawData[F0][recordAddress].BitIsSet(5);

                if (bit == false)
                {
                    return "Option A";
                }
                else
                {
                    return "Option B";
                }
            }
        }

        public string SerCon4TermStatus
        {
            get
            {
                byte recordAddress;
                if (IsConsole)
                {
                    recordAddress = FPGA_REG_CON_SER4_CONFIG;
                }
                else
                {
                    recordAddress = FPGA_REG_REM_SER4_CONFIG;
                }

                // Channel 4's termination comes from bit 0 of its selected config byte.
                var bit = _rawData[F0][recordAddress].BitIsSet(0);

                if (bit == false)
                {
                    return "Disabled";
                }
                else
                {
                    return "Enabled";
                }
            }
        }

        public double SerCon4Timeout
        {
            get
            {
                byte timeoutCfgRegisterAddress;
                if (IsConsole)
                {
                    timeoutCfgRegisterAddress = FPGA_REG_CON_SER4_TIMEOUT_CFG;
                }
                else
                {
                    timeoutCfgRegisterAddress = FPGA_REG_REM_SER4_TIMEOUT_CFG;
                }

                // Channel 4 timeout: the config byte is at 0x85 or 0x89, and the count at 0x83 or
                // 0x87.
                if (_rawData[F0][timeoutCfgRegisterAddress].BitIsSet(1))
                {
                    byte timeoutRegisterAddress;
                    if (IsConsole)
                    {
                        timeoutRegisterAddress = FPGA_REG_CON_SER4_TIMEOUT_LSB;
                    }
                    else
                    {
                        timeoutRegisterAddress = FPGA_REG_REM_SER4_TIMEOUT_LSB;
                    }
                    
                    return GetUInt16(_rawData[F0], timeoutRegisterAddress) * FPGA_SERIAL_TIMEOUT_MINIMUM;
                }
                if (_rawData[F0][timeoutCfgRegisterAddress].BitIsSet(0))
                {
                    return LONG_TIMEOUT_485;
                }
                return SHORT_TIMEOUT_485;
            }
        }



        public SerialProtocol SerCon5Protocol
        {
            get
            {
                byte recordAddress;
                if (IsConsole)
                {
                    recordAddress = FPGA_REG_CON_SER5_CONFIG;
                }
                else
                {
                    recordAddress = FPGA_REG_REM_SER5_CONFIG;
                }

                // Channel 5 decodes its protocol from 0x8A (console) or 0x8E (remote).
                switch (_rawData[F0][recordAddress] & 0x56)
                {
                    case 0x04:
                        return SerialProtocol.DISABL;
                    case 0x40:
                        return SerialProtocol.RS232;
                    case 0x44:
                        return SerialProtocol.RS422;
                    case 0x46:
                        return SerialProtocol.RS485;
                    case 0x54:
                        return SerialProtocol.TTL;
                    default:
                        return SerialProtocol.DISABL;
                }
            }
        }

        public string SerCon5Pinout
        {
            get
            {
                byte recordAddress;
                if (IsConsole)
                {
                    recordAddress = FPGA_REG_CON_SER5_CONFIG;
                }
                else
                {
                    recordAddress = FPGA_REG_REM_SER5_CONFIG;
                }

                // Channel 5's pinout comes from bit 5 of its selected config byte.
                var bit = _rawData[F0][recordAddress].BitIsSet(5);

                if (bit == false)
                {
                    return "Option A";
                }
                else
                {
                    return "Option B";
                }
            }
        }

        public string SerCon5TermStatus
        {
            get
            {
                byte recordAddress;
                if (IsConsole)
                {
                    recordAddress = FPGA_REG_CON_SER5_CONFIG;
                }
                else
                {
                    recordAddress = FPGA_REG_REM_SER5_CONFIG;
                }

                // Channel 5's termination comes from bit 0 of its selected config byte.
                var bit = _rawData[F0][recordAddress].BitIsSet(0);

                if (bit == false)
                {
                    return "Disabled";
                }
                else
                {
                    return "Enabled";
                }
            }
        }

        public double SerCon5Timeout
        {
            get
            {
                byte timeoutCfgRegisterAddress;
                if (IsConsole)
                {
                    timeoutCfgRegisterAddress = FPGA_REG_CON_SER5_TIMEOUT_CFG;
                }
                else
                {
                    timeoutCfgRegisterAddress = FPGA_REG_REM_SER5_TIMEOUT_CFG;
                }

                // Channel 5 timeout: the config byte is at 0x8D or 0x91, and the count at 0x8B or
                // 0x8F.
                if (_rawData[F0][timeoutCfgRegisterAddress].BitIsSet(1))
                {
                    byte timeoutRegisterAddress;
                    if (IsConsole)
                    {
                        timeoutRegisterAddress = FPGA_REG_CON_SER5_TIMEOUT_LSB;
                    }
                    else
                    {
                        timeoutRegisterAddress = FPGA_REG_REM_SER5_TIMEOUT_LSB;
                    }
                    
                    return GetUInt16(_rawData[F0], timeoutRegisterAddress) * FPGA_SERIAL_TIMEOUT_MINIMUM;
                }
                if (_rawData[F0][timeoutCfgRegisterAddress].BitIsSet(0))
                {
                    return LONG_TIMEOUT_485;
                }
                return SHORT_TIMEOUT_485;
            }
        }



        public SerialProtocol SerCon6Protocol
        {
            get
            {
                byte recordAddress;
                if (IsConsole)
                {
                    recordAddress = FPGA_REG_CON_SER6_CONFIG;
                }
                else
                {
                    recordAddress = FPGA_REG_REM_SER6_CONFIG;
                }

                // Channel 6 decodes its protocol from 0x92 (console) or 0x96 (remote).
                switch (_rawData[F0][recordAddress] & 0x56)
                {
                    case 0x04:
                        return SerialProtocol.DISABL;
                    case 0x40:
                        return SerialProtocol.RS232;
                    case 0x44:
                        return SerialProtocol.RS422;
                    case 0x46:
                        return SerialProtocol.RS485;
                    case 0x54:
                        return SerialProtocol.TTL;
                    default:
                        return SerialProtocol.DISABL;
                }
            }
        }

        public string SerCon6Pinout
        {
            get
            {
                byte recordAddress;
                if (IsConsole)
                {
                    recordAddress = FPGA_REG_CON_SER6_CONFIG;
                }
                else
                {
                    recordAddress = FPGA_REG_REM_SER6_CONFIG;
                }

                // Channel 6's pinout comes from bit 5 of its selected config byte.
                var bit = _rawData[F0][recordAddress].BitIsSet(5);

                if (bit == false)
                {
                    return "Option A";
                }
                else
                {
                    return "Option B";
                }
            }
        }

        public string SerCon6TermStatus
        {
            get
            {
                byte recordAddress;
                if (IsConsole)
                {
                    recordAddress = FPGA_REG_CON_SER6_CONFIG;
                }
                else
                {
                    recordAddress = FPGA_REG_REM_SER6_CONFIG;
                }

                // Channel 6's termination comes from bit 0 of its selected config byte.
                var bit = _rawData[F0][recordAddress].BitIsSet(0);

                if (bit == false)
                {
                    return "Disabled";
                }
                else
                {
                    return "Enabled";
                }
            }
        }

        public double SerCon6Timeout
        {
            get
            {
                byte timeoutCfgRegisterAddress;
                if (IsConsole)
                {
                    timeoutCfgRegisterAddress = FPGA_REG_CON_SER6_TIMEOUT_CFG;
                }
                else
                {
                    timeoutCfgRegisterAddress = FPGA_REG_REM_SER6_TIMEOUT_CFG;
                }

                // Channel 6 timeout: the config byte is at 0x95 or 0x99, and the count at 0x93 or
                // 0x97.
                if (_rawData[F0][timeoutCfgRegisterAddress].BitIsSet(1))
                {
                    byte timeoutRegisterAddress;
                    if (IsConsole)
                    {
                        timeoutRegisterAddress = FPGA_REG_CON_SER6_TIMEOUT_LSB;
                    }
                    else
                    {
                        timeoutRegisterAddress = FPGA_REG_REM_SER6_TIMEOUT_LSB;
                    }
                    
                    return GetUInt16(_rawData[F0], timeoutRegisterAddress) * FPGA_SERIAL_TIMEOUT_MINIMUM;
                }
                if (_rawData[F0][timeoutCfgRegisterAddress].BitIsSet(0))
                {
                    return LONG_TIMEOUT_485;
                }
                return SHORT_TIMEOUT_485;
            }
        }

        #endregion

        #endregion

        #region uC A/D Readings

        /// <summary>
        /// The voltage reading from the 1.0VDC rail on the diagnostics card.
        /// </summary>
        [Category("A/D Values")]
        [Description("The voltage reading from the 1.0VDC rail on the diagnostics card (V).")]
        [DisplayName("Voltage 1.0V Rail (V)")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public AnalogTag Voltage1
        {
            get
            {
                AnalogTag tag = new AnalogTag("1.0V Rail", "V");
                tag.HighAlarm = 1.2;
                tag.HighWarning = 1.1;
				// Uses the full 16-bit count with no shift. For example, 310 counts ×
				// 0.0032258064516129 gives 1.0.
				tag.Measured = ScaleAnalogValue((_rawData[F0].ToUInt16(FPGA_REG_UC_1V0_RAIL_LSB, false)), 0.00322580645161290, 2);
                tag.LowWarning = 0.9;
                tag.LowAlarm = 0.8;

                return tag;
            }
        }

        /// <summary>
        /// The voltage reading from the 1.8VDC rail on the diagnostics card. [167,168]
        /// </summary>
        [Category("A/D Values")]
        [Description("The voltage reading from the 1.8VDC rail on the diagnostics card (V).")]
        [DisplayName("Voltage 1.8V Rail (V)")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public AnalogTag Voltage18
        {
            get
            {
                AnalogTag tag = new AnalogTag("1.8V Rail", "V");
                tag.HighAlarm = 2.16;
                tag.HighWarning = 1.98;
				// Same scale as the 1.0V rail. For example, 558 counts gives 1.8.
				tag.Measured = ScaleAnalogValue((_rawData[F0].ToUInt16(FPGA_REG_UC_1V8_RAIL_LSB, false)), 0.00322580645161290, 2);
                tag.LowWarning = 1.62;
                tag.LowAlarm = 1.44;

                return tag;
            }
        }

        /// <summary>
        /// The voltage reading from the 3.3VDC rail on the diagnostics card. [165,166]
        /// </summary>
        [Category("A/D Values")]
        [Description("The voltage reading from the 3.3VDC rail on the diagnostics card (V).")]
        [DisplayName("Voltage 3.3V Rail (V)")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public AnalogTag Voltage33
        {
            get
            {
                AnalogTag tag = new AnalogTag("3.3V Rail", "V");
                tag.HighAlarm = 3.96;
                tag.HighWarning = 3.63;
				// Uses a larger scale than the other rails. For example, 270 counts ×
				// 0.012196984157281925 ≈ 3.293, which rounds to 3.29.
				tag.Measured = ScaleAnalogValue((_rawData[F0].ToUInt16(FPGA_REG_UC_3V3_RAIL_LSB, false)), 0.012196984157281925, 2);
                tag.LowWarning = 2.97;
                tag.LowAlarm = 2.64;

                return tag;
            }
        }

		/// <summary>
		/// The voltage reading from the uC (3.3VDC). [177,178]
		/// </summary>
		[Category("A/D Values")]
		[Description("The voltage reading from the uC (3.3VDC).")]
		[DisplayName("Voltage 3.3V Rail (V)")]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public AnalogTag Voltage33V2
		{
			get
			{
				AnalogTag tag = new AnalogTag("3.3V Rail", "V");
				tag.HighAlarm = 3.96;
				tag.HighWarning = 3.63;
				// Reads page F1, not F0, so this value changes only when RefreshUnlock succeeds.
				// For example, 1023 counts at the 1.0V-rail scale gives 3.3.
				tag.Measured = ScaleAnalogValue((_rawData[F1].ToUInt16(FPGA_REG_UC_V_REFH_LSB, false)), 0.00322580645161290, 2);
				tag.LowWarning = 2.97;
				tag.LowAlarm = 2.64;

				return tag;
			}
		}

        /// <summary>
        /// The voltage reading from the Vin VDC rail on the diagnostics card. [169,170]
        /// </summary>
        [Category("A/D Values")]
        [Description("The voltage reading from the Vin VDC rail on the diagnostics card (V).")]
        [DisplayName("Voltage Vin Rail (V)")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public AnalogTag VoltageVin
        {
            get
            {
                AnalogTag tag = new AnalogTag("Vin Rail", "V");
                tag.HighAlarm = 13;
                tag.HighWarning = 12.7;
				// For example, 791 counts × 0.015173237753882914 ≈ 12.002, which gives 12.0, just
				// under the 12.7 high warning.
				tag.Measured = ScaleAnalogValue((_rawData[F0].ToUInt16(FPGA_REG_UC_VIN_RAIL_LSB, false)), 0.015173237753882914, 2);
                tag.LowWarning = 4.5;
                tag.LowAlarm = 4.3;

                return tag;
            }
        }

        public string MicroFWRev
        {
            // The microcontroller firmware byte, formatted as two hex digits like the FPGA
            // identity bytes.
            get { return (_rawData[F0][FPGA_REG_UC_MICRO_FW_REV].ToString("X2")); }
        }

        public ResetCause CauseOfLastMicroReset
        {
            get
            {
                byte srs0 = _rawData[F0][FPGA_REG_UC_CAUSE_OF_LAST_RESET_SRS0];
                byte srs1 = _rawData[F0][FPGA_REG_UC_CAUSE_OF_LAST_RESET_SRS1];

                // SRS0 is tried as is, and SRS1 is shifted left by 8 so its bits occupy the next
                // byte of ResetCause values. For example, SRS0 0x00 and SRS1 0x04 are tested as
                // 0x00 and then 0x0400.
                int srs0Value = srs0;
                int srs1Value = srs1 << 8;

                // A defined SRS0 value wins even if SRS1 also holds a defined cause. If neither
                // value is defined, the result is Unknown.
                if (Enum.IsDefined(typeof(ResetCause), srs0Value))
                {
                    return (ResetCause)srs0Value;
                }
                else if (Enum.IsDefined(typeof(ResetCause), srs1Value))
                {
                    return (ResetCause)srs1Value;
                }
                else
                {
                    return ResetCause.Unknown;
                }
            }
        }

        #endregion

		#region Card Info

		[Category("Card Info"), DisplayName("Serial Number")]
		public string SerialNumber
		{
			get
			{
				// Decodes 16 bytes from offset 0x30 as ASCII. Padding bytes such as nulls remain
				// in the returned string.
				return
					Encoding.ASCII.GetString(_rawData[F0], FPGA_REG_BOARD_INFO_SNO,
					                         FullPageSize/16);
			}
			// The setter discards any assigned value, so the property always reflects page F0. The
			// other card-info fields follow the same rule.
			set { }
		}

		[Category("Card Info"), DisplayName("Date Code")]
		public string DateCode
		{
			get
			{
				// The date code takes the 16 bytes that follow the serial number, from offset
				// 0x40.
				return
					Encoding.ASCII.GetString(_rawData[F0],
					                         FPGA_REG_BOARD_INFO_DATE_CODE, FullPageSize/16);
			}
			set { }
		}

		[Category("Card Info"), DisplayName("Assembly Number")]
		public string AssemblyNumber
		{
			get
			{
				// The assembly number takes the 16 bytes at 0x50.
				return
					Encoding.ASCII.GetString(_rawData[F0],
					                         FPGA_REG_BOARD_INFO_ASYNO, FullPageSize/16);
			}
			set { }
		}

		[Category("Card Info"), DisplayName("PCB Number")]
		public string PcbNumber
		{
			get
			{
				// The PCB number takes the last field, the 16 bytes at 0x60 to 0x6F.
				return
					Encoding.ASCII.GetString(_rawData[F0],
					                         FPGA_REG_BOARD_INFO_PCBNO, FullPageSize/16);
			}
			set { }
		}

		#endregion

		private CardMode _configCardMode;
		/// <summary>
		/// Target mode for ApplyConfigurationSettings. It is not read from the card until
		/// RestoreConfigSettingsToCurrent copies the live mode into it.
		/// </summary>
		public CardMode ConfigCardMode
		{
			get { return _configCardMode; }
			set
			{
				_configCardMode = value;
				OnPropertyChanged("ConfigCardMode");
			}
		}

		private DXFarCardMode _configFarCardMode;

		public DXFarCardMode ConfigFarCardMode
		{
			get { return _configFarCardMode; }
			set
			{
				_configFarCardMode = value;
				OnPropertyChanged("ConfigFarCardMode");
			}
		}
		public bool RefreshFPGA0(bool isFarCard)
		{
            // The address is computed from the argument rather than from the IsFarCard property,
            // so the caller decides which side is read.
            int i2C = isFarCard ? (int)Slot + 32 : (int)Slot;
			
			bool result = true;

			byte[] serialNumber = new byte[BYTES_TO_READ];
			// Reads 255 bytes from register 0 into a buffer that the out parameter replaces. The
			// result is AND-ed into an initial true, so it equals the read's own result.
			result &= MyCommController.I2CRead(i2C, 0, BYTES_TO_READ, out serialNumber);

			if (result)
			{
				// Stores the page through the base indexer only on success, so a failed read
				// leaves the previous F0 contents in place.
				this[F0] = serialNumber;
			}

			return result;
		}

		public bool RefreshUnlock(bool isFarCard)
		{
            // F1 is always read from the slot's own address, whatever isFarCard holds.
            int i2C = (int)Slot;

			bool result = true;

			byte[] cardInfo = new byte[FullPageSize];
			// Reads a full 256-byte page. F1 is needed for the lock state and for Voltage33V2.
			result &= MyCommController.I2CRead(i2C, 0, FullPageSize, out cardInfo);

			if (result)
			{
				this[F1] = cardInfo;
			}

			return result;
		}

		public void RestoreConfigSettingsToCurrent()
		{
			// Resets the editable mode from the cached F0 page, so it reflects the card only as of
			// the last RefreshFPGA0.
			ConfigCardMode = IsConsole ? CardMode.Console : CardMode.Remote;
		}

		private double ScaleAnalogValue(double adCounts, double scaleFactor, int numDecimals)
		{
			// Multiplies counts by the scale, then rounds to numDecimals with midpoints going to
			// the even value. For example, 1366 × 0.000732421875 with 2 decimals gives 1.0.
			double outPutVal = adCounts * (scaleFactor);
			return (Math.Round((outPutVal), numDecimals));
		}

		private bool ApplyConfigurationSettings()
		{
			// Blocks the calling thread for at least 3 s per attempt and at most about 10 s in
			// total before the final pass. The wait cursor covers that span, and FreeCursor always
			// runs before returning.
			SetCursorToWait();

            // Writes go to the slot address, but the read-back uses the far address when this
            // object models the far card.
            int i2C = (int)Slot;
            int commI2C = IsFarCard ? (int)Slot + 32 : (int)Slot;
            int fpgaActiveMode = 192;
			bool success = true;
			byte remoteByte = 1;
            byte[] rawData = new byte[100];
			// Only a near card writes the chosen mode. A far card keeps remoteByte at 1 and
			// therefore requests console mode.
			if (!IsFarCard) remoteByte = (byte) (ConfigCardMode == CardMode.Console ? 0x01 : 0xFE);//CONSOLE=1,REMOTE=254


			// Payload for the block write: a zero byte followed by the mode byte.
			byte[] cardConfigToSet = new byte[]
			                   {
			                   	0x0000, remoteByte,
			                   };

			// The deadline is checked only at the top of the loop, so a pass that starts just
			// before 10 s finishes after it.
			var timeout = DateTime.Now.AddSeconds(10);

			var goodDesiredConfig = false;
            // Retries until the read-back matches or time runs out. Success is overwritten on each
            // pass, so the return value reflects only the last attempt. If the block write fails,
            // the next attempt starts at once with no delay.
            while (DateTime.Now < timeout && goodDesiredConfig == false)
            {
                //set register
                success = MyCommController.I2CBlockWrite(i2C, 0x02, fpgaActiveMode, cardConfigToSet);
                if (success)
                {
                    // Waits 3 s after the block write before writing 0x01 to register 192.
                    MyCommController.Delay(3 * 1000);

                    // Writes 0x01 to register 192 after the block write and the delay. The
                    // read-back below happens only if this write succeeds.
                    success &= MyCommController.I2CWrite(i2C, 0x01, fpgaActiveMode, 0x01);
                    if (success)
                    {
                        // The read's return value is not checked. Only a null buffer skips the
                        // comparison.
                        MyCommController.I2CRead(commI2C, 0, 100, out rawData);
                        if (rawData != null)
                        {
                            // Compares the whole byte at register 0x09 with the requested value.
                            // For example, asking for remote (0xFE) on a card that still reads
                            // 0x01 keeps the loop running.
                            goodDesiredConfig = remoteByte == rawData[FPGA_REG_CONSOLE_REMOTE] ? true : false;
                        }
                    }
                }
            }

		    FreeCursor();

			// True only when the last write pass succeeded and the card reported the requested
			// mode.
			return success && goodDesiredConfig;
		}

        private bool ApplyDXPanelConfigurationSettings()
        {
            // Runs only on FPGA revision 162 or later. Otherwise the loop is skipped and the
            // method returns false after the final 5 s delay.
            SetCursorToWait();

			int i2C = (int)Slot;
			int commI2C = IsFarCard ? (int)Slot + 32 : (int)Slot;
			int writeMode = 0xC6;
			int regToWrite = 0xF8;
			bool success = true;
			bool correctConfig = false;
            byte[] rawData = new byte[200];
			// Register 0xC6 receives the sequence 0x00, 64, 0x00, each followed by 3 s. The panel
			// value itself goes to register 0xF8.
			byte startLedPanelMode = 64;
			byte lockDXLEDOutputPanelMode = 0x00;
			byte ClearTheCFG = 0x00;

			if (IsDXLEDPanelModeAllowed)
			{
				if (DXLEDPanelConfig == DXLEDPanelModeStatus.Default)
				{
					lockDXLEDOutputPanelMode = 0x00;
				}
				else
				{
					lockDXLEDOutputPanelMode = 0x01;

				}
			

				// Each full pass takes at least 9 s, so about three passes can start within the 20
				// s limit, and the last one may run past it.
				var timeout = DateTime.Now.AddSeconds(20);



				while (DateTime.Now < timeout && correctConfig == false)
				{
					// The panel value is written before the trigger sequence. A failed write here
					// still runs the 3 s delay, then skips the rest of the pass.
					success = MyCommController.I2CWrite(i2C, 0x01, regToWrite, lockDXLEDOutputPanelMode);
					success &= MyCommController.I2CWrite(i2C, 0x01, writeMode, ClearTheCFG);

					//Delay 3 seconds
					MyCommController.Delay(3 * 1000);

					//set register
					if (success)
					{
						// Writes 64 to register 0xC6, between the 0x00 writes before and after it,
						// and waits 3 s before clearing the register again.
						success &= MyCommController.I2CWrite(i2C, 0x01, writeMode, startLedPanelMode);

						//Delay 3 seconds
						MyCommController.Delay(3 * 1000);


						if (success)
						{
							success &= MyCommController.I2CWrite(i2C, 0x01, writeMode, ClearTheCFG);

							//Delay 3 seconds
							MyCommController.Delay(3 * 1000);


							if (success)
							{
								// The read-back uses the comm address, which is the far address
								// for a far card. Its return value is not checked.
								MyCommController.I2CRead(commI2C, 0, 200, out rawData);
								if (rawData != null)
								{
                                    // Checks that the whole byte at 0xB8 equals 0x00 or 0x01. A
                                    // card that sets other bits there never matches, even though
                                    // IsDXLEDOutputPanelMode looks only at bit 0.
                                    correctConfig = rawData[0xB8] == lockDXLEDOutputPanelMode ? true : false; //B8 is address 184
								}
							}
						}
					}
				}
			}
			// Waits 5 s unconditionally, whether or not the panel mode was allowed or written.
			MyCommController.Delay(5 * 1000);

		    FreeCursor();

		    return success && correctConfig;
        }

        private bool LockDXConfig()
        {
            SetCursorToWait();

            bool success = true;
            byte LockByte = 0x00;

            // Parses the two-digit revision string as hex, so "A3" gives 163. Both branches write
            // 0x00, because DX_Lock is 0x00.
            if (Convert.ToInt16(FPGARevision, 16) >= 163)
            {
                LockByte = DX_Lock;
            }
            // Writes register 0xC5 at the slot address, the same address RefreshUnlock reads F1
            // from. The new state appears in IsDXLocked only after that page is refreshed.
            success &= MyCommController.I2CWrite((int)Slot, 0x01, FPGA_REG_UNLOCK_BYTE, LockByte);

            // Holds the wait cursor for 1.5 s after the write. The method returns only the write's
            // result and does not read the register back.
            MyCommController.Delay(1500);

             FreeCursor();

            return success;
        }
 
        private bool UnlockDXConfig()
        {
            SetCursorToWait();

            bool success = true;
            byte UnlockByte = 0x00;

            // Revisions of 163 or later write 0xAB. Older ones write 0x00, which IsDXUnlocked does
            // not treat as unlocked.
            if (Convert.ToInt16(FPGARevision, 16) >= 163)
            {
                UnlockByte = DX_Unlock;
            }
            // Same register and address as the lock write. IsDXUnlocked shows the change only
            // after RefreshUnlock reloads page F1.
            success &= MyCommController.I2CWrite((int)Slot, 0x01, FPGA_REG_UNLOCK_BYTE, UnlockByte);

            MyCommController.Delay(1500);

            FreeCursor();

            return success;
        }

        private void SetCursorToWait()
        {
            // Invokes synchronously on the application dispatcher, so it can be called from any
            // thread. Mouse.OverrideCursor applies across the whole application until cleared.
            Application.Current.Dispatcher.Invoke(new Action(() => Mouse.OverrideCursor = Cursors.Wait));
        }

        private void FreeCursor()
        {
            // Setting the override to null restores normal cursor handling. Every method that sets
            // the wait cursor calls this before returning.
            Application.Current.Dispatcher.Invoke(new Action(() => Mouse.OverrideCursor = null));          
        }

        #region Commands

        private RelayCommand _setConfigurationCommand;
        /// <summary>
        /// Each command is created on first access and then reused. The bool returned by the apply,
        /// lock and unlock methods is discarded, so callers see no failure result.
        /// </summary>
        public RelayCommand SetConfigurationCommand
        {
            get
            {
                if (_setConfigurationCommand == null)
                {
                    _setConfigurationCommand = new RelayCommand(() => ApplyConfigurationSettings());
                }
                return _setConfigurationCommand;
            }
        }

        private RelayCommand _restoreCurrentSettingsCommand;
        public RelayCommand RestoreCurrentSettingsCommand
        {
            get
            {
                if (_restoreCurrentSettingsCommand == null)
                {
                    // Runs no I2C traffic. It only copies the cached console flag into
                    // ConfigCardMode.
                    _restoreCurrentSettingsCommand = new RelayCommand(() => RestoreConfigSettingsToCurrent());
                }
                return _restoreCurrentSettingsCommand;
            }
        }

        private RelayCommand _setDXPanelConfigurationCommand;
        public RelayCommand SetDXPanelConfigurationCommand
        {
            get
            {
                if (_setDXPanelConfigurationCommand == null)
                {
                    // Executing this command blocks for at least 14 s when panel mode is allowed
                    // (one 9 s pass plus the final 5 s), and for 5 s when it is not.
                    _setDXPanelConfigurationCommand = new RelayCommand(() => ApplyDXPanelConfigurationSettings());
                }
                return _setDXPanelConfigurationCommand;
            }
        }

        private RelayCommand _setDXLockCommand;
        public RelayCommand SetDXLockCommand
        {
            get
            {
                if (_setDXLockCommand == null)
                {
                    // Locking and unlocking each block for about 1.5 s and do not refresh page F1
                    // afterwards.
                    _setDXLockCommand = new RelayCommand(() => LockDXConfig());
                }
                return _setDXLockCommand;
            }
        }

        private RelayCommand _setDXUnlockCommand;  
        public RelayCommand SetDXUnlockCommand
        {
            get
            {
                if (_setDXUnlockCommand == null)
                {
                    _setDXUnlockCommand = new RelayCommand(() => UnlockDXConfig());
                }
                return _setDXUnlockCommand;
            }
        }

        #endregion
    }
}
