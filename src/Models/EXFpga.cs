using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using MvvmFoundation.Wpf;
using Model914.Diagnostics.Models;
using Model914.Diagnostics.Utilities;

namespace Model914.Diagnostics.Models
{
    /// <summary>
    /// Class for the EX FPGA Register Map. All A to D conversion equations come from AD 70.502 dated January 9, 2012.
    /// </summary>
    public class EXFpga : FormattedData
    {
        #region Register Bit Definitions

        /// <summary>
        /// Register addresses and bit values
        /// </summary>
        public const int FullPageSize = 256;
        /// <summary>
        /// Every property reads from two cached 256-byte pages keyed by these names. RefreshFPGA0
        /// fills F0 from the card (0x20 + slot when far), and RefreshFPGA1 fills F1 from Slot + 1.
        /// Nothing is read from the bus on get, so values stay as of the last successful refresh.
        /// </summary>
        private const string F0 = "F0";
        private const string F1 = "F1";
        //Expansion Lock Control Levels
        private const byte EX_Lock = 0x00;
        /// <summary>
        /// IsEXLocked and IsEXUnlocked compare byte 0x06 of page F1 with these values, and the lock
        /// methods write them to EX_EEPROM_LOCK_REG on card Slot + 1. Any other value makes both
        /// properties false.
        /// </summary>
        private const byte EX_Unlock = 0xAB;

        // A/D Values
        private const double ADCWarningLevel = 0.1;

        private const double ADCAlarmLevel = 0.2;

        private const double FPGA_SERIAL_TIMEOUT_MINIMUM = 0.2692;
        private const double SHORT_TIMEOUT_485 = 2;
        private const double LONG_TIMEOUT_485 = 1000;

        // Family ID

        public const byte FPGA_REG_FAM_ID = 0;

        // PCB ID

        public const byte FPGA_REG_PCB_ID = 1;

        // FPGA Revision

        public const byte FPGA_REG_FPGA_REV = 2;

        /* LED Header Register Bits */

        public const byte FPGA_REG_LED_HEADER_STATUS = 3;

        /* PCBA Revision and APR_H Configuration Version Bits — R Hex 05 */

        public const byte FPGA_REG_PCBA_REV_AND_CFG_VER = 5;

        /* Video/Expansion Link Status Bits */
        public const byte FPGA_REG_VID_EXP_LINK_STATUS = 6;

        // Control Register 1

        public const byte FPGA_REG_CONFIG_SETTINGS_1 = 0x09;

        // Control Register 2

        public const byte FPGA_REG_CONFIG_SETTINGS_2 = 0x0a;

        // Control Register 3

        public const byte FPGA_REG_CONFIG_SETTINGS_3 = 0x0b;

        // Expansion Link Loss Count 0-4 dec

        public const byte FPGA_REG_EXP_LINK_LOSS_COUNTER = 20;

        // Expansion Link Loss Count 0-31 dec
        public const byte FPGA_REG_EXP_LINK_2_LOSS_FIRST_3 = 0xbd;

        /// <summary>
        /// The link 2 loss counter is split. Its top byte lives at 0x82 while the lower three bytes
        /// are at 0xbd–0xbf, so ExpLink2LossCount gathers them into a separate array. FIRST_3 and
        /// 7TO0 name the same address.
        /// </summary>
        public const byte FPGA_REG_EXP_LINK_2_LOSS_MSB = 0x82;

        public const byte FPGA_REG_EXP_LINK_2_LOSS_7TO0 = 0xbd; //0-8dec

        public const byte FPGA_REG_EXP_LINK_2_LOSS_15TO8 = 0xbe; //8-16dec

        public const byte FPGA_REG_EXP_LINK_2_LOSS_23TO16 = 0xbf; //16-24dec

        public const byte FPGA_REG_EXP_LINK_2_LOSS_31TO24 = 0x82; //24-32dec

        // Expansion Fill Level Registers

        public const byte FPGA_REG_RX_FILL_COUNT_DIAG = 0x1E; //0-16dec

        /// <summary>
        /// Fill and EOP counters are 16-bit and sit two addresses apart. The demux discard counters
        /// are 32-bit and sit four apart.
        /// </summary>
        public const byte FPGA_REG_RX_FILL_COUNT_CU1 = 0x20; //0-16dec

        public const byte FPGA_REG_RX_FILL_COUNT_CU2 = 0x22; //0-16dec

        public const byte FPGA_REG_TX_FILL_COUNT_DIAG = 0x18; //0-16dec

        public const byte FPGA_REG_TX_FILL_COUNT_CU1 = 0x24; //0-16dec

        public const byte FPGA_REG_TX_FILL_COUNT_CU2 = 0x26; //0-16dec

        public const byte FPGA_REG_RX_EOP_COUNT_DIAG = 0x28; //0-16dec

        public const byte FPGA_REG_RX_EOP_COUNT_CU1 = 0x2A; //0-16dec

        public const byte FPGA_REG_RX_EOP_COUNT_CU2 = 0x2C; //0-16dec

        public const byte FPGA_REG_DMUX_DISCARD_COUNT_DIAG = 0x3A; //0-32dec

        public const byte FPGA_REG_DMUX_DISCARD_COUNT_CU1 = 0x3E; //0-32dec

        public const byte FPGA_REG_DMUX_DISCARD_COUNT_CU2 = 0x42; //0-32dec

        // Device DNA LSB
        public const byte FPGA_REG_FPGA_DEV_DNA_LSB = 0x72;

        /* A/D Conversions */

        public const byte FPGA_REG_FPGA_JUNC_TEMP_LSB = 0x7A;

        public const byte FPGA_REG_FPGA_JUNC_TEMP_MSB = 0x7B;

        public const byte FPGA_REG_FPGA_CORE_VOLT_LSB = 0x7C;

        public const byte FPGA_REG_FPGA_CORE_VOLT_MSB = 0x7D;

        public const byte FPGA_REG_FPGA_AUX_VOLT_LSB = 0x7E;

        public const byte FPGA_REG_FPGA_AUX_VOLT_MSB = 0x7F;

        public const byte FPGA_REG_FPGA_BRAM_VOLT_LSB = 0x80;

        public const byte FPGA_REG_FPGA_BRAM_VOLT_MSB = 0x81;

        // Exp Driver Output Power

        public const byte FPGA_REG_EXP_DRIVER_POWER = 0x83;

        /* ARM CPU Code Hex A0 - D0 */

        // Firmware Revision

        private const byte FPGA_REG_UC_MICRO_FW_REV = 0xA0;

        // Register Unimplmented/Unused

        private const byte FPGA_REG_UC_CAUSE_OF_LAST_RESET_SRS0 = 0xA1;

        // Register Unimplmented/Unused

        private const byte FPGA_REG_UC_CAUSE_OF_LAST_RESET_SRS1 = 0xA2;

        // 1.0v Rail

        private const byte FPGA_REG_UC_1V0_RAIL_LSB = 0xA3;

        private const byte FPGA_REG_UC_1V0_RAIL_MSB = 0xA4;

        // 1.2v Rail

        private const byte FPGA_REG_UC_1V2_RAIL_LSB = 0xA5;

        private const byte FPGA_REG_UC_1V2_RAIL_MSB = 0xA6;

        // 1.8 v Rail

        private const byte FPGA_REG_UC_2V5_RAIL_LSB = 0xA7;

        private const byte FPGA_REG_UC_2V5_RAIL_MSB = 0xA8;

        // VIN Rail

        private const byte FPGA_REG_UC_VIN_RAIL_LSB = 0xA9;

        private const byte FPGA_REG_UC_VIN_RAIL_MSB = 0xAA;

        // DC-DC Temp

        private const byte FPGA_REG_UC_DCDC_TEMP_LSB = 0xAB;

        private const byte FPGA_REG_UC_DCDC_TEMP_MSB = 0xAC;

        // MicroProc Temp Bits: Removed

        private const byte FPGA_REG_UC_MICRO_TEMP_LSB = 0xAD;

        private const byte FPGA_REG_UC_MICRO_TEMP_MSB = 0xAE;

        // 1V0 Band Gap Register  AF - B0 remove

        // Register Unimplmented/Unused

        private const byte FPGA_REG_UC_BANDGAP_V_LSB = 0xAF;

        private const byte FPGA_REG_UC_BANDGAP_V_MSB = 0xB0;

        // Vrefh Rail

        private const byte FPGA_REG_UC_V_REFH_LSB = 0xB1;

        private const byte FPGA_REG_UC_V_REFH_MSB = 0xB2;

        // Vrefl Rail

        private const byte FPGA_REG_UC_V_REFL_LSB = 0xB3;

        private const byte FPGA_REG_UC_V_REFL_MSB = 0xB4;


        /* MUX Discard Counter Diag R 00B3 RO  0-32 dec 4 bytes */

        public const byte FPGA_REG_MUX_DISCARD_COUNT_DIAG = 0xB3;

        /* MUX Discard Counter CU1 R 00B5 RO  0-32 dec 4 bytes */

        public const byte FPGA_REG_MUX_DISCARD_COUNT_CU1 = 0xB5;

        /* MUX Discard Counter CU2 R 00B9 RO  0-32 dec 4 bytes */

        public const byte FPGA_REG_MUX_DISCARD_COUNT_CU2 = 0xB9;

        /* Board Information R C0 - F0 */

        /* SNO R C0 - CF */

        public const byte FPGA_REG_BOARD_INFO_SNO = 0xC0;

        /* Date Code R D0 - DF XXYYZZ (YY standarized to CY, ex. 14 for CY 14) */

        public const byte FPGA_REG_BOARD_INFO_DATE_CODE = 0xD0;

        /* ASYNO R E0 - EF */

        public const byte FPGA_REG_BOARD_INFO_ASYNO = 0xE0;

        /* PCBNO R F0 - FF XXXXXX (82XXXX) */

        public const byte FPGA_REG_BOARD_INFO_PCBNO = 0xF0;

        /*** Phy Configuration Registers ***/

        public const byte FPGA_REG_PHY1_CONFIG_1 = 0x84;

        public const byte FPGA_REG_PHY1_CONFIG_2 = 0x85;

        public const byte FPGA_REG_PHY1_CONFIG_3 = 0x86;

        public const byte FPGA_REG_PHY2_CONFIG_1 = 0x87;

        public const byte FPGA_REG_PHY2_CONFIG_2 = 0x88;

        public const byte FPGA_REG_PHY2_CONFIG_3 = 0x89;

        // 88E1512 External Phy Register Content
        /* PHY 1 Registers */

        public const byte FPGA_REG_PHY1_REG_0_LSB = 0x62;
        public const byte FPGA_REG_PHY1_REG_1_LSB = 0x64;
        public const byte FPGA_REG_PHY1_REG_4_LSB = 0x66;
        public const byte FPGA_REG_PHY1_REG_9_LSB = 0x68;
        public const byte FPGA_REG_PHY1_REG_10_LSB = 0x6A;

        public const byte FPGA_REG_PHY1_REG_0_MSB = 0x63;
        public const byte FPGA_REG_PHY1_REG_1_MSB = 0x65;
        public const byte FPGA_REG_PHY1_REG_4_MSB = 0x67;
        public const byte FPGA_REG_PHY1_REG_9_MSB = 0x69;
        public const byte FPGA_REG_PHY1_REG_10_MSB = 0x6B;

        /* PHY 2 Registers */

        public const byte FPGA_REG_PHY2_REG_0_LSB = 0x90;
        public const byte FPGA_REG_PHY2_REG_1_LSB = 0x92;
        public const byte FPGA_REG_PHY2_REG_4_LSB = 0x94;
        public const byte FPGA_REG_PHY2_REG_9_LSB = 0x96;
        public const byte FPGA_REG_PHY2_REG_10_LSB = 0x98;

        public const byte FPGA_REG_PHY2_REG_0_MSB = 0x91;
        public const byte FPGA_REG_PHY2_REG_1_MSB = 0x93;
        public const byte FPGA_REG_PHY2_REG_4_MSB = 0x95;
        public const byte FPGA_REG_PHY2_REG_9_MSB = 0x97;
        public const byte FPGA_REG_PHY2_REG_10_MSB = 0x99;

        // DP83867 External Phy Register Content

        public const byte FPGA_REG_DP83867_PHY1_REG_16_LSB = 0x6C;
        public const byte FPGA_REG_DP83867_PHY1_REG_16_MSB = 0x6D;
        public const byte FPGA_REG_DP83867_PHY1_REG_17_LSB = 0x6E;
        public const byte FPGA_REG_DP83867_PHY1_REG_17_MSB = 0x6F;

        public const byte FPGA_REG_DP83867_PHY2_REG_16_LSB = 0x9A;
        public const byte FPGA_REG_DP83867_PHY2_REG_16_MSB = 0x9B;
        public const byte FPGA_REG_DP83867_PHY2_REG_17_MSB = 0x9D;
        public const byte FPGA_REG_DP83867_PHY2_REG_17_LSB = 0x9C;

        public const byte FPGA_REG_LAN8810_PHY1_REG_31_LSB = 0x70;
        public const byte FPGA_REG_LAN8810_PHY1_REG_31_MSB = 0x71;

        public const byte FPGA_REG_LAN8810_PHY2_REG_31_LSB = 0x9E;
        public const byte FPGA_REG_LAN8810_PHY2_REG_31_MSB = 0x9F;

        /* When writing to controls, PHY config locations differ from reading registers, resulting in needing the below values used instead. */

        private const int CONSOLE_CU1_SETTINGS = 0x10;
        /// <summary>
        /// These are write addresses on card Slot + 1, and the card reports the same settings at
        /// other offsets in the read page. CU1 shows at 132–133 (0x84–0x85) and CU2 at 135–136
        /// (0x87–0x88). The trigger register (0x0E console, 0x0F remote) takes 1 for CU1 and 2 for
        /// CU2.
        /// </summary>
        private const int CONSOLE_CU2_SETTINGS = 0x13;
        private const int REMOTE_CU1_SETTINGS = 0x20;
        private const int REMOTE_CU2_SETTINGS = 0x23;
        private const int CONSOLE_WRT_TRIG = 0x0E;
        private const int REMOTE_WRT_TRIG = 0x0F;
        //Ethernet Ex Lock
        private const byte EX_EEPROM_LOCK_REG = 0x06;

        #endregion Register Bit Definitions

        #region Public Properties

        /// <summary>
        /// Gets the display name.
        /// </summary>
        public string DisplayName
        {
            get
            {
                return "Exp " + ExpChannel + "- EX";
            }
        }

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

        private EXCuPort _cuPort1;
        private EXCuPort _cuPort2;

        /// <summary>
        /// Gets or sets the Ex CU port 1
        /// </summary>
        public EXCuPort CuPort1
        {
            get
            {
                return _cuPort1;
            }

            set
            {
                _cuPort1 = value;
                OnMyPropertyChanged("CuPort1");
            }
        }

        /// <summary>
        /// Gets or sets the Ex CU port 2
        /// </summary>
        public EXCuPort CuPort2
        {
            get
            {
                return _cuPort2;
            }

            set
            {
                _cuPort2 = value;
                OnMyPropertyChanged("CuPort2");
            }
        }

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

	    private Slots _slot;
        public Slots Slot
        {
            get { return _slot; }
            set { _slot = value; OnPropertyChanged("Slot"); }
        }

	    private EthLockStatus _configEXLock;

	    /// <summary>
        /// Ethernet EX CU configuration lock setting.
        /// </summary>
        public EthLockStatus ConfigEXLock
        {
            get
            {
                return _configEXLock;
            }

            set
            {
                _configEXLock = value;
                OnPropertyChanged("ConfigEXLock");
            }
        }

	    private string _exLockStatusMessage = "";
        public string EXLockStatusMessage
        {
            get { return _exLockStatusMessage; }
            set { _exLockStatusMessage = value; OnPropertyChanged("EXLockStatusMessage"); }
        }

	    private string _exUnlockStatusMessage = "";
        public string EXUnlockStatusMessage
        {
            get { return _exUnlockStatusMessage; }
            set { _exUnlockStatusMessage = value; OnPropertyChanged("EXUnlockStatusMessage"); }
        }

        public bool IsEXLocked
        {
            get
            {
                // Reads page F1, so the result is current only after RefreshFPGA1; byte 0x06 there
                // is EX_EEPROM_LOCK_REG.
                return this._rawData[F1][0X06] == EX_Lock;
            }
        }
        public bool IsEXUnlocked
        {
            get
            {
                return this._rawData[F1][0X06] == EX_Unlock;
            }
        }

        public bool IsEXLockNotUsed
        {
            get
            {
                // FPGARevision is the F0 revision byte as two hex digits, parsed back here. "B1"
                // is 0xB1, below 0xB2, so the lock does not apply and ShowExConfigOptions is true
                // whatever F1 holds.
                return (Convert.ToUInt16(FPGARevision, 16) < 0xB2);
            }
        }
        public bool ShowExConfigOptions
        {
            get
            {
                return IsEXUnlocked || IsEXLockNotUsed;
            }
        }

        public bool IsEXRemSpeedSyncAllowed
        {
            get
            {
                // Revisions from 0xB0 up, e.g. "B0", allow remote speed sync.
                return (Convert.ToUInt16(FPGARevision, 16) >= 0xB0);
            }
        }

        #region Family ID

        /// <summary>
        /// Gets the family ID.
        /// </summary>
        public string FamilyID
        {
            get
            {
                return _rawData[F0][FPGA_REG_FAM_ID].ToString("X2");
            }
        }

        #endregion Family ID

        #region PCB ID

        /// <summary>
        /// Gets the PCB ID.
        /// </summary>
        public string PCBID
        {
            get
            {
                return _rawData[F0][FPGA_REG_PCB_ID].ToString("X2");
            }
        }

        #endregion PCB ID

        #region FPGA Revision

        /// <summary>
        /// Gets the FPGA revision.
        /// </summary>
        public string FPGARevision
        {
            get
            {
                return _rawData[F0][FPGA_REG_FPGA_REV].ToString("X2");
            }
        }

        #endregion FPGA Revision

        #region PCBA Revision

        /// <summary>
        /// Gets the HW revision from the diagnostic card.
        /// </summary>
        public ExPcbaRevision HWRevision
        {
            get
            {
                // Upper nibble of byte 0x05 (FPGA_REG_PCBA_REV_AND_CFG_VER), so 0x52 gives 5. A
                // nibble with no ExPcbaRevision member maps to Unknown, which every Rev5 check
                // treats like an older board.
                int bits = (_rawData[F0][0x05] & 0xF0) >> 4;
            
                if (Enum.IsDefined(typeof(ExPcbaRevision), bits))
                    return (ExPcbaRevision)bits;
                else
                    return ExPcbaRevision.Unknown;
            }
        }

        #endregion PCBA Revision

        #region FPGA Chip Version

        /// <summary>
        /// Gets the FPGA chip version.
        /// </summary>
        public ExFpgaChip ChipVersion
        {
            get
            {
                // Lower nibble of the same byte, so 0x52 gives 2.
                int bits = _rawData[F0][0x05] & 0x0F;
            
                if (Enum.IsDefined(typeof(ExFpgaChip), bits))
                    return (ExFpgaChip)bits;
                else
                    return ExFpgaChip.Unknown;
            }
        }

        #endregion FPGA Chip Version

        #region LED Header Pins

        /// <summary>
        /// Gets the state of LED Header pin 2.
        /// </summary>
        public bool LED_Header_pin2_state
        {
            get
            {
                // Pins map to register bits out of order: pins 2–5 are bits 4–7, and pins 6–9 are
                // bits 1, 0, 3, 2. ExpLink2Valid and Exp2Fault read bits 6 and 7 of this same
                // register.
                return this._rawData[F0][FPGA_REG_LED_HEADER_STATUS].BitIsSet(4);
            }
        }

        /// <summary>
        /// Gets the state of LED Header pin 3.
        /// </summary>
        public bool LED_Header_pin3_state
        {
            get
            {
                return this._rawData[F0][FPGA_REG_LED_HEADER_STATUS].BitIsSet(5);
            }
        }

        /// <summary>
        /// Gets the state of LED Header pin 4.
        /// </summary>
        public bool LED_Header_pin4_state
        {
            get
            {
                return this._rawData[F0][FPGA_REG_LED_HEADER_STATUS].BitIsSet(6);
            }
        }

        /// <summary>
        /// Gets the state of LED Header pin 5.
        /// </summary>
        public bool LED_Header_pin5_state
        {
            get
            {
                return this._rawData[F0][FPGA_REG_LED_HEADER_STATUS].BitIsSet(7);
            }
        }

        /// <summary>
        /// Gets the state of LED Header pin 6.
        /// </summary>
        public bool LED_Header_pin6_state
        {
            get
            {
                return this._rawData[F0][FPGA_REG_LED_HEADER_STATUS].BitIsSet(1);
            }
        }

        /// <summary>
        /// Gets the state of LED Header pin 7.
        /// </summary>
        public bool LED_Header_pin7_state
        {
            get
            {
                return this._rawData[F0][FPGA_REG_LED_HEADER_STATUS].BitIsSet(0);
            }
        }

        /// <summary>
        /// Gets the state of LED Header pin 8.
        /// </summary>
        public bool LED_Header_pin8_state
        {
            get
            {
                return this._rawData[F0][FPGA_REG_LED_HEADER_STATUS].BitIsSet(3);
            }
        }

        /// <summary>
        /// Gets the state of LED Header pin 9.
        /// </summary>
        public bool LED_Header_pin9_state
        {
            get
            {
                return this._rawData[F0][FPGA_REG_LED_HEADER_STATUS].BitIsSet(2);
            }
        }

        #endregion LED Header Pins

        #region LED and Fault Status

        #region LED PHY1 Status

        /// <summary>
        /// Gets the PHY 1 LED status.
        /// </summary>
        public bool PHY1Led
        {
            get
            {
                // These status bits are active-low, so a clear bit reads as true; PHY2Led,
                // ExpLinkValid, ExpFault and IsConsole follow the same rule.
                return !this._rawData[F0][FPGA_REG_VID_EXP_LINK_STATUS].BitIsSet(0);
            }
        }

        #endregion LED PHY1 Status

        #region LED PHY2 Status

        /// <summary>
        /// Gets the PHY 2 LED status.
        /// </summary>
        public bool PHY2Led
        {
            get
            {
                return !this._rawData[F0][FPGA_REG_VID_EXP_LINK_STATUS].BitIsSet(1);
            }
        }

        #endregion LED PHY2 Status

        #region Expansion LED Status

        /// <summary>
        /// Gets the Expansion LED status.
        /// </summary>
        public bool ExpLinkValid
        {
            get
            {
                return !this._rawData[F0][FPGA_REG_VID_EXP_LINK_STATUS].BitIsSet(2);
            }
        }
        /// <summary>
        /// Gets the Expansion Link 2 LED status.
        /// </summary>
        public bool ExpLink2Valid
        {
            get
            {
                return !this._rawData[F0][FPGA_REG_LED_HEADER_STATUS].BitIsSet(6);
            }
        }
        #endregion Expansion LED Status

        #region Expansion LED Fault Status

        /// <summary>
        /// Gets the Expansion Fault status.
        /// </summary>
        public bool ExpFault
        {
            get
            {
                return !this._rawData[F0][FPGA_REG_VID_EXP_LINK_STATUS].BitIsSet(3);
            }
        }
        /// <summary>
        /// Gets the Expansion Fault 2 status.
        /// </summary>
        public bool Exp2Fault
        {
            get
            {
                return !this._rawData[F0][FPGA_REG_LED_HEADER_STATUS].BitIsSet(7);
            }
        }
        #endregion Expansion LED Fault Status

        #region Expansion Console Status

        /// <summary>
        /// Gets console status.
        /// </summary>
        public bool IsConsole
        {
            get
            {
                // A clear bit 4 means console. This value sets ConfigCardMode on restore and picks
                // the trigger and EEPROM addresses in ApplyEthForceCfg. It also gates the
                // speed-sync branches of Get_PHY_Force.
                return !this._rawData[F0][FPGA_REG_VID_EXP_LINK_STATUS].BitIsSet(4);
            }
        }

        public bool IsDualExpansion
        {
            get
            {
                // This is the same bit 4 of byte 0x09 that ApplyConfigurationSettings sets in
                // temp0 for Dual mode.
                return this._rawData[F0][FPGA_REG_CONFIG_SETTINGS_1].BitIsSet(4);
            }
        }

        #endregion Expansion Console Status

        /// <summary>
        /// Gets bits 5 and 6 from the Exp status registers.
        /// </summary>
        public Int16 ExpChannel
        {
            get
            {
                // Bits 5–6 give a value of 0–3. For example, 0x40 gives 2, which DisplayName shows
                // as "Exp 2- EX".
                return (Int16)((_rawData[F0][FPGA_REG_VID_EXP_LINK_STATUS] & 0x60) >> 5);
            }
        }

        #endregion LED and Fault Status

        #region Packet Counters 
        #region CU1 Packet Counters

        /// <summary>
        /// Gets the Expansion Link Loss Count.
        /// </summary>
        public UInt32 ExpLinkLossCount
        {
            get
            {
                return GetUInt32(_rawData[F0], FPGA_REG_EXP_LINK_LOSS_COUNTER);
            }
        }

        /// <summary>
        /// Gets the Expansion Link 2 Loss Count.
        /// </summary>
        public UInt32 ExpLink2LossCount
        {
            get
            {
                // Low byte first and the byte at 0x82 last, so GetUInt32 sees the same order as
                // for a contiguous counter.
                byte[] tempArray = { 
					               _rawData[F0][FPGA_REG_EXP_LINK_2_LOSS_FIRST_3], 
					               _rawData[F0][FPGA_REG_EXP_LINK_2_LOSS_15TO8], 
					               _rawData[F0][FPGA_REG_EXP_LINK_2_LOSS_23TO16], 
					               _rawData[F0][FPGA_REG_EXP_LINK_2_LOSS_MSB]
				               };

                return GetUInt32(tempArray, 0);
            }
        }

        /// <summary>
        /// Gets the RX Pkt Counter.
        /// </summary>
        public UInt16 RxEOPCountDiag
        {
            get
            {
                return GetUInt16(_rawData[F0], FPGA_REG_RX_EOP_COUNT_DIAG);
            }
        }

		/// <summary>
		/// Gets the RX CU1 packet count.
		/// </summary>
		public UInt16 RxEOPCountCU1
		{
			get
			{
				return GetUInt16(_rawData[F0], FPGA_REG_RX_EOP_COUNT_CU1);
			}
		}

		/// <summary>
		/// Gets the RX CU2 packet count.
		/// </summary>
		public UInt16 RxEOPCountCU2
		{
			get
			{
				return GetUInt16(_rawData[F0], FPGA_REG_RX_EOP_COUNT_CU2);
			}
		}

		/// <summary>
		/// Gets the diagnostic demux discards.
		/// </summary>
		public UInt32 DemuxDiscardCountDiag
		{
			get
			{
				return GetUInt32(_rawData[F0], FPGA_REG_DMUX_DISCARD_COUNT_DIAG);
			}
		}

		/// <summary>
		/// Gets the CU1 demux discards.
		/// </summary>
		public UInt32 DemuxDiscardCountCU1
		{
			get
			{
				return GetUInt32(_rawData[F0], FPGA_REG_DMUX_DISCARD_COUNT_CU1);
			}
		}

		/// <summary>
		/// Gets the CU2 demux discards.
		/// </summary>
		public UInt32 DemuxDiscardCountCU2
		{
			get
			{
				return GetUInt32(_rawData[F0], FPGA_REG_DMUX_DISCARD_COUNT_CU2);
			}
		}

		/// <summary>
		/// Gets the diag mux discards.
		/// </summary>
		public UInt32 MuxDiscardCountDiag
		{
			get
			{
				return GetUInt32(_rawData[F0], FPGA_REG_MUX_DISCARD_COUNT_DIAG);
			}
		}

		/// <summary>
		/// Gets the CU1 mux discards.
		/// </summary>
		public UInt32 MuxDiscardCountCU1
		{
			get
			{
				return GetUInt32(_rawData[F0], FPGA_REG_MUX_DISCARD_COUNT_CU1);
			}
		}

		/// <summary>
		/// Gets the CU2 mux discards.
		/// </summary>
		public UInt32 MuxDiscardCountCU2
		{
			get
			{
				return GetUInt32(_rawData[F0], FPGA_REG_MUX_DISCARD_COUNT_CU2);
			}
		}

		/// <summary>
		/// Gets the diag Tx fill level.
		/// </summary>
		public UInt16 TxFillLevelDiag
		{
			get
			{
				return GetUInt16(_rawData[F0], FPGA_REG_TX_FILL_COUNT_DIAG);
			}
		}

		/// <summary>
		/// Gets the CU1 Tx fill level.
		/// </summary>
		public UInt16 TxFillLevelCU1
		{
			get
			{
				return GetUInt16(_rawData[F0], FPGA_REG_TX_FILL_COUNT_CU1);
			}
		}

		/// <summary>
		/// Gets the CU2 Tx fill level.
		/// </summary>
		public UInt16 TxFillLevelCU2
		{
			get
			{
				return GetUInt16(_rawData[F0], FPGA_REG_TX_FILL_COUNT_CU2);
			}
		}


		/// <summary>
		/// Gets the diagnostic Rx fill level.
		/// </summary>
		public UInt16 RxFillLevelDiag
		{
			get
			{
				return GetUInt16(_rawData[F0], FPGA_REG_RX_FILL_COUNT_DIAG);
			}
		}

        /// <summary>
        /// Gets the CU1 Rx fill level.
        /// </summary>
        public UInt16 RxFillLevelCU1
        {
            get
            {
                return GetUInt16(_rawData[F0], FPGA_REG_RX_FILL_COUNT_CU1);
            }
        }

		/// <summary>
		/// Gets the CU2 Rx fill level.
		/// </summary>
		public UInt16 RxFillLevelCU2
		{
			get
			{
				return GetUInt16(_rawData[F0], FPGA_REG_RX_FILL_COUNT_CU2);
			}
		}
		#endregion CU1 packet counters
		#endregion Packet Counters
		#region CU1 configuration

		#region Link Bits and Pin State

		/// <summary>
		/// Gets the Link up. Rev 5 registers are different.
		/// </summary>
		public bool LinkUpCU1
		{
			get
			{
				// Rev5 boards take link status from bit 2 of PHY register 1. All other revisions,
				// including Unknown, use bit 2 of the high byte of DP83867 register 17.
				if (HWRevision == ExPcbaRevision.Rev5)
					return _rawData[F0][FPGA_REG_PHY1_REG_1_LSB].BitIsSet(2);
				else
					return _rawData[F0][FPGA_REG_DP83867_PHY1_REG_17_MSB].BitIsSet(2);
			}
		}

		/// <summary>
		/// Gets 100 Full capable 
		/// </summary>
		public bool Is100BTFullCapableCU1
		{
			get
			{
				return this._rawData[F0][FPGA_REG_PHY1_REG_4_MSB].BitIsSet(0);
			}
		}

		/// <summary>
		/// Gets 100 Half capable 
		/// </summary>
		public bool Is100BTHalfCapableCU1
		{
			get
			{
				return this._rawData[F0][FPGA_REG_PHY1_REG_4_LSB].BitIsSet(7);
			}
		}

		/// <summary>
		/// Gets 10 Full capable 
		/// </summary>
		public bool Is10BTFullCapableCU1
		{
			get
			{
				return this._rawData[F0][FPGA_REG_PHY1_REG_4_LSB].BitIsSet(6);
			}
		}

		/// <summary>
		/// Gets 10 Half capable 
		/// </summary>
		public bool Is10BTHalfCapableCU1
		{
			get
			{
				return this._rawData[F0][FPGA_REG_PHY1_REG_4_LSB].BitIsSet(5);
			}

		}

		/// <summary>
		/// Gets 1000 Full capable 
		/// </summary>
		public bool Is1000BTFullCapableCU1
		{
			get
			{
				return this._rawData[F0][FPGA_REG_PHY1_REG_9_MSB].BitIsSet(1);
			}
		}

		/// <summary>
		/// Gets 1000 Half capable 
		/// </summary>
		public bool Is1000BTHalfCapableCU1
		{
			get
			{
				return this._rawData[F0][FPGA_REG_PHY1_REG_9_MSB].BitIsSet(0);
			}
		}

		/// <summary>
		/// Gets 10 Capable 
		/// </summary>
		public bool Is10BTCapableCU1
		{
			get
			{
				return (Is10BTFullCapableCU1 || Is10BTHalfCapableCU1);
			}
		}

		/// <summary>
		/// Gets 100 Capable 
		/// </summary>
		public bool Is100BTCapableCU1
		{
			get
			{
				return (Is100BTFullCapableCU1 || Is100BTHalfCapableCU1);
			}
		}

		/// <summary>
		/// Gets 1000 Capable 
		/// </summary>
		public bool Is1000BTCapableCU1
		{
			get
			{
				return (Is1000BTFullCapableCU1 || Is1000BTHalfCapableCU1);
			}
		}

		/// <summary>
		/// Gets Master Prefered 
		/// </summary>
		public bool IsMasterPreferedCU1
		{
			get
			{
				return this._rawData[F0][FPGA_REG_PHY1_REG_9_MSB].BitIsSet(3);
			}
		}

		/// <summary>
		/// Gets Multiple Site Manual 
		/// </summary>
		public bool IsMSManualCU1
		{
			get
			{
				return this._rawData[F0][FPGA_REG_PHY1_REG_9_MSB].BitIsSet(4);
			}
		}

		/// <summary>
		/// Gets Ethernet link speed CU1. Rev 5 registers are different.
		/// </summary>
		public LinkSpeed EthernetLinkSpeedCU1
		{
			get
			{
				if (HWRevision == ExPcbaRevision.Rev5)
				{
					if (LinkUpCU1)
					{
						// Rev5 speed comes from bits 3:2 of the LAN8810 register 31 copy: 11 is
						// 1000, 10 is 100, and 01 or 00 is 10. A down link returns Unknown before
						// any bits are read.
						if (_rawData[F0][FPGA_REG_LAN8810_PHY1_REG_31_LSB].BitIsSet(3) && _rawData[F0][FPGA_REG_LAN8810_PHY1_REG_31_LSB].BitIsSet(2))
							return LinkSpeed.Link1000BT;
						else if (_rawData[F0][FPGA_REG_LAN8810_PHY1_REG_31_LSB].BitIsSet(3) && (!_rawData[F0][FPGA_REG_LAN8810_PHY1_REG_31_LSB].BitIsSet(2)))
							return LinkSpeed.Link100BT;
						else
							return LinkSpeed.Link10BT;
					}

					return LinkSpeed.Unknown;
				}

				if (LinkUpCU1)
				{
					// Bit 7 wins over bit 6, and neither set reads as 10BT.
					if (_rawData[F0][FPGA_REG_DP83867_PHY1_REG_17_MSB].BitIsSet(7))
						return LinkSpeed.Link1000BT;
					else if (_rawData[F0][FPGA_REG_DP83867_PHY1_REG_17_MSB].BitIsSet(6))
						return LinkSpeed.Link100BT;
					else
						return LinkSpeed.Link10BT;
				}

				return LinkSpeed.Unknown;
			}
		}

		/// <summary>
		/// Gets Ethernet link duplex CU1. Rev 5 registers are different.
		/// </summary>
		public LinkDuplex EthernetDuplexCU1
		{
			get
			{
				if (HWRevision == ExPcbaRevision.Rev5)
				{
					if (LinkUpCU1)
					{
						if (_rawData[F0][FPGA_REG_LAN8810_PHY1_REG_31_LSB].BitIsSet(4))
							return LinkDuplex.Full;
						else
							return LinkDuplex.Half;
						
					}

					return LinkDuplex.Unknown;
				}

				if (LinkUpCU1)
				{
					if (_rawData[F0][FPGA_REG_DP83867_PHY1_REG_17_MSB].BitIsSet(5))
						return LinkDuplex.Full;
					else
						return LinkDuplex.Half;

                }

				return LinkDuplex.Unknown;
			}
		}

		/// <summary>
		/// Gets Master\Slave CU1
		/// </summary>
		public string IsMasterCU1
		{
			get
			{
				if (LinkUpCU1)
				{
					// A down link reports "Unknown" whatever bit 6 holds.
					if (this._rawData[F0][FPGA_REG_PHY1_REG_10_MSB].BitIsSet(6))
						return "Master";
					else
						return "Slave";
				}
				else
					return "Unknown";
			}
		}

		/// <summary>
		/// Gets link fault pass-Thru CU1
		/// </summary>
		public bool IsLinkFaultPassThroughEnCU1
		{
			get
			{
				return this._rawData[F0][FPGA_REG_PHY1_CONFIG_2].BitIsSet(0);
			}
		}

		/// <summary>
		/// Gets speed Sync CU1
		/// </summary>
		public bool IsSpeedSyncEnabledCU1
		{
			get
			{
				// Both bits 6 and 7 must be set. The non-short-circuit & evaluates both reads,
				// which costs only a lookup.
				return (this._rawData[F0][FPGA_REG_PHY1_CONFIG_2].BitIsSet(6) &
										this._rawData[F0][FPGA_REG_PHY1_CONFIG_2].BitIsSet(7));
			}
		}

		/// <summary>
		/// Gets console speed Sync CU1
		/// </summary>
		public bool ConSpeedSyncEnabledCU1
		{
			get
			{
				return IsSpeedSyncEnabledCU1 && IsConsole;
			}
		}

		/// <summary>
		/// Gets auto negotiate CU1
		/// </summary>
		public bool IsAutoNegotiateEnabledCu1
		{
			get
			{
				return this._rawData[F0][FPGA_REG_PHY1_REG_0_MSB].BitIsSet(4);
			}
		}

		/// <summary>
		/// Gets auto negotiate CU2
		/// </summary>
		public bool IsAutoNegotiateEnabledCu2
		{
			get
			{
				return this._rawData[F0][FPGA_REG_PHY2_REG_0_MSB].BitIsSet(4);
			}
		}

		/// <summary>
		/// Gets auto negotiate status CU1
		/// </summary>
		public EthernetForceSetting AutoNegotiateStatusCu1
		{
			get
			{
				if (this._rawData[F0][FPGA_REG_PHY1_REG_0_MSB].BitIsSet(4))
					return EthernetForceSetting.AutoNegEnabled;
				else
					return EthernetForceSetting.AutoNegDisabled;
			}
		}

		/// <summary>
		/// Gets auto negotiate status CU2
		/// </summary>
		public EthernetForceSetting AutoNegotiateStatusCu2
		{
			get
			{
				if (this._rawData[F0][FPGA_REG_PHY2_REG_0_MSB].BitIsSet(4))
					return EthernetForceSetting.AutoNegEnabled;
				else
					return EthernetForceSetting.AutoNegDisabled;
			}
		}

		/// <summary>
		/// Gets fixed speed CU1. The Rev 5 hardware uses different registers.
		/// </summary>
		public LinkSpeed ForcedSpeedCu1
		{
			get
			{
				int tempSpeed = 0;

				if (HWRevision == ExPcbaRevision.Rev5)
				{
					// Bits 3:2 are encoded as 0–3: bit 3 set gives 0, otherwise 2, and bit 2 clear
					// adds 1. So 11 → 0 (1000), 10 → 1 (100), 01 → 2 (10), 00 → 3 (Unknown).
					// Unlike EthernetLinkSpeedCU1, this does not check the link.
					tempSpeed = _rawData[F0][FPGA_REG_LAN8810_PHY1_REG_31_LSB].BitIsSet(3) ? 0 : 2;
					tempSpeed = _rawData[F0][FPGA_REG_LAN8810_PHY1_REG_31_LSB].BitIsSet(2) ? tempSpeed : tempSpeed | 1;

					switch (tempSpeed)
					{
						case 0:
							return LinkSpeed.Link1000BT;
						case 1:
							return LinkSpeed.Link100BT;
						case 2:
							return LinkSpeed.Link10BT;
						default:
							return LinkSpeed.Unknown;
					}
				}

				//Rev < 5
				tempSpeed = _rawData[F0][FPGA_REG_DP83867_PHY1_REG_17_MSB].BitIsSet(7) ? 2 : 0;
				// Bit 7 gives 2 and bit 6 adds 1; both set gives 3, and so Unknown.
				tempSpeed = _rawData[F0][FPGA_REG_DP83867_PHY1_REG_17_MSB].BitIsSet(6) ? tempSpeed | 1 : tempSpeed;

				switch (tempSpeed)
				{
					case 0:
						return LinkSpeed.Link10BT;
					case 1:
						return LinkSpeed.Link100BT;
					case 2:
						return LinkSpeed.Link1000BT;
					default:
						return LinkSpeed.Unknown;
				}
            }
		}

		/// <summary>
		/// Gets fixed speed CU2. The Rev 5 hardware uses different registers.
		/// </summary>
		public LinkSpeed ForcedSpeedCu2
		{
			get
			{
				int tempSpeed = 0;

				if (HWRevision == ExPcbaRevision.Rev5)
				{
					// Same bit mapping as ForcedSpeedCu1, read from the PHY 2 copy.
					tempSpeed = _rawData[F0][FPGA_REG_LAN8810_PHY2_REG_31_LSB].BitIsSet(3) ? 0 : 2;
					tempSpeed = _rawData[F0][FPGA_REG_LAN8810_PHY2_REG_31_LSB].BitIsSet(2) ? tempSpeed : tempSpeed | 1;

					switch (tempSpeed)
					{
						case 0:
							return LinkSpeed.Link1000BT;
						case 1:
							return LinkSpeed.Link100BT;
						case 2:
							return LinkSpeed.Link10BT;
						default:
							return LinkSpeed.Unknown;
					}
				}

				//Rev < 5
				else
				{
					tempSpeed = _rawData[F0][FPGA_REG_DP83867_PHY2_REG_17_MSB].BitIsSet(7) ? 2 : 0;
					tempSpeed = _rawData[F0][FPGA_REG_DP83867_PHY2_REG_17_MSB].BitIsSet(6) ? tempSpeed | 1 : tempSpeed;

					switch (tempSpeed)
					{
						case 0:
							return LinkSpeed.Link10BT;
						case 1:
							return LinkSpeed.Link100BT;
						case 2:
							return LinkSpeed.Link1000BT;
						default:
							return LinkSpeed.Unknown;
					}
				}
			}
		}

		/// <summary>
		/// Gets fixed duplex CU1. The Rev 5 hardware uses different registers.
		/// </summary>
		public LinkDuplex ForcedDuplexCu1
		{
			get
			{
				if (HWRevision == ExPcbaRevision.Rev5)
				{
					// Reads the duplex bit whether or not the link is up, unlike
					// EthernetDuplexCU1.
					if (_rawData[F0][FPGA_REG_LAN8810_PHY1_REG_31_LSB].BitIsSet(4))
						return LinkDuplex.Full;
					else
						return LinkDuplex.Half;
				}
				else
				{
					if (_rawData[F0][FPGA_REG_DP83867_PHY1_REG_17_MSB].BitIsSet(5))
						return LinkDuplex.Full;
					else
						return LinkDuplex.Half;
				}
			}
		}

		/// <summary>
		/// Gets fixed duplex CU2. The Rev 5 hardware uses different registers.
		/// </summary>
		public LinkDuplex ForcedDuplexCu2
		{
			get
			{
				if (HWRevision == ExPcbaRevision.Rev5)
				{
					if (_rawData[F0][FPGA_REG_LAN8810_PHY2_REG_31_LSB].BitIsSet(4))
						return LinkDuplex.Full;
					else
						return LinkDuplex.Half;
				}
				else
				{
					if (_rawData[F0][FPGA_REG_DP83867_PHY2_REG_17_MSB].BitIsSet(5))
						return LinkDuplex.Full;
					else
						return LinkDuplex.Half;
				}
			}
		}

		/// <summary>
		/// Gets the Ethernet packets dropped CU1 packet count.
		/// </summary>
		public UInt32 PacketDroppedCU1
		{
			// Reads the same counter as MuxDiscardCountCU1.
			get
			{
				return GetUInt32(_rawData[F0], FPGA_REG_MUX_DISCARD_COUNT_CU1);
			}
		}

		#endregion Link Bits and Pin State
		#endregion CU1 configuration
		#region CU2 configuration

		#region Link Bits and Pin State

		/// <summary>
		/// Gets the Link up. Rev 5 registers are different.
		/// </summary>
		public bool LinkUpCU2
		{
			get
			{
				if (HWRevision == ExPcbaRevision.Rev5)
					return _rawData[F0][FPGA_REG_PHY2_REG_1_LSB].BitIsSet(2);
				else
					return _rawData[F0][FPGA_REG_DP83867_PHY2_REG_17_MSB].BitIsSet(2);
			}
		}

		/// <summary>
		/// Gets 100 Full capable 
		/// </summary>
		public bool Is100BTFullCapableCU2
		{
			get
			{
				return this._rawData[F0][FPGA_REG_PHY2_REG_4_MSB].BitIsSet(0);
			}
		}

		/// <summary>
		/// Gets 100 Half capable 
		/// </summary>
		public bool Is100BTHalfCapableCU2
		{
			get
			{
				return this._rawData[F0][FPGA_REG_PHY2_REG_4_LSB].BitIsSet(7);
			}
		}

		/// <summary>
		/// Gets 10 Full capable 
		/// </summary>
		public bool Is10BTFullCapableCU2
		{
			get
			{
				return this._rawData[F0][FPGA_REG_PHY2_REG_4_LSB].BitIsSet(6);
			}
		}

		/// <summary>
		/// Gets 10 Half capable 
		/// </summary>
		public bool Is10BTHalfCapableCU2
		{
			get
			{
				return this._rawData[F0][FPGA_REG_PHY2_REG_4_LSB].BitIsSet(5);
			}

		}

		/// <summary>
		/// Gets 1000 Full capable 
		/// </summary>
		public bool Is1000BTFullCapableCU2
		{
			get
			{
				return this._rawData[F0][FPGA_REG_PHY2_REG_9_MSB].BitIsSet(1);
			}
		}

		/// <summary>
		/// Gets 1000 Half capable 
		/// </summary>
		public bool Is1000BTHalfCapableCU2
		{
			get
			{
				return this._rawData[F0][FPGA_REG_PHY2_REG_9_MSB].BitIsSet(0);
			}
		}

		/// <summary>
		/// Gets 10 Capable 
		/// </summary>
		public bool Is10BTCapableCU2
		{
			get
			{
				return (Is10BTFullCapableCU2 || Is10BTHalfCapableCU2);
			}
		}

		/// <summary>
		/// Gets 100 Capable 
		/// </summary>
		public bool Is100BTCapableCU2
		{
			get
			{
				return (Is100BTFullCapableCU2 || Is100BTHalfCapableCU2);
			}
		}

		/// <summary>
		/// Gets 1000 Capable 
		/// </summary>
		public bool Is1000BTCapableCU2
		{
			get
			{
				return (Is1000BTFullCapableCU2 || Is1000BTHalfCapableCU2);
			}
		}

		/// <summary>
		/// Gets Master Prefered 
		/// </summary>
		public bool IsMasterPreferedCU2
		{
			get
			{
				return this._rawData[F0][FPGA_REG_PHY2_REG_9_MSB].BitIsSet(3);
			}
		}

		/// <summary>
		/// Gets Multiple Site Manual CU2
		/// </summary>
		public bool IsMSManualCU2
		{
			get
			{
				return this._rawData[F0][FPGA_REG_PHY2_REG_9_MSB].BitIsSet(4);
			}
		}

		/// <summary>
		/// Gets Ethernet link speed CU2. Rev 5 registers are different.
		/// </summary>
		public LinkSpeed EthernetLinkSpeedCU2
		{
			get
			{
				if (HWRevision == ExPcbaRevision.Rev5)
				{
					if (LinkUpCU2)
					{
						if (_rawData[F0][FPGA_REG_LAN8810_PHY2_REG_31_LSB].BitIsSet(3) && _rawData[F0][FPGA_REG_LAN8810_PHY2_REG_31_LSB].BitIsSet(2))
							return LinkSpeed.Link1000BT;
						else if (_rawData[F0][FPGA_REG_LAN8810_PHY2_REG_31_LSB].BitIsSet(3) && (!_rawData[F0][FPGA_REG_LAN8810_PHY2_REG_31_LSB].BitIsSet(2)))
							return LinkSpeed.Link100BT;
						else
							return LinkSpeed.Link10BT;
					}

					return LinkSpeed.Unknown;
				}

				if (LinkUpCU2)
				{
					if (_rawData[F0][FPGA_REG_DP83867_PHY2_REG_17_MSB].BitIsSet(7))
						return LinkSpeed.Link1000BT;
					else if (_rawData[F0][FPGA_REG_DP83867_PHY2_REG_17_MSB].BitIsSet(6))
						return LinkSpeed.Link100BT;
					else
						return LinkSpeed.Link10BT;
				}

				return LinkSpeed.Unknown;
			}
		}

		/// <summary>
		/// Gets Ethernet link duplex CU2. Rev 5 registers are different.
		/// </summary>
		public LinkDuplex EthernetDuplexCU2
		{
			get
			{
				if (HWRevision == ExPcbaRevision.Rev5)
				{
					if (LinkUpCU2)
					{
						if (_rawData[F0][FPGA_REG_LAN8810_PHY2_REG_31_LSB].BitIsSet(4))
							return LinkDuplex.Full;
						else
							return LinkDuplex.Half;
					}

					return LinkDuplex.Unknown;
				}

				if (LinkUpCU2)
				{
					if (_rawData[F0][FPGA_REG_DP83867_PHY2_REG_17_MSB].BitIsSet(5))
						return LinkDuplex.Full;
					else
						return LinkDuplex.Half;
				}

				return LinkDuplex.Unknown;
			}
		}

		/// <summary>
		/// Gets Master\Slave CU2
		/// </summary>
		public string IsMasterCU2
		{
			get
			{
				if (LinkUpCU2)
				{
					if (this._rawData[F0][FPGA_REG_PHY2_REG_10_MSB].BitIsSet(6))
						return "Master";
					else
						return "Slave";
				}
				else
					return "Unknown";
			}
		}

		/// <summary>
		/// Gets link fault pass-Thru CU2
		/// </summary>
		public bool IsLinkFaultPassThroughEnCU2
		{
			get
			{
				return this._rawData[F0][FPGA_REG_PHY2_CONFIG_2].BitIsSet(0);
			}
		}

		/// <summary>
		/// Gets speed Sync CU2
		/// </summary>
		public bool IsSpeedSyncEnabledCU2
		{
			get
			{
				return (this._rawData[F0][FPGA_REG_PHY2_CONFIG_2].BitIsSet(6) &
										this._rawData[F0][FPGA_REG_PHY2_CONFIG_2].BitIsSet(7));
			}
		}

		/// <summary>
		/// Gets the Ethernet packets dropped CU2 packet count.
		/// </summary>
		public UInt32 PacketDroppedCU2
		{
			get
			{
				return GetUInt32(_rawData[F0], FPGA_REG_MUX_DISCARD_COUNT_CU2);
			}
		}

		#endregion Link Bits and Pin State
		#endregion CU2 configuration
		#region Advertised CU1 Properties
		/// <summary>
		/// Gets and sets whether 10 BT Full Ad is advertised CU1.
		/// </summary>
		public bool TempIs10FullAdCU1
		{
			get
			{
				return _tempIs10FullAdCU1;
			}
			set
			{
				_tempIs10FullAdCU1 = value;
				OnPropertyChanged("TempIs10FullAdCU1");
			}
		}
		private bool _tempIs10FullAdCU1;

		/// <summary>
		/// Gets and sets whether 10 BT Half Ad is advertised CU1.
		/// </summary>
		public bool TempIs10HalfAdCU1
		{
			get
			{
				return _tempIs10HalfAdCU1;
			}
			set
			{
				_tempIs10HalfAdCU1 = value;
				OnPropertyChanged("TempIs10HalfAdCU1");
			}
		}
		private bool _tempIs10HalfAdCU1;

		/// <summary>
		/// Gets and sets whether 100 BT Full Ad is advertised CU1.
		/// </summary>
		public bool TempIs100FullAdCU1
		{
			get
			{
				return _tempIs100FullAdCU1;
			}
			set
			{
				_tempIs100FullAdCU1 = value;
				OnPropertyChanged("TempIs100FullAdCU1");
			}
		}
		private bool _tempIs100FullAdCU1;

		/// <summary>
		/// Gets and sets whether 100 BT Half Ad is advertised CU1.
		/// </summary>
		public bool TempIs100HalfAdCU1
		{
			get
			{
				return _tempIs100HalfAdCU1;
			}
			set
			{
				_tempIs100HalfAdCU1 = value;
				OnPropertyChanged("TempIs100HalfAdCU1");
			}
		}
		private bool _tempIs100HalfAdCU1;

		/// <summary>
		/// Gets and sets whether 1000 BT Full Ad is advertised CU1.
		/// </summary>
		public bool TempIs1000FullAdCU1
		{
			get
			{
				return _tempIs1000FullAdCU1;
			}
			set
			{
				_tempIs1000FullAdCU1 = value;
				OnPropertyChanged("TempIs1000FullAdCU1");
			}
		}
		private bool _tempIs1000FullAdCU1;

		/// <summary>
		/// Gets and sets whether 1000 BT Half Ad is advertised CU1.
		/// </summary>
		public bool TempIs1000HalfAdCU1
		{
			get
			{
				return _tempIs1000HalfAdCU1;
			}
			set
			{
				_tempIs1000HalfAdCU1 = value;
				OnPropertyChanged("TempIs1000HalfAdCU1");
			}
		}
		private bool _tempIs1000HalfAdCU1;

		/// <summary>
		/// Gets and sets whether Ms pref manual CU1 is advertised CU1.
		/// </summary>
		public bool TempIsMasterSlaveAutoCU1
		{
			get
			{
				return _tempIsMasterSlaveAutoCU1;
			}
			set
			{
				_tempIsMasterSlaveAutoCU1 = value;
				OnPropertyChanged("TempIsMasterSlaveAutoCU1");
			}
		}
		private bool _tempIsMasterSlaveAutoCU1;

		/// <summary>
		/// Gets and sets whether Master Prefered CU1 is advertised CU1.
		/// </summary>
		public bool TempIsMasterPreferedCU1
		{
			get
			{
				return _tempIsMasterPreferedCU1;
			}
			set
			{
				_tempIsMasterPreferedCU1 = value;
				OnPropertyChanged("TempIsMasterPreferedCU1");
			}
		}
		private bool _tempIsMasterPreferedCU1;

		/// <summary>
		/// Gets and sets whether link fault pass-thru CU1 is advertised CU1.
		/// </summary>
		public bool TempIsLinkFaultPassThroughEnCU1
		{
			get
			{
				return _tempIsLinkFaultPassThroughEnCU1;
			}
			set
			{
				_tempIsLinkFaultPassThroughEnCU1 = value;
				OnPropertyChanged("TempIsLinkFaultPassThroughEnCU1");
			}
		}
		private bool _tempIsLinkFaultPassThroughEnCU1;

		/// <summary>
		/// Gets and sets whether Ethernet speed sync is advertised CU1.
		/// </summary>
		public bool TempIsSpeedSyncCU1
		{
			get
			{
				return _tempIsSpeedSyncCU1;
			}
			set
			{
				_tempIsSpeedSyncCU1 = value;
				OnPropertyChanged("TempIsSpeedSyncCU1");
			}
		}
		private bool _tempIsSpeedSyncCU1;

		/// <summary>
		/// Gets and sets whether the CU1 port is slave.
		/// </summary>
		public bool TempIsCU1PortSlave
		{
			get
			{
				return _tempIsCU1PortSlave;
			}
			set
			{
				_tempIsCU1PortSlave = value;
				OnPropertyChanged("TempIsCU1PortSlave");
			}
		}
		private bool _tempIsCU1PortSlave;

		#endregion Advertised CU1 Properties

		#region Advertised CU2 Properties
		/// <summary>
		/// Gets and sets whether 10 BT Full Ad is advertised CU2.
		/// </summary>
		public bool TempIs10FullAdCU2
		{
			get
			{
				return _tempIs10FullAdCU2;
			}
			set
			{
				_tempIs10FullAdCU2 = value;
				OnPropertyChanged("TempIs10FullAdCU2");
			}
		}
		private bool _tempIs10FullAdCU2;

		/// <summary>
		/// Gets and sets whether 10 BT Half Ad is advertised CU2.
		/// </summary>
		public bool TempIs10HalfAdCU2
		{
			get
			{
				return _tempIs10HalfAdCU2;
			}
			set
			{
				_tempIs10HalfAdCU2 = value;
				OnPropertyChanged("TempIs10HalfAdCU2");
			}
		}
		private bool _tempIs10HalfAdCU2;

		/// <summary>
		/// Gets and sets whether 100 BT Full Ad is advertised CU2.
		/// </summary>
		public bool TempIs100FullAdCU2
		{
			get
			{
				return _tempIs100FullAdCU2;
			}
			set
			{
				_tempIs100FullAdCU2 = value;
				OnPropertyChanged("TempIs100FullAdCU2");
			}
		}
		private bool _tempIs100FullAdCU2;

		/// <summary>
		/// Gets and sets whether 100 BT Half Ad is advertised CU2.
		/// </summary>
		public bool TempIs100HalfAdCU2
		{
			get
			{
				return _tempIs100HalfAdCU2;
			}
			set
			{
				_tempIs100HalfAdCU2 = value;
				OnPropertyChanged("TempIs100HalfAdCU2");
			}
		}
		private bool _tempIs100HalfAdCU2;

		/// <summary>
		/// Gets and sets whether 1000 BT Full Ad is advertised CU2.
		/// </summary>
		public bool TempIs1000FullAdCU2
		{
			get
			{
				return _tempIs1000FullAdCU2;
			}
			set
			{
				_tempIs1000FullAdCU2 = value;
				OnPropertyChanged("TempIs1000FullAdCU2");
			}
		}
		private bool _tempIs1000FullAdCU2;

		/// <summary>
		/// Gets and sets whether 1000 BT Half Ad is advertised CU2.
		/// </summary>
		public bool TempIs1000HalfAdCU2
		{
			get
			{
				return _tempIs1000HalfAdCU2;
			}
			set
			{
				_tempIs1000HalfAdCU2 = value;
				OnPropertyChanged("TempIs1000HalfAdCU2");
			}
		}
		private bool _tempIs1000HalfAdCU2;

		/// <summary>
		/// Gets and sets whether Ms pref manual CU2 is advertised CU2.
		/// </summary>
		public bool TempIsMasterSlaveAutoCU2
		{
			get
			{
				return _tempIsMasterSlaveAutoCU2;
			}
			set
			{
				_tempIsMasterSlaveAutoCU2 = value;
				OnPropertyChanged("TempIsMasterSlaveAutoCU2");
			}
		}
		private bool _tempIsMasterSlaveAutoCU2;

		/// <summary>
		/// Gets and sets whether Master Prefered CU2 is advertised CU2.
		/// </summary>
		public bool TempIsMasterPreferedCU2
		{
			get
			{
				return _tempIsMasterPreferedCU2;
			}
			set
			{
				_tempIsMasterPreferedCU2 = value;
				OnPropertyChanged("TempIsMasterPreferedCU2");
			}
		}
		private bool _tempIsMasterPreferedCU2;

		/// <summary>
		/// Gets and sets whether link fault pass-thru CU2 is advertised CU2.
		/// </summary>
		public bool TempIsLinkFaultPassThroughEnCU2
		{
			get
			{
				return _tempIsLinkFaultPassThroughEnCU2;
			}
			set
			{
				_tempIsLinkFaultPassThroughEnCU2 = value;
				OnPropertyChanged("TempIsLinkFaultPassThroughEnCU2");
			}
		}
		private bool _tempIsLinkFaultPassThroughEnCU2;

		/// <summary>
		/// Gets and sets whether Ethernet speed sync is advertised CU2.
		/// </summary>
		public bool TempIsSpeedSyncCU2
		{
			get
			{
				return _tempIsSpeedSyncCU2;
			}
			set
			{
				_tempIsSpeedSyncCU2 = value;
				OnPropertyChanged("TempIsSpeedSyncCU2");
			}
		}
		private bool _tempIsSpeedSyncCU2;

		/// <summary>
		/// Gets and sets whether the CU2 port is slave.
		/// </summary>
		public bool TempIsCU2PortSlave
		{
			get
			{
				return _tempIsCU2PortSlave;
			}
			set
			{
				_tempIsCU2PortSlave = value;
				OnPropertyChanged("TempIsCU2PortSlave");
			}
		}
		private bool _tempIsCU2PortSlave;
		#endregion

		#region Remote Card Configuration

        /// <summary>
        /// Gets the driver voltage on the Remote card.
        /// </summary>
        public DriverVoltage DriverVoltage
        {
            get
            {
                // Lower nibble of byte 0x0A. This is the byte that ApplyConfigurationSettings
                // writes as temp1 and verifies at page offset 10.
                byte bits = (byte)(_rawData[F0][FPGA_REG_CONFIG_SETTINGS_2] & 0x0F);

                if (Enum.IsDefined(typeof(DriverVoltage), (int)bits))
                    return (DriverVoltage)bits;
                else
                    return DriverVoltage.Unknown;
            }
        }
		/// <summary>
		/// The temporary driver voltage to be set on the remote card after the Apply button is clicked.
		/// </summary>
		public int TempDriverVoltage
		{
			get
			{
				return _tempDriverVoltage;
			}
			set
			{
				// Sent to the card as (byte)TempDriverVoltage, so only the low 8 bits reach it.
				_tempDriverVoltage = value;
				OnPropertyChanged("TempDriverVoltage");
			}
		}
		private int _tempDriverVoltage;
		#endregion

		#region Card Info

		public UInt64 DeviceDNA
		{
			get
			{
				return GetUInt64(_rawData[F0], FPGA_REG_FPGA_DEV_DNA_LSB);
			}
		}

		public string DeviceDNAString
		{
			get
			{

				// X16 always gives 16 hex digits, leading zeros kept.
				return "0x" + String.Join(" ", DeviceDNA.ToString("X16").SplitInParts(4));
			}
		}

		#region Formatted Public Properties

		/// <summary>
		/// Gets the internal temperature sensor reading.
		/// </summary>
		[Category("A/D Values")]
		[Description("The internal temperature reading. [122-123]")]
		[DisplayName("On Chip Temperature (°C)")]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public AnalogTag OnChipTemp
		{
			get
			{
				const double scaleFactor = 0.123040771484375;

				// The top 12 bits of the word are the reading. Each count is 503.975/4096 ≈
				// 0.12304 K, and subtracting 273.15 gives °C. A word of 0xA000 is 2560 counts,
				// giving 314.98 − 273.15 = 41.83, which rounds to 42. Math.Round rounds halves to
				// even.
				double temp = Math.Round(((_rawData[F0].ToUInt16(FPGA_REG_FPGA_JUNC_TEMP_LSB, false)) >> 4) * scaleFactor - 273.15);

				return new AnalogTag("On Chip Temp", "°C")
				{
					HighAlarm = 100,
					HighWarning = 95,
					Measured = temp,
					LowWarning = -35,
					LowAlarm = -40
				};
			}
		}

		/// <summary>
		/// Gets the Vcc Int reading.
		/// </summary>
		[Category("A/D Values")]
		[Description("The internal voltage reading. [124-125]")]
		[DisplayName("Vcc Internal (V)")]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public AnalogTag VccInt
		{
			get
			{
				// After the shift, 4096 counts span 3.0 V, so 1365 counts reads 1.00 V.
				const double scaleFactor = 3.0 / 4096;
				return new AnalogTag("Vcc Int", "V")
				{
					HighAlarm = 1.2,
					HighWarning = 1.1,
					Measured = ScaleAnalogValue(_rawData[F0].ToUInt16(FPGA_REG_FPGA_CORE_VOLT_LSB, false) >> 4, scaleFactor, 2),
					LowWarning = 0.9,
					LowAlarm = 0.8
				};
			}
		}

		/// <summary>
		/// Gets the Vcc Aux reading.
		/// </summary>
		[Category("A/D Values")]
		[Description("The auxilary voltage reading. [126-127]")]
		[DisplayName("Vcc Aux (V)")]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public AnalogTag VccAux
		{
			get
			{
				const double scaleFactor = 3.0 / 4096;
				return new AnalogTag("Vcc Aux", "V")
				{
					HighAlarm = 2.16,
					HighWarning = 1.98,
					Measured = ScaleAnalogValue(_rawData[F0].ToUInt16(FPGA_REG_FPGA_AUX_VOLT_LSB, false) >> 4, scaleFactor, 2),
					LowWarning = 1.62,
					LowAlarm = 1.44
				};
			}
		}

		/// <summary>
		/// Gets the Vcc BRAM reading.
		/// </summary>
		[Category("A/D Values")]
		[Description("The BRAM voltage reading. [128-129]")]
		[DisplayName("Vcc BRAM (V)")]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public AnalogTag VccBRAM
		{
			get
			{
				const double scaleFactor = 3.0 / 4096;
				return new AnalogTag("Vcc BRAM", "V")
				{
					HighAlarm = 1.2,
					HighWarning = 1.1,
					Measured = ScaleAnalogValue(_rawData[F0].ToUInt16(FPGA_REG_FPGA_BRAM_VOLT_LSB, false) >> 4, scaleFactor, 2),
					LowWarning = 0.9,
					LowAlarm = 0.8
				};
			}
		}

		/// <summary>
		/// Gets the voltage analog tag for 1v.
		/// </summary>
		[Category("A/D Values")]
		[Description("The voltage reading from the 1.0VDC rail on the diagnostics card (V).")]
		[DisplayName("Voltage 1.0V Rail (V)")]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public AnalogTag Voltage1
		{
			get
			{
				// No shift here, because the microcontroller value is used whole at 310 counts per
				// volt. So 372 counts reads 1.20 V, the high alarm.
				const double scaleFactor = 1 / 310.0;
				
				return new AnalogTag("1.0V Rail", "V")
				{
					HighAlarm = 1.2,
					HighWarning = 1.1,
					Measured = ScaleAnalogValue(_rawData[F0].ToUInt16(FPGA_REG_UC_1V0_RAIL_LSB, false), scaleFactor, 2),
					LowWarning = 0.9,
					LowAlarm = 0.8
				};
			}
		}

		/// <summary>
		/// Gets the voltage analog tag for 1.2v.
		/// </summary>
		[Category("A/D Values")]
		[Description("The voltage reading from the 1.2VDC rail on the diagnostics card (V).")]
		[DisplayName("Voltage 1.2V Rail (V)")]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public AnalogTag Voltage12
		{
			get
			{
				const double scaleFactor = 1 / 310.0;
				return new AnalogTag("1.2V Rail", "V")
				{
					HighAlarm = 1.44,
					HighWarning = 1.32,
					Measured = ScaleAnalogValue(_rawData[F0].ToUInt16(FPGA_REG_UC_1V2_RAIL_LSB, false), scaleFactor, 2),
					LowWarning = 1.08,
					LowAlarm = 0.96
				};
			}
		}

		/// <summary>
		/// Gets the voltage analog tag for 1.8v.
		/// </summary>
		[Category("A/D Values")]
		[Description("The voltage reading from the 1.8VDC rail on the diagnostics card (V).")]
		[DisplayName("Voltage 1.8V Rail (V)")]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public AnalogTag Voltage18
		{
			get
			{
				const double scaleFactor = 1 / 310.0;
				return new AnalogTag("1.8V Rail", "V")                   // 2.16 1.98 1.62 1.44
				{
					HighAlarm = 2.16,
					HighWarning = 1.98,
					Measured = ScaleAnalogValue(_rawData[F0].ToUInt16(FPGA_REG_UC_2V5_RAIL_LSB, false), scaleFactor, 2),
					LowWarning = 1.62,
					LowAlarm = 1.44
				};
			}
		}

		/// <summary>
		/// Gets the voltage analog tag for 3.3 vref.
		/// </summary>
		[Category("A/D Values")]
		[Description("The voltage reading from the 3.3VDC rail on the diagnostics card (V).")]
		[DisplayName("Voltage 3.3Vrefh Rail (V)")]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public AnalogTag Voltage33
		{
			get
			{
				const double scaleFactor = 1 / 310.0;
				return new AnalogTag("3.3V Rail", "V")
				{
					HighAlarm = 3.96,
					HighWarning = 3.63,
					Measured = ScaleAnalogValue(_rawData[F0].ToUInt16(FPGA_REG_UC_V_REFH_LSB, false), scaleFactor, 2),
					LowWarning = 2.97,
					LowAlarm = 2.64
				};
			}
		}

		/// <summary>
		/// Gets the voltage analog tag for Vin.
		/// </summary>
		[Category("A/D Values")]
		[Description("The voltage reading from the Vin VDC rail on the diagnostics card (V).")]
		[DisplayName("Voltage Vin Rail (V)")]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public AnalogTag VoltageVin
		{
			get
			{
				// At 127/8370 V per count, 837 counts reads 12.70 V, the high warning.
				const double scaleFactor = 127.0 / 8370;
				return new AnalogTag("Vin Rail", "V")
				{
					HighAlarm = 13,
					HighWarning = 12.7,
					Measured = ScaleAnalogValue(_rawData[F0].ToUInt16(FPGA_REG_UC_VIN_RAIL_LSB, false), scaleFactor, 2),
					LowWarning = 4.5,
					LowAlarm = 4.3
				};
			}
		}

		#endregion Formatted Public Properties

        public string MicroFWRev
        {
            get
            {
                return _rawData[F0][FPGA_REG_UC_MICRO_FW_REV].ToString("X2");
            }
        }
        
        public bool HideEXVoltages
        {
            get
            {
                // An upper nibble of 11 covers revisions "B0" through "BF". The hex string being
                // parsed was built from the same byte.
                if(Convert.ToUInt16(MicroFWRev, 16) >> 4 == 11)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        
        public bool isMk20Ex
        {
            // True only for exactly "B0", a revision that HideEXVoltages also covers.
            get { return MicroFWRev == "B0"; }
        }

		/// <summary>
		/// Gets the microcontroller cause of last reset.
		/// </summary>
		public ResetCause CauseOfLastMicroReset
		{
			get
			{
                // SRS0 is tried as the low byte, and SRS1 is shifted into bits 8–15, so an SRS1 of
                // 0x02 becomes 0x0200. An SRS0 value defined in ResetCause wins even when SRS1 is
                // non-zero.
                byte bits_SRS0 = _rawData[F0][FPGA_REG_UC_CAUSE_OF_LAST_RESET_SRS0];
                byte bits_SRS1 = _rawData[F0][FPGA_REG_UC_CAUSE_OF_LAST_RESET_SRS1];

                int srs0AsInt = bits_SRS0;
                int srs1AsInt = bits_SRS1 << 8;

                if (Enum.IsDefined(typeof(ResetCause), srs0AsInt))
                    return (ResetCause)srs0AsInt;
                else if (Enum.IsDefined(typeof(ResetCause), srs1AsInt))
					return (ResetCause)srs1AsInt;
				else
					return ResetCause.Unknown;
			}
		}
		/// <summary>
		/// Gets the serial number.
		/// </summary>
		[Category("Card Info")]
		[DisplayName("Serial Number")]
		public string SerialNumber
		{
			get
			{
                // Always 16 bytes from 0xC0, padding included. ASCII decoding turns bytes above
                // 0x7F into '?', and the setter discards its value.
                return System.Text.Encoding.ASCII.GetString(_rawData[F0], FPGA_REG_BOARD_INFO_SNO, 16);
			}
			set
			{

			}
		}

		/// <summary>
		/// Gets the date code.
		/// </summary>
		[Category("Card Info")]
		[DisplayName("Date Code")]
		public string DateCode
		{
			get
			{
                return System.Text.Encoding.ASCII.GetString(_rawData[F0], FPGA_REG_BOARD_INFO_DATE_CODE, 16);
			}
			set
			{

			}
		}

		/// <summary>
		/// Gets the assembly number.
		/// </summary>
		[Category("Card Info")]
		[DisplayName("Assembly Number")]
		public string AssemblyNumber
		{
			get
			{
                return System.Text.Encoding.ASCII.GetString(_rawData[F0], FPGA_REG_BOARD_INFO_ASYNO, 16);
			}
			set
			{

			}
		}

		/// <summary>
		/// Gets the PCB number.
		/// </summary>
		[Category("Card Info")]
		[DisplayName("PCB Number")]
		public string PcbNumber
		{
			get
			{
                return System.Text.Encoding.ASCII.GetString(_rawData[F0], FPGA_REG_BOARD_INFO_PCBNO, 16);
			}
			set
			{

			}
		}

		#endregion Card Info

		#region Local Card Configuration

		/// <summary>
		/// The temporary Card Mode to be set after the Apply button is clicked.
		/// </summary>
		public CardMode ConfigCardMode
		{
			get
			{
				return _configCardMode;
			}
			set
			{
				_configCardMode = value;
				OnPropertyChanged("ConfigCardMode");
			}
		}
		private CardMode _configCardMode;

		/// <summary>
		/// The temporary Expansion Interface Mode to be set after the Apply button is clicked.
		/// </summary>
		public ExpIntfMode ExpansionInterfaceMode
		{
			get
			{
				return _expansionInterfaceMode;
			}
			set
			{
				_expansionInterfaceMode = value;
				OnPropertyChanged("ExpansionInterfaceMode");
			}
		}
		private ExpIntfMode _expansionInterfaceMode;
		#endregion Local Card Configuration

		#endregion Public Properties

		/// <summary>
		/// Static and shared by every instance: two pages, F0 and F1, of FullPageSize bytes each,
		/// handed to the base class.
		/// </summary>
		private static readonly Dictionary<string, int> RawDataConfigs = new Dictionary<string, int>()
        { {F0, FullPageSize},
        {F1, FullPageSize}
        };

		/// <summary>
		/// Row 0 is console and row 1 remote; column 0 is CU1 and column 1 CU2. ApplyEthForceCfg
		/// picks the row from IsConsole.
		/// </summary>
		private readonly int[,] PHY_EEPROM_ADDR = new int[,] {{ CONSOLE_CU1_SETTINGS, CONSOLE_CU2_SETTINGS },{REMOTE_CU1_SETTINGS, REMOTE_CU2_SETTINGS}};

		/// <summary>
        /// Initializes a new instance of the EXFpga class.
        /// </summary>
        /// <param name="comms">The comms used for read\write operations.</param>
        /// <param name="isFarSide">Value indicating whether the expansion is a Local or Remote (far side).</param>
        /// <param name="slot">The slot of the expansion card.</param>
        public EXFpga(CommController comms, bool isFarSide, Slots slot)
            : base(RawDataConfigs)
        {
            // The port-based methods compare CuPort1 and CuPort2 by reference, so these instances
            // identify the ports; any other object is treated as CuPort2.
            MyCommController = comms;
            IsFarCard = isFarSide;

            this.Slot = slot;

            this.CuPort1 = new EXCuPort();
            this.CuPort2 = new EXCuPort();
        }

		#region Public Methods

		/// <summary>
		/// Refreshes the data on the FPGA by reading from the card.
		/// </summary>
		/// <returns>
		/// True if the reads were successful, false if otherwise.
		/// </returns>
		public bool RefreshFPGA0(bool isFarCard)
		{
			//isFarCard determines whether the I2C device is the local or the far side card
			int card = (int)(isFarCard ? (Slots)(0x20 + (int)Slot) : Slot);
			
			bool final = true;
			byte[] output = new byte[FullPageSize];

			final &= MyCommController.I2CRead(card, 0, FullPageSize, out output);

			// Page F0 is replaced only on a successful read; a failed read keeps the previous
			// contents and returns false.
			if (final)
				this[F0] = output;

			return final;
		}

		/// <summary>
		/// Refreshes the data on the FPGA by reading from the card.
		/// </summary>
		/// <returns>
		/// True if the reads were successful, false if otherwise.
		/// </returns>
		public bool RefreshFPGA1(bool isFarCard)
		{
			//changed to always talk to the card since we are doing a direct USB to Expansion board interface
			//the firmware handling 485 completely differently
			int card = (int)Slot + 1;

			// F1 always comes from Slot + 1, whatever isFarCard is, and that is also the address
			// every write in this class uses.
			bool final = true;
			byte[] output = new byte[FullPageSize];

			final &= MyCommController.I2CRead(card, 0, FullPageSize, out output);

			if (final)
				this[F1] = output;

			return final;
		}
		#region Connection Settings (I2C)

		/// <summary>
		/// Restores the current configuration settings into the temporary properties.
		/// </summary>
		public void RestoreConfigSettingsToCurrent()
		{
			// Card mode comes from the cached F0 bit, so this restores the card's real value only
			// after a refresh.
			this.ConfigCardMode = this.IsConsole ? CardMode.Console : CardMode.Remote;

			this.TempDriverVoltage = (int)DriverVoltage;
		}

		/// <summary>
		/// Restores the current Ethernet config settings into the temporary properties CU1.
		/// </summary>
		public void RestoreEthernet1ConfigSettings()
		{
			this.TempIs10FullAdCU1 = this.Is10BTFullCapableCU1;
			this.TempIs10HalfAdCU1 = this.Is10BTHalfCapableCU1;
			this.TempIs100FullAdCU1 = this.Is100BTFullCapableCU1;
			this.TempIs100HalfAdCU1 = this.Is100BTHalfCapableCU1;
			this.TempIs1000FullAdCU1 = this.Is1000BTFullCapableCU1;
			this.TempIs1000HalfAdCU1 = this.Is1000BTHalfCapableCU1;
			this.TempIsMasterSlaveAutoCU1 = this.IsMSManualCU1;
			this.TempIsMasterPreferedCU1 = this.IsMasterPreferedCU1;
		}

		/// <summary>
		/// Restores the current Ethernet config settings into the temporary properties CU2.
		/// </summary>
		public void RestoreEthernetConfigSettings()
		{
            this.TempIs10FullAdCU2 = this.Is10BTFullCapableCU2;
            this.TempIs10HalfAdCU2 = this.Is10BTHalfCapableCU2;
            this.TempIs100FullAdCU2 = this.Is100BTFullCapableCU2;
            this.TempIs100HalfAdCU2 = this.Is100BTHalfCapableCU2;
            this.TempIs1000FullAdCU2 = this.Is1000BTFullCapableCU2;
            this.TempIs1000HalfAdCU2 = this.Is1000BTHalfCapableCU2;
            this.TempIsMasterSlaveAutoCU2 = this.IsMSManualCU2;
            this.TempIsMasterPreferedCU2 = this.IsMasterPreferedCU2;
		}


		/// <summary>
		/// Resets the packet counters for this channel.
		/// </summary>
		public bool ResetPacketCounters()
		{
			// Writes 0, 1, 0 to register 0x07 (near) or 0x87 (far) on card Slot + 1, with delays
			// between, as a pulse on that register. All three writes are attempted even after one
			// fails, and the result is false if any failed.
			bool final = true;

			this.SetCursorToWait();
			int card = 1 + (int)this.Slot;
			int reg = IsFarCard ? 0x87 : 0x7;

			final &= MyCommController.I2CWrite(card, 1, reg, 0x000000);
			MyCommController.Delay(1000);
			final &= MyCommController.I2CWrite(card, 1, reg, 0x000001);
			MyCommController.Delay(10000);
			final &= MyCommController.I2CWrite(card, 1, reg, 0x000000);
			
			this.FreeCursor();
			return final;
		}

		/// <summary>
		/// Capability bits are inverted: 0 means advertised and 1 means not, while bits 3 (master
		/// preferred) and 4 (manual) are active-high. The layout is bit 0 10 full, 1 100 full, 2
		/// 1000 full, 5 10 half, 6 100 half, 7 1000 half. Advertising everything with bits 3 and 4
		/// off gives 0x00, and advertising nothing gives 0xE7. SetEthAutoConfig builds the same
		/// layout and PopulateAutonegFromArray rebuilds it.
		/// </summary>
		public byte Get_PHY_Advertisement(EXCuPort port)
		{
			byte temp = 0;
			if (port == CuPort1)
			{
				temp = Is10BTFullCapableCU1 ? temp.ClearBit(0) : temp.SetBit(0);
				temp = Is100BTFullCapableCU1 ? temp.ClearBit(1) : temp.SetBit(1);
				temp = Is1000BTFullCapableCU1 ? temp.ClearBit(2) : temp.SetBit(2);
				temp = IsMasterPreferedCU1 ? temp.SetBit(3) : temp.ClearBit(3);
				temp = IsMSManualCU1 ? temp.SetBit(4) : temp.ClearBit(4);
				temp = Is10BTHalfCapableCU1 ? temp.ClearBit(5) : temp.SetBit(5);
				temp = Is100BTHalfCapableCU1 ? temp.ClearBit(6) : temp.SetBit(6);
				temp = Is1000BTHalfCapableCU1 ? temp.ClearBit(7) : temp.SetBit(7);
			}
			else
			{
				temp = Is10BTFullCapableCU2 ? temp.ClearBit(0) : temp.SetBit(0);
				temp = Is100BTFullCapableCU2 ? temp.ClearBit(1) : temp.SetBit(1);
				temp = Is1000BTFullCapableCU2 ? temp.ClearBit(2) : temp.SetBit(2);
				temp = IsMasterPreferedCU2 ? temp.SetBit(3) : temp.ClearBit(3);
				temp = IsMSManualCU2 ? temp.SetBit(4) : temp.ClearBit(4);
				temp = Is10BTHalfCapableCU2 ? temp.ClearBit(5) : temp.SetBit(5);
				temp = Is100BTHalfCapableCU2 ? temp.ClearBit(6) : temp.SetBit(6);
				temp = Is1000BTHalfCapableCU2 ? temp.ClearBit(7) : temp.SetBit(7);
			}
			return temp;
		}

		/// <summary>
		/// Force byte layout: bit 0 link-fault pass-through, bit 1 set when auto-negotiation is
		/// off, bits 3:2 forced speed (00 is 10, 01 is 100, 10 is 1000), bit 4 full duplex, bits
		/// 6–7 speed sync. A console port with speed sync gives 0xC0 alone. Auto-negotiation off,
		/// full duplex at 100 gives 0x16. An Unknown forced speed leaves bits 2–3 clear, the same
		/// as 10.
		/// </summary>
		public byte Get_PHY_Force(EXCuPort port)
		{
			byte temp = 0;
			if (port == CuPort1)
			{
				if (IsConsole && IsSpeedSyncEnabledCU1)
				{
					temp = temp.SetBit(6);
					temp = temp.SetBit(7);
					temp = temp.ClearBit(0);
				}
				else
				{
					temp = temp.ClearBit(6);
					temp = temp.ClearBit(7);
					temp = IsLinkFaultPassThroughEnCU1 ? temp.SetBit(0) : temp.ClearBit(0);
					temp = IsAutoNegotiateEnabledCu1 ? temp.ClearBit(1) : temp.SetBit(1);
					temp = ForcedDuplexCu1 == LinkDuplex.Half ? temp.ClearBit(4) : temp.SetBit(4);
					switch (ForcedSpeedCu1)
					{
						case LinkSpeed.Link10BT:
							temp = temp.ClearBit(2);
							temp = temp.ClearBit(3);
							break;
						case LinkSpeed.Link100BT:
							temp = temp.SetBit(2);
							temp = temp.ClearBit(3);
							break;
						case LinkSpeed.Link1000BT:
							temp = temp.ClearBit(2);
							temp = temp.SetBit(3);
							break;
					}
				}
			}
			else
			{
				if (IsConsole && IsSpeedSyncEnabledCU2)
				{
					temp = temp.SetBit(6);
					temp = temp.SetBit(7);
				}
				else
				{
					temp = temp.ClearBit(6);
					temp = temp.ClearBit(7);
					temp = IsLinkFaultPassThroughEnCU2 ? temp.SetBit(0) : temp.ClearBit(0);
					temp = IsAutoNegotiateEnabledCu2 ? temp.ClearBit(1) : temp.SetBit(1);
					temp = ForcedDuplexCu2 == LinkDuplex.Half ? temp.ClearBit(4) : temp.SetBit(4);
					switch (ForcedSpeedCu2)
					{
						case LinkSpeed.Link10BT:
							temp = temp.ClearBit(2);
							temp = temp.ClearBit(3);
							break;
						case LinkSpeed.Link100BT:
							temp = temp.SetBit(2);
							temp = temp.ClearBit(3);
							break;
						case LinkSpeed.Link1000BT:
							temp = temp.ClearBit(2);
							temp = temp.SetBit(3);
							break;
					}
				}
			}
			return temp;
		}

		/// <summary>
		/// Apply Ethernet Software and Force Bits
		/// </summary>
		public bool ApplyEthForceCfg(EXCuPort CuPort)
		{
			this.SetCursorToWait();
			// Any port object other than CuPort1 is handled as port 2.
			int port = (CuPort == this.CuPort1) ? 0 : 1;
			int reg = IsConsole ? 0x0E : 0x0F;
            int eepromAdress = IsConsole ? PHY_EEPROM_ADDR[0, port] : PHY_EEPROM_ADDR[1, port];
            // Writes go to Slot + 1, while the read-back below goes to 0x20 + slot for a far card
            // or to the slot itself.
            int card = 1 + (int)this.Slot;
            byte i = 0; //counter for bus access retries
            bool fault = false;
            bool isCardDataSame = false;

            // Here fault is true when the I2C call succeeded. The trigger register is zeroed, with
            // up to three more attempts, before any data is sent. If every attempt fails, the
            // method returns false without writing.
            fault = MyCommController.I2CWrite(card, 1, reg, 0x000000);
            for(; i < 3 && !fault; i++)
            {
                //com port is busy
                fault = MyCommController.I2CWrite(card, 1, reg, 0x000000);
            }

            if(fault)
            {
			    byte[] tx_data = new byte[2];
			    tx_data[0] = Get_PHY_Advertisement(CuPort);
			    tx_data[1] = Get_PHY_Force(CuPort);
			    if(IsConsole)
			    {
				    if(CuPort.ExRemoteLinkSpeedSyncSetting == EthernetSpeedSyncSetting.Enabled)
				    {
					    // Every branch sets the port's ExAutoNegotiateSetting to AutoNegEnabled,
					    // and the remote branch also turns its remote speed sync off. These
					    // changes to CuPort happen before the data write and remain even if that
					    // write fails.
					    CuPort.ExAutoNegotiateSetting = EthernetForceSetting.AutoNegEnabled;
					    // Speed sync clears pass-through and the auto-negotiation-off bit and sets
					    // bits 6 and 7. Bits 2–4 stay as Get_PHY_Force built them.
					    tx_data[1] = tx_data[1].ClearBit(0);
					    tx_data[1] = tx_data[1].ClearBit(1);
					    tx_data[1] = tx_data[1].SetBit(6);
					    tx_data[1] = tx_data[1].SetBit(7);
				    }
				    else
				    {
					    CuPort.ExAutoNegotiateSetting = EthernetForceSetting.AutoNegEnabled;
					    // Without speed sync, the advertisement comes from the port's settings
					    // instead of the card, and clearing bit 1 turns auto-negotiation on.
					    tx_data[0] = SetEthAutoConfig(CuPort,tx_data[0]);
					    tx_data[1] = tx_data[1].ClearBit(1);
					    tx_data[1] = tx_data[1].ClearBit(6);
					    tx_data[1] = tx_data[1].ClearBit(7);
				    }
			    }
			    else
			    {
				    CuPort.ExRemoteLinkSpeedSyncSetting = EthernetSpeedSyncSetting.Disabled;
				    CuPort.ExAutoNegotiateSetting = EthernetForceSetting.AutoNegEnabled;
				    tx_data[0] = SetEthAutoConfig(CuPort,tx_data[0]);
				    tx_data[1] = tx_data[1].ClearBit(1);
				    tx_data[1] = tx_data[1].ClearBit(6);
				    tx_data[1] = tx_data[1].ClearBit(7);
			    }
			    // The write, commit and read-back steps repeat until the card's PHY copies rebuild
			    // to the same two bytes, or 10 seconds pass.
			    DateTime timeout = DateTime.Now.AddSeconds(10);
			    while((DateTime.Now < timeout) && !isCardDataSame)
			    {
                    fault = false;
                    i = 0;
                    for (; i < 3 && !fault; i++)
                    {
                        //try to write multiple times
                        fault = MyCommController.I2CBlockWrite(card, 2, eepromAdress, tx_data);
                    }
                    if (fault)
                    {
					    MyCommController.Delay(5000);
					    // Trigger value 1 commits CU1 and 2 commits CU2, the same values that
					    // ApplyEthernet1/2ConfigurationSettings use.
					    byte val = 1;
					    if(CuPort == this.CuPort2)
						    val = 2;
                        fault = false;
                        i = 0;
                        for (; i < 3 && !fault; i++)
                        {
						    fault = MyCommController.I2CWrite(card, 1, reg, val);
                        }
					    //giving it a chance to write itself to the remote
                        for (i = 0; fault && i < 3; i++)
                        {
						    byte[] temp_card_data = new byte[FullPageSize];
						    byte[] temp_compare = new byte[2];
						    int readCard = (IsFarCard) ? 0x20 + (int)this.Slot : (int)this.Slot;
                            fault = false;
                            for (; i < 3 && !fault; i++)
                            {
							    fault = MyCommController.I2CRead(readCard, 0, FullPageSize, out temp_card_data);
                            }
                            if (fault && temp_card_data != null)
						    {
							    // The read page is turned back into advertisement and force bytes
							    // so it can be compared with tx_data byte for byte.
							    temp_compare[0] = PopulateAutonegFromArray(CuPort,temp_card_data);
							    temp_compare[1] = PopulateForceFromArray(CuPort,temp_card_data);
							    isCardDataSame = true;
							    if(temp_compare[0] != tx_data[0] || temp_compare[1] != tx_data[1])
							    {
								    isCardDataSame = false;
								    break;
							    }
						    }						    
					    }
				    }
			    }
            }
            this.FreeCursor();
            // If the read-back never matched within the time limit, the result is false even when
            // every write succeeded.
            if (!isCardDataSame)
            {
                //the eeprom data did not match what was read back from the card 
                //after being programmed
                return false;
            }
            return fault;
        }

		/// <summary>
		/// Set the autonegotiate configuration for the ethernet link using the EX CU port configuration set in the diag program.
		/// </summary>
		/// <param name="temp"></param>
		/// <returns></returns>
		public byte SetEthAutoConfig(EXCuPort CuPort,byte temp)
		{
			// An Advertise* value of 0 means not advertised and sets the bit; any non-zero value
			// clears it.
			temp = CuPort.Advertise10BTFull == 0 ? temp.SetBit(0) : temp.ClearBit(0);
			temp = CuPort.Advertise100BTFull == 0 ? temp.SetBit(1) : temp.ClearBit(1);
			temp = CuPort.Advertise1000BTFull == 0 ? temp.SetBit(2) : temp.ClearBit(2);
			temp = CuPort.PhyMSPreference == EthernetMSPreference.Master ? temp.SetBit(3) : temp.ClearBit(3);
			temp = CuPort.PhyManualSetting == EthernetMSSetting.Manual ? temp.SetBit(4) : temp.ClearBit(4);
			temp = CuPort.Advertise10BTHalf == 0 ? temp.SetBit(5) : temp.ClearBit(5);
			temp = CuPort.Advertise100BTHalf == 0 ? temp.SetBit(6) : temp.ClearBit(6);
			temp = CuPort.Advertise1000BTHalf == 0 ? temp.SetBit(7) : temp.ClearBit(7);
			return temp;
		}
		#endregion Connection Settings (I2C)
		#endregion Public Methods

		#region Private Methods

		/// <summary>
		/// Takes the A\D value, the scale value and number of decimals to round to.
		/// </summary>
		private double ScaleAnalogValue(double adCounts, double scaleFactor, int numDecimals)
		{
			// Math.Round with two arguments rounds halves to even.
			return Math.Round(adCounts * scaleFactor, numDecimals);
		}

		#region Connection Settings (I2C)

		/// <summary>
		///  Apply the temp settings to the card configuration bits. 
		/// </summary>
		/// <returns>
		/// True if the writes and read back was successful, false otherwise.
		/// </returns>
		private bool ApplyConfigurationSettings()
		{
			this.SetCursorToWait();
			int card = 1 + (int)this.Slot;
			int readCard = (int)(this.IsFarCard ? (Slots)(0x20 + (int)this.Slot) : this.Slot);
			// Near cards use registers 0x02–0x05 and far cards 0x08–0x0B: three data bytes, then
			// the trigger at reg + 3. Verification reads page offsets 9–11
			// (FPGA_REG_CONFIG_SETTINGS_1–3).
			int reg = (this.IsFarCard) ? 0x08 : 0x02;
			bool fault = true;
			// temp0 starts with bits 1 and 2 set, and bit 3 is always set; bit 0 marks Remote and
			// bit 4 Dual. Console single gives 0x0E, and Remote dual gives 0x1F.
			byte temp0 = 0x06;
			byte temp1 = 0x00;
			byte temp2 = 0x00;
			byte[] cardData = new byte[FullPageSize];

			temp0 = (this.ConfigCardMode == CardMode.Remote) ? temp0.SetBit(0) : temp0.ClearBit(0);

			if (this.ExpansionInterfaceMode == ExpIntfMode.Dual)
			{
				temp0 = temp0.SetBit(3);
				temp0 = temp0.SetBit(4);
			}
			else
			{
				temp0 = temp0.SetBit(3);
				temp0 = temp0.ClearBit(4);
			}

			fault &= MyCommController.I2CWrite(card, 1, reg + 0, temp0);
			temp1 = (byte)TempDriverVoltage;
			fault &= MyCommController.I2CWrite(card, 1, reg + 1, temp1);
			fault &= MyCommController.I2CWrite(card, 1, reg + 2, temp2);
			
			int writeTrigReg = reg + 3;
			byte writeTriggerVal = cardData[writeTrigReg];

			// Write the "0" value to trigger Reg to start change.
			writeTriggerVal = 0x00; 
			fault &= MyCommController.I2CWrite(card, 1, writeTrigReg, writeTriggerVal);

			// Read back the trigger\write register and increment it if the value is 0.
			fault &= MyCommController.I2CRead(card, 0, 0x64, out cardData);
			// The trigger is raised to 1 only when the card reads back the 0 just written. The
			// 0x64-byte read covers the trigger address, which is at most 0x0B.
			if (fault && cardData[writeTrigReg] == writeTriggerVal)
			{
				writeTriggerVal = 0x01;
				MyCommController.Delay(3000);
				fault &= MyCommController.I2CWrite(card, 1, writeTrigReg, writeTriggerVal);
			}

			DateTime timeout = DateTime.Now.AddSeconds(10);
			bool isCardDataSame = false;
			// A true result needs both the writes and the read-back to succeed. The loop ends at
			// the first match or after 10 seconds.
			while (DateTime.Now < timeout && !isCardDataSame)
			{
                MyCommController.I2CRead(readCard, 0, FullPageSize, out cardData);
				if (cardData[9] == temp0 && cardData[10] == temp1 && cardData[11] == temp2)
				{
					isCardDataSame = true;
				}			
			}
			this.FreeCursor();
			return fault & isCardDataSame;
		}

		/// <summary>
		///  Apply the temp settings to the card configuration bits for 132(Ethernet 1). 
		/// </summary>
		/// <returns>
		/// True if the writes and read back was successful, false otherwise.
		/// </returns>
		private bool ApplyEthernet1ConfigurationSettings()
		{
			this.SetCursorToWait();
			int card = 1 + (int)this.Slot;
			int readCard = (int)(this.IsFarCard ? (Slots)(0x20 + (int)this.Slot) : this.Slot);
			// CU1 settings go as two bytes to 0x10 (console) or 0x20 (remote), and the card
			// reports them at page offsets 132 and 133.
			int reg = (this.IsFarCard) ? REMOTE_CU1_SETTINGS : CONSOLE_CU1_SETTINGS;

			// temp and return var
			bool fault = true;
			byte temp0 = 0;
			byte temp1 = 0;
			byte[] cardData = new byte[FullPageSize];
			// configuration "page byte 1"
			temp0 = (!this.TempIs10FullAdCU1) ? temp0.SetBit(0) : temp0.ClearBit(0);
			// Same inverted layout as Get_PHY_Advertisement, so an advertised speed leaves its bit
			// clear. The second byte carries only link-fault pass-through, in bit 0.
			temp0 = (!this.TempIs100FullAdCU1) ? temp0.SetBit(1) : temp0.ClearBit(1);
			temp0 = (!this.TempIs1000FullAdCU1) ? temp0.SetBit(2) : temp0.ClearBit(2);
			temp0 = (this.TempIsMasterPreferedCU1) ? temp0.SetBit(3) : temp0.ClearBit(3);
			temp0 = (!this.TempIsMasterSlaveAutoCU1) ? temp0.SetBit(4) : temp0.ClearBit(4);
			temp0 = (!this.TempIs10HalfAdCU1) ? temp0.SetBit(5) : temp0.ClearBit(5);
			temp0 = (!this.TempIs100HalfAdCU1) ? temp0.SetBit(6) : temp0.ClearBit(6);
			temp0 = (!this.TempIs1000HalfAdCU1) ? temp0.SetBit(7) : temp0.ClearBit(7);
			// configuration "page byte 2"
			temp1 = (this.TempIsLinkFaultPassThroughEnCU1) ? temp1.SetBit(0) : temp1.ClearBit(0);

			// write config to card
			fault &= MyCommController.I2CWrite(card, 1, reg + 0, temp0);
			fault &= MyCommController.I2CWrite(card, 1, reg + 1, temp1);

			// trigger
			int writeTrigReg = (this.IsFarCard) ? REMOTE_WRT_TRIG : CONSOLE_WRT_TRIG;
			byte writeTriggerVal = cardData[writeTrigReg];
			// Write the "0" value to trigger Reg to start change.
			writeTriggerVal = 0x00;
			fault &= MyCommController.I2CWrite(card, 1, writeTrigReg, writeTriggerVal);

			// Read back the trigger\write register and increment it if the value is 0. 
			fault &= MyCommController.I2CRead(card, 0, FullPageSize, out cardData);
			if (fault && (cardData[writeTrigReg] == writeTriggerVal))
			{
				// Trigger value 1 commits CU1; ApplyEthernet2ConfigurationSettings uses 2.
				writeTriggerVal = 0x01;
				MyCommController.Delay(3000);
				fault &= MyCommController.I2CWrite(card, 1, writeTrigReg, writeTriggerVal);
			}

			// check if card has configuration 
			DateTime timeout = DateTime.Now.AddSeconds(10);
			bool isCardDataSame = false;

			while (DateTime.Now < timeout && !isCardDataSame)
			{
				MyCommController.I2CRead(readCard, 0, FullPageSize, out cardData);
				// Offsets 132 and 133 are 0x84 and 0x85, FPGA_REG_PHY1_CONFIG_1 and _2.
				if (cardData[132] == temp0 && cardData[133] == temp1)
				{
					isCardDataSame = true;
				}
			}
			this.FreeCursor();
			return fault & isCardDataSame;
		}

		/// <summary>
		///  Apply the temp settings to the card configuration bits for 135(Ethernet 2). 
		/// </summary>
		/// <returns>
		/// True if the writes and read back was successful, false otherwise.
		/// </returns>
		private bool ApplyEthernet2ConfigurationSettings()
		{
			this.SetCursorToWait();
			int card = 1 + (int)this.Slot;
			int readCard = (int)(this.IsFarCard ? (Slots)(0x20 + (int)this.Slot) : this.Slot);
			int reg = (this.IsFarCard) ? REMOTE_CU2_SETTINGS : CONSOLE_CU2_SETTINGS;

			// temp and return var
			bool fault = true;
			byte temp0 = 0;
			byte temp1 = 0;
			byte[] cardData = new byte[FullPageSize];
			// configuration "page byte 1"
			temp0 = (!this.TempIs10FullAdCU2) ? temp0.SetBit(0) : temp0.ClearBit(0);
			temp0 = (!this.TempIs100FullAdCU2) ? temp0.SetBit(1) : temp0.ClearBit(1);
			temp0 = (!this.TempIs1000FullAdCU2) ? temp0.SetBit(2) : temp0.ClearBit(2);
			temp0 = (this.TempIsMasterPreferedCU2) ? temp0.SetBit(3) : temp0.ClearBit(3);
			temp0 = (!this.TempIsMasterSlaveAutoCU2) ? temp0.SetBit(4) : temp0.ClearBit(4);
			temp0 = (!this.TempIs10HalfAdCU2) ? temp0.SetBit(5) : temp0.ClearBit(5);
			temp0 = (!this.TempIs100HalfAdCU2) ? temp0.SetBit(6) : temp0.ClearBit(6);
			temp0 = (!this.TempIs1000HalfAdCU2) ? temp0.SetBit(7) : temp0.ClearBit(7);
			// configuration "page byte 2"
			temp1 = (this.TempIsLinkFaultPassThroughEnCU2) ? temp1.SetBit(0) : temp1.ClearBit(0);
			// write config to card
			fault &= MyCommController.I2CWrite(card, 1, reg + 0, temp0);
			fault &= MyCommController.I2CWrite(card, 1, reg + 1, temp1);

			// trigger register
			int writeTrigReg = (this.IsFarCard) ? REMOTE_WRT_TRIG : CONSOLE_WRT_TRIG;
			byte writeTriggerVal = cardData[writeTrigReg];
			// Write the "0" value to trigger Reg to start change.
			writeTriggerVal = 0x00;
			fault &= MyCommController.I2CWrite(card, 1, writeTrigReg, writeTriggerVal);

			// Read back the trigger\write register and increment it if the value is 0. 
			fault &= MyCommController.I2CRead(card, 0, FullPageSize, out cardData);
			if (fault && (cardData[writeTrigReg] == writeTriggerVal))
			{
				writeTriggerVal = 0x02;
				MyCommController.Delay(3000);
				fault &= MyCommController.I2CWrite(card, 1, writeTrigReg, writeTriggerVal);
			}

			// check if card has configuration 
			DateTime timeout = DateTime.Now.AddSeconds(10);
			bool isCardDataSame = false;

			while (DateTime.Now < timeout && !isCardDataSame)
			{
                MyCommController.I2CRead(readCard, 0, FullPageSize, out cardData);
				// Offsets 135 and 136 are 0x87 and 0x88, FPGA_REG_PHY2_CONFIG_1 and _2.
				if (cardData[135] == temp0 && cardData[136] == temp1)
				{
					isCardDataSame = true;
				}
			}
			this.FreeCursor();
			return fault & isCardDataSame;
		}

		private byte PopulateAutonegFromArray(EXCuPort port,byte[] arr)
		{
			byte temp = 0;
			if (port == CuPort1)
			{
				// These offsets are the PHY register copies. For PHY1, 102–103 are register 4
				// (0x66–0x67) and 105 is register 9's high byte (0x69); PHY2 uses 148–149
				// (0x94–0x95) and 151 (0x97). The bits land in Get_PHY_Advertisement's layout,
				// inverted the same way.
				temp = arr[103].BitIsSet(0) ? temp.ClearBit(1) : temp.SetBit(1);
				temp = arr[102].BitIsSet(5) ? temp.ClearBit(5) : temp.SetBit(5);
				temp = arr[102].BitIsSet(6) ? temp.ClearBit(0) : temp.SetBit(0);
				temp = arr[102].BitIsSet(7) ? temp.ClearBit(6) : temp.SetBit(6);
				temp = arr[105].BitIsSet(0) ? temp.ClearBit(7) : temp.SetBit(7);
				temp = arr[105].BitIsSet(1) ? temp.ClearBit(2) : temp.SetBit(2);
				temp = arr[105].BitIsSet(3) ? temp.SetBit(3) : temp.ClearBit(3);
				temp = arr[105].BitIsSet(4) ? temp.SetBit(4) : temp.ClearBit(4);
			}
			else
			{
				temp = arr[149].BitIsSet(0) ? temp.ClearBit(1) : temp.SetBit(1);
				temp = arr[148].BitIsSet(5) ? temp.ClearBit(5) : temp.SetBit(5);
				temp = arr[148].BitIsSet(6) ? temp.ClearBit(0) : temp.SetBit(0);
				temp = arr[148].BitIsSet(7) ? temp.ClearBit(6) : temp.SetBit(6);
				temp = arr[151].BitIsSet(0) ? temp.ClearBit(7) : temp.SetBit(7);
				temp = arr[151].BitIsSet(1) ? temp.ClearBit(2) : temp.SetBit(2);
				temp = arr[151].BitIsSet(3) ? temp.SetBit(3) : temp.ClearBit(3);
				temp = arr[151].BitIsSet(4) ? temp.SetBit(4) : temp.ClearBit(4);
			}
			return temp;
		}

		private byte PopulateForceFromArray(EXCuPort port, byte[] arr)
		{
			byte temp = 0;
			if (port == CuPort1)
			{
				// 133 is PHY1_CONFIG_2 (link-fault pass-through) and 99 is PHY1 register 0's high
				// byte, which gives bit 1 set when auto-negotiation is off. Rev5 speed and duplex
				// come from 112 (LAN8810 register 31, 0x70), other revisions from 111 (DP83867
				// register 17 high byte, 0x6F). PHY2 uses 136, 145, 158 and 157.
				temp = arr[133].BitIsSet(0) ? temp.SetBit(0) : temp.ClearBit(0);
				temp = arr[99].BitIsSet(4) ? temp.ClearBit(1) : temp.SetBit(1);
				if (HWRevision == ExPcbaRevision.Rev5)
				{
					// A pattern of 11 sets bit 3 (1000), 10 sets bit 2 (100), and anything else
					// leaves both clear (10), matching Get_PHY_Force.
					temp = arr[112].BitIsSet(3) && arr[112].BitIsSet(2) ? temp.SetBit(3) : temp.ClearBit(3);
					temp = arr[112].BitIsSet(3) && !arr[112].BitIsSet(2) ? temp.SetBit(2) : temp.ClearBit(2);
					temp = arr[112].BitIsSet(4) ? temp.SetBit(4) : temp.ClearBit(4);
				}
				else
				{
					temp = arr[111].BitIsSet(7) ? temp.SetBit(3) : temp.ClearBit(3);
					temp = arr[111].BitIsSet(6) ? temp.SetBit(2) : temp.ClearBit(2);
					temp = arr[111].BitIsSet(5) ? temp.SetBit(4) : temp.ClearBit(4);
				}
			}
			else
			{
				temp = arr[136].BitIsSet(0) ? temp.SetBit(0) : temp.ClearBit(0);
				temp = arr[145].BitIsSet(4) ? temp.ClearBit(1) : temp.SetBit(1);
				if (HWRevision == ExPcbaRevision.Rev5)
				{
					temp = arr[158].BitIsSet(3) && arr[158].BitIsSet(2) ? temp.SetBit(3) : temp.ClearBit(3);
					temp = arr[158].BitIsSet(3) && !arr[158].BitIsSet(2) ? temp.SetBit(2) : temp.ClearBit(2);
					temp = arr[158].BitIsSet(4) ? temp.SetBit(4) : temp.ClearBit(4);
				}
				else
				{
					temp = arr[157].BitIsSet(7) ? temp.SetBit(3) : temp.ClearBit(3);
					temp = arr[157].BitIsSet(6) ? temp.SetBit(2) : temp.ClearBit(2);
					temp = arr[157].BitIsSet(5) ? temp.SetBit(4) : temp.ClearBit(4);
				}
			}
			return temp;
		}
		#endregion Connection Settings (I2C)
		#region Mouse Cursor
		private void SetCursorToWait()
		{
			// Dispatcher.Invoke blocks until the UI thread has changed the cursor.
			Application.Current.Dispatcher.Invoke(new Action(() =>
				{
					System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
				}));
		}
		private void FreeCursor()
		{
			Application.Current.Dispatcher.Invoke(new Action(() =>
			{
				System.Windows.Input.Mouse.OverrideCursor = null;
			}));
		}
		#endregion Mouse Cursor

		private bool LockEXConfig()
		{
			this.SetCursorToWait();
			int card = 1 + (int)this.Slot;
			int reg = EX_EEPROM_LOCK_REG;
			bool fault = true;
			// EX_Lock is written whatever the revision.
			byte writeval = EX_Lock;

			if (Convert.ToInt16(FPGARevision, 16) >= 0xB2)
			{
				//locks the EEPROM from being written to.//
				writeval = EX_Lock;
			}

			fault &= MyCommController.I2CWrite(card, 1, reg, writeval);
			MyCommController.Delay(2000);
			this.FreeCursor();
			return fault;
		}

		private bool UnlockEXConfig()
		{
			this.SetCursorToWait();
			int card = 1 + (int)this.Slot;
			int reg = EX_EEPROM_LOCK_REG;
			bool fault = true;
			byte writeval = 0;

			// Below revision 0xB2 the value stays 0, the same as EX_Lock, so the call then writes
			// the lock value.
			if (Convert.ToInt16(FPGARevision, 16) >= 0xB2)
			{
				//unlocks the EEPROM.//
				writeval = EX_Unlock;
			}

			fault &= MyCommController.I2CWrite(card, 1, reg, writeval);
			// There is no read-back, so IsEXLocked and IsEXUnlocked change only after the next
			// RefreshFPGA1.
			MyCommController.Delay(2000);
			this.FreeCursor();
			return fault;
		}

		#endregion Private Methods

		#region Commands

		private RelayCommand _setConfigurationCommand;

        public RelayCommand SetConfigurationCommand
		{
			get
			{
				if (this._setConfigurationCommand == null)
				{
					this._setConfigurationCommand = new RelayCommand(() =>
					{
						try
						{
							if (!this.ApplyConfigurationSettings())
							{
								MessageBox.Show("Command Error!", "Error", MessageBoxButton.OK, MessageBoxImage.Error);                                
							}
						}
						catch (Exception)
						{
							MessageBox.Show("Command Error!", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
							// The apply methods set the wait cursor and free it only on their
							// normal path, so without this call an exception would leave it set.
							this.FreeCursor();
						}
					});
				}

				return this._setConfigurationCommand;
			}
		}

        private RelayCommand _restoreCurrentSettingsCommand;
        public RelayCommand RestoreCurrentSettingsCommand
		{
			get
			{
				if (this._restoreCurrentSettingsCommand == null)
				{
					this._restoreCurrentSettingsCommand = new RelayCommand(() =>
					{
						this.RestoreConfigSettingsToCurrent();
					});
				}

				return this._restoreCurrentSettingsCommand;
			}
		}

        private RelayCommand _resetPacketCountersCommand;
        public RelayCommand ResetPacketCountersCommand
		{
			get
			{
				if (this._resetPacketCountersCommand == null)
				{
					this._resetPacketCountersCommand = new RelayCommand(() =>
					{
						if (!this.ResetPacketCounters())
							MessageBox.Show("Command Error!", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
					});
				}

				return this._resetPacketCountersCommand;
			}
		}

		private RelayCommand _applyEthCu1ConfigsCommand;
        public RelayCommand ApplyEthCu1ConfigsCommand
		{
			get
			{
				if (this._applyEthCu1ConfigsCommand == null)
				{
					this._applyEthCu1ConfigsCommand = new RelayCommand(() =>
					{
						try
						{
							if (!this.ApplyEthForceCfg(CuPort1))
							{
								MessageBox.Show("Command Error!", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
							}
						}
						catch (Exception)
						{
							MessageBox.Show("Command Error!", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
							this.FreeCursor();
						}
					});
				}

				return this._applyEthCu1ConfigsCommand;
			}
		}
		
		private RelayCommand _applyEthCu2ConfigsCommand;
        public RelayCommand ApplyEthCu2ConfigsCommand
		{
			get
			{
				if (this._applyEthCu2ConfigsCommand == null)
				{
					this._applyEthCu2ConfigsCommand = new RelayCommand(() =>
					{
						try
						{
							if (!this.ApplyEthForceCfg(CuPort2))
							{
								MessageBox.Show("Command Error!", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
							}
						}
						catch (Exception)
						{
							MessageBox.Show("Command Error!", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
							this.FreeCursor();
						}
					});
				}

				return this._applyEthCu2ConfigsCommand;
			}
		}

		//Commands for writing individual ethernet bits immediately upon button click
		private RelayCommand<object> _clearEthernetConfigBit;
        public RelayCommand<object> ClearEthernet1ConfigBitCommand
		{
			get
			{
				if (this._clearEthernetConfigBit == null)
				{
					this._clearEthernetConfigBit = new RelayCommand<object>(p =>
					{
						byte configVal1, configVal2;

						// The live page is read first so every Temp flag starts from the card's
						// current bits, and only the clicked setting differs before the apply.
						int card = (int)(IsFarCard ? (Slots)(0x20 + (int)Slot) : Slot);
						int reg = 0x84;
						byte[] cardData = new byte[FullPageSize];
						this.MyCommController.I2CRead(card, 0, FullPageSize, out cardData);
						configVal1 = cardData[reg];
						configVal2 = cardData[reg + 1];

						TempIs10FullAdCU1 = !configVal1.BitIsSet(0);
						TempIs100FullAdCU1 = !configVal1.BitIsSet(1);
						TempIs1000FullAdCU1 = !configVal1.BitIsSet(2);
						TempIsMasterPreferedCU1 = configVal1.BitIsSet(3);
						TempIsMasterSlaveAutoCU1 = !configVal1.BitIsSet(4);
						TempIs10HalfAdCU1 = !configVal1.BitIsSet(5);
						TempIs100HalfAdCU1 = !configVal1.BitIsSet(6);
						TempIs1000HalfAdCU1 = !configVal1.BitIsSet(7);
						TempIsLinkFaultPassThroughEnCU1 = configVal2.BitIsSet(0);
						TempIsSpeedSyncCU1 = configVal2.BitIsSet(7);
						TempIsCU1PortSlave = configVal2.BitIsSet(6);

						// p is the command parameter as a string. For cases 0–7 the index is the
						// card bit in the first byte. "Clear" sets advertisement flags true,
						// because an advertised speed has its card bit clear, and sets master
						// preferred false. Values outside 0–10 change nothing, and the current
						// settings are written back unchanged.
						switch (Int32.Parse((string)p))
						{
							case 0:
								TempIs10FullAdCU1 = true;
								break;

							case 1:
								TempIs100FullAdCU1 = true;
								break;

							case 2:
								TempIs1000FullAdCU1 = true;
								break;

							case 3:
								TempIsMasterPreferedCU1 = false;
								break;

							case 4:
								TempIsMasterSlaveAutoCU1 = true;
								break;

							case 5:
								TempIs10HalfAdCU1 = true;
								break;

							case 6:
								TempIs100HalfAdCU1 = true;
								break;

							case 7:
								TempIs1000HalfAdCU1 = true;
								break;

							case 8:
								TempIsLinkFaultPassThroughEnCU1 = false;
								break;

							case 9:
								TempIsSpeedSyncCU1 = false;
								break;

							case 10:
								TempIsCU1PortSlave = false;
								break;
						}

						try
						{
							if (!this.ApplyEthernet1ConfigurationSettings())
							{
								MessageBox.Show("Command Error!", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
							}
						}
						catch (Exception)
						{
							MessageBox.Show("Command Error!", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
							this.FreeCursor();
						}
					});
				}

				return this._clearEthernetConfigBit;
			}
		}

		private RelayCommand<object> _setEthernet1ConfigBit;
        public RelayCommand<object> SetEthernet1ConfigBitCommand
		{
			get
			{
				if (this._setEthernet1ConfigBit == null)
				{
					this._setEthernet1ConfigBit = new RelayCommand<object>(p =>
					{
						byte configVal1, configVal2;

						int card = (int)(IsFarCard ? (Slots)(0x20 + (int)Slot) : Slot);
						int reg = 0x84;
						byte[] cardData = new byte[FullPageSize];
						this.MyCommController.I2CRead(card, 0, FullPageSize, out cardData);
						configVal1 = cardData[reg];
						configVal2 = cardData[reg + 1];

						TempIs10FullAdCU1 = !configVal1.BitIsSet(0);
						TempIs100FullAdCU1 = !configVal1.BitIsSet(1);
						TempIs1000FullAdCU1 = !configVal1.BitIsSet(2);
						TempIsMasterPreferedCU1 = configVal1.BitIsSet(3);
						TempIsMasterSlaveAutoCU1 = !configVal1.BitIsSet(4);
						TempIs10HalfAdCU1 = !configVal1.BitIsSet(5);
						TempIs100HalfAdCU1 = !configVal1.BitIsSet(6);
						TempIs1000HalfAdCU1 = !configVal1.BitIsSet(7);
						TempIsLinkFaultPassThroughEnCU1 = configVal2.BitIsSet(0);
						TempIsSpeedSyncCU1 = configVal2.BitIsSet(7);
						TempIsCU1PortSlave = configVal2.BitIsSet(6);

						// Mirror of the clear command: each case sets the card bit. Advertisement
						// flags therefore go false, while master preferred, pass-through and the
						// others go true.
						switch (Int32.Parse((string)p))
						{
							case 0:
								TempIs10FullAdCU1 = false;
								break;

							case 1:
								TempIs100FullAdCU1 = false;
								break;

							case 2:
								TempIs1000FullAdCU1 = false;
								break;

							case 3:
								TempIsMasterPreferedCU1 = true;
								break;

							case 4:
								TempIsMasterSlaveAutoCU1 = false;
								break;

							case 5:
								TempIs10HalfAdCU1 = false;
								break;

							case 6:
								TempIs100HalfAdCU1 = false;
								break;

							case 7:
								TempIs1000HalfAdCU1 = false;
								break;

							case 8:
								TempIsLinkFaultPassThroughEnCU1 = true;
								break;

							case 9:
								TempIsSpeedSyncCU1 = true;
								break;

							case 10:
								TempIsCU1PortSlave = true;
								break;
						}

						try
						{
							if (!this.ApplyEthernet1ConfigurationSettings())
							{
								MessageBox.Show("Command Error!", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
							}
						}
						catch (Exception)
						{
							MessageBox.Show("Command Error!", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
							this.FreeCursor();
						}
					});
				}

				return this._setEthernet1ConfigBit;
			}
		}

		private RelayCommand<object> _clearEthernet2ConfigBit;
        public RelayCommand<object> ClearEthernet2ConfigBitCommand
		{
			get
			{
				if (this._clearEthernet2ConfigBit == null)
				{
					this._clearEthernet2ConfigBit = new RelayCommand<object>(p =>
					{
						byte configVal1, configVal2;

						int card = (int)(IsFarCard ? (Slots)(0x20 + (int)Slot) : Slot);
						// CU2 settings live at 0x87–0x88, three bytes after CU1's 0x84–0x85.
						int reg = 0x87;
						byte[] cardData = new byte[FullPageSize];
						this.MyCommController.I2CRead(card, 0, FullPageSize, out cardData);
						configVal1 = cardData[reg];
						configVal2 = cardData[reg + 1];

						TempIs10FullAdCU2 = !configVal1.BitIsSet(0);
						TempIs100FullAdCU2 = !configVal1.BitIsSet(1);
						TempIs1000FullAdCU2 = !configVal1.BitIsSet(2);
						TempIsMasterPreferedCU2 = configVal1.BitIsSet(3);
						TempIsMasterSlaveAutoCU2 = !configVal1.BitIsSet(4);
						TempIs10HalfAdCU2 = !configVal1.BitIsSet(5);
						TempIs100HalfAdCU2 = !configVal1.BitIsSet(6);
						TempIs1000HalfAdCU2 = !configVal1.BitIsSet(7);
						TempIsLinkFaultPassThroughEnCU2 = configVal2.BitIsSet(0);
						TempIsSpeedSyncCU2 = configVal2.BitIsSet(7);
						TempIsCU2PortSlave = configVal2.BitIsSet(6);
						
						switch (Int32.Parse((string)p))
						{
							case 0:
								TempIs10FullAdCU2 = true;
								break;

							case 1:
								TempIs100FullAdCU2 = true;
								break;

							case 2:
								TempIs1000FullAdCU2 = true;
								break;

							case 3:
								TempIsMasterPreferedCU2 = false;
								break;

							case 4:
								TempIsMasterSlaveAutoCU2 = true;
								break;

                            case 5:
                                TempIs10HalfAdCU2 = true;
                                break;

                            case 6:
                                TempIs100HalfAdCU2 = true;
                                break;

                            case 7:
                                TempIs1000HalfAdCU2 = true;
                                break;

							case 8:
								TempIsLinkFaultPassThroughEnCU2 = false;
								break;

							case 9:
								TempIsSpeedSyncCU2 = false;
								break;

							case 10:
								TempIsCU2PortSlave = false;
								break;
						}
						
						try
						{
							if (!this.ApplyEthernet2ConfigurationSettings())
							{
								MessageBox.Show("Command Error!", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
							}
						}
						catch (System.Exception)
						{
							MessageBox.Show("Command Error!", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
							this.FreeCursor();
						}
					});
				}
				return _clearEthernet2ConfigBit;
			}
		}

		private RelayCommand<object> _setEthernet2ConfigBit;
        public RelayCommand<object> SetEthernet2ConfigBitCommand
		{
			get
			{
				if (this._setEthernet2ConfigBit == null)
				{
					this._setEthernet2ConfigBit = new RelayCommand<object>(p =>
					{
						byte configVal1, configVal2;
						int card = (int)(IsFarCard ? (Slots)(0x20 + (int)Slot) : Slot);
						int reg = 0x87;
						byte[] cardData = new byte[FullPageSize];
						this.MyCommController.I2CRead(card, 0, FullPageSize, out cardData);
						configVal1 = cardData[reg];
						configVal2 = cardData[reg + 1];

						TempIs10FullAdCU2 = !configVal1.BitIsSet(0);
						TempIs100FullAdCU2 = !configVal1.BitIsSet(1);
						TempIs1000FullAdCU2 = !configVal1.BitIsSet(2);
						TempIsMasterPreferedCU2 = configVal1.BitIsSet(3);
						TempIsMasterSlaveAutoCU2 = !configVal1.BitIsSet(4);
						TempIs10HalfAdCU2 = !configVal1.BitIsSet(5);
						TempIs100HalfAdCU2 = !configVal1.BitIsSet(6);
						TempIs1000HalfAdCU2 = !configVal1.BitIsSet(7);
						TempIsLinkFaultPassThroughEnCU2 = configVal2.BitIsSet(0);

						switch (Int32.Parse((string)p))
						{
							case 0:
								TempIs10FullAdCU2 = false;
								break;

							case 1:
								TempIs100FullAdCU2 = false;
								break;

							case 2:
								TempIs1000FullAdCU2 = false;
								break;

							case 3:
								TempIsMasterPreferedCU2 = true;
								break;

							case 4:
								TempIsMasterSlaveAutoCU2 = false;
								break;

							case 5:
								TempIs10HalfAdCU2 = false;
								break;

							case 6:
								TempIs100HalfAdCU2 = false;
								break;

							case 7:
								TempIs1000HalfAdCU2 = false;
								break;

							case 8:
								TempIsLinkFaultPassThroughEnCU2 = true;
								break;
						}

						try
						{
							if (!this.ApplyEthernet2ConfigurationSettings())
							{
								MessageBox.Show("Command Error!", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
							}
						}
						catch (System.Exception)
						{
							MessageBox.Show("Command Error!", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
							this.FreeCursor();
						}
					});
				}
				return _setEthernet2ConfigBit;
			}
		}

		private RelayCommand _setEXLockCommand;
        public RelayCommand SetEXLockCommand
		{
			get
			{
				if (this._setEXLockCommand == null)
				{
					this._setEXLockCommand = new RelayCommand(() =>
					{
						this.LockEXConfig();
					});
				}

				return this._setEXLockCommand;
			}
		}

		private RelayCommand _setEXUnlockCommand;
        public RelayCommand SetEXUnlockCommand
		{
			get
			{
				if (this._setEXUnlockCommand == null)
				{
					this._setEXUnlockCommand = new RelayCommand(() =>
					{
						this.UnlockEXConfig();
					});
				}

				return this._setEXUnlockCommand;
			}
		}

		#endregion Commands
	}
}
