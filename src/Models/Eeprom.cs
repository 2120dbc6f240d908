/*
 * Holds and decodes the configuration pages of the 914-HDE card's EEPROMs for a WPF diagnostics
 * view. Each RefreshEepromNData method reads one whole 256-byte page over I2C through
 * MyCommController. It picks the near or far bus address by its flag and, on success, hands the
 * page to the FormattedData base under a key: E0–E7, plus E6LinkPartner for the other side's page
 * 6. The read-only properties decode bits, 16-bit words and ASCII text from _rawData under the
 * same keys without any checks, so the page a property reads should be refreshed first. Page 7
 * decides console versus remote, and several page 6 properties depend on that. The four Temp LS
 * properties stage a low-speed channel setup, which the two relay commands either write to the
 * card or reload from the current page.
 */
namespace Model914.Diagnostics.Models
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using Model914.Diagnostics.Utilities;
    using System.ComponentModel;

    using System.Windows;
    using System.Windows.Input;

    using MvvmFoundation.Wpf;

    /// <summary>
    /// This class represents the eeproms on the 914-HDE Card.  It is very portable and can be
    /// used in any derivative application.
    /// </summary>
    public class Eeprom : FormattedData
    {
        // Constants
        // ***********************************************

        private static readonly Dictionary<string, int> RawDataConfigs = new Dictionary<string, int>()
                                                                             {
                                                                                 {E0, FullPageSize},
                                                                                 {E1, FullPageSize},
                                                                                 {E2, FullPageSize},
                                                                                 {E3, 256},
                                                                                 {E4, 256},
                                                                                 {E5, 256},
                                                                                 {E6, 256},
                                                                                 {E7, 256},
                                                                                {E6LP, FullPageSize}

                                                                             };

        /// <summary>
        /// Every entry in RawDataConfigs is sized 256, whether written as FullPageSize or as the
        /// literal. The constructor passes that table to the FormattedData base, and each Refresh
        /// method reads exactly this many bytes starting at offset 0.
        /// </summary>
        public const int FullPageSize = 256;
        /// <summary>
        /// Keys for the eight local pages. The same strings key RawDataConfigs, the indexer writes
        /// in the Refresh methods and every _rawData lookup, so a renamed key must change in all
        /// three places.
        /// </summary>
        private const string E0 = "E0";
        private const string E1 = "E1";
        private const string E2 = "E2";
        private const string E3 = "E3";
        private const string E4 = "E4";
        private const string E5 = "E5";
        private const string E6 = "E6";
        private const string E7 = "E7";
        /// <summary>
        /// Key for page 6 as read from the link partner's address by RefreshLPEeprom6Data. The LP
        /// properties read it, and so does the far-remote branch of the LSCHxType getters.
        /// </summary>
        private const string E6LP = "E6LinkPartner";

        //*************LED Header Definitions*******
        // Bit Position of J9 Pin 2 within register
        const int BIT_LED_HEADER_J9_PIN2 = 0;
        // Bit Position of J9 Pin 3 within register
        const int BIT_LED_HEADER_J9_PIN3 = 1;
        // Bit Position of J9 Pin 4 within register
        const int BIT_LED_HEADER_J9_PIN4 = 2;
        // Bit Position of J9 Pin 5 within register
        const int BIT_LED_HEADER_J9_PIN5 = 3;
        // Bit Position of J9 Pin 6 within register
        const int BIT_LED_HEADER_J9_PIN6 = 4;
        // Bit Position of J9 Pin 7 within register
        const int BIT_LED_HEADER_J9_PIN7 = 5;
        // Bit Position of J9 Pin 8 within register
        const int BIT_LED_HEADER_J9_PIN8 = 6;
        // Bit Position of J9 Pin 9 within register
        const int BIT_LED_HEADER_J9_PIN9 = 7;
        //******************************************

        //*************Advanced Options Definitions*******
        // Bit position to use when accessing the Advanced Options Register
        //   Selets if the board is link master or slave.
        public const int BIT_ENET_SLAVE_OR_MASTER = 0;
        // Bit position to use when accessing the Advanced Options Register
        //   Selets if 10/100 speed sync is enabled.
        public const int BIT_ENET_SPEED_SYNC = 1;
        // Bit position to use when accessing the Advanced Options Register
        //   Selects if the Link Fault Pass Through feature is enabled.  
        //   Ignored when the board is hardware set to be a slave.
        public const int BIT_ENET_LINK_FALUT_PASS_TRHU = 2;
        // Traded HD Bias for Ethernet Handling
        public const int BIT_ENET_TRADE_HD_FOR_1000BT = 3;

        /// <summary>
        /// Byte offsets inside page 6, paired console then remote: 0x0A/0x0B hold the LED header
        /// bits, 0x0C/0x0D the advanced Ethernet bits and 0x0E/0x0F the LS channel type bits.
        /// ApplyLSConfigurationSettings writes offsets 14 and 15, which are 0x0E and 0x0F, and
        /// checks its readback at these constants.
        /// </summary>
        public const byte EEPROM6_REG_CON_LED_HEADER_DIR = 0x0A;
        public const byte EEPROM6_REG_REM_LED_HEADER_DIR = 0x0B;
        public const byte EEPROM6_REG_CON_ADV_ENET_SETTINGS = 0x0C;
        public const byte EEPROM6_REG_REM_ADV_ENET_SETTINGS = 0x0D;
        public const byte EEPROM6_REG_CON_LSCHTYPE = 0x0E;
        public const byte EEPROM6_REG_REM_LSCHTYPE = 0x0F;

        /// <summary>
        /// Console serial offsets: each config byte is followed by its two timeout bytes at +1 and
        /// +2. The local SerCon getters use the literals 0x10, 0x11, 0x13 and 0x14 for the same
        /// offsets, while the link-partner protocol, termination and timeout-flag getters use these
        /// names.
        /// </summary>
        const byte EEPROM6_REG_CON_SER1_CONFIG = 0x10;
        const byte EEPROM6_REG_CON_SER1_TIMEOUT_LSB = 0x11;
        const byte EEPROM6_REG_CON_SER1_TIMEOUT_MSB = 0x12;
        const byte EEPROM6_REG_CON_SER2_CONFIG = 0x13;
        const byte EEPROM6_REG_CON_SER2_TIMEOUT_LSB = 0x14;
        const byte EEPROM6_REG_CON_SER2_TIMEOUT_MSB = 0x15;

        /// <summary>
        /// Remote-port offsets start at 0x20 and use the same layout: a config byte, then the low
        /// and high timeout bytes.
        /// </summary>
        const byte EEPROM6_REG_REM_SER1_CONFIG = 0x20;
        const byte EEPROM6_REG_REM_SER1_TIMEOUT_LSB = 0x21;
        const byte EEPROM6_REG_REM_SER1_TIMEOUT_MSB = 0x22;
        const byte EEPROM6_REG_REM_SER2_CONFIG = 0x23;
        const byte EEPROM6_REG_REM_SER2_TIMEOUT_LSB = 0x24;
        const byte EEPROM6_REG_REM_SER2_TIMEOUT_MSB = 0x25;

        // Scale factor to convert FPGA timeout value to seconds
        const double FPGA_SERIAL_TIMEOUT_MINIMUM = 0.2692;
        // These two timeout settings are only used for RS-485 and act in the TTL mode (setting grounds the timeout).
        // The short timeout is not intended to be used.  2us timeout is the minimum the FPGA supports.
        const double SHORT_TIMEOUT_485 = 2;
        // The 1 second timeout is the maximum supported by the FPGA, so this is the only setting fore RS-485.
        const double LONG_TIMEOUT_485 = 1000;
        //******************************************

        // Fields
        // ***********************************************
        private FPGA _fpga;
        private CommController _myCommController;
        /// <summary>
        /// Starts true, and while it is true IsConsole reports false without reading page 7. A
        /// successful RefreshEeprom7Data clears it, and so does any read of Description. The field
        /// is public, so other code can also set it back.
        /// </summary>
        public bool _firstRead = true;
        /// <summary>
        /// Set from the constructor's isFarSide. The LSCHxType getters combine it with IsConsole to
        /// choose which page 6 byte to decode. The Refresh methods take their own isFarCard
        /// argument and do not read this field.
        /// </summary>
        private bool _isFarCard;

        // Specific LS Channel Configuration fields used until the configuration command
        // is issued.
        private LSChannelType _tempCONCH1LSType;
        private LSChannelType _tempCONCH2LSType;
        private LSChannelType _tempCONCH3LSType;
        private LSChannelType _tempCONCH4LSType;
        /// <summary>
        /// Both commands are created on the first read of their property and then cached, so a
        /// binding receives the same RelayCommand instance on every read.
        /// </summary>
        RelayCommand _setLSConfigurationCommand;
        RelayCommand _restoreCurrentLSSettingsCommand;

        // Constructors
        // ***********************************************
        /// <summary>
        /// Initializes a new instance of the Eeprom class.
        /// </summary>
        /// <param name="comms">
        /// The communication controller the card uses to acccess it's eeprom.
        /// </param>
        /// <param name="isFarSide">
        /// Denotes if the object being constructed is on the remote side (far side).
        /// </param>
        public Eeprom(CommController comms, bool isFarSide)
            : base(RawDataConfigs)
        {
            // The controller must be set before any Refresh method or ApplyLSConfigurationSettings
            // runs, because those methods reach the I2C bus only through MyCommController.
            MyCommController = comms;
            IsFarCard = isFarSide;
        }

        // Properties
        // ***********************************************
        public FPGA FPGA
        {
            get
            {
                return _fpga;
            }

            set
            {
                _fpga = value;

                // notify
                OnPropertyChanged("FPGA");
            }
        }

        public CommController MyCommController
        {
            get
            {
                return _myCommController;
            }

            set
            {
                _myCommController = value;

                // notify the view
                OnPropertyChanged("MyCommController");
            }
        }

        /// <summary>
        /// Changing this flag changes which byte the LSCHxType getters decode. The setter raises a
        /// notification only for IsFarCard, not for the LS type properties.
        /// </summary>
        public bool IsFarCard
        {
            get
            {
                return _isFarCard;
            }

            set
            {
                _isFarCard = value;

                // notify the view
                OnMyPropertyChanged("IsFarCard");
            }
        }

        public bool IsConsole
        {
            get
            {
                try
                {
                    // Until page 7 has been read successfully, or Description has been read, the
                    // card counts as not a console and page 7 is not touched.
                    if (_firstRead)
                        return false;

                    // Page 7 byte 64, bit 0: clear means console and set means remote. Any
                    // exception, such as a missing page or one shorter than 65 bytes, is swallowed
                    // and the result is false.
                    return !_rawData[E7][64].BitIsSet(0);
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        public string Description
        {
            get
            {
                // Both branches clear _firstRead after IsConsole has been evaluated. If page 7 was
                // never loaded, the first read of Description therefore returns the Remote text,
                // and later reads of IsConsole decode byte 64 instead of returning false.
                if (IsConsole)
                {
                    _firstRead = false;
                    return "914-HDE - Console";
                }
                else
                {
                    _firstRead = false;
                    return "914-HDE - Remote";
                }
            }
        }

        #region Card Info

        /// <summary>
        /// The card identity strings are fixed 16-byte ASCII fields of page 7 at offsets 0, 16, 32
        /// and 48, all below byte 64, which IsConsole uses. Category and DisplayName group and
        /// label them when shown in a property grid.
        /// </summary>
        [Category("Card Info"), DisplayName("Serial Number")]
        public string SerialNumber
        {
            get
            {
                // Reads bytes 0–15 of page 7. Encoding.ASCII turns any byte above 0x7F into '?',
                // and padding bytes are not trimmed, so comparisons must allow for trailing NUL or
                // space characters.
                return Encoding.ASCII.GetString( _rawData[E7], 0, 16);
            }
            // An assignment is accepted and discarded; the value always comes from the page.
            set { }
        }

        [Category("Card Info"), DisplayName("Date Code")]
        public string DateCode
        {
            get
            {
                
                // Bytes 16–31 of page 7, decoded the same way as the serial number.
                return Encoding.ASCII.GetString( _rawData[E7], 16, 16);
            }
            set { }
        }

        [Category("Card Info"), DisplayName("Assembly Number")]
        public string AssemblyNumber
        {
            get
            {
                
                // Bytes 32–47 of page 7.
                return Encoding.ASCII.GetString( _rawData[E7], 32, 16 );
            }
            set { }
        }

        [Category("Card Info"), DisplayName("PCB Number")]
        public string PcbNumber
        {
            get
            {

                // Bytes 48–63 of page 7, the last text field before the console flag at byte 64.
                return Encoding.ASCII.GetString(_rawData[E7], 48, 16);
            }
            set { }
        }
        #endregion

        #region Overlay Info

        public ushort VidErrThreshValCh1
        {
            get
            {
                // Reads a 16-bit word from page 6 at the given offset, with the byte order that
                // GetUInt16 applies. Each threshold property rereads the page on every access.
                return GetUInt16( _rawData[E6], 0x40);
            }
        }

        public ushort VidErrThreshValCh2
        {
            get
            {
                return GetUInt16( _rawData[E6], 0x2A);
            }
        }

        public ushort VidErrThreshValCh3
        {
            get
            {
                return GetUInt16( _rawData[E6], 0x2C);
            }
        }

        /// <summary>
        /// Overlay enables are bit 4 of page 6 bytes 0x03, 0x05 and 0x07, one byte per video
        /// channel.
        /// </summary>
        public bool IsV1OverlayEnabled
        {
            get
            {
                return _rawData[E6][0x03].BitIsSet(4);
            }
        }

        public bool IsV2OverlayEnabled
        {
            get
            {
                return _rawData[E6][0x05].BitIsSet(4);
            }
        }

        public bool IsV3OverlayEnabled
        {
            get
            {
                return _rawData[E6][0x07].BitIsSet(4);
            }
        }

        public ActiveOverlayType Ch1TopLeftType
        {
            get
            {
                // Each overlay position is a 16-bit word on page 6, two bytes apart, running from
                // 0x10 (channel 1 top left) to 0x32 (channel 3 bottom right). The order within a
                // channel is top left, centre, right, then bottom left, centre, right. The cast
                // does not validate, so a word with no matching ActiveOverlayType member comes
                // through as a bare number.
                return (ActiveOverlayType)GetUInt16(_rawData[E6], 0x10);
            }

        }
        public ActiveOverlayType Ch1TopCenterType
        {
            get
            {
                return (ActiveOverlayType)GetUInt16(_rawData[E6], 0x12);
            }

        }

        public ActiveOverlayType Ch1TopRightType
        {
            get
            {
                return (ActiveOverlayType)GetUInt16(_rawData[E6], 0x14);
            }
        }

        public ActiveOverlayType Ch1BottomLeftType
        {
            get
            {
                return (ActiveOverlayType)GetUInt16(_rawData[E6], 0x16);
            }
        }

        public ActiveOverlayType Ch1BottomCenterType
        {
            get
            {
                return (ActiveOverlayType) GetUInt16(_rawData[E6], 0x18);
            }
        }

        public ActiveOverlayType Ch1BottomRightType
        {
            get
            {
                return (ActiveOverlayType) GetUInt16(_rawData[E6], 0x1A);
            }
        }


        public ActiveOverlayType Ch2TopLeftType
        {
            get
            {
                // Channel 2 positions continue at 0x1C through 0x26, in the same order as channel
                // 1.
                return (ActiveOverlayType) GetUInt16(_rawData[E6], 0x1C);
            }

        }

        public ActiveOverlayType Ch2TopCenterType
        {
            get
            {
                return (ActiveOverlayType) GetUInt16(_rawData[E6], 0x1E);
            }

        }

        public ActiveOverlayType Ch2TopRightType
        {
            get
            {
                return (ActiveOverlayType) GetUInt16(_rawData[E6], 0x20);
            }
        }

        public ActiveOverlayType Ch2BottomLeftType
        {
            get
            {
                return (ActiveOverlayType) GetUInt16(_rawData[E6], 0x22);
            }
        }

        public ActiveOverlayType Ch2BottomCenterType
        {
            get
            {
                return (ActiveOverlayType) GetUInt16(_rawData[E6], 0x24);
            }
        }

        public ActiveOverlayType Ch2BottomRightType
        {
            get
            {
                return (ActiveOverlayType) GetUInt16(_rawData[E6], 0x26);
            }
        }


        public ActiveOverlayType Ch3TopLeftType
        {
            get
            {
                // Channel 3 positions run from 0x28 to 0x32.
                return (ActiveOverlayType) GetInt16(_rawData[E6], 0x28);
            }

        }

        public ActiveOverlayType Ch3TopCenterType
        {
            get
            {
                return (ActiveOverlayType) GetUInt16(_rawData[E6], 0x2a);

            }

        }

        public ActiveOverlayType Ch3TopRightType
        {
            get
            {
                return (ActiveOverlayType) GetUInt16(_rawData[E6], 0x2c);
            }
        }

        public ActiveOverlayType Ch3BottomLeftType
        {
            get
            {
                return (ActiveOverlayType) GetUInt16(_rawData[E6], 0x2e);
            }
        }

        public ActiveOverlayType Ch3BottomCenterType
        {
            get
            {
                return (ActiveOverlayType) GetUInt16(_rawData[E6], 0x30);
            }
        }

        public ActiveOverlayType Ch3BottomRightType
        {
            get
            {
                return (ActiveOverlayType) GetUInt16(_rawData[E6], 0x32);
            }
        }
        #endregion
        #region FOS
        // ***********************************************
        // * Fiber Optic Switch Configuration Functions ***
        // ***********************************************

        public bool IsFOSEnabled
        {
            // This function allows the user to see the current setting for the
            // fiber optic switch in EEPROM
            get
            {
                // The fiber optic switch settings share page 6 byte 0x19. Bit 0 is read here, bit
                // 2 by FOSForcedFiber and bit 1 by FOSIsAutoMode. Each getter reads its bit on its
                // own and does not resolve combinations; for example, byte 0x03 reports both
                // enabled and auto mode.
                return _rawData[E6][0x19].BitIsSet(0);
            }
        }

        public bool FOSForcedFiber
        {
            // This function allows the user to see the current setting for the
            // fiber optic switch in EEPROM
            get
            {
                return _rawData[E6][0x19].BitIsSet(2);
            }
        }

        public bool FOSIsAutoMode
        {
            // This function allows the user to see the current setting for the
            // fiber optic switch in EEPROM
            get
            {
                return _rawData[E6][0x19].BitIsSet(1);
            }
        }
        #endregion

        #region Serial Configuration

        // ***********************************************
        // * Serial Port 1 Configuration Functions ***
        // ***********************************************
        public SerialProtocol SerCon1Protocol
        {
            get
            {
                // Bits are tested in priority order. Bit 6 gives TTL whatever bits 0 and 1 hold,
                // then bit 0 gives RS232, then bit 1 gives RS422. A byte with none of these bits,
                // such as 0x00 or 0x04, decodes as RS485. For example, 0x41 gives TTL and 0x03
                // gives RS232.
                if (_rawData[E6][0x10].BitIsSet(6))
                    return SerialProtocol.TTL;
                else if (_rawData[E6][0x10].BitIsSet(0))
                    return SerialProtocol.RS232;
                else if (_rawData[E6][0x10].BitIsSet(1))
                    return SerialProtocol.RS422;
                else
                    return SerialProtocol.RS485;
            }
        }

        public string SerCon1TermStatus
        {
            get
            {
                // Termination is bit 2 of the same config byte, returned as display text rather
                // than a bool.
                if (!_rawData[E6][0x10].BitIsSet(2))
                    return "Disabled";
                else
                    return "Enabled";
            }
        }

        public double SerCon1Timeout
        {
            get
            {
                // Bit 5 selects a fixed timeout: LONG_TIMEOUT_485 (1000) if bit 3 is set,
                // otherwise SHORT_TIMEOUT_485 (2). With bit 5 clear, the 16-bit count at 0x11–0x12
                // is scaled by 0.2692. A count of 1000 gives 269.2, 0 gives 0, and the largest
                // count, 65535, gives about 17642.0.
                if (_rawData[E6][0x10].BitIsSet(5))
                {
                    if (_rawData[E6][0x10].BitIsSet(3))
                        return LONG_TIMEOUT_485;
                    else
                        return SHORT_TIMEOUT_485;
                }
                else
                    return GetUInt16( _rawData[E6], 0x11 ) * FPGA_SERIAL_TIMEOUT_MINIMUM;
            } // End return
        }

        // ***********************************************
        // * Serial Port 2 Configuration Functions ***
        // **********************************************
        public SerialProtocol SerCon2Protocol
        {
            get
            {
                // Port 2 decodes byte 0x13 with the same bit priority as port 1.
                if (_rawData[E6][0x13].BitIsSet(6))
                    return SerialProtocol.TTL;
                else if (_rawData[E6][0x13].BitIsSet(0))
                    return SerialProtocol.RS232;
                else if (_rawData[E6][0x13].BitIsSet(1))
                    return SerialProtocol.RS422;
                else
                    return SerialProtocol.RS485;
            }
        }

        public string SerCon2TermStatus
        {
            get
            {
                // Termination for port 2 is bit 2 of byte 0x13.
                if (!_rawData[E6][0x13].BitIsSet(2))
                    return "Disabled";
                else
                    return "Enabled";
            } // End ifelse
        } // End function to return  current configuration

        public double SerCon2Timeout
        {
            get
            {
                // Same rule as port 1, using flag bits of 0x13 and the count at 0x14–0x15. A count
                // of 500 gives 134.6.
                if (_rawData[E6][0x13].BitIsSet(5))
                {
                    if (_rawData[E6][0x13].BitIsSet(3))
                        return LONG_TIMEOUT_485;
                    else
                        return SHORT_TIMEOUT_485;
                }
                else
                    return GetUInt16( _rawData[E6], 0x14 ) * FPGA_SERIAL_TIMEOUT_MINIMUM;
            } // End return
        }

        // ***********************************************
        // * Serial Port 3 Configuration Functions ***
        // ***********************************************
        // Function to return current serial port configuration
        public SerialProtocol SerRem1Protocol
        {
            get
            {
                // Remote port 1 uses byte 0x20. The TTL test is a separate if that returns before
                // the chain, so the priority is the same as on the console ports.
                if (_rawData[E6][0x20].BitIsSet(6))
                    return SerialProtocol.TTL;
                if (_rawData[E6][0x20].BitIsSet(0))
                    return SerialProtocol.RS232;
                else if (_rawData[E6][0x20].BitIsSet(1))
                    return SerialProtocol.RS422;
                else
                    return SerialProtocol.RS485;
            }
        }

        public string SerRem1TermStatus
        {
            get
            {
                // Termination for remote port 1 is bit 2 of byte 0x20.
                if (!_rawData[E6][0x20].BitIsSet(2))
                    return "Disabled";
                else
                    return "Enabled";
            }
        }

        public double SerRem1Timeout
        {
            get
            {
                // When bit 5 is clear, the count at 0x21–0x22 is scaled by 0.2692. A count of 3715
                // gives about 1000.08, close to the fixed long value.
                if (_rawData[E6][0x20].BitIsSet(5))
                {
                    if (_rawData[E6][0x20].BitIsSet(3))
                        return LONG_TIMEOUT_485;
                    else
                        return SHORT_TIMEOUT_485;
                }
                else
                    return GetUInt16( _rawData[E6], 0x21 ) * FPGA_SERIAL_TIMEOUT_MINIMUM;
            } // End return
        }

        // ***********************************************
        // * Serial Port 4 Configuration Functions ***
        // ***********************************************
        public SerialProtocol SerRem2Protocol
        {
            get
            {
                // Remote port 2 decodes byte 0x23 with the same priority: TTL, then RS232, then
                // RS422, otherwise RS485.
                if (_rawData[E6][0x23].BitIsSet(6))
                    return SerialProtocol.TTL;
                if (_rawData[E6][0x23].BitIsSet(0))
                    return SerialProtocol.RS232;
                else if (_rawData[E6][0x23].BitIsSet(1))
                    return SerialProtocol.RS422;
                else
                    return SerialProtocol.RS485;
            }
        }

        public string SerRem2TermStatus
        {
            get
            {
                // Termination for remote port 2 is bit 2 of byte 0x23.
                if (!_rawData[E6][0x23].BitIsSet(2))
                    return "Disabled";
                else
                    return "Enabled";
            }
        }

        public double SerRem2Timeout
        {
            get
            {
                // Fixed 1000 or 2 when bit 5 of 0x23 is set, chosen by bit 3. Otherwise, the count
                // at 0x24–0x25 times 0.2692.
                if (_rawData[E6][0x23].BitIsSet(5))
                {
                    if (_rawData[E6][0x23].BitIsSet(3))
                        return LONG_TIMEOUT_485;
                    else
                        return SHORT_TIMEOUT_485;
                }
                else
                    return GetUInt16(_rawData[E6], 0x24 ) * FPGA_SERIAL_TIMEOUT_MINIMUM;
            } // End return
        }

        #endregion Serial Configuration

        #region LED Header

        public byte CON_LED_HEADER_DIR_BYTE
        {
            get
            {
                // The console LED header direction byte is page 6 offset 0x0A, and bit k describes
                // J9 pin k+2. For example, 0x81 sets bits 0 and 7, so PIN2_DIR and PIN9_DIR are
                // true and the other pins false.
                return _rawData[E6][EEPROM6_REG_CON_LED_HEADER_DIR];
            }
        }

        public bool CON_LED_HEADER_PIN2_DIR
        {
            get
            {
                return _rawData[E6][EEPROM6_REG_CON_LED_HEADER_DIR].BitIsSet(BIT_LED_HEADER_J9_PIN2);
            }
        }

        public bool CON_LED_HEADER_PIN3_DIR
        {
            get
            {
                return _rawData[E6][EEPROM6_REG_CON_LED_HEADER_DIR].BitIsSet(BIT_LED_HEADER_J9_PIN3);
            }
        }

        public bool CON_LED_HEADER_PIN4_DIR
        {
            get
            {
                return _rawData[E6][EEPROM6_REG_CON_LED_HEADER_DIR].BitIsSet(BIT_LED_HEADER_J9_PIN4);
            }
        }

        public bool CON_LED_HEADER_PIN5_DIR
        {
            get
            {
                return _rawData[E6][EEPROM6_REG_CON_LED_HEADER_DIR].BitIsSet(BIT_LED_HEADER_J9_PIN5);
            }
        }

        public bool CON_LED_HEADER_PIN6_DIR
        {
            get
            {
                return _rawData[E6][EEPROM6_REG_CON_LED_HEADER_DIR].BitIsSet(BIT_LED_HEADER_J9_PIN6);
            }
        }

        public bool CON_LED_HEADER_PIN7_DIR
        {
            get
            {

                return _rawData[E6][EEPROM6_REG_CON_LED_HEADER_DIR].BitIsSet(BIT_LED_HEADER_J9_PIN7);
            }
        }

        public bool CON_LED_HEADER_PIN8_DIR
        {
            get
            {
                return _rawData[E6][EEPROM6_REG_CON_LED_HEADER_DIR].BitIsSet(BIT_LED_HEADER_J9_PIN8);
            }
        }

        public bool CON_LED_HEADER_PIN9_DIR
        {
            get
            {
                return _rawData[E6][EEPROM6_REG_CON_LED_HEADER_DIR].BitIsSet(BIT_LED_HEADER_J9_PIN9);
            }
        }

        public byte REM_LED_HEADER_DIR_BYTE
        {
            get
            {
                // The remote header byte is offset 0x0B, decoded with the same bit-to-pin map as
                // the console byte.
                return _rawData[E6][EEPROM6_REG_REM_LED_HEADER_DIR];
            }
        }

        public bool REM_LED_HEADER_PIN2_DIR
        {
            get
            {
                return _rawData[E6][EEPROM6_REG_REM_LED_HEADER_DIR].BitIsSet(BIT_LED_HEADER_J9_PIN2);
            }
        }

        public bool REM_LED_HEADER_PIN3_DIR
        {
            get
            {
                return _rawData[E6][EEPROM6_REG_REM_LED_HEADER_DIR].BitIsSet(BIT_LED_HEADER_J9_PIN3);
            }
        }

        public bool REM_LED_HEADER_PIN4_DIR
        {
            get
            {
                return _rawData[E6][EEPROM6_REG_REM_LED_HEADER_DIR].BitIsSet(BIT_LED_HEADER_J9_PIN4);
            }
        }

        public bool REM_LED_HEADER_PIN5_DIR
        {
            get
            {
                return _rawData[E6][EEPROM6_REG_REM_LED_HEADER_DIR].BitIsSet(BIT_LED_HEADER_J9_PIN5);
            }
        }

        public bool REM_LED_HEADER_PIN6_DIR
        {
            get
            {
                return _rawData[E6][EEPROM6_REG_REM_LED_HEADER_DIR].BitIsSet(BIT_LED_HEADER_J9_PIN6);
            }
        }

        public bool REM_LED_HEADER_PIN7_DIR
        {
            get
            {

                return _rawData[E6][EEPROM6_REG_REM_LED_HEADER_DIR].BitIsSet(BIT_LED_HEADER_J9_PIN7);
            }
        }

        public bool REM_LED_HEADER_PIN8_DIR
        {
            get
            {
                return _rawData[E6][EEPROM6_REG_REM_LED_HEADER_DIR].BitIsSet(BIT_LED_HEADER_J9_PIN8);
            }
        }

        public bool REM_LED_HEADER_PIN9_DIR
        {
            get
            {
                return _rawData[E6][EEPROM6_REG_REM_LED_HEADER_DIR].BitIsSet(BIT_LED_HEADER_J9_PIN9);
            }
        }

        #endregion

        #region Ethernet Configuration
        public bool RemSpeedSyncEnabled
        {
            get
            {
                // Speed sync is bit 1 of page 6 byte 0x0C.
                return _rawData[E6][EEPROM6_REG_CON_ADV_ENET_SETTINGS].BitIsSet(BIT_ENET_SPEED_SYNC);
            }
        }

        public bool SlaveOrMaster_n_EthPort
        {
            get
            {
                // Bit 0 of the same byte 0x0C.
                return _rawData[E6][EEPROM6_REG_CON_ADV_ENET_SETTINGS].BitIsSet(BIT_ENET_SLAVE_OR_MASTER);
            }
        }


        public bool ConRemLinkSpeedSyncEnabled
        {
            get
            {
                // if speed sync is enabled in the advanced options and the board is a
                //  console (master) then speed sync is activated
                return RemSpeedSyncEnabled && SlaveOrMaster_n_EthPort;
            }
        }

        public bool IsRemSpeedSyncAllowed
        {
            // This function determines if the current configuration supports speed
            // sync.  Speed sync is allowed when the retrieved configuration set the
            // board to be a master (console) and speed sync is enabled.
            get
            {
                // Gives the same result as ConRemLinkSpeedSyncEnabled. Both reread page 6 on every
                // access, so they follow the latest refresh.
                return ConRemLinkSpeedSyncEnabled;
            }
        }

        public byte CON_ADV_ENET_SETTINGS_BYTE
        {
            get
            {
                // The whole console byte 0x0C. Link fault pass-through is bit 2 and the HD trade
                // bit is bit 3, as decoded by the two getters below.
                return _rawData[E6][EEPROM6_REG_CON_ADV_ENET_SETTINGS];
            }
        }

        public bool ConLinkFaultPassThroughEnabled
        {
            get
            {
                return _rawData[E6][EEPROM6_REG_CON_ADV_ENET_SETTINGS].BitIsSet(BIT_ENET_LINK_FALUT_PASS_TRHU);
            }
        }

        public bool ConTradeHDforGbE
        {
            get
            {
                return _rawData[E6][EEPROM6_REG_CON_ADV_ENET_SETTINGS].BitIsSet(BIT_ENET_TRADE_HD_FOR_1000BT);
            }
        }

        public byte REM_ADV_ENET_SETTINGS_BYTE
        {
            get
            {
                // Remote byte 0x0D uses the same bit layout, but only bits 2 and 3 are decoded
                // from it here.
                return _rawData[E6][EEPROM6_REG_REM_ADV_ENET_SETTINGS];
            }
        }

        public bool RemLinkFaultPassThroughEnabled
        {
            get
            {
                return _rawData[E6][EEPROM6_REG_REM_ADV_ENET_SETTINGS].BitIsSet(BIT_ENET_LINK_FALUT_PASS_TRHU);
            }
        }

        public bool RemTradeHDforGbE
        {
            get
            {
                return _rawData[E6][EEPROM6_REG_REM_ADV_ENET_SETTINGS].BitIsSet(BIT_ENET_TRADE_HD_FOR_1000BT);
            }
        }
        #endregion
        #region LS Channel Configuration
        public LSChannelType LSCH1Type
        {
            get
            {
                byte data;
                // The source byte depends on IsConsole and IsFarCard. Any console card, near or
                // far, uses page 6 byte 0x0E. A near remote card uses page 6 byte 0x0F. A far
                // remote card uses byte 0x0F of the link partner page. Because IsConsole stays
                // false until _firstRead clears, a card whose page 7 is unread falls into the
                // remote branches.
                if (IsConsole && !IsFarCard)
                    data = _rawData[E6][EEPROM6_REG_CON_LSCHTYPE];
                else
                    if (IsConsole && IsFarCard)
                        data = _rawData[E6][EEPROM6_REG_CON_LSCHTYPE];
                    else
                    {
                        if (!IsConsole && !IsFarCard)
                            data = _rawData[E6][EEPROM6_REG_REM_LSCHTYPE];
                        else
                            data = _rawData[E6LP][EEPROM6_REG_REM_LSCHTYPE];

                    }

                // Channel 1 is bit 0: set means DX and clear means AX. Channels 2–4 use bits 1–3
                // of the same byte, so 0x05 decodes as DX, AX, DX, AX.
                if (data.BitIsSet(0) == true)
                    return LSChannelType.DX;

                return LSChannelType.AX;

            }

        }


        public LSChannelType LSCH2Type
        {
            get
            {
                byte data;
                // Same byte selection as LSCH1Type; only the tested bit differs (bit 1).
                if (IsConsole && !IsFarCard)
                    data = _rawData[E6][EEPROM6_REG_CON_LSCHTYPE];
                else
                    if (IsConsole && IsFarCard)
                        data = _rawData[E6][EEPROM6_REG_CON_LSCHTYPE];
                    else
                    {
                        if (!IsConsole && !IsFarCard)
                            data = _rawData[E6][EEPROM6_REG_REM_LSCHTYPE];
                        else
                            data = _rawData[E6LP][EEPROM6_REG_REM_LSCHTYPE];

                    }

                if (data.BitIsSet(1) == true)
                    return LSChannelType.DX;
                else
                    return LSChannelType.AX;

            }

        }


        public LSChannelType LSCH3Type
        {
            get
            {
                byte data;
                // Same byte selection; channel 3 tests bit 2.
                if (IsConsole && !IsFarCard)
                    data = _rawData[E6][EEPROM6_REG_CON_LSCHTYPE];
                else
                    if (IsConsole && IsFarCard)
                        data = _rawData[E6][EEPROM6_REG_CON_LSCHTYPE];
                    else
                    {
                        if (!IsConsole && !IsFarCard)
                            data = _rawData[E6][EEPROM6_REG_REM_LSCHTYPE];
                        else
                            data = _rawData[E6LP][EEPROM6_REG_REM_LSCHTYPE];

                    }

                if (data.BitIsSet(2) == true)
                    return LSChannelType.DX;
                else
                    return LSChannelType.AX;
            }
        }


        public LSChannelType LSCH4Type
        {
            get
            {
                byte data;
                // Same byte selection; channel 4 tests bit 3, so 0x08 alone makes only this
                // channel DX.
                if (IsConsole && !IsFarCard)
                    data = _rawData[E6][EEPROM6_REG_CON_LSCHTYPE];
                else
                    if (IsConsole && IsFarCard)
                        data = _rawData[E6][EEPROM6_REG_CON_LSCHTYPE];
                    else
                    {
                        if (!IsConsole && !IsFarCard)
                            data = _rawData[E6][EEPROM6_REG_REM_LSCHTYPE];
                        else
                            data = _rawData[E6LP][EEPROM6_REG_REM_LSCHTYPE];

                    }

                if (data.BitIsSet(3) == true)
                    return LSChannelType.DX;
                else
                    return LSChannelType.AX;

            }

        }

        #endregion
        #region Serial Link Parter Configuration
        // ***********************************************
        // * Serial Port 1 Configuration Functions ***
        // ***********************************************
        public SerialProtocol SerLPCon1Protocol
        {
            get
            {
                // The link-partner serial getters decode the E6LinkPartner page with the same
                // rules as the local ones: bit 6 gives TTL, then bit 0 RS232, then bit 1 RS422,
                // otherwise RS485.
                if (_rawData[E6LP][EEPROM6_REG_CON_SER1_CONFIG].BitIsSet(6))
                    return SerialProtocol.TTL;

                else if (_rawData[E6LP][EEPROM6_REG_CON_SER1_CONFIG].BitIsSet(0))
                    return SerialProtocol.RS232;

                else if (_rawData[E6LP][EEPROM6_REG_CON_SER1_CONFIG].BitIsSet(1))
                    return SerialProtocol.RS422;

                else
                    return SerialProtocol.RS485;
            }
        }

        public string SerLPCon1TermStatus
        {
            get
            {
                // Termination is bit 2 of the partner's console port 1 config byte.
                if (!_rawData[E6LP][EEPROM6_REG_CON_SER1_CONFIG].BitIsSet(2))
                    return "Disabled";
                else
                    return "Enabled";
            }
        }

        public double SerLPCon1Timeout
        {
            get
            {
                // Fixed 1000 or 2 when bit 5 is set, chosen by bit 3. Otherwise, the partner
                // page's count at 0x11 times 0.2692; for example, 100 gives 26.92.
                if (_rawData[E6LP][EEPROM6_REG_CON_SER1_CONFIG].BitIsSet(5))
                {
                    if (_rawData[E6LP][EEPROM6_REG_CON_SER1_CONFIG].BitIsSet(3))
                        return LONG_TIMEOUT_485;
                    else
                        return SHORT_TIMEOUT_485;
                }
                else
                    return GetUInt16(_rawData[E6LP], 0x11 )* FPGA_SERIAL_TIMEOUT_MINIMUM;

            } // End return
        }

        // ***********************************************
        // * Serial Port 2 Configuration Functions ***
        // **********************************************
        public SerialProtocol SerLPCon2Protocol
        {
            get
            {
                // Partner console port 2 uses config byte 0x13 with the same priority.
                if (_rawData[E6LP][EEPROM6_REG_CON_SER2_CONFIG].BitIsSet(6))
                    return SerialProtocol.TTL;

                if (_rawData[E6LP][EEPROM6_REG_CON_SER2_CONFIG].BitIsSet(0))
                    return SerialProtocol.RS232;
                else if (_rawData[E6LP][EEPROM6_REG_CON_SER2_CONFIG].BitIsSet(1))
                    return SerialProtocol.RS422;
                else
                    return SerialProtocol.RS485;
            }
        }

        public string SerLPCon2TermStatus
        {
            get
            {
                if (!_rawData[E6LP][EEPROM6_REG_CON_SER2_CONFIG].BitIsSet(2))
                    return "Disabled";
                else
                    return "Enabled";
            } // End ifelse
        } // End function to return  current configuration

        public double SerLPCon2Timeout
        {
            get
            {
                // Same timeout rule using byte 0x13 flags and the count at 0x14.
                if (_rawData[E6LP][EEPROM6_REG_CON_SER2_CONFIG].BitIsSet(5))
                {
                    if (_rawData[E6LP][EEPROM6_REG_CON_SER2_CONFIG].BitIsSet(3))
                        return LONG_TIMEOUT_485;
                    else
                        return SHORT_TIMEOUT_485; // 2 us timeout
                }
                else
                    return GetUInt16(_rawData[E6LP], 0x14 ) * FPGA_SERIAL_TIMEOUT_MINIMUM;
            } // End return
        }

        // ***********************************************
        // * Serial Port 3 Configuration Functions ***
        // ***********************************************
        // Function to return current serial port configuration
        public SerialProtocol SerLPRem1Protocol
        {
            get
            {
                // Partner remote port 1 uses byte 0x20.
                if (_rawData[E6LP][EEPROM6_REG_REM_SER1_CONFIG].BitIsSet(6))
                    return SerialProtocol.TTL;

                else if (_rawData[E6LP][EEPROM6_REG_REM_SER1_CONFIG].BitIsSet(0))
                    return SerialProtocol.RS232;
                else if (_rawData[E6LP][EEPROM6_REG_REM_SER1_CONFIG].BitIsSet(1))
                    return SerialProtocol.RS422;
                else
                    return SerialProtocol.RS485;
            }
        }

        public string SerLPRem1TermStatus
        {
            get
            {
                if (!_rawData[E6LP][EEPROM6_REG_REM_SER1_CONFIG].BitIsSet(2))
                    return "Disabled";
                else
                    return "Enabled";
            }
        }

        public double SerLPRem1Timeout
        {
            get
            {
                // Count at 0x21 of the partner page when bit 5 is clear.
                if (_rawData[E6LP][EEPROM6_REG_REM_SER1_CONFIG].BitIsSet(5))
                {
                    if (_rawData[E6LP][EEPROM6_REG_REM_SER1_CONFIG].BitIsSet(3))
                        return LONG_TIMEOUT_485;
                    else
                        return SHORT_TIMEOUT_485;
                }
                else
                    return GetUInt16(_rawData[E6LP], 0x21 ) * FPGA_SERIAL_TIMEOUT_MINIMUM;
            } // End return
        }

        // ***********************************************
        // * Serial Port 4 Configuration Functions ***
        // ***********************************************
        public SerialProtocol SerLPRem2Protocol
        {
            get
            {
                // Partner remote port 2 uses byte 0x23.
                if (_rawData[E6LP][EEPROM6_REG_REM_SER2_CONFIG].BitIsSet(6))
                    return SerialProtocol.TTL;

                if (_rawData[E6LP][EEPROM6_REG_REM_SER2_CONFIG].BitIsSet(0))
                    return SerialProtocol.RS232;
                else if (_rawData[E6LP][EEPROM6_REG_REM_SER2_CONFIG].BitIsSet(1))
                    return SerialProtocol.RS422;
                else
                    return SerialProtocol.RS485;
            }
        }

        public string SerLPRem2TermStatus
        {
            get
            {
                if (!_rawData[E6LP][EEPROM6_REG_REM_SER2_CONFIG].BitIsSet(2))
                    return "Disabled";
                else
                    return "Enabled";
            }
        }

        public double SerLPRem2Timeout
        {
            get
            {
                // Count at 0x24 of the partner page when bit 5 is clear.
                if (_rawData[E6LP][EEPROM6_REG_REM_SER2_CONFIG].BitIsSet(5))
                {
                    if (_rawData[E6LP][EEPROM6_REG_REM_SER2_CONFIG].BitIsSet(3))
                        return LONG_TIMEOUT_485;
                    else
                        return SHORT_TIMEOUT_485;
                }
                else
                    return GetUInt16(_rawData[E6LP], 0x24 ) * FPGA_SERIAL_TIMEOUT_MINIMUM;
            } // End return
        }

        #endregion

        #region LED Header

        public byte LP_CON_LED_HEADER_DIR_BYTE
        {
            get
            {
                // The partner's console LED header byte 0x0A, with the same map of bit k to J9 pin
                // k+2.
                return _rawData[E6LP][EEPROM6_REG_CON_LED_HEADER_DIR];
            }
        }

        public bool LP_CON_LED_HEADER_PIN2_DIR
        {
            get
            {
                return _rawData[E6LP][EEPROM6_REG_CON_LED_HEADER_DIR].BitIsSet(BIT_LED_HEADER_J9_PIN2);
            }
        }

        public bool LP_CON_LED_HEADER_PIN3_DIR
        {
            get
            {
                return _rawData[E6LP][EEPROM6_REG_CON_LED_HEADER_DIR].BitIsSet(BIT_LED_HEADER_J9_PIN3);
            }
        }

        public bool LP_CON_LED_HEADER_PIN4_DIR
        {
            get
            {
                return _rawData[E6LP][EEPROM6_REG_CON_LED_HEADER_DIR].BitIsSet(BIT_LED_HEADER_J9_PIN4);
            }
        }

        public bool LP_CON_LED_HEADER_PIN5_DIR
        {
            get
            {
                return _rawData[E6LP][EEPROM6_REG_CON_LED_HEADER_DIR].BitIsSet(BIT_LED_HEADER_J9_PIN5);
            }
        }

        public bool LP_CON_LED_HEADER_PIN6_DIR
        {
            get
            {
                return _rawData[E6LP][EEPROM6_REG_CON_LED_HEADER_DIR].BitIsSet(BIT_LED_HEADER_J9_PIN6);
            }
        }

        public bool LP_CON_LED_HEADER_PIN7_DIR
        {
            get
            {
                return _rawData[E6LP][EEPROM6_REG_CON_LED_HEADER_DIR].BitIsSet(BIT_LED_HEADER_J9_PIN7);
            }
        }

        public bool LP_CON_LED_HEADER_PIN8_DIR
        {
            get
            {
                return _rawData[E6LP][EEPROM6_REG_CON_LED_HEADER_DIR].BitIsSet(BIT_LED_HEADER_J9_PIN8);
            }
        }

        public bool LP_CON_LED_HEADER_PIN9_DIR
        {
            get
            {
                return _rawData[E6LP][EEPROM6_REG_CON_LED_HEADER_DIR].BitIsSet(BIT_LED_HEADER_J9_PIN9);
            }
        }

        // *************
        public byte LP_REM_LED_HEADER_DIR_BYTE
        {
            get
            {
                // The partner's remote LED header byte 0x0B, with the same bit-to-pin map.
                return _rawData[E6LP][EEPROM6_REG_REM_LED_HEADER_DIR];
            }
        }

        public bool LP_REM_LED_HEADER_PIN2_DIR
        {
            get
            {
                return _rawData[E6LP][EEPROM6_REG_REM_LED_HEADER_DIR].BitIsSet(BIT_LED_HEADER_J9_PIN2);
            }
        }

        public bool LP_REM_LED_HEADER_PIN3_DIR
        {
            get
            {
                return _rawData[E6LP][EEPROM6_REG_REM_LED_HEADER_DIR].BitIsSet(BIT_LED_HEADER_J9_PIN3);
            }
        }

        public bool LP_REM_LED_HEADER_PIN4_DIR
        {
            get
            {
                return _rawData[E6LP][EEPROM6_REG_REM_LED_HEADER_DIR].BitIsSet(BIT_LED_HEADER_J9_PIN4);
            }
        }

        public bool LP_REM_LED_HEADER_PIN5_DIR
        {
            get
            {
                return _rawData[E6LP][EEPROM6_REG_REM_LED_HEADER_DIR].BitIsSet(BIT_LED_HEADER_J9_PIN5);
            }
        }

        public bool LP_REM_LED_HEADER_PIN6_DIR
        {
            get
            {
                return _rawData[E6LP][EEPROM6_REG_REM_LED_HEADER_DIR].BitIsSet(BIT_LED_HEADER_J9_PIN6);
            }
        }

        public bool LP_REM_LED_HEADER_PIN7_DIR
        {
            get
            {
                return _rawData[E6LP][EEPROM6_REG_REM_LED_HEADER_DIR].BitIsSet(BIT_LED_HEADER_J9_PIN7);
            }
        }

        public bool LP_REM_LED_HEADER_PIN8_DIR
        {
            get
            {
                return _rawData[E6LP][EEPROM6_REG_REM_LED_HEADER_DIR].BitIsSet(BIT_LED_HEADER_J9_PIN8);
            }
        }

        public bool LP_REM_LED_HEADER_PIN9_DIR
        {
            get
            {
                return _rawData[E6LP][EEPROM6_REG_REM_LED_HEADER_DIR].BitIsSet(BIT_LED_HEADER_J9_PIN9);
            }
        }

        #endregion

        #region Link Partner's Fast Ethernet Configuration

        // Link Partner Advanced Options
        public byte LP_CON_ADV_ENET_SETTINGS_BYTE
        {
            get
            {
                // The partner's advanced Ethernet byte 0x0C. Bits 2 and 3 are decoded below, as
                // for the local page.
                return _rawData[E6LP][EEPROM6_REG_CON_ADV_ENET_SETTINGS];
            }
        }

        public bool LP_ConLinkFaultPassThroughEnabled
        {
            get
            {
                return _rawData[E6LP][EEPROM6_REG_CON_ADV_ENET_SETTINGS].BitIsSet(BIT_ENET_LINK_FALUT_PASS_TRHU);
            }
        }

        public bool LP_ConTradeHDforGbE
        {
            get
            {
                return _rawData[E6LP][EEPROM6_REG_CON_ADV_ENET_SETTINGS].BitIsSet(BIT_ENET_TRADE_HD_FOR_1000BT);
            }
        }

        // Link Partner Advanced Options
        public byte LP_REM_ADV_ENET_SETTINGS_BYTE
        {
            get
            {
                // The partner's remote advanced Ethernet byte 0x0D, with the same bit layout.
                return _rawData[E6LP][EEPROM6_REG_REM_ADV_ENET_SETTINGS];
            }
        }

        public bool LP_RemLinkFaultPassThroughEnabled
        {
            get
            {
                return _rawData[E6LP][EEPROM6_REG_REM_ADV_ENET_SETTINGS].BitIsSet(BIT_ENET_LINK_FALUT_PASS_TRHU);
            }
        }

        public bool LP_RemTradeHDforGbE
        {
            get
            {
                return _rawData[E6LP][EEPROM6_REG_REM_ADV_ENET_SETTINGS].BitIsSet(BIT_ENET_TRADE_HD_FOR_1000BT);
            }
        }
        #endregion

        #region LS Configuration Fields
        /// <summary>
        /// Staging values for the four LS channel types. The view edits them and
        /// ApplyLSConfigurationSettings encodes them. They hold the enum's default value until
        /// RestoreLSSettingsToCurrent or the view sets them, and each setter raises its own change
        /// notification.
        /// </summary>
        public LSChannelType TempCONCH1LSType
        {
            get { return _tempCONCH1LSType; }
            set
            {
                _tempCONCH1LSType = value;
                OnPropertyChanged("TempCONCH1LSType");
            }
        }

        public LSChannelType TempCONCH2LSType
        {
            get { return _tempCONCH2LSType; }
            set
            {
                _tempCONCH2LSType = value;
                OnPropertyChanged("TempCONCH2LSType");
            }
        }

        public LSChannelType TempCONCH3LSType
        {
            get { return _tempCONCH3LSType; }
            set
            {
                _tempCONCH3LSType = value;
                OnPropertyChanged("TempCONCH3LSType");
            }
        }

        public LSChannelType TempCONCH4LSType
        {
            get { return _tempCONCH4LSType; }
            set
            {
                _tempCONCH4LSType = value;
                OnPropertyChanged("TempCONCH4LSType");
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Reads the whole page from offset 0 at the 7-bit I2C address, which is half the 8-bit
        /// form: 0xB4 &gt;&gt; 1 = 0x5A on the far side or 0x74 &gt;&gt; 1 = 0x3A on the near side.
        /// The E0 entry is assigned only when I2CRead reports success, and the method returns that
        /// result.
        /// </summary>
        public bool RefreshEeprom0Data(bool isFarCard)
        {
            // determine device address
            int deviceAddress;
            if (isFarCard)
                deviceAddress = 0xB4 >> 1;
            else
                deviceAddress = 0x74 >> 1;

            // success starts true and is ANDed with a single read, so it simply equals I2CRead's
            // result.
            var success = true;
            // get entire eeprom
            byte[] newData;
            success &= MyCommController.I2CRead(deviceAddress, 0x00, FullPageSize, out newData);
            
            // Assign data if read successfully.
            if ( success )
                this[E0] = newData;

            return success;
        }

        /// <summary>
        /// Page 1 is at 0xB6 &gt;&gt; 1 = 0x5B (far) or 0x76 &gt;&gt; 1 = 0x3B (near). Each later
        /// page steps the 8-bit address by 2, from 0x74 to 0x82 near and from 0xB4 to 0xC2 far.
        /// </summary>
        public bool RefreshEeprom1Data(bool isFarCard)
        {
            // determine device address
            int deviceAddress;
            if (isFarCard)
                deviceAddress = 0xB6 >> 1;
            else
                deviceAddress = 0x76 >> 1;

            var success = true;
            // get entire eeprom
            byte[] newData;
            success &= MyCommController.I2CRead(deviceAddress, 0x00, FullPageSize, out newData);
            
            // Assign data if read successfully.
            if ( success )
                this[E1] = newData;

            return success;
        }

        public bool RefreshEeprom2Data(bool isFarCard)
        {
            // determine device address
            int deviceAddress;
            // Page 2 is at 0x5C far or 0x3C near.
            if (isFarCard)
                deviceAddress = 0xB8 >> 1;
            else
                deviceAddress = 0x78 >> 1;

            var success = true;
            // get entire eeprom
            byte[] newData;
            success &= MyCommController.I2CRead(deviceAddress, 0x00, FullPageSize, out newData);
            
            // Assign data if read successfully.
            if ( success )
                this[E2] = newData;

            return success;
        }

        public bool RefreshEeprom3Data(bool isFarCard)
        {
            // determine device address
            int deviceAddress;
            // Page 3 is at 0x5D far or 0x3D near.
            if (isFarCard)
                deviceAddress = 0xBA >> 1;
            else
                deviceAddress = 0x7A >> 1;

            var success = true;
            // get entire eeprom
            byte[] newData;
            success &= MyCommController.I2CRead(deviceAddress, 0x00, FullPageSize, out newData);

            // Assign data if read successfully.
            if ( success )
                this[E3] = newData;

            return success;
        }

        public bool RefreshEeprom4Data(bool isFarCard)
        {
            // determine device address
            int deviceAddress;
            // Page 4 is at 0x5E far or 0x3E near.
            if (isFarCard)
                deviceAddress = 0xBC >> 1;
            else
                deviceAddress = 0x7C >> 1;

            var success = true;
            // get entire eeprom
            byte[] newData;
            success &= MyCommController.I2CRead(deviceAddress, 0x00, FullPageSize, out newData);
            
            // Assign data if read successfully.
            if ( success )
                this[E4] = newData;

            return success;
        }

        public bool RefreshEeprom5Data(bool isFarCard)
        {
            // determine device address
            int deviceAddress;
            // Page 5 is at 0x5F far or 0x3F near.
            if (isFarCard)
                deviceAddress = 0xBE >> 1;
            else
                deviceAddress = 0x7E >> 1;

            var success = true;
            // get entire eeprom
            byte[] newData;
            success &= MyCommController.I2CRead(deviceAddress, 0x00, FullPageSize, out newData);
            
            // Assign data if read successfully.
            if ( success )
                this[E5] = newData;

            return success;
        }

        public bool RefreshEeprom6Data(bool isFarCard)
        {
            // determine device address
            int deviceAddress;
            // Page 6 is at 0xC0 >> 1 = 0x60 far or 0x80 >> 1 = 0x40 near. The near address is the
            // one ApplyLSConfigurationSettings writes to and polls.
            if (isFarCard)
                deviceAddress = 0xC0 >> 1;
            else
                deviceAddress = 0x80 >> 1;

            var success = true;
            // get entire eeprom
            byte[] newData;
            success &= MyCommController.I2CRead(deviceAddress, 0x00, FullPageSize, out newData);
            
            // Assign data if read successfully.
            if ( success )
                this[E6] = newData;

            return success;
        }

        public bool RefreshEeprom7Data(bool isFarCard)
        {
            // determine device address
            int deviceAddress;
            // Page 7 is at 0x61 far or 0x41 near.
            if (isFarCard)
                deviceAddress = 0xC2 >> 1;
            else
                deviceAddress = 0x82 >> 1;

            var success = true;
            // get entire eeprom
            byte[] newData;
            success &= MyCommController.I2CRead(deviceAddress, 0x00, FullPageSize, out newData);
            
            // Assign data if read successfully.
            if ( success )
            {
                this[E7] = newData;
                // Clearing _firstRead lets IsConsole decode the new page. That in turn changes the
                // Description text and the source byte of the LSCHxType getters.
                _firstRead = false;
            }

            return success;
        }

        public bool RefreshLPEeprom6Data(bool isFarCard)
        {
            // determine device address
            int deviceAddress;
            // Reads page 6 from the opposite side's address: far gives 0x80 >> 1 = 0x40 and near
            // gives 0xC0 >> 1 = 0x60, which are RefreshEeprom6Data's addresses swapped. The page
            // is stored under E6LinkPartner, so the LP getters show the other card's settings.
            if (isFarCard)
                deviceAddress = 0x80 >> 1;
            else
                deviceAddress = 0xC0 >> 1;

            var success = true;
            // get entire eeprom
            byte[] newData;
           success &= MyCommController.I2CRead(deviceAddress, 0x00, FullPageSize, out newData);

            // Assign data if read successfully.
            if ( success )
                this[E6LP] = newData;

            return success;
        }

        /// <summary>
        /// This function sets the configured LS Channels back to what they 
        /// are currently set to.
        /// </summary>
        public void RestoreLSSettingsToCurrent()
        {
            // Copies the types decoded from the current pages into the staging properties, so the
            // IsConsole and IsFarCard branches of LSCHxType decide which byte they come from. Each
            // assignment raises a change notification.
            TempCONCH1LSType = LSCH1Type;
            TempCONCH2LSType = LSCH2Type; 
            TempCONCH3LSType = LSCH3Type; 
            TempCONCH4LSType = LSCH4Type;
        }

        /// <summary>
        /// This function commits the LS channel configuration, through the EDID.
        /// </summary>
        /// <returns>If the input change was successful</returns>
        public bool ApplyLSConfigurationSettings()
        {
            // The wait cursor is set first and cleared by FreeCursor at the end. If anything in
            // between throws, that call is skipped, and the catch in SetLSConfigurationCommand
            // frees the cursor instead.
            SetCursorToWait();

            // I2C Constants
            const int deviceEDIDaddress = 0x80 >> 1;
            // The write target and the readback address are both 0x80 >> 1 = 0x40, the near-side
            // page 6 address. editWriteAddress 14 is EEPROM6_REG_CON_LSCHTYPE, and 14 + 1 is
            // EEPROM6_REG_REM_LSCHTYPE.
            const int deviceEEPROM6address = 0x80 >> 1;
            const int editWriteAddress = 14;

            byte data0 = 0, data1 = 0;
            var success = true;
            // I2CRead's out parameter replaces this array on each pass of the polling loop, so
            // only the page read on that pass is compared.
            byte[] newData = new byte[FullPageSize];

            // Create data to be written.
            data0 = (TempCONCH1LSType == LSChannelType.DX) ? data0.SetBit(0) : data0.ClearBit(0);
            // Channel n maps to bit n-1 of data0, set for DX and clear for AX. With CH1 and CH3 as
            // DX and the others as AX, data0 becomes 0x05.
            data0 = (TempCONCH2LSType == LSChannelType.DX) ? data0.SetBit(1) : data0.ClearBit(1);
            data0 = (TempCONCH3LSType == LSChannelType.DX) ? data0.SetBit(2) : data0.ClearBit(2);
            data0 = (TempCONCH4LSType == LSChannelType.DX) ? data0.SetBit(3) : data0.ClearBit(3);

            // Write new data in RAM instance of EEPROM.
            success &= MyCommController.I2CWrite(deviceEDIDaddress, 1, editWriteAddress, data0);

            // Create data to be written.
            data1 = (TempCONCH1LSType == LSChannelType.DX) ? data0.SetBit(0) : data0.ClearBit(0);
            // Each of these lines starts again from data0, so data1 keeps only the result of the
            // last line: data0 with bit 3 set or cleared according to CH4. In the 0x05 example CH4
            // is AX, so data1 is also 0x05.
            data1 = (TempCONCH2LSType == LSChannelType.DX) ? data0.SetBit(1) : data0.ClearBit(1);
            data1 = (TempCONCH3LSType == LSChannelType.DX) ? data0.SetBit(2) : data0.ClearBit(2);
            data1 = (TempCONCH4LSType == LSChannelType.DX) ? data0.SetBit(3) : data0.ClearBit(3);

            // Write new data in RAM instance of EEPROM.
            success &= MyCommController.I2CWrite(deviceEDIDaddress, 1, editWriteAddress + 1, data1);

            // Wait until the new data appears in the EDID memory.
            // this happens within about 500ms, 10s is plenty
            var expireTime = DateTime.Now.AddSeconds(10.0);
            // timeout becomes true when the readback matches, which ends the loop. It stays false
            // only if 10 seconds pass without a match. Each pass rereads the full 256-byte page
            // over I2C.
            var timeout = false;
            while (((DateTime.Now < expireTime) && (timeout == false)))
            {
                // Read the eeprom page.
                MyCommController.I2CRead(deviceEEPROM6address, 0, FullPageSize, out newData);

                // if they are the same as what we want, this is done
                if (newData[EEPROM6_REG_CON_LSCHTYPE] == data0 && newData[EEPROM6_REG_REM_LSCHTYPE] == data1)
                {
                    timeout = true;
                }
            }
            FreeCursor();
            // True only when both writes reported success and the page 6 readback showed data0 at
            // 0x0E and data1 at 0x0F before the deadline.
            return success && timeout;
        }

        private void SetCursorToWait()
        {
            // Mouse.OverrideCursor belongs to the WPF UI thread, so the change is marshalled
            // through the application dispatcher. Invoke blocks until the UI thread has run it,
            // and when called on that thread it runs directly.
            Application.Current.Dispatcher.Invoke(
                    new Action(delegate { Mouse.OverrideCursor = Cursors.Wait; }));
        }
        private void FreeCursor()
        {
            // Setting OverrideCursor back to null returns control of the cursor to the elements
            // under the mouse.
            Application.Current.Dispatcher.Invoke(
                   new Action(delegate { Mouse.OverrideCursor = null; }));
        }

        #endregion

        #region Commands

        // Commands are handled in Eeprom class because the LS data needs to be accessible
        // simultaneously.

        /// <summary>
        /// Gets the SetLSConfigurationCommand which applies the new LS
        /// channel configuration.
        /// </summary>
        public RelayCommand SetLSConfigurationCommand
        {
            get
            {
                // The action runs ApplyLSConfigurationSettings and shows the same error box
                // whether the method returns false or throws. On an exception, the catch also
                // calls FreeCursor, because the method's own cursor release was skipped.
                if (_setLSConfigurationCommand == null)
                    _setLSConfigurationCommand = new RelayCommand(new Action(
                        () =>
                        {
                            try
                            {
                                // Both view and these options have the defaults so I'm not going to bother
                                // resetting these to default values.
                                if (!ApplyLSConfigurationSettings())
                                {
                                    MessageBox.Show("Command Error!", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                                }
                            }
                            catch (Exception)
                            {
                                MessageBox.Show("Command Error!", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                                FreeCursor();
                            } // End try catch block
                        })); // End object creation

                return _setLSConfigurationCommand;

            } // End get
        } // End property SetLSConfigurationCommand


        ///<summary>
        /// Gets the RestoreCurrentLSSettingsCommand which Restores LS Configuation
        /// to what it is currently, not what it was previous.
        /// </summary>
        public RelayCommand RestoreCurrentLSSettingsCommand
        {
            get
            {
                // Executing this command reloads the staging properties from the current pages
                // through RestoreLSSettingsToCurrent, discarding edits that were never applied.
                if (_restoreCurrentLSSettingsCommand == null)
                    _restoreCurrentLSSettingsCommand = new RelayCommand(new Action(
                        () =>
                        {
                            RestoreLSSettingsToCurrent();
                        })); // End object creation

                return _restoreCurrentLSSettingsCommand;

            } // End get
        } // End property RestoreCurrentLSSettingsCommand

        #endregion
    }
}
