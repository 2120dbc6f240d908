/*
 * Configures one serial channel on a near or far card over I2C, then waits for the card to confirm
 * the setting. UpdateSerialParams reads the board header to choose between two protocol enums,
 * builds a config byte from Protocol or ProtocolOldPCBA plus Termination, writes it with an
 * optional timeout, pulses the channel's bit in the shutdown control register, and polls a status
 * block until it echoes the config byte. The bindable properties must be set before
 * ApplySerialParamsCommand runs it. A wait cursor is shown for the whole call.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using MvvmFoundation.Wpf;
using Model914.Diagnostics.Utilities;

namespace Model914.Diagnostics.Models
{
    public class VDXSerialControl : INotifyPropertyChanged
    {
        /// <summary>
        /// Each channel has three consecutive addresses: the config byte, then the timeout's low
        /// and high bytes. They start at 0x10 on the near side and 0x20 on the far side. The code
        /// uses only the config and LSB addresses, because the timeout is written as a two-byte
        /// block starting at the LSB.
        /// </summary>
        const byte 
            //NEAR
            REG_NEAR_SER1_CONFIG = 0x10,
            REG_NEAR_SER1_TIMEOUT_LSB = 0x11,
            REG_NEAR_SER1_TIMEOUT_MSB = 0x12,
            REG_NEAR_SER2_CONFIG = 0x13,
            REG_NEAR_SER2_TIMEOUT_LSB = 0x14,
            REG_NEAR_SER2_TIMEOUT_MSB = 0x15,
            REG_NEAR_SER3_CONFIG = 0x16,
            REG_NEAR_SER3_TIMEOUT_LSB = 0x17,
            REG_NEAR_SER3_TIMEOUT_MSB = 0x18,
            REG_NEAR_SER4_CONFIG = 0x19,
            REG_NEAR_SER4_TIMEOUT_LSB = 0x1A,
            REG_NEAR_SER4_TIMEOUT_MSB = 0x1B,
            //FAR
            REG_FAR_SER1_CONFIG = 0x20,
            REG_FAR_SER1_TIMEOUT_LSB = 0x21,
            REG_FAR_SER1_TIMEOUT_MSB = 0x22,
            REG_FAR_SER2_CONFIG = 0x23,
            REG_FAR_SER2_TIMEOUT_LSB = 0x24,
            REG_FAR_SER2_TIMEOUT_MSB = 0x25,
            REG_FAR_SER3_CONFIG = 0x26,
            REG_FAR_SER3_TIMEOUT_LSB = 0x27,
            REG_FAR_SER3_TIMEOUT_MSB = 0x28,
            REG_FAR_SER4_CONFIG = 0x29,
            REG_FAR_SER4_TIMEOUT_LSB = 0x2A,
            REG_FAR_SER4_TIMEOUT_MSB = 0x2B;

        /// <summary>
        /// Size of one timeout step, in milliseconds like SerialTimeout. The 16-bit register counts
        /// these steps, so its 65535 maximum spans 33553.92 ms.
        /// </summary>
        const double FPGA_SERIAL_TIMEOUT_MINIMUM = 0.512;

        bool _isFarCard;
        string _description;
        CommController _myCommController;
        int _channel;
        Slots _slot;
        DXSerialProtocolSelections _protocol;
        OldSerialProtocolSelections _protocolOldPCBA;
        SerialTermStatus _termination;
        /// <summary>
        /// The default of 1000 ms is written as 1953 steps when the RS485_p protocol is applied.
        /// </summary>
        double _serialTimeout = 1000;//in ms. 

        /// <summary>
        /// Description is derived from the channel number, e.g. Ch 2 gives "Ch2:". Each setter
        /// below raises PropertyChanged with its own name, and none of them validates its value.
        /// </summary>
        public VDXSerialControl(bool isFarCard, CommController comms, int Ch, Slots slot)
        {
            this.IsFarCard = isFarCard;
            this.Description = "Ch" + Ch.ToString() + ":";
            this.Channel = Ch;
            this.MyCommController = comms;
            this.Slot = slot;
        }
        #region Public Properties
        public bool IsFarCard
        {
            get
            {
                return _isFarCard;
            }
            set
            {
                _isFarCard = value;
                OnPropertyChanged("IsFarCard");
            }
        }
        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                _description = value;
                OnPropertyChanged("Description");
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
                OnPropertyChanged("MyCommController");
            }
        }
        public int Channel
        {
            get
            {
                return _channel;
            }
            set
            {
                _channel = value;
                OnPropertyChanged("Channel");
            }
        }
        public Slots Slot
        {
            get
            {
                return _slot;
            }
            set
            {
                _slot = value;
                OnPropertyChanged("Slot");
            }
        }
        public DXSerialProtocolSelections Protocol
        {
            get
            {
                return _protocol;
            }
            set
            {
                _protocol = value;
                OnPropertyChanged("Protocol");
            }
        }
        public OldSerialProtocolSelections ProtocolOldPCBA
        {
            get
            {
                return _protocolOldPCBA;
            }
            set
            {
                _protocolOldPCBA = value;
                OnPropertyChanged("ProtocolOldPCBA");
            }
        }
        public SerialTermStatus Termination
        {
            get
            {
                return _termination;
            }
            set
            {
                _termination = value;
                OnPropertyChanged("Termination");
            }
        }
        public double SerialTimeout
        {
            get
            {
                return _serialTimeout;
            }
            set
            {
                _serialTimeout = value;
                OnPropertyChanged("SerialTimeout");
            }
        }
        #endregion
        //Serial Control might send nonsense to HDxP in the course of loading settings. Keep it separate from the rest of the device file loading.
        public bool UpdateSerialParams()
        {
            // Returns true only when every read and write succeeded and the status readback
            // matched within ten seconds. Every early return releases the cursor first.
            LockCursor();
            // i2cSlot is the slot value plus one and addresses the config, timeout and shutdown
            // writes. stat2Slot is the slot itself for near cards or 0x20 above it for far ones,
            // e.g. slot value 2 gives 0x22 on a far card; it is used only for the final
            // verification reads.
            int i2cSlot = 1 + (int)Slot;
            int stat2Slot = (int)(IsFarCard ? (Slots)(0x20 + (int)Slot) : Slot);
            int configReg;
            int timeoutReg;
            int serialIsLegacy;
            bool writeSuccess = true;
            bool useTimeout = false;
            string pcbaVer;
            byte[] pcbaRev;

            // The first 100-byte read comes from the card's own address (slot, or 0x20 plus slot
            // when far) and supplies the board version. If it fails, the call returns false before
            // anything is written.
            if (IsFarCard)
            {
                writeSuccess &= MyCommController.I2CRead(0x20 + (int)Slot, 0, 100, out pcbaRev);
            }
            else
            {
                writeSuccess &= MyCommController.I2CRead((int)Slot, 0, 100, out pcbaRev);
            }
            if (writeSuccess)
            {
                // The version is the upper nibble of byte 5, formatted as hex and parsed back
                // before building the config byte. E.g. byte 0x23 gives "02", i.e. 2, which
                // selects the newer protocol table.
                pcbaVer = (pcbaRev[5] >> 4).ToString("X2");
                pcbaRev[6].BitIsSet(4);
            }
            else
            {
                FreeCursor();
                return false;
            }

            // Picks the registers for the channel. serialIsLegacy is an index into the status
            // readback: 0x84 for channel 1 and three higher for each following channel, the same
            // for near and far. Channels outside 1–4 abort.
            if (!IsFarCard)
            {
                if (Channel == 1) 
                {
                    configReg = REG_NEAR_SER1_CONFIG;
                    timeoutReg = REG_NEAR_SER1_TIMEOUT_LSB;
                    serialIsLegacy = 0x84;
                }
                else if (Channel == 2) 
                {
                    configReg = REG_NEAR_SER2_CONFIG;
                    timeoutReg = REG_NEAR_SER2_TIMEOUT_LSB;
                    serialIsLegacy = 0x87;
                }
                else if (Channel == 3) 
                {
                    configReg = REG_NEAR_SER3_CONFIG;
                    timeoutReg = REG_NEAR_SER3_TIMEOUT_LSB;
                    serialIsLegacy = 0x8A;
                }
                else if (Channel == 4) 
                {
                    configReg = REG_NEAR_SER4_CONFIG;
                    timeoutReg = REG_NEAR_SER4_TIMEOUT_LSB;
                    serialIsLegacy = 0x8D;
                }
                else
                {
                    Console.WriteLine("Invalid Serial Channel"); FreeCursor(); return false;//invalid
                }
            }
            else
            {
                if (Channel == 1) 
                {
                    configReg = REG_FAR_SER1_CONFIG;
                    timeoutReg = REG_FAR_SER1_TIMEOUT_LSB;
                    serialIsLegacy = 0x84;
                }
                else if (Channel == 2) 
                {
                    configReg = REG_FAR_SER2_CONFIG;
                    timeoutReg = REG_FAR_SER2_TIMEOUT_LSB;
                    serialIsLegacy = 0x87;
                }
                else if (Channel == 3) 
                {
                    configReg = REG_FAR_SER3_CONFIG;
                    timeoutReg = REG_FAR_SER3_TIMEOUT_LSB;
                    serialIsLegacy = 0x8A;
                }
                else if (Channel == 4) 
                {
                    configReg = REG_FAR_SER4_CONFIG;
                    timeoutReg = REG_FAR_SER4_TIMEOUT_LSB;
                    serialIsLegacy = 0x8D;
                }
                else
                {
                    Console.WriteLine("Invalid Serial Channel"); FreeCursor(); return false;//invalid
                }
            }
            // This read replaces pcbaRev, so its contents, not the header read, supply the current
            // shutdown control byte used further down.
            writeSuccess &= MyCommController.I2CRead(1 + (int)Slot, 0, 100, out pcbaRev);
            if (writeSuccess)
            {
                _ = pcbaRev[configReg];
            }
            else
            {
                FreeCursor();
                return false;
            }

            // Both branches start from bits 4 and 7 and add protocol bits. E.g. a newer board with
            // RS422 and termination enabled gives 0x80|0x10|0x02|0x04 = 0x96. A value with no case
            // of its own falls to the default and sets bit 0, giving 0x91 before termination.
            byte configWriteData = 0;

            if (System.Convert.ToInt16(pcbaVer, 16) >= 1)
            {
                configWriteData = configWriteData.SetBit(4);
                configWriteData = configWriteData.SetBit(7);
                useTimeout = false;
                switch (Protocol)
                {
                    case DXSerialProtocolSelections.RS422:
                        configWriteData = configWriteData.SetBit(1);
                        break;

                    case DXSerialProtocolSelections.RS485_1ms:
                        configWriteData = configWriteData.SetBit(3).SetBit(5);
                        break;

                    case DXSerialProtocolSelections.RS485_2us:
                        configWriteData = configWriteData.SetBit(5);
                            break;

                    case DXSerialProtocolSelections.RS485_p:
                        // RS485_p adds no config bits; it only enables the timeout write below.
                        useTimeout = true;
                        break;

                    case DXSerialProtocolSelections.TTL:                            
                            configWriteData = configWriteData.SetBit(1).SetBit(6);
                            break;

                    default:
                            configWriteData = configWriteData.SetBit(0);
                            break;
                    }
                // TTL and DSABL leave bit 2 clear regardless of Termination. Every other protocol
                // sets or clears bit 2 to match Termination.
                if (Protocol != DXSerialProtocolSelections.TTL && Protocol != DXSerialProtocolSelections.DSABL)
                {
                    configWriteData = (Termination == SerialTermStatus.Enabled) ? configWriteData.SetBit(2) : configWriteData.ClearBit(2);
                }
            }
            else
            {
                configWriteData = configWriteData.SetBit(4);
                configWriteData = configWriteData.SetBit(7);
                useTimeout = false;
                // Boards whose version nibble is 0 use the older enum, which has no TTL case.
                switch (ProtocolOldPCBA)
                {
                    case OldSerialProtocolSelections.RS422:
                        configWriteData = configWriteData.SetBit(1);
                        break;

                    case OldSerialProtocolSelections.RS485_1ms:
                        configWriteData = configWriteData.SetBit(3).SetBit(5);
                        break;

                    case OldSerialProtocolSelections.RS485_2us:
                        configWriteData = configWriteData.SetBit(5);
                        break;

                    case OldSerialProtocolSelections.RS485_p:
                        useTimeout = true;
                        break;                        

                    default:
                        configWriteData = configWriteData.SetBit(0);
                        break;
                }
                // Off keeps bit 2 clear; every other older protocol follows Termination.
                if (ProtocolOldPCBA != OldSerialProtocolSelections.Off)
                {
                    configWriteData = (Termination == SerialTermStatus.Enabled) ? configWriteData.SetBit(2) : configWriteData.ClearBit(2);
                }
            }
            // Results are accumulated with &=, so a failed write does not stop the later steps; it
            // only makes the final result false.
            writeSuccess &= MyCommController.I2CWrite(i2cSlot, 1, configReg, configWriteData);
            //serial timeout
            if (useTimeout)
            {
                ushort value;
                // Converts milliseconds to steps, saturating at 65535, since 33553.920 is 65535 ×
                // 0.512. E.g. 1000 gives 1000 / 0.512 = 1953.125, truncated to 1953 (0x07A1).
                if (SerialTimeout > 33553.920)
                {
                    value = 65535;
                }
                else
                {
                    value = (ushort)(SerialTimeout / FPGA_SERIAL_TIMEOUT_MINIMUM);
                }
                // BitConverter emits the host's byte order. On a little-endian host the low byte
                // 0xA1 lands at the LSB register and 0x07 at the next one.
                writeSuccess &= MyCommController.I2CBlockWrite(i2cSlot, 2, timeoutReg, BitConverter.GetBytes(value));
            }
            //Shutdown control: clear control register bit to serial channel used. Set ch
            int serialShutdownControlReg = IsFarCard ? 0x0F : 0x0E;//Far has an extra byte at 0x0E, moving the Near slot byte down one.
            // Near cards use 0x0E and far cards 0x0F, read from the second buffer rather than
            // fetched again.
            byte serialShutdownControl = pcbaRev[serialShutdownControlReg];
            // Channel n maps to bit n−1, e.g. channel 3 clears bit 2 (mask 0x04). The other
            // channels' bits are written back as they were read.
            serialShutdownControl = serialShutdownControl.ClearBit(Channel - 1);
            writeSuccess &= MyCommController.I2CWrite(i2cSlot, 1, serialShutdownControlReg, serialShutdownControl);

            
            // Reads 255 bytes back from i2cSlot. Only when the shutdown byte matches what was
            // written is the bit set again after Delay(3000); on a mismatch the bit stays cleared.
            writeSuccess &= MyCommController.I2CRead(i2cSlot, 0, 0xFF, out pcbaRev);
            if (writeSuccess && pcbaRev[serialShutdownControlReg] == serialShutdownControl)
            {
                //restore shutdown protection
                serialShutdownControl = serialShutdownControl.SetBit(Channel - 1);
                MyCommController.Delay(3000);
                writeSuccess &= MyCommController.I2CWrite(i2cSlot, 1, serialShutdownControlReg, serialShutdownControl);
            }


            //Waiting for verification
            DateTime waitToAspectRatio = System.DateTime.Now.AddSeconds(10);
            // Polls the status block at stat2Slot, with no pause between reads, until the byte at
            // serialIsLegacy equals the config byte or ten seconds pass. A failed read just
            // retries.
            bool ready = false;
            while (System.DateTime.Now < waitToAspectRatio && !ready)
            {
                if (MyCommController.I2CRead(stat2Slot, 0, 0xFF, out pcbaRev) && pcbaRev[serialIsLegacy] == configWriteData)
                {
                    ready = true;
                }
            }
            FreeCursor();
            return writeSuccess && ready;
        }
        #region Cursor Management

        void LockCursor()
        {
            // Dispatcher.Invoke runs the change on the UI thread and blocks until it completes, so
            // the cursor updates even when this method is called off the UI thread.
            Application.Current.Dispatcher.Invoke(new Action(() => { Mouse.OverrideCursor = Cursors.Wait; }));
        }

        void FreeCursor()
        {
            Application.Current.Dispatcher.Invoke(new Action(() => { Mouse.OverrideCursor = null; }));
        }

        #endregion
        #region INotifyPropertyChanged members
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// With no subscribers, nothing is raised.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
        #region Relay Commands
        RelayCommand _applySerialParamsCommand;
        /// <summary>
        /// The command is created on first access and reused afterwards. The bool returned by
        /// UpdateSerialParams is discarded, so a failure is not reported through the command.
        /// </summary>
        public RelayCommand ApplySerialParamsCommand
        {
            get
            {
                return _applySerialParamsCommand ??
                  (_applySerialParamsCommand = new RelayCommand(() =>
                  {
                      this.UpdateSerialParams();
                  }));
            }
        }
        #endregion
    }
}
