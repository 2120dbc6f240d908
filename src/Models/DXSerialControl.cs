/*
 * Builds one card serial channel's configuration, writes it over I2C and confirms it by reading it
 * back, exposing the settings as WPF-bindable properties. UpdateSerialParams reads the card's
 * 255-byte register space and uses bit 0 of register 0x09 to choose the register set. It packs
 * protocol, termination, pinout and timeout into four bytes and block-writes them to the channel's
 * config address. It then clears, sets and clears again a two-byte write buffer holding one bit
 * for the channel, rereads the registers and compares four bytes at the channel's read-back
 * address, repeating the whole sequence for up to ten seconds until they match. The wait cursor is
 * shown for the whole call and cleared before every return.
 */
using System;
using System.Windows.Input;
using Model914.Diagnostics.Utilities;

namespace Model914.Diagnostics.Models
{
    /// <summary>
    /// One instance stands for a single serial channel; its properties hold the wanted settings,
    /// and nothing reaches the card until UpdateSerialParams runs.
    /// </summary>
    public class DXSerialControl : System.ComponentModel.INotifyPropertyChanged
    {
        #region File-local data ( default to near (console) card values )
        /// <summary>
        /// Byte positions in the four-byte parameter block sent to the card; RD_BK equals the block
        /// length and bounds the read-back comparison.
        /// </summary>
        private enum CFG_REGS
        {
            CFG = 0,
            T_OUT_LSB,
            T_OUT_MSB,
            T_OUT_CFG,
            RD_BK
        };

        /// <summary>
        /// Zero-based, so CH1 is 0, matching the Channel - 1 row index used with SERIAL_CFG_ADDRS.
        /// </summary>
        private enum SER_CHAN
        {
            CH1 = 0,
            CH2,
            CH3,
            CH4,
            CH5,
            CH6
        };

        /// <summary>
        /// Equals the number of entries in CFG_PROTOCOL, which is indexed by the numeric Protocol
        /// value.
        /// </summary>
        private const byte NUM_PROTOCOLS = 7;
        private const byte NUM_SER_CHANS = 6;

        /// <summary>
        /// Width of the innermost dimension of SERIAL_CFG_ADDRS; NUM_CFG_REGS - 1 gives column 3,
        /// the read-back address.
        /// </summary>
        private const byte NUM_CFG_REGS = 4;

        private const byte NUM_CARDS = 2; // Number of cards that support serial

        private const byte WRITE_ENABLE = 0xc0;
        private const byte WRITE_BUFF_ADDR = 0xc2;

        /// <summary>
        /// Bit 0 of the byte read at this address picks the half of SERIAL_CFG_ADDRS and the
        /// write-buffer byte that UpdateSerialParams uses.
        /// </summary>
        private const byte FPGA_REG_CONSOLE_REMOTE = 0x09;
       
        
        /// <summary>
        /// Near-card channel blocks are eight addresses apart from 0xc8, each holding config,
        /// timeout LSB, timeout MSB and timeout config in consecutive bytes; channel 3 starts at
        /// 0xc8 + 2 * 8 = 0xd8.
        /// </summary>
        private const byte REG_NEAR_SER1_CONFIG =     0xc8;
        private const byte REG_NEAR_SER1_TIMEOUT_LSB = 0xc9;
        private const byte REG_NEAR_SER1_TIMEOUT_MSB = 0xca;
        private const byte REG_NEAR_SER1_TIMEOUT_CFG = 0xcb;
        private const byte REG_NEAR_SER2_CONFIG  =    0xd0;
        private const byte REG_NEAR_SER2_TIMEOUT_LSB=0xd1;
        private const byte REG_NEAR_SER2_TIMEOUT_MSB=0xd2;
        private const byte REG_NEAR_SER2_TIMEOUT_CFG=0xd3;
        private const byte REG_NEAR_SER3_CONFIG =     0xd8;
        private const byte REG_NEAR_SER3_TIMEOUT_LSB=0xd9;
        private const byte REG_NEAR_SER3_TIMEOUT_MSB=0xda;
        private const byte REG_NEAR_SER3_TIMEOUT_CFG=0xdb;
        private const byte REG_NEAR_SER4_CONFIG =     0xe0;
        private const byte REG_NEAR_SER4_TIMEOUT_LSB= 0xe1;
        private const byte REG_NEAR_SER4_TIMEOUT_MSB= 0xe2;
        private const byte REG_NEAR_SER4_TIMEOUT_CFG= 0xe3;
        private const byte REG_NEAR_SER5_CONFIG =     0xe8;
        private const byte REG_NEAR_SER5_TIMEOUT_LSB= 0xe9;
        private const byte REG_NEAR_SER5_TIMEOUT_MSB= 0xea;
        private const byte REG_NEAR_SER5_TIMEOUT_CFG= 0xeb;
        private const byte REG_NEAR_SER6_CONFIG =     0xf0;
        private const byte REG_NEAR_SER6_TIMEOUT_LSB= 0xf1;
        private const byte REG_NEAR_SER6_TIMEOUT_MSB= 0xf2;
        private const byte REG_NEAR_SER6_TIMEOUT_CFG= 0xf3;


        /// <summary>
        /// Each far-card block sits four bytes above the near-card block of the same channel, so
        /// channel 3 starts at 0xd8 + 4 = 0xdc.
        /// </summary>
        private const byte REG_FAR_SER1_CONFIG =      0xcc;
        private const byte REG_FAR_SER1_TIMEOUT_LSB = 0xcd;
        private const byte REG_FAR_SER1_TIMEOUT_MSB = 0xce;
        private const byte REG_FAR_SER1_TIMEOUT_CFG = 0xcf;
        private const byte REG_FAR_SER2_CONFIG  =     0xd4;
        private const byte REG_FAR_SER2_TIMEOUT_LSB=  0xd5;
        private const byte REG_FAR_SER2_TIMEOUT_MSB=  0xd6;
        private const byte REG_FAR_SER2_TIMEOUT_CFG=  0xd7;
        private const byte REG_FAR_SER3_CONFIG =      0xdc;
        private const byte REG_FAR_SER3_TIMEOUT_LSB=  0xdd;
        private const byte REG_FAR_SER3_TIMEOUT_MSB=  0xde;
        private const byte REG_FAR_SER3_TIMEOUT_CFG=  0xdf;
        private const byte REG_FAR_SER4_CONFIG =      0xe4;
        private const byte REG_FAR_SER4_TIMEOUT_LSB=  0xe5;
        private const byte REG_FAR_SER4_TIMEOUT_MSB=  0xe6;
        private const byte REG_FAR_SER4_TIMEOUT_CFG=  0xe7;
        private const byte REG_FAR_SER5_CONFIG =      0xec;
        private const byte REG_FAR_SER5_TIMEOUT_LSB=  0xed;
        private const byte REG_FAR_SER5_TIMEOUT_MSB=  0xee;
        private const byte REG_FAR_SER5_TIMEOUT_CFG=  0xef;
        private const byte REG_FAR_SER6_CONFIG =      0xf4;
        private const byte REG_FAR_SER6_TIMEOUT_LSB=  0xf5;
        private const byte REG_FAR_SER6_TIMEOUT_MSB=  0xf6;
        private const byte REG_FAR_SER6_TIMEOUT_CFG=  0xf7;

        /// <summary>
        /// CON read-back blocks start at 0x10, 0x18 and 0x20 for channels 1 to 3 and at 0x82, 0x8a
        /// and 0x92 for channels 4 to 6; timeout LSB is config + 1 and timeout config is config +
        /// 3, leaving the MSB at config + 2.
        /// </summary>
        public const byte FPGA_REG_CON_SER1_CONFIG = 0x10;
        public const byte FPGA_REG_CON_SER1_TIMEOUT_LSB = 0x11;
        public const byte FPGA_REG_CON_SER1_TIMEOUT_CFG = 0x13;
        public const byte FPGA_REG_CON_SER2_CONFIG = 0x18;
        public const byte FPGA_REG_CON_SER2_TIMEOUT_LSB = 0x19;
        public const byte FPGA_REG_CON_SER2_TIMEOUT_CFG = 0x1b;
        public const byte FPGA_REG_CON_SER3_CONFIG = 0x20;
        public const byte FPGA_REG_CON_SER3_TIMEOUT_LSB = 0x21;
        public const byte FPGA_REG_CON_SER3_TIMEOUT_CFG = 0x23;
        public const byte FPGA_REG_CON_SER4_CONFIG = 0x82;
        public const byte FPGA_REG_CON_SER4_TIMEOUT_LSB = 0x83;
        public const byte FPGA_REG_CON_SER4_TIMEOUT_CFG = 0x85;
        public const byte FPGA_REG_CON_SER5_CONFIG = 0x8a;
        public const byte FPGA_REG_CON_SER5_TIMEOUT_LSB = 0x8b;
        public const byte FPGA_REG_CON_SER5_TIMEOUT_CFG = 0x8d;
        public const byte FPGA_REG_CON_SER6_CONFIG = 0x92;
        public const byte FPGA_REG_CON_SER6_TIMEOUT_LSB = 0x93;
        public const byte FPGA_REG_CON_SER6_TIMEOUT_CFG = 0x95;

        /// <summary>
        /// The REM set lies four bytes above the CON set for every channel, e.g. channel 1 at 0x14
        /// against 0x10.
        /// </summary>
        public const byte FPGA_REG_REM_SER1_CONFIG = 0x14;
        public const byte FPGA_REG_REM_SER1_TIMEOUT_LSB = 0x15;
        public const byte FPGA_REG_REM_SER1_TIMEOUT_CFG = 0x17;
        public const byte FPGA_REG_REM_SER2_CONFIG = 0x1c ;
        public const byte FPGA_REG_REM_SER2_TIMEOUT_LSB = 0x1d;
        public const byte FPGA_REG_REM_SER2_TIMEOUT_CFG = 0x1f;
        public const byte FPGA_REG_REM_SER3_CONFIG = 0x24 ;
        public const byte FPGA_REG_REM_SER3_TIMEOUT_LSB = 0x25;
        public const byte FPGA_REG_REM_SER3_TIMEOUT_CFG = 0x27;
        public const byte FPGA_REG_REM_SER4_CONFIG = 0x86 ;
        public const byte FPGA_REG_REM_SER4_TIMEOUT_LSB = 0x87;
        public const byte FPGA_REG_REM_SER4_TIMEOUT_CFG = 0x89;
        public const byte FPGA_REG_REM_SER5_CONFIG = 0x8e ;
        public const byte FPGA_REG_REM_SER5_TIMEOUT_LSB = 0x8f;
        public const byte FPGA_REG_REM_SER5_TIMEOUT_CFG = 0x91;
        public const byte FPGA_REG_REM_SER6_CONFIG = 0x96 ;
        public const byte FPGA_REG_REM_SER6_TIMEOUT_LSB = 0x97;
        public const byte FPGA_REG_REM_SER6_TIMEOUT_CFG = 0x99;

        /// <summary>
        /// Base configuration byte for each protocol, indexed by the numeric value of Protocol;
        /// UpdateSerialParams then sets or clears bit 0 and bit 5 on top of it.
        /// </summary>
        readonly byte[] CFG_PROTOCOL = { (byte)'H', (byte)'E', (byte)'N', (byte)'N', (byte)'N', (byte)'\\', 0x04 };

        // Channel write buffer addresses
        private readonly byte[] CHAN_WRITE_ADDR = { 0xc6, 0xc7 };

        
        //  Serial Control registers indexed by [far/near][Channel][register]
        private readonly byte [,,] SERIAL_CFG_ADDRS = {{ { REG_FAR_SER1_CONFIG, REG_FAR_SER1_TIMEOUT_LSB, REG_FAR_SER1_TIMEOUT_CFG, FPGA_REG_REM_SER1_CONFIG }, // Far Card
                                  { REG_FAR_SER2_CONFIG, REG_FAR_SER2_TIMEOUT_LSB, REG_FAR_SER2_TIMEOUT_CFG, FPGA_REG_REM_SER2_CONFIG }, 
                                  { REG_FAR_SER3_CONFIG, REG_FAR_SER3_TIMEOUT_LSB, REG_FAR_SER3_TIMEOUT_CFG, FPGA_REG_REM_SER3_CONFIG }, 
                                  { REG_FAR_SER4_CONFIG, REG_FAR_SER4_TIMEOUT_LSB, REG_FAR_SER4_TIMEOUT_CFG, FPGA_REG_REM_SER4_CONFIG }, 
                                  { REG_FAR_SER5_CONFIG, REG_FAR_SER5_TIMEOUT_LSB, REG_FAR_SER5_TIMEOUT_CFG, FPGA_REG_REM_SER5_CONFIG }, 
                                  { REG_FAR_SER6_CONFIG, REG_FAR_SER6_TIMEOUT_LSB, REG_FAR_SER6_TIMEOUT_CFG, FPGA_REG_REM_SER6_CONFIG }  }, 
		                      { { REG_NEAR_SER1_CONFIG, REG_NEAR_SER1_TIMEOUT_LSB, REG_NEAR_SER1_TIMEOUT_CFG, FPGA_REG_CON_SER1_CONFIG }, // Near Card
                                  { REG_NEAR_SER2_CONFIG, REG_NEAR_SER2_TIMEOUT_LSB, REG_NEAR_SER2_TIMEOUT_CFG, FPGA_REG_CON_SER2_CONFIG }, 
                                  { REG_NEAR_SER3_CONFIG, REG_NEAR_SER3_TIMEOUT_LSB, REG_NEAR_SER3_TIMEOUT_CFG, FPGA_REG_CON_SER3_CONFIG }, 
                                  { REG_NEAR_SER4_CONFIG, REG_NEAR_SER4_TIMEOUT_LSB, REG_NEAR_SER4_TIMEOUT_CFG, FPGA_REG_CON_SER4_CONFIG }, 
                                  { REG_NEAR_SER5_CONFIG, REG_NEAR_SER5_TIMEOUT_LSB, REG_NEAR_SER5_TIMEOUT_CFG, FPGA_REG_CON_SER5_CONFIG }, 
                                  { REG_NEAR_SER6_CONFIG, REG_NEAR_SER6_TIMEOUT_LSB, REG_NEAR_SER6_TIMEOUT_CFG, FPGA_REG_CON_SER6_CONFIG } 
                                }
                              };

        /// <summary>
        /// Step of the preamble timeout counter: SerialTimeout is divided by it, so the default
        /// 1000 gives 1000 / 0.2667 = 3749.5, truncated to 3749 (0x0EA5).
        /// </summary>
        private const double FPGA_SERIAL_TIMEOUT_MINIMUM = .2667;

        #endregion


        #region Constructor

        /// <summary>
        /// Values are assigned through the properties, so each raises PropertyChanged, though no
        /// handler can be attached yet; Ch = 3 gives Description "Ch3:". Ch should be 1 to 6, since
        /// UpdateSerialParams indexes with Ch - 1.
        /// </summary>
        public DXSerialControl(bool isFarCard,  CommController comms, int Ch, Slots slot)
        {
            IsFarCard = isFarCard;
            Description = "Ch" + Ch.ToString() + ":";
            Channel = Ch;
            MyCommController = comms;
            Slot = slot;
        }



        #endregion

        #region Public Properties

        private bool _isFarCard;
        
        /// <summary>
        /// Changes only where registers are read from: a far card is read at Slots.S2 offset by the
        /// slot value, while block writes always go to Slot itself.
        /// </summary>
        public bool IsFarCard
        {
            get { return _isFarCard; }
            set { _isFarCard = value; OnPropertyChanged("IsFarCard"); }
        }




        private string _description;

        /// <summary>
        /// Label for the channel, built once in the constructor from the channel number.
        /// </summary>
        public string Description
        {
            get { return _description; }
            set { _description = value; OnPropertyChanged("Description"); }
        }




        private CommController _myCommController;
        /// <summary>
        /// Must be set before UpdateSerialParams, since every I2C read, block write and delay goes
        /// through it.
        /// </summary>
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

        private int _channel;
        /// <summary>
        /// One-based channel number; Channel - 1 selects the SERIAL_CFG_ADDRS row and the bit set
        /// in the write buffer.
        /// </summary>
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

        private Slots _slot;
        /// <summary>
        /// Target of every block write; reads use it unchanged for a near card and add it to
        /// Slots.S2 for a far card.
        /// </summary>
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

        private DXSerialProtocolSelections _protocol;
        /// <summary>
        /// Its numeric value indexes CFG_PROTOCOL, so it must be below NUM_PROTOCOLS; it also
        /// decides whether termination applies and which timeout mode is written.
        /// </summary>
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

        private SerialTermStatus _termination;
        /// <summary>
        /// Sets or clears bit 0 of the config byte, except for TTL and DSABL, which keep the bit as
        /// CFG_PROTOCOL has it.
        /// </summary>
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

        private Pinout485 _pinout;
        /// <summary>
        /// OPT_B sets bit 5 of the config byte; every other value clears it.
        /// </summary>
        public Pinout485 Pinout
        {
            get
            {
                return _pinout;
            }
            set
            {
                _pinout = value;
                OnPropertyChanged("Pinout");
            }
        }

        private double _serialTimeout = 1000;
        /// <summary>
        /// Read only for RS485_p, where it becomes the preamble counter; values above 0.2667 *
        /// 65535 saturate at 65535.
        /// </summary>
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



        #region Public Methods
        /// <summary>
       /// Update Serial Parameters
       /// </summary>
       /// <returns>True if the operation was completed</returns>
        public bool UpdateSerialParams()
        {
            // Every return below is preceded by FreeCursor, so the override does not outlive the
            // call.
            SetCursorToWait();

            bool success = true;
            // I2CRead assigns this through its out parameter, so the bytes indexed later are the
            // ones that call supplies.
            byte [] responses = new byte[255];
            // Four bytes in CFG_REGS order; bytes not set below stay 0, so protocols other than
            // RS485_p send zero timeout LSB and MSB.
            byte[] serialParams = new byte[4];

            // Determine if this is near or far card (for register mapping) (1 bit)
            success &= MyCommController.I2CRead((int)(IsFarCard ? Slots.S2 + (int)Slot : Slot ), 0, 255, out responses);
            
            // Becomes the first index into SERIAL_CFG_ADDRS: 1 selects the near-card rows with CON
            // read-back addresses, 0 the far-card rows with REM.
            int farByte;
            if (success)
            {
                farByte = responses[FPGA_REG_CONSOLE_REMOTE].BitIsSet(0) ? 1 : 0;
            }
            else
            {
                // A failed read ends the call before anything is written to the card.
                FreeCursor();
                return false;
            }
            // Update Configuration Register
            
            if (Channel <= NUM_SER_CHANS)
            {

                // Starts from the protocol's base byte; the bits below are then adjusted on top of
                // it.
                serialParams[(byte)CFG_REGS.CFG] = CFG_PROTOCOL[(byte)Protocol];

                // Set Termination based on Protocol and desired termination setting
                if (Protocol != DXSerialProtocolSelections.TTL && Protocol !=DXSerialProtocolSelections.DSABL)
                {
                    // Only reached for protocols other than TTL and DSABL.
                    if (Termination == SerialTermStatus.Disabled)
                    {
                        serialParams[(byte)CFG_REGS.CFG] = serialParams[(byte)CFG_REGS.CFG].ClearBit(0);
                    }
                    else
                    {
                        serialParams[(byte)CFG_REGS.CFG] = serialParams[(byte)CFG_REGS.CFG].SetBit(0);
                    }
                }

                // Set Pinout 
                if (Pinout == Pinout485.OPT_B)
                {
                    serialParams[(byte)CFG_REGS.CFG] = serialParams[(byte)CFG_REGS.CFG].SetBit(5);
                }
                else
                {
                    serialParams[(byte)CFG_REGS.CFG] = serialParams[(byte)CFG_REGS.CFG].ClearBit(5);
                }

                // Determine if timeout counter should be enabled and the counter value for enabling the timeout
                switch (Protocol)
                {
                    // RS485_1ms only turns on the fixed timeout counter; LSB and MSB stay 0.
                    case DXSerialProtocolSelections.RS485_1ms:
                        serialParams[(byte)CFG_REGS.T_OUT_CFG] = (byte)TimeoutValueCFG.TimeoutCounter;
                        break;

                    case DXSerialProtocolSelections.RS485_p:
                        {
                            UInt16 ctr;
                            byte[] toutLSB_MSB;
                            // Preamble mode also needs the counter value placed in bytes 1 and 2.
                            serialParams[(byte)CFG_REGS.T_OUT_CFG] = (byte)TimeoutValueCFG.PreambleCounter;
                            // Saturates rather than letting the UInt16 cast overflow; 20000 /
                            // 0.2667 is about 74990, above 65535.
                            if (SerialTimeout > (.2667 * 65535))  // Check if larger than counter max (17478 = 65535 * .2667)
                            {
                                ctr = 65535;
                            }
                            else
                            {
                                // The cast truncates, so 1000 gives 3749, not 3750.
                                ctr = (UInt16)(SerialTimeout / FPGA_SERIAL_TIMEOUT_MINIMUM);
                            }
                            // BitConverter follows host byte order; on a little-endian host index
                            // 0 is the low byte, so 3749 = 0x0EA5 gives LSB 0xA5 and MSB 0x0E.
                            toutLSB_MSB = System.BitConverter.GetBytes(ctr);
                            serialParams[(byte)CFG_REGS.T_OUT_LSB] = toutLSB_MSB[0];
                            serialParams[(byte)CFG_REGS.T_OUT_MSB] = toutLSB_MSB[1];
                            break;
                        }
                    default:
                        // All remaining protocols, TTL and DSABL included, write the timeout as
                        // disabled.
                        serialParams[(byte)CFG_REGS.T_OUT_CFG] =  (byte)TimeoutValueCFG.Disabled;
                        break;
                }
            }
            else // should never happen (bad program error)
            {
                System.Console.WriteLine("Invalid Serial Channel");
                FreeCursor();
                return false;

            }

            // The write, buffer toggle and read-back repeat until the read-back matches or ten
            // seconds pass; a pass already started runs to its end after the deadline.
            DateTime endTime = DateTime.Now.AddSeconds(10);  // Add 10 second timeout for loop below
            bool readBackOk = false;
            while ((DateTime.Now < endTime) && (readBackOk == false))
            {
                // Write configuration
                success = MyCommController.I2CBlockWrite((int)Slot, 4, SERIAL_CFG_ADDRS[farByte, Channel - 1, (int)CFG_REGS.CFG], serialParams);
                // Only after the four config bytes are written is the write buffer toggled; a
                // failed write goes straight to the next pass.
                if (success)
                {
                    // Zeroed two-byte buffer holding one bit per channel in each byte, written as
                    // a block to 0xc6 and the address after it.
                    byte[] disableWriteBufferBlkWr= new byte[2];
                
                    // Disable Write Buffer 
                    success &= MyCommController.I2CBlockWrite((int)Slot, 2, CHAN_WRITE_ADDR[0], disableWriteBufferBlkWr);
                
                    // Ensure that Write Buffer Address gets set
                    for (int nTimes = 0; nTimes < 3 && success == false; nTimes++)
                    {
                        // Up to three extra tries; the loop ends as soon as one succeeds.
                        success = MyCommController.I2CBlockWrite((int)Slot, 2, CHAN_WRITE_ADDR[0], disableWriteBufferBlkWr);
                    }
                    if (success)
                    {
                        // farByte 1 puts the channel bit in the first byte, 0 in the second;
                        // channel 3 sets bit 2, giving 0x04.
                        byte configSetLSB = 0, configSetMSB = 0;
                        // Set Write Buffer Values
                        if (farByte == 1)
                        {
                            configSetLSB = configSetLSB.SetBit((byte)(Channel - 1));
                            disableWriteBufferBlkWr[0] = configSetLSB;
                        }
                        else
                        {
                            configSetMSB = configSetMSB.SetBit((byte)(Channel - 1));
                            disableWriteBufferBlkWr[1] = configSetMSB;
                        }
                        // Enable Write Buffer
                        MyCommController.Delay(4000);
                        // Written after the delay, this enables the buffer for this channel's bit
                        // alone.
                        success &= MyCommController.I2CBlockWrite((int)Slot, 2, CHAN_WRITE_ADDR[0], disableWriteBufferBlkWr);
              
                        // Ensure that Write Buffer Address gets set
                        for (int nTimes = 0; nTimes < 3 && success == false; nTimes++)
                        {
                            success = MyCommController.I2CBlockWrite((int)Slot, 2, CHAN_WRITE_ADDR[0], disableWriteBufferBlkWr);
                        }
                        if (success)
                        {
                            // Confirm that the configuration register was actually written
                                int i = 0;
                                // Rereads the whole register space after the buffer was enabled,
                                // so the comparison below sees the card's current values.
                                MyCommController.I2CRead((int)(IsFarCard ? Slots.S2 + (int)Slot : Slot), 0, 255, out responses);  // Read Registers Again
                                // Disable Write Buffer
                                Array.Clear(disableWriteBufferBlkWr);
                                // Clears the buffer again before checking, so each pass whose
                                // writes succeed leaves the write buffer off.
                                success = MyCommController.I2CBlockWrite((int)Slot, 2, CHAN_WRITE_ADDR[0], disableWriteBufferBlkWr);
                                for (int nTimes = 0; nTimes < 3 && success == false; nTimes++)
                                {
                                    success = MyCommController.I2CBlockWrite((int)Slot, 2, CHAN_WRITE_ADDR[0], disableWriteBufferBlkWr);
                                }
                                // A failed disable skips the comparison and leaves readBackOk
                                // false, which starts another pass.
                                if (success && responses != null)
                                {
                                    // Column 3 is where the four read-back bytes begin; for near
                                    // channel 1, registers 0x10 to 0x13 are compared with
                                    // serialParams[0] to [3].
                                    int readIndex = SERIAL_CFG_ADDRS[farByte, Channel - 1, NUM_CFG_REGS - 1];  // read-back address column
                                    readBackOk = true;
                                    // i walks 0 to 3 in CFG_REGS order, and the first mismatch
                                    // breaks out with readBackOk false.
                                    for (int nTimes = 0; i < (int)CFG_REGS.RD_BK && nTimes < 6; i++)
                                    {
                                        if (responses[readIndex] != serialParams[i])
                                        {
                                            readBackOk = false;
                                            nTimes++;
                                            break;
                                        }
                                        ++readIndex;
                                    }
                                }
                        }
                    }
                }
               
            }

            FreeCursor();
            // readBackOk is only set true when success was true in the same pass, so a matched
            // read-back returns true.
            if (readBackOk == false)
            {
                return false;
            }
            return success;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Dispatcher.Invoke runs the change on the WPF UI thread and waits for it, so a running
        /// WPF Application is required.
        /// </summary>
        private void SetCursorToWait()
        {
             System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>{System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;  }));
        }
        private void FreeCursor() 
        {
            // A null OverrideCursor returns control of the cursor to each element's own setting.
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() => { System.Windows.Input.Mouse.OverrideCursor = null; }));
        }



        #endregion

        #region INotifyPropertyChanged Members
        /// <summary>
        /// The attribute targets the event's backing field, so subscribers are skipped by
        /// serializers that honour NonSerialized.
        /// </summary>
        [field: NonSerialized]
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Each property setter calls this with its own name so bound views refresh.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
        #endregion INotifyPropertyChanged Members

        #region Delegate Commands
        private MvvmFoundation.Wpf.RelayCommand _applySerialParamsCommand;
        public MvvmFoundation.Wpf.RelayCommand ApplySerialParamsCommand
       {
            get
            {
                // Created on first access and reused afterwards; the lambda discards the bool that
                // UpdateSerialParams returns.
                if (_applySerialParamsCommand == null)
                {
                    _applySerialParamsCommand = new MvvmFoundation.Wpf.RelayCommand(() => UpdateSerialParams());
 
                }
                return _applySerialParamsCommand;
            }
        }
            #endregion


    }
}
