/*
 * Builds and writes the serial-port configuration for one channel of a card over I2C, triggered
 * from a WPF command. ApplySerialParamsCommand shows a wait cursor, runs UpdateSerialParams and
 * reports a failure in a message box. UpdateSerialParams first reads a 100-byte block to derive
 * board revisions, which pick between two register groups for the channel. It then encodes
 * Protocol or ProtocolOldPCBA together with Termination into one config byte and, for one protocol
 * only, also writes a timeout derived from SerialTimeout. The bound properties raise
 * PropertyChanged so a view can edit them before the command runs.
 */
using MvvmFoundation.Wpf;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Model914.Diagnostics.Utilities;

namespace Model914.Diagnostics.Models
{
    /// <summary>
    /// Class for Serial Parameter Control
    /// </summary>
    public class SerialControl : INotifyPropertyChanged
    {
        #region "Private Constants"

        /// <summary>
        /// Two register groups: CON at 16–21 and REM at 32–37. Each group holds, per channel, a
        /// config byte followed by a two-byte timeout (LSB, then MSB).
        /// </summary>
        private const byte EEPROM6_REG_CON_SER1_CONFIG = 16;
        private const byte EEPROM6_REG_CON_SER1_TIMEOUT_LSB = 17;
        private const byte EEPROM6_REG_CON_SER1_TIMEOUT_MSB = 18;
        private const byte EEPROM6_REG_CON_SER2_CONFIG = 19;
        private const byte EEPROM6_REG_CON_SER2_TIMEOUT_LSB = 20;
        private const byte EEPROM6_REG_CON_SER2_TIMEOUT_MSB = 21;
        private const byte EEPROM6_REG_REM_SER1_CONFIG = 32;
        private const byte EEPROM6_REG_REM_SER1_TIMEOUT_LSB = 33;
        private const byte EEPROM6_REG_REM_SER1_TIMEOUT_MSB = 34;
        private const byte EEPROM6_REG_REM_SER2_CONFIG = 35;
        private const byte EEPROM6_REG_REM_SER2_TIMEOUT_LSB = 36;
        private const byte EEPROM6_REG_REM_SER2_TIMEOUT_MSB = 37;
        /// <summary>
        /// Milliseconds per timeout count. 65535 counts × 0.2692 = 17642.022 ms, which is the cap
        /// checked in UpdateSerialParams.
        /// </summary>
        private const double FPGA_SERIAL_TIMEOUT_MINIMUM = 0.2692;

        #endregion

        public SerialControl(bool isFarCard, CommController comms, int Ch)
        {
            IsFarCard = isFarCard;
            // A channel of 1 produces the label "Ch1:".
            Description = "Ch" + Ch.ToString() + ":";
            Channel = Ch;
            MyCommController = comms;
        }

        private bool _isFarCard = false;
        /// <summary>
        /// True if card is a far-end RevC PCBA (100/101 I2C addresses)
        /// </summary>
        public bool IsFarCard
        {
            get { return _isFarCard; }
            set { _isFarCard = value; OnPropertyChanged("IsFarCard"); }
        }
        
        private string _description;
        /// <summary>
        /// Upper Text Slot
        /// </summary>
        public string Description
        {
            get { return _description; }
            set { _description = value; OnPropertyChanged("Description"); }
        }

        private CommController _myCommController = null;
        /// <summary>
        /// Communication Controller
        /// </summary>
        public CommController MyCommController
        {
            get { return _myCommController; }
            set { _myCommController = value; OnPropertyChanged("MyCommController"); } 
        }

        private int _channel = 0;
        /// <summary>
        /// Channel # (1 or 2)
        /// </summary>
        public int Channel
        {
            get { return _channel; }
            set { _channel = value; OnPropertyChanged("Channel"); }
        }

        private DXSerialProtocolSelections _protocol;
        /// <summary>
        /// Selected protocol for Rev C+ PCBA.  Values from Utilities.DXSerialProtocolSelections
        /// </summary>
        public DXSerialProtocolSelections Protocol
        {
            get { return _protocol; }
            set { _protocol = value; OnPropertyChanged("Protocol"); }
        }

        private OldSerialProtocolSelections _protocolOldPCBA;
        /// <summary>
        /// Selected protocol for Rev A-C PCBA.  Values from Utilities.OldSerialProtocolSelections
        /// </summary>
        public OldSerialProtocolSelections ProtocolOldPCBA
        {
            get { return _protocolOldPCBA; }
            set { _protocolOldPCBA = value; OnPropertyChanged("ProtocolOldPCBA"); }
        }

        private SerialTermStatus _termination = SerialTermStatus.Enabled;
        /// <summary>
        /// Selected serial termination.  Values from Utilities.SerialTermStatus
        /// </summary>
        public SerialTermStatus Termination
        {
            get { return _termination; }
            set { _termination = value; OnPropertyChanged("Termination"); }
        }

        /// <summary>
        /// Only written to the hardware when the selected protocol is RS485_p.
        /// </summary>
        private double _serialTimeout = 1000;
        /// <summary>
        /// Desired serial timeout in ms
        /// </summary>
        public double SerialTimeout
        {
            get { return _serialTimeout; }
            set { _serialTimeout = value; OnPropertyChanged("SerialTimeout"); }
        }

        /// <summary>
        /// Updates serial parameters based on GUI fields
        /// </summary>
        public bool UpdateSerialParams()
        {
            // Destination of both the config write and the timeout write; the second read further
            // down uses the same literal address 64.
            int fpgaAddress = 64;      //FPGA I2C address
            bool success = true;
            bool identifyTimeout = false;   //True if need to implement timeout change
            string BRDrev, PCBArev, Productrev;

            //Check to see if it's a RevC or later PCBA
            byte[] measurements = new byte[100];
            // The revision block is read from address 98 on a far card and 66 otherwise.
            if (IsFarCard)
                success &= MyCommController.I2CRead(98, 0, 100, out measurements);
            else
                success &= MyCommController.I2CRead(66, 0, 100, out measurements);
            // If the revision read fails, the method returns false before choosing registers or
            // writing anything.
            if (success)
            {
                // Worked example: byte 5 = 0x34 gives a board nibble of 4 ("04") and a product
                // nibble of 3 ("03"), while byte 2 = 0xC2 gives "C2". Each string is parsed back
                // from hex before comparison, so "C2" becomes 194.
                BRDrev = (measurements[5] & 0x0F).ToString("X2"); //Need to decode the ASCII in MSB/LSB order
                PCBArev = measurements[2].ToString("X2"); //Need ASCII in MSB/LSB order
                Productrev = ((measurements[5] >> 4).ToString("X2")); //Need ASCII in MSB/LSB order

                // Board rev ≥ 3 with PCBA ≥ 194, board rev 0 with PCBA ≥ 178, or board rev 4 take
                // the flag from a clear bit 6 of byte 6. Otherwise, PCBA ≥ 160 needs bit 0 of byte
                // 8 clear and bit 0 of byte 14 set, and older boards need only bit 0 of byte 8
                // clear.
                if ((Convert.ToInt16(BRDrev, 16) >= 3 && Convert.ToInt16(PCBArev, 16) >= 194) || (Convert.ToInt16(BRDrev, 16) == 0 && Convert.ToInt16(PCBArev, 16) >= 178) || (Convert.ToInt16(BRDrev, 16) == 4))
                    identifyTimeout = !measurements[6].BitIsSet(6);
                //else if PCBArev>=160 then
                else if (Convert.ToInt16(PCBArev, 16) >= 160)
                    identifyTimeout = !measurements[8].BitIsSet(0) && measurements[14].BitIsSet(0);
                else
                    identifyTimeout = !measurements[8].BitIsSet(0);
            }
            else
                return false;

            //Get the Configuration register address    
            byte writeAddress = 0x00;
            // Both start at 0. Any channel other than 1 or 2 returns false before the second read
            // and before any write.
            byte offsetAddressSerTimeoutLSB = 0x00;

            // True selects the CON register group and false the REM group; within the group,
            // Channel picks SER1 or SER2.
            if (identifyTimeout)
            {
                if (Channel == 1)
                {
                    writeAddress = EEPROM6_REG_CON_SER1_CONFIG;
                    offsetAddressSerTimeoutLSB = EEPROM6_REG_CON_SER1_TIMEOUT_LSB;
                }
                else if (Channel == 2)
                {
                    writeAddress = EEPROM6_REG_CON_SER2_CONFIG;
                    offsetAddressSerTimeoutLSB = EEPROM6_REG_CON_SER2_TIMEOUT_LSB;
                }
                else
                {
                    Console.WriteLine("Invalid Serial Channel");
                    return false;
                }
            }
            else
            {
                if (Channel == 1)
                {
                    writeAddress = EEPROM6_REG_REM_SER1_CONFIG;
                    offsetAddressSerTimeoutLSB = EEPROM6_REG_REM_SER1_TIMEOUT_LSB;
                }
                else if (Channel == 2)
                {
                    writeAddress = EEPROM6_REG_REM_SER2_CONFIG;
                    offsetAddressSerTimeoutLSB = EEPROM6_REG_REM_SER2_TIMEOUT_LSB;
                }
                else
                {
                    Console.WriteLine("Invalid Serial Channel");
                    return false;
                }
            }

            //Get config information for Rev C or later
            success &= MyCommController.I2CRead(64, 0, 100, out measurements);
            // A failed read here aborts before any write. On success, the bytes read replace the
            // revision block held in measurements.
            if (!success) return false;

            //Make the config byte
            byte i2cByte = 0;
            bool writeTimeout = false;
            // A product nibble of 1 or more selects the encoding driven by Protocol; a nibble of 0
            // uses ProtocolOldPCBA and a smaller bit set.
            if (Convert.ToInt16(Productrev, 16) >= 1)
            {

                i2cByte = i2cByte.SetBit(4);    //This is a serial device
                i2cByte = i2cByte.SetBit(7);    //A serial controller is attached
                writeTimeout = false;

                // Each case sets one or two protocol bits. RS485_p sets none and instead enables
                // the timeout write. RS232, and any value not listed, falls to the default and
                // sets bit 0.
                switch (Protocol)
                {
                    case DXSerialProtocolSelections.RS422:
                        i2cByte = i2cByte.SetBit(1);
                        break;
                    case DXSerialProtocolSelections.RS485_1ms:
                        i2cByte = i2cByte.SetBit(3);
                        i2cByte = i2cByte.SetBit(5);
                        break;
                    case DXSerialProtocolSelections.RS485_2us:
                        i2cByte = i2cByte.SetBit(5);
                        break;
                    case DXSerialProtocolSelections.RS485_p:
                        writeTimeout = true;
                        break;
                    case DXSerialProtocolSelections.TTL:
                        i2cByte = i2cByte.SetBit(1);
                        i2cByte = i2cByte.SetBit(6);
                        break;
                    default:    //RS232
                        i2cByte = i2cByte.SetBit(0);
                        break;
                }

                //Set termination if it's not 232 or TTL
                if ((Protocol != DXSerialProtocolSelections.RS232) && (Protocol != DXSerialProtocolSelections.TTL))
                {
                    // Example: RS422 with termination enabled sets bits 1, 2, 4 and 7, giving
                    // 0x96. With termination disabled the byte is 0x92.
                    if (Termination == SerialTermStatus.Enabled)
                        i2cByte = i2cByte.SetBit(2);
                    else
                        i2cByte = i2cByte.ClearBit(2);
                }
            }
            else    //The PCBA is RevA thru RevC
            {
                // Bit 7 is never set in this branch, and the switch has no TTL case, so only RS232
                // skips the termination bit. Example: RS485_2us with termination disabled gives
                // bits 4 and 5, 0x30.
                i2cByte = i2cByte.SetBit(4);    //This is a serial device
                writeTimeout = false;

                switch (ProtocolOldPCBA)
                {
                    case OldSerialProtocolSelections.RS422:
                        i2cByte = i2cByte.SetBit(1);
                        break;
                    case OldSerialProtocolSelections.RS485_1ms:
                        i2cByte = i2cByte.SetBit(3);
                        i2cByte = i2cByte.SetBit(5);
                        break;
                    case OldSerialProtocolSelections.RS485_2us:
                        i2cByte = i2cByte.SetBit(5);
                        break;
                    case OldSerialProtocolSelections.RS485_p:
                        writeTimeout = true;
                        break;
                    default:    //RS232
                        i2cByte = i2cByte.SetBit(0);
                        break;
                }

                if (ProtocolOldPCBA != OldSerialProtocolSelections.RS232)
                {
                    if (Termination == SerialTermStatus.Enabled)
                        i2cByte = i2cByte.SetBit(2);
                    else
                        i2cByte = i2cByte.ClearBit(2);
                }
            }

            //Write the config register
            success &= MyCommController.I2CWrite(fpgaAddress, 1, writeAddress, i2cByte);
            
            //Write serial timeout if needed
            if (writeTimeout)
            {
                // The config write result has already been folded into success, so a failed config
                // write still lets the timeout write run, but the method then returns false.
                ushort convTimeout;
                // Above the cap the value saturates at 65535 counts. Otherwise the division
                // truncates toward zero, so the default 1000 ms becomes 3714 counts (1000 / 0.2692
                // ≈ 3714.7).
                if (SerialTimeout > 17642.022)     //Limit of allowable timeout
                    convTimeout = 65535;
                else
                    convTimeout = (ushort)(SerialTimeout / FPGA_SERIAL_TIMEOUT_MINIMUM);
                // BitConverter emits bytes in host order, which is low byte first on little-endian
                // machines; that matches a two-byte write starting at the LSB register.
                success &= MyCommController.I2CBlockWrite(fpgaAddress, 2, offsetAddressSerTimeoutLSB, BitConverter.GetBytes(convTimeout));
            }

            return success;
        }

        #region "Private Functions"

        private void SetCursorToWait()
        {
            // Dispatcher.Invoke runs the cursor change on the UI thread and waits for it, so both
            // helpers can be called from any thread.
            Application.Current.Dispatcher.Invoke((Action)(() =>      //Set event to run on UI thread
            {
                Mouse.OverrideCursor = Cursors.Wait;
            }
            ), null);
        }

        private void FreeCursor()
        {
            Application.Current.Dispatcher.Invoke((Action)(() =>      //Set event to run on UI thread
            {
                Mouse.OverrideCursor = null;
            }
            ), null);
        }

        #endregion

        #region "INotify Properties"

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Copying the handler to a local before the null check keeps a concurrent unsubscribe from
        /// nulling it between the check and the call.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region "Relay Commands"

        RelayCommand _applySerialParamsCommand;
        public RelayCommand ApplySerialParamsCommand
        {
            get
            {
                // Created on first access and reused by every later get.
                if (_applySerialParamsCommand == null)
                {
                    _applySerialParamsCommand = new RelayCommand(() =>
                    {
                        // Inside the action, the update runs synchronously between the two cursor
                        // calls, so the wait cursor covers the whole I2C sequence.
                        SetCursorToWait();
                        if (!UpdateSerialParams())
                            MessageBox.Show("Command Error!", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        FreeCursor();
                    });
                }
                return _applySerialParamsCommand;
            }
        }
        #endregion
    }
}
