/*
 * Presents one card, near or far, to a WPF view. It builds models for the card's EEPROM, SFP,
 * FPGA, three video generators, an Ethernet PHY and two serial channels, all sharing one
 * CommController, plus objects for eight expansion slots, and raises PropertyChanged so bindings
 * follow them. RefreshData is the polling entry point. The first call, or the first after any read
 * failure, takes control of the card, reads every device, probes the slots and copies stored
 * configuration into the FPGA model; later calls re-read fast-changing registers and open panels,
 * with a slower full reload every few hundred calls. Commands and the Apply methods change
 * Ethernet, LED header and video settings by reading a register byte, changing bits and writing it
 * back, and the Apply methods re-read until the byte matches or a deadline passes.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Model914.Diagnostics.Utilities;
using MvvmFoundation.Wpf;

namespace Model914.Diagnostics.Models
{
    /// <summary>
    /// Every setter below raises PropertyChanged unconditionally, even when the new value equals
    /// the old one, so bound controls are re-read on each assignment.
    /// </summary>
    public class Model914CardDiagnostics : INotifyPropertyChanged
    {
        #region Fields
        private bool _isOpen;
        private bool _isFarCard;
        /// <summary>
        /// Counter for RefreshData's slow reload. Starting at 199, the first full refresh bumps it
        /// to 200. The periodic path then adds one per completed call and reloads when it sees 500,
        /// that is on the 301st later call. It then resets to 0 and is incremented to 1, so from
        /// then on the reload recurs on every 500th call.
        /// </summary>
        private int refreshCount = 199;
        /// <summary>
        /// Holds the last error message built by SetNotification; starts empty until a read fails.
        /// </summary>
        private string _notificationText ="";
        /// <summary>
        /// True until a first refresh completes. Any failed read sets it back to true, so the next
        /// RefreshData repeats the whole initialization instead of the periodic reads.
        /// </summary>
        private bool _isFirstRefresh = true;
        /// <summary>
        /// The card-info panel starts expanded. The other panel and selection flags start as false,
        /// collapsed.
        /// </summary>
        private bool _isCardInfoOpen = true;
        private bool _isOpticsOpen;
        private bool _isVideoInfoOpen;
        private bool _isSerialsSelected;
        private bool _isEthernetInfoOpen;
        private bool _isSerialExpanderOpen;
        private bool _isLedHeaderSelected;
        private bool _commsResponding = true;

        /// <summary>
        /// The single communication channel. It is handed to every device model built in
        /// InitProperties and is used directly for the register reads and writes in this class.
        /// </summary>
        private CommController _myCommController;
        private Eeprom _eeprom;
        private SFP _sfp;
        private FPGA _fpga;
        private bool _linkReady;
        private VideoGenerator _ch1VideoGen;
        private VideoGenerator _ch2VideoGen;
        private VideoGenerator _ch3VideoGen;
        private EthernetPhy _ethernetPhy1;
        private SerialControl _ch1SerControl;
        private SerialControl _ch2SerControl;
        /// <summary>
        /// Objects for the slots the code calls MS_1..MS_4. They are null until the first full
        /// refresh creates them through CreateExpansionCard, and they hold an EmptyExpansion where
        /// no recognised card answers.
        /// </summary>
        private IExpansionCard _expSlot1;
        private IExpansionCard _expSlot2;
        private IExpansionCard _expSlot3;
        private IExpansionCard _expSlot4;

        /// <summary>
        /// Same arrangement for the slots the code calls LS_1..LS_4.
        /// </summary>
        private IExpansionCard _lsExp1;
        private IExpansionCard _lsExp2;
        private IExpansionCard _lsExp3;
        private IExpansionCard _lsExp4;

        /// <summary>
        /// Command objects are created lazily by their property getters and cached here, so every
        /// binding that reads a command property gets the same instance.
        /// </summary>
        private RelayCommand _resetPacketCountersCommand;
        private RelayCommand _applyPhyConfigCommand;
        private RelayCommand<Object> _setPhySettingCommand;
        private RelayCommand<Object> _clearPhySettingCommand;
        private RelayCommand<Object> _setLEDHeaderPinInputCommand;
        private RelayCommand<Object> _setLEDHeaderPinOutputCommand;
        private RelayCommand _turnOnLinkFaultPassThroughCommand;
        private RelayCommand _turnOffLinkFaultPassThroughCommand;
        private RelayCommand _turnOnSpeedSyncCommand;
        private RelayCommand _turnOffSpeedSyncCommand;
        private RelayCommand _turnOnTradeHDforGbE;
        private RelayCommand _turnOffTradeHDforGbE;
        private RelayCommand _restoreCurrentSettingsCommand;

        #endregion

        #region Constructor
        /// <summary>
        /// IsFarCard and MyCommController must be assigned before InitProperties, because every
        /// device model is constructed from these two values.
        /// </summary>
        public Model914CardDiagnostics(bool isFarCard,CommController comms)
        {
            IsFarCard = isFarCard;
            MyCommController = comms;
            InitProperties();
        }
        #endregion

        #region Properties

        /// <summary>
        /// IsOpen and the other Is...Open / Is...Selected flags are UI panel states. RefreshData
        /// reads IsOpticsOpen, IsEthernetInfoOpen and IsVideoInfoOpen to decide which devices to
        /// poll on each periodic call.
        /// </summary>
        public bool IsOpen
        {
            get { return _isOpen; }
            set
            {
                _isOpen = value;
                OnPropertyChanged("IsOpen");
            }
        }

        public bool IsFarCard
        {
            get { return _isFarCard; }
            set
            {
                _isFarCard = value;
                OnPropertyChanged("IsFarCard");
            }
        }

        public string NotificationText
        {
            get { return _notificationText; }
            set
            {
                _notificationText = value;
                OnPropertyChanged("NotificationText");
            }
        }

        public bool IsFirstRefresh
        {
            get { return _isFirstRefresh; }
            set
            {
                _isFirstRefresh = value;
                OnPropertyChanged("IsFirstRefresh");
            }
        }

        /// <summary>
        /// Computed from the FPGA model on every read. Having no setter, it is announced by the
        /// explicit OnPropertyChanged("Description") calls in RefreshData after FPGA data has been
        /// loaded.
        /// </summary>
        public string Description
        {
            get
            {
                
                return FPGA.IsConsole ? "914-HDE - Console" : "914-HDE - Remote";
            }
        }
        public bool IsCardInfoOpen
        {
            get { return _isCardInfoOpen; }
            set
            {
                _isCardInfoOpen = value;
                OnPropertyChanged("IsCardInfoOpen");
            }
        }

        public bool IsOpticsOpen
        {
            get { return _isOpticsOpen; }
            set
            {
                _isOpticsOpen = value;
                OnPropertyChanged("IsOpticsOpen");
            }
        }

        public bool IsVideoInfoOpen
        {
            get { return _isVideoInfoOpen; }
            set
            {
                _isVideoInfoOpen = value;
                OnPropertyChanged("IsVideoInfoOpen");
            }
        }

        public bool IsSerialsSelected
        {
            get { return _isSerialsSelected; }
            set
            {
                _isSerialsSelected = value;
                OnPropertyChanged("IsSerialsSelected");
            }
        }

        public bool IsEthernetInfoOpen
        {
            get { return _isEthernetInfoOpen; }
            set
            {
                _isEthernetInfoOpen = value;
                OnPropertyChanged("IsEthernetInfoOpen");
            }
        }

        public bool IsSerialExpanderOpen
        {
            get { return _isSerialExpanderOpen;}
            set
            {
                _isSerialExpanderOpen = value;
                OnPropertyChanged("IsSerialExpanderOpen");
            }
        }

        public bool IsLedHeaderSelected
        {
            get { return _isLedHeaderSelected;}
            set
            {
                _isLedHeaderSelected = value;
                OnPropertyChanged("IsLedHeaderSelected");
            }
        }

        public bool CommsResponding
        {
            get { return _commsResponding; }
            set
            {
                _commsResponding = value;
                OnPropertyChanged("CommsResponding");
            }
        }
        /// <summary>
        /// Register writes in this class use whatever this property holds. The device models,
        /// however, were given the controller passed to the constructor.
        /// </summary>
        public CommController MyCommController
        {
            get { return _myCommController; }
            set
            {
                _myCommController = value;
                OnPropertyChanged("MyCommController");
            }
        }

        public Eeprom EEPROM
        {
            get { return _eeprom; }
            set
            {
                _eeprom = value;
                OnPropertyChanged("EEPROM");
            }
        }

        public SFP SFP
        {
            get { return _sfp; }
            set
            {
                _sfp = value;
                OnPropertyChanged("SFP");
            }
        }

        public FPGA FPGA
        {
            get { return _fpga; }
            set
            {
                _fpga = value;
                OnPropertyChanged("FPGA");
            }
        }

        public bool LinkReady
        {
            get { return _linkReady; }
            set
            {
                _linkReady = value;
                OnPropertyChanged("LinkReady");
            }
        }

        public VideoGenerator Ch1VideoGen
        {
            get { return _ch1VideoGen; }
            set
            {
                _ch1VideoGen = value;
                OnPropertyChanged("Ch1VideoGen");
            }
        }

        public VideoGenerator Ch2VideoGen
        {
            get { return _ch2VideoGen; }
            set
            {
                _ch2VideoGen = value;
                OnPropertyChanged("Ch2VideoGen");
            }
        }

        public VideoGenerator Ch3VideoGen
        {
            get { return _ch3VideoGen; }
            set
            {
                _ch3VideoGen = value;
                OnPropertyChanged("Ch3VideoGen");
            }
        }

        public EthernetPhy EthernetPhy1
        {
            get { return _ethernetPhy1; }
            set
            {
                _ethernetPhy1 = value;
                OnPropertyChanged("EthernetPhy1");
            }
        }

        public SerialControl Ch1SerialControl
        {
            get { return _ch1SerControl; }
            set
            {
                _ch1SerControl = value;
                OnPropertyChanged("Ch1SerialControl");
            }
        }

        public SerialControl Ch2SerialControl
        {
            get { return _ch2SerControl; }
            set
            {
                _ch2SerControl = value;
                OnPropertyChanged("Ch2SerialControl");
            }
        }

        /// <summary>
        /// Shows the gigabit Ethernet controls when the FPGA reports 1000BT as allowed, or when the
        /// stored trade-HD-for-GbE flag for this card is set.
        /// </summary>
        public bool GbEthernetControlsVisibile
        {
            get
            {
                if (FPGA.Is1000BTAllowed) return true;
                if (GbEthernetOverride) return true;
                return false;
            }
        }

        /// <summary>
        /// Picks one of four EEPROM flags by role and side. Remote near gives RemTradeHDforGbE,
        /// remote far gives LP_RemTradeHDforGbE, console near gives ConTradeHDforGbE, and console
        /// far gives LP_ConTradeHDforGbE.
        /// </summary>
        public bool GbEthernetOverride
        {
            get
            {
                if (FPGA.IsConsole == false && IsFarCard == false) return EEPROM.RemTradeHDforGbE;
                if (FPGA.IsConsole == false && IsFarCard == true) return EEPROM.LP_RemTradeHDforGbE;
                if (FPGA.IsConsole == true && IsFarCard == false) return EEPROM.ConTradeHDforGbE;
                if (FPGA.IsConsole == true && IsFarCard == true) return EEPROM.LP_ConTradeHDforGbE;
                return false;
            }
        }

        public IExpansionCard ExpSlot1
        {
            get { return _expSlot1;}
            set
            {
                _expSlot1 = value;
                OnPropertyChanged("ExpSlot1");
            }
        }

        public IExpansionCard ExpSlot2
        {
            get { return _expSlot2;}
            set
            {
                _expSlot2 = value;
                OnPropertyChanged("ExpSlot2");
            }
        }

        public IExpansionCard ExpSlot3
        {
            get { return _expSlot3;}
            set
            {
                _expSlot3 = value;
                OnPropertyChanged("ExpSlot3");
            }
        }

        public IExpansionCard ExpSlot4
        {
            get { return _expSlot4;}
            set
            {
                _expSlot4 = value;
                OnPropertyChanged("ExpSlot4");
            }
        }

        public IExpansionCard LSExp1
        {
            get { return _lsExp1;}
            set
            {
                _lsExp1 = value;
                OnPropertyChanged("LSExp1");
            }
        }

        public IExpansionCard LSExp2
        {
            get { return _lsExp2;}
            set
            {
                _lsExp2 = value;
                OnPropertyChanged("LSExp2");
            }
        }

        public IExpansionCard LSExp3
        {
            get { return _lsExp3;}
            set
            {
                _lsExp3 = value;
                OnPropertyChanged("LSExp3");
            }
        }

        public IExpansionCard LSExp4
        {
            get { return _lsExp4;}
            set
            {
                _lsExp4 = value;
                OnPropertyChanged("LSExp4");
            }
        }

        /// <summary>
        /// Asks the FPGA model to reset the packet counters for this side. If that reports failure,
        /// a modal error box is shown; nothing is retried.
        /// </summary>
        public RelayCommand ResetPacketCountersCommand
        {
            get
            {
                if (_resetPacketCountersCommand == null)
                {
                    _resetPacketCountersCommand = new RelayCommand(
                        () =>
                        {

                            if (!FPGA.ResetPacketCounters(IsFarCard))
                                MessageBox.Show("Command Error!", "Error", MessageBoxButton.OK, MessageBoxImage.Error);

                        });
                }

                return _resetPacketCountersCommand;
            }
        }

        /// <summary>
        /// Runs ApplyForceConfig on the invoking thread. That call waits in Delay(3000) between
        /// write and read-back and can loop for about ten seconds or more.
        /// </summary>
        public RelayCommand ApplyPhyConfigsCommand
        {

            get
            {
                if (_applyPhyConfigCommand == null)
                {
                    _applyPhyConfigCommand = new RelayCommand(
                        () =>
                        {
                            ApplyForceConfig();

                        });
                }

                return _applyPhyConfigCommand;
            }
        }

        public bool ApplyMSConfig()
        {
            return true;
        }

        /// <summary>
        /// Builds the advanced Ethernet settings byte from the FPGA and PHY models, writes it, and
        /// polls the device until the stored byte reads back equal. Returns true only when a
        /// read-back matches. A mismatch or an expired deadline gives false.
        /// </summary>
        public bool ApplyForceConfig()
        {
            // The wait cursor covers the operation, and FreeCursor runs before either return
            // statement.
            SetCursorToWait();
            bool success = true;
            bool isCon = FPGA.IsConsole;
            bool isFar = FPGA.IsFarCard;
            bool isSync = FPGA.IsRemSpeedSyncAllowed;
            byte newByte = 0;

            // The starting value is the byte now stored on the device: index 12 of the 256-byte
            // dump from 0x40 for a console, or index 30 of the dump from 0x42 for a remote. Any
            // bit not rewritten below keeps its read value.
            if (isCon)
            {
                var fromDevice = new byte[256];
                MyCommController.I2CRead(0x40, 0, 256, out fromDevice);
                newByte = fromDevice[12];
            }
            else
            {
                var fromDevice = new byte[256];
                MyCommController.I2CRead(0x42, 0, 256, out fromDevice);
                newByte = fromDevice[30];
            }
			
			//Console is True and is Sync Allowed = true
            if (isCon && isSync == true)
            {
                switch (FPGA.LinkSpeedSyncSetting)
                {
                    case EthernetSpeedSyncSetting.Enabled:
                        newByte = newByte.SetBit(0);
                        newByte = newByte.SetBit(1);
                        break;

                    // Any other sync setting clears bits 0 and 1. With auto-negotiation enabled,
                    // the requested speed goes into bits 6..5 and duplex into bit 7. Otherwise
                    // ApplyPhyConfig writes and verifies the PHY advertisement byte before this
                    // byte is finished.
                    default:
                        newByte = newByte.ClearBit(0);
                        newByte = newByte.ClearBit(1); 
                        if (FPGA.AutoNegotiateSetting == EthernetForceSetting.AutoNegEnabled)
                        {
                            // Only 10BT (bits 6..5 = 00) and 100BT (01) are handled. Any other
                            // speed setting leaves bits 5 and 6 as they were read.
                            switch (EthernetPhy1.EthernetForceSpeedSetting)
                            {
                                case KSZ9201LinkSpdSettings.Link10BT:
                                    newByte = newByte.ClearBit(6);
                                    newByte = newByte.ClearBit(5); //10meg
                                    break;
                                case KSZ9201LinkSpdSettings.Link100BT:
                                    newByte = newByte.ClearBit(6);
                                    newByte = newByte.SetBit(5); //100meg
                                    break;
                            }
                            // Bit 7 is set for full duplex and cleared for every other duplex
                            // setting.
                            if (EthernetPhy1.EthernetForceDuplexSetting == LinkDuplexSettings.Full)
                            {
                                newByte = newByte.SetBit(7);//bit7
                            }
                            else
                            {
                                newByte = newByte.ClearBit(7);//bit7
                            }
                        }
                        else
                        {
                            ApplyPhyConfig();
                        }
                        break;
                }
            }
            else
            {
                // A remote, or a console without speed sync allowed, gets its FPGA model's sync
                // setting forced to Disabled, matching the cleared bits 0 and 1. Example: read
                // byte 0x00 with auto-negotiation enabled, 100BT and full duplex sets bits 5 and 7
                // (0xA0). Bit 4 below then gives 0xB0, and trade HD enabled adds bit 3 for 0xB8.
                FPGA.LinkSpeedSyncSetting = EthernetSpeedSyncSetting.Disabled;
                newByte = newByte.ClearBit(0);
                newByte = newByte.ClearBit(1);
                if (FPGA.AutoNegotiateSetting == EthernetForceSetting.AutoNegEnabled)
                {
                    switch (EthernetPhy1.EthernetForceSpeedSetting)
                    {
                        case KSZ9201LinkSpdSettings.Link10BT:
                            newByte = newByte.ClearBit(6);
                            newByte = newByte.ClearBit(5); //10meg
                            break;
                        case KSZ9201LinkSpdSettings.Link100BT:
                            newByte = newByte.ClearBit(6);
                            newByte = newByte.SetBit(5); //100meg
                            break;
                    }
                    if (EthernetPhy1.EthernetForceDuplexSetting == LinkDuplexSettings.Full)
                    {
                        newByte = newByte.SetBit(7);//bit7
                    }
                    else
                    {
                        newByte = newByte.ClearBit(7);//bit7
                    }
                }
                else
                {
                    ApplyPhyConfig();
                }
            }

            // Bit 4 mirrors the auto-negotiation setting in every path.
            if (FPGA.AutoNegotiateSetting == EthernetForceSetting.AutoNegEnabled)
            {
                newByte = newByte.SetBit(4);//bit4
            }
            else
            {
                newByte = newByte.ClearBit(4);
            }


            // Bit 3 mirrors trade-HD-for-GbE. It is the same bit that TurnOnTradeHDforGbE and
            // TurnOffTradeHDforGbE toggle.
            if (FPGA.TradeHDforGbESetting == TradeHD_SDIforGbESetting.Enabled)
            {
              newByte = newByte.SetBit(3);//bit3
            }
            else
            {
              newByte = newByte.ClearBit(3);
            }

            // Bit 2 is the bit TurnOnLinkFaultPassThroughCommand sets. This method always clears
            // it, so applying this configuration turns link-fault pass-through off.
            newByte = newByte.ClearBit(2);

            // Verification loop: write, wait, read back, compare. The deadline is checked only at
            // the top of each pass and each pass includes Delay(3000), so the call can run past
            // ten seconds.
            DateTime doutTime = DateTime.Now.AddSeconds(10);
            Boolean match = false;
            while ((DateTime.Now < doutTime) && (match == false))
            {
                // The register index depends on the role. The write always goes to device 0x40,
                // while the read-back below uses 0x40 for a console and 0x42 for a remote.
                int ADV_ENET_SETTINGS_BYTE = isCon ? Eeprom.EEPROM6_REG_CON_ADV_ENET_SETTINGS : Eeprom.EEPROM6_REG_REM_ADV_ENET_SETTINGS;
                success &= MyCommController.I2CWrite(0x40,1, ADV_ENET_SETTINGS_BYTE,newByte);
                
                byte tries=0;
                // A failed write is tried up to three more times. Once success is false, the &=
                // above keeps it false until one of these retries succeeds.
                while (!success && tries < 3)
                {
                    success = MyCommController.I2CWrite(0x40, 1,ADV_ENET_SETTINGS_BYTE,newByte);
                    tries++;
                }
                if (success)
                {
                    // Gives the device time before the stored byte is read back.
                    MyCommController.Delay(3000);
                    tries = 0;
                    var fromDevice = new byte[256];
                    if (isCon)
                    {
                        success = MyCommController.I2CRead(0x40, 0, 256, out fromDevice);
                    }
                    else
                    {
                        success = MyCommController.I2CRead(0x42, 0, 256, out fromDevice);
                    }
                    // The read-back is retried up to three times. It compares the same dump
                    // position the starting byte came from: 12 for a console, 30 for a remote.
                    while (tries < 3 && !success)
                    {
                        success = MyCommController.I2CRead(isCon ? 0x40 : 0x42, 0, 256, out fromDevice);
                        tries++;
                    }
                    if (success && fromDevice != null)
                    {
                        byte recData = isCon ? fromDevice[12] : fromDevice[30];
                        match = true;
                        // A mismatch leaves the loop at once without rewriting, so the method
                        // returns false. A failed read instead repeats the whole pass until the
                        // deadline.
                        if (recData != newByte)
                        {
                            match = false;
                            break;
                        }
                    }
                }
            }
            FreeCursor();
            // match is false both after a mismatch and after a timeout.
            if (match == false) return false;
            return success;
        }

        /// <summary>
        /// Builds the PHY advertisement/control byte from EthernetPhy1 and writes it to register 8
        /// (console) or 9 (remote) of device 0x40. It then verifies it through the dump from 0x42
        /// at index 15 (console) or 29 (remote), using the same timed retry scheme as
        /// ApplyForceConfig. Returns true only on a matching read-back.
        /// </summary>
        public bool ApplyPhyConfig()
        {
            SetCursorToWait();
            bool success = false;
            bool isCon = FPGA.IsConsole;
            byte phyCtlByte = 0;

            // A far card starts from the byte in the 0x42 dump; a near card starts from the value
            // held by the FPGA model.
            if (IsFarCard)
            {
                var fromDevice = new byte[256];
                MyCommController.I2CRead(0x42, 0, 256, out fromDevice);
                phyCtlByte = isCon ? fromDevice[15] : fromDevice[29];
            }
            else
            {
                phyCtlByte = isCon ? FPGA.ConsoleEthernetSettings : FPGA.RemoteEthernetSettings;
            }

            //setting defaults
            if (EthernetPhy1.Advertise1000BTHalf == AdvertiseSetting.Enabled) phyCtlByte = phyCtlByte.SetBit(7);
            else phyCtlByte = phyCtlByte.ClearBit(7);

            // Bit layout, high to low: 7 is 1000BT half, 6 is 100BT half, 5 is 10BT half, 4 is
            // manual master/slave, 3 is master preference, 2 is 1000BT full, 1 is 100BT full, 0 is
            // 10BT full. Example: advertising only 1000BT full and 100BT full, non-manual, slave
            // preference gives 0x06.
            if (EthernetPhy1.Advertise100BTHalf == AdvertiseSetting.Enabled) phyCtlByte = phyCtlByte.SetBit(6);
            else phyCtlByte = phyCtlByte.ClearBit(6);

            if (EthernetPhy1.Advertise10BTHalf == AdvertiseSetting.Enabled) phyCtlByte = phyCtlByte.SetBit(5);
            else phyCtlByte = phyCtlByte.ClearBit(5);

            //setting user controls
            if (EthernetPhy1.PhyManualSetting == EthernetMSSetting.Manual) phyCtlByte = phyCtlByte.SetBit(4);
            else phyCtlByte = phyCtlByte.ClearBit(4);

            // Bit 3 is set only when the preference is Master. The manual setting above drives bit
            // 4.
            if (EthernetPhy1.PhyMSPreference == EthernetMSPreference.Master) phyCtlByte = phyCtlByte.SetBit(3);
            else phyCtlByte = phyCtlByte.ClearBit(3);

            if (EthernetPhy1.Advertise1000BTFull == AdvertiseSetting.Enabled) phyCtlByte = phyCtlByte.SetBit(2);
            else phyCtlByte = phyCtlByte.ClearBit(2);

            if (EthernetPhy1.Advertise100BTFull == AdvertiseSetting.Enabled) phyCtlByte = phyCtlByte.SetBit(1);
            else phyCtlByte = phyCtlByte.ClearBit(1);

            if (EthernetPhy1.Advertise10BTFull == AdvertiseSetting.Enabled) phyCtlByte = phyCtlByte.SetBit(0);
            else phyCtlByte = phyCtlByte.ClearBit(0);

            DateTime doutTime = DateTime.Now.AddSeconds(10);
            Boolean match = false;
            while ((DateTime.Now < doutTime) && (match == false))
            {
                // Register 8 for a console and 9 for a remote, the same mapping the Set/Clear PHY
                // commands use.
                int ENET_SETTINGS_BYTE = isCon ? 8 : 9;

                byte tries = 0;
                // success starts false, so this loop performs the first write too, with up to
                // three attempts. On later passes it writes again only if the previous read-back
                // failed.
                while (!success && tries < 3)
                {
                    success = MyCommController.I2CWrite(0x40, 1, ENET_SETTINGS_BYTE, phyCtlByte);
                    tries++;
                }

                if (success)
                {
                    MyCommController.Delay(3000);
                    tries = 0;
                    var fromDevice = new byte[256];
                    // The read-back always comes from 0x42, unlike ApplyForceConfig, which reads
                    // 0x40 for a console.
                    success &= MyCommController.I2CRead(0x42, 0, 256, out fromDevice);
                    while (!success && tries < 3)
                    {
                        success = MyCommController.I2CRead(0x42, 0, 256, out fromDevice);
                        tries++;
                    }
                    if (success && fromDevice != null)
                    {
                        byte recData = isCon ? fromDevice[15] : fromDevice[29];
                        match = true;
                        // As in ApplyForceConfig, a mismatch exits immediately and the method
                        // returns false.
                        if (recData != phyCtlByte)
                        {
                            match = false;
                            break;
                        }
                    }
                }
            }
            FreeCursor();
            if(match == false) return false;
            return success;
        }

        /// <summary>
        /// Sets one bit of the PHY control byte and writes it once, with no read-back. The source
        /// byte is chosen the same way as in ApplyPhyConfig.
        /// </summary>
        public RelayCommand<Object> SetPhySettingCommand
        {
            get
            {
                return _setPhySettingCommand ??
                       (_setPhySettingCommand = new RelayCommand<Object>((p) =>
                       {
                            bool isCon = FPGA.IsConsole;
                            byte phyCtlByte;

                            if (IsFarCard)
                            {
                                var fromDevice = new byte[256];
                                MyCommController.I2CRead(0x42, 0, 256, out fromDevice);
                                phyCtlByte = isCon ? fromDevice[15] : fromDevice[29];
                            }
                            else
                            {
                                phyCtlByte = isCon ? FPGA.ConsoleEthernetSettings : FPGA.RemoteEthernetSettings;
                            }

                           int ENET_SETTINGS_BYTE = isCon ? 8 : 9;

                           // The parameter must be a string holding 0..7, and bit n is ORed in:
                           // "3" gives phyCtlByte | 0x08. Other numbers match no case and write
                           // nothing. A non-numeric string makes int.Parse throw, and a non-string
                           // parameter makes the cast throw.
                           switch (int.Parse((string)p))
                           {
                               case 0:
                                   MyCommController.I2CWrite(0x40, 1, ENET_SETTINGS_BYTE, (byte)(phyCtlByte | 0x01));
                                   break;
                               case 1:
                                   MyCommController.I2CWrite(0x40, 1, ENET_SETTINGS_BYTE, (byte)(phyCtlByte | 0x02));
                                   break;
                               case 2:
                                   MyCommController.I2CWrite(0x40, 1, ENET_SETTINGS_BYTE, (byte)(phyCtlByte | 0x04));
                                   break;
                               case 3:
                                   MyCommController.I2CWrite(0x40, 1, ENET_SETTINGS_BYTE, (byte)(phyCtlByte | 0x08));
                                   break;
                               case 4:
                                   MyCommController.I2CWrite(0x40, 1, ENET_SETTINGS_BYTE, (byte)(phyCtlByte | 0x10));
                                   break;
                               case 5:
                                   MyCommController.I2CWrite(0x40, 1, ENET_SETTINGS_BYTE, (byte)(phyCtlByte | 0x20));
                                   break;
                               case 6:
                                   MyCommController.I2CWrite(0x40, 1, ENET_SETTINGS_BYTE, (byte)(phyCtlByte | 0x40));
                                   break;
                               case 7:
                                   MyCommController.I2CWrite(0x40, 1, ENET_SETTINGS_BYTE, (byte)(phyCtlByte | 0x80));
                                   break;
                           }
                       }));
            }
        }

        /// <summary>
        /// Mirror of SetPhySettingCommand that clears bit n by ANDing with the inverted mask.
        /// </summary>
        public RelayCommand<Object> ClearPhySettingCommand
        {
            get
            {
                return _clearPhySettingCommand ??
                       (_clearPhySettingCommand = new RelayCommand<Object>((p) =>
                       {
                            bool isCon = FPGA.IsConsole;
                            byte phyCtlByte;

                            if (IsFarCard)
                            {
                                var fromDevice = new byte[256];
                                MyCommController.I2CRead(0x42, 0, 256, out fromDevice);
                                phyCtlByte = isCon ? fromDevice[15] : fromDevice[29];
                            }
                            else
                            {
                                phyCtlByte = isCon ? FPGA.ConsoleEthernetSettings : FPGA.RemoteEthernetSettings;
                            }

                           int ENET_SETTINGS_BYTE = isCon ? 8 : 9;
                            

                           // Example: "5" gives phyCtlByte & 0xDF, clearing bit 5 and keeping the
                           // other seven bits.
                           switch (int.Parse((string)p))
                           {
                               case 0:
                                   MyCommController.I2CWrite(0x40, 1, ENET_SETTINGS_BYTE, (byte)(phyCtlByte & 0xFE));
                                   break;
                               case 1:
                                   MyCommController.I2CWrite(0x40, 1, ENET_SETTINGS_BYTE, (byte)(phyCtlByte & 0xFD));
                                   break;
                               case 2:
                                   MyCommController.I2CWrite(0x40, 1, ENET_SETTINGS_BYTE, (byte)(phyCtlByte & 0xFB));
                                   break;
                               case 3:
                                   MyCommController.I2CWrite(0x40, 1, ENET_SETTINGS_BYTE, (byte)(phyCtlByte & 0xF7));
                                   break;
                               case 4:
                                   MyCommController.I2CWrite(0x40, 1, ENET_SETTINGS_BYTE, (byte)(phyCtlByte & 0xEF));
                                   break;
                               case 5:
                                   MyCommController.I2CWrite(0x40, 1, ENET_SETTINGS_BYTE, (byte)(phyCtlByte & 0xDF));
                                   break;
                               case 6:
                                   MyCommController.I2CWrite(0x40, 1, ENET_SETTINGS_BYTE, (byte)(phyCtlByte & 0xBF));
                                   break;
                               case 7:
                                   MyCommController.I2CWrite(0x40, 1, ENET_SETTINGS_BYTE, (byte)(phyCtlByte & 0x7F));
                                   break;
                           }
                       }));
            }
        }

        /// <summary>
        /// Clears the pin's bit in the LED header direction register.
        /// RestoreConfigSettingsToCurrent reads a set EEPROM pin flag as Output, so clearing marks
        /// the pin as Input. The write is not verified.
        /// </summary>
        public RelayCommand<Object> SetLEDHeaderPinInputCommand
        {
            get
            {
                return _setLEDHeaderPinInputCommand ??
                       (_setLEDHeaderPinInputCommand = new RelayCommand<Object>((p) =>
                       {
                           bool isCon = FPGA.IsConsole;
                           int LED_HEADER_DIR_BYTE = isCon ? Eeprom.EEPROM6_REG_CON_LED_HEADER_DIR : Eeprom.EEPROM6_REG_REM_LED_HEADER_DIR;
                           // The pin number is parsed from the string parameter and used directly
                           // as the bit index.
                           int pinNumber = int.Parse((string)p);
                           byte devData;

                           // A far card reads the current byte from the 0x40 dump at the register
                           // index. A near card uses the byte held in the EEPROM model.
                           if (IsFarCard)
                           {
                               var fromDevice = new byte[256];
                               MyCommController.I2CRead(0x40, 0, 256, out fromDevice);
                               devData = fromDevice[LED_HEADER_DIR_BYTE];
                           }
                           else
                           {
                               devData = isCon ? EEPROM.CON_LED_HEADER_DIR_BYTE : EEPROM.REM_LED_HEADER_DIR_BYTE;
                           }

                           var newByte = devData.ClearBit(pinNumber);
                           MyCommController.I2CWrite(0x40, 1, LED_HEADER_DIR_BYTE, newByte);
                       }));
            }
        }

        /// <summary>
        /// Same read-modify-write as SetLEDHeaderPinInputCommand, but it sets the pin's bit,
        /// marking it Output.
        /// </summary>
        public RelayCommand<Object> SetLEDHeaderPinOutputCommand
        {
            get
            {
                return _setLEDHeaderPinOutputCommand ??
                       (_setLEDHeaderPinOutputCommand = new RelayCommand<Object>((p) =>
                       {
                           bool isCon = FPGA.IsConsole;
                           int LED_HEADER_DIR_BYTE = isCon ? Eeprom.EEPROM6_REG_CON_LED_HEADER_DIR : Eeprom.EEPROM6_REG_REM_LED_HEADER_DIR;
                           int pinNumber = int.Parse((string)p);
                           byte devData;

                           if (IsFarCard)
                           {
                               var fromDevice = new byte[256];
                               MyCommController.I2CRead(0x40, 0, 256, out fromDevice);
                               devData = fromDevice[LED_HEADER_DIR_BYTE];
                           }
                           else
                           {
                               devData = isCon ? EEPROM.CON_LED_HEADER_DIR_BYTE : EEPROM.REM_LED_HEADER_DIR_BYTE;
                           }

                           var newByte = devData.SetBit(pinNumber);
                           MyCommController.I2CWrite(0x40, 1, LED_HEADER_DIR_BYTE, newByte);
                       }));
            }
        }

        /// <summary>
        /// Link-fault pass-through is bit 2 of the advanced Ethernet settings register. This
        /// read-modify-write sets that bit, keeps the others as read, and does not read back.
        /// </summary>
        public RelayCommand TurnOnLinkFaultPassThroughCommand
        {
            get
            {
                return _turnOnLinkFaultPassThroughCommand ??
                       (_turnOnLinkFaultPassThroughCommand = new RelayCommand(() =>
                       {
                           bool isCon = FPGA.IsConsole;
                           int ADV_ENET_SETTINGS_BYTE = isCon ? Eeprom.EEPROM6_REG_CON_ADV_ENET_SETTINGS : Eeprom.EEPROM6_REG_REM_ADV_ENET_SETTINGS;
                           byte fromDevice;
                           byte toDevice;

                           // A far card takes the current byte from the 0x40 dump; a near card
                           // uses the EEPROM model's value for the console or remote register.
                           if (IsFarCard)
                           {
                               var fd = new byte[256];
                               MyCommController.I2CRead(0x40, 0, 256, out fd);
                               fromDevice = fd[ADV_ENET_SETTINGS_BYTE];

                           }
                           else
                           {
                               fromDevice = isCon ? EEPROM.CON_ADV_ENET_SETTINGS_BYTE : EEPROM.REM_ADV_ENET_SETTINGS_BYTE;
                           }

                           toDevice = fromDevice.SetBit(2);
                           MyCommController.I2CWrite(0x40, 1, ADV_ENET_SETTINGS_BYTE, toDevice);

                       }));
            }
        }

        /// <summary>
        /// Clears bit 2 with the same read-modify-write as the turn-on command.
        /// </summary>
        public RelayCommand TurnOffLinkFaultPassThroughCommand
        {
            get
            {
                return _turnOffLinkFaultPassThroughCommand ??
                       (_turnOffLinkFaultPassThroughCommand = new RelayCommand(() =>
                       {
                           bool isCon = FPGA.IsConsole;
                           int ADV_ENET_SETTINGS_BYTE = isCon ? Eeprom.EEPROM6_REG_CON_ADV_ENET_SETTINGS : Eeprom.EEPROM6_REG_REM_ADV_ENET_SETTINGS;
                           byte fromDevice;
                           byte toDevice;

                           if (IsFarCard)
                           {
                               var fd = new byte[256];
                               MyCommController.I2CRead(0x40, 0, 256, out fd);
                               fromDevice = fd[ADV_ENET_SETTINGS_BYTE];

                           }
                           else
                           {
                               fromDevice = isCon ? EEPROM.CON_ADV_ENET_SETTINGS_BYTE : EEPROM.REM_ADV_ENET_SETTINGS_BYTE;
                           }

                           toDevice = fromDevice.ClearBit(2);
                           MyCommController.I2CWrite(0x40, 1, ADV_ENET_SETTINGS_BYTE, toDevice);

                       }));
            }
        }

        /// <summary>
        /// Speed sync uses bits 0 and 1 together, the same pair ApplyForceConfig sets for a console
        /// with sync enabled.
        /// </summary>
        public RelayCommand TurnOnSpeedSyncCommand
        {
            get
            {
                return _turnOnSpeedSyncCommand ??
                       (_turnOnSpeedSyncCommand = new RelayCommand(() =>
                       {
                           bool isCon = FPGA.IsConsole;
                           int ADV_ENET_SETTINGS_BYTE = isCon ? Eeprom.EEPROM6_REG_CON_ADV_ENET_SETTINGS : Eeprom.EEPROM6_REG_REM_ADV_ENET_SETTINGS;
                           byte fromDevice;
                           byte toDevice;

                           if (IsFarCard)
                           {
                               var fd = new byte[256];
                               MyCommController.I2CRead(0x40, 0, 256, out fd);
                               fromDevice = fd[ADV_ENET_SETTINGS_BYTE];

                           }
                           else
                           {
                               fromDevice = isCon ? EEPROM.CON_ADV_ENET_SETTINGS_BYTE : EEPROM.REM_ADV_ENET_SETTINGS_BYTE;
                           }
                           
                           toDevice = fromDevice.SetBit(0);
                           toDevice = toDevice.SetBit(1);
                           MyCommController.I2CWrite(0x40, 1, ADV_ENET_SETTINGS_BYTE, toDevice);

                       }));
            }
        }

        /// <summary>
        /// Clears bits 0 and 1 together, leaving the other bits as read.
        /// </summary>
        public RelayCommand TurnOffSpeedSyncCommand
        {
            get
            {
                return _turnOffSpeedSyncCommand ??
                       (_turnOffSpeedSyncCommand = new RelayCommand(() =>
                       {
                           bool isCon = FPGA.IsConsole;
                           int ADV_ENET_SETTINGS_BYTE = isCon ? Eeprom.EEPROM6_REG_CON_ADV_ENET_SETTINGS : Eeprom.EEPROM6_REG_REM_ADV_ENET_SETTINGS;
                           byte fromDevice;
                           byte toDevice;

                           if (IsFarCard)
                           {
                               var fd = new byte[256];
                               MyCommController.I2CRead(0x40, 0, 256, out fd);
                               fromDevice = fd[ADV_ENET_SETTINGS_BYTE];

                           }
                           else
                           {
                               fromDevice = isCon ? EEPROM.CON_ADV_ENET_SETTINGS_BYTE : EEPROM.REM_ADV_ENET_SETTINGS_BYTE;
                           }

                           toDevice = fromDevice.ClearBit(0);
                           toDevice = toDevice.ClearBit(1);
                           MyCommController.I2CWrite(0x40, 1, ADV_ENET_SETTINGS_BYTE, toDevice);

                       }));
            }
        }

        /// <summary>
        /// Trade HD for GbE is bit 3 of the advanced settings register. This command sets it, and
        /// the companion command below clears it.
        /// </summary>
        public RelayCommand TurnOnTradeHDforGbE
        {
            get
            {
                return _turnOnTradeHDforGbE ??
                       (_turnOnTradeHDforGbE = new RelayCommand(() =>
                       {
                           bool isCon = FPGA.IsConsole;
                           int ADV_ENET_SETTINGS_BYTE = isCon ? Eeprom.EEPROM6_REG_CON_ADV_ENET_SETTINGS : Eeprom.EEPROM6_REG_REM_ADV_ENET_SETTINGS;
                           byte fromDevice;
                           byte toDevice;

                           if (IsFarCard)
                           {
                               var fd = new byte[256];
                               MyCommController.I2CRead(0x40, 0, 256, out fd);
                               fromDevice = fd[ADV_ENET_SETTINGS_BYTE];
                               
                           }
                           else
                           {
                               fromDevice = isCon ? EEPROM.CON_ADV_ENET_SETTINGS_BYTE : EEPROM.REM_ADV_ENET_SETTINGS_BYTE;
                           }
                           
                           toDevice = fromDevice.SetBit(3);
                           MyCommController.I2CWrite(0x40, 1, ADV_ENET_SETTINGS_BYTE, toDevice);

                       }));
            }
        }

        /// <summary>
        /// Clears bit 3 with the same source selection as the other advanced-settings commands.
        /// </summary>
        public RelayCommand TurnOffTradeHDforGbE
        {
            get
            {
                return _turnOffTradeHDforGbE ??
                       (_turnOffTradeHDforGbE = new RelayCommand(() =>
                       {
                           bool isCon = FPGA.IsConsole;
                           int ADV_ENET_SETTINGS_BYTE = isCon ? Eeprom.EEPROM6_REG_CON_ADV_ENET_SETTINGS : Eeprom.EEPROM6_REG_REM_ADV_ENET_SETTINGS;
                           byte fromDevice;
                           byte toDevice;

                           if (IsFarCard)
                           {
                               var fd = new byte[256];
                               MyCommController.I2CRead(0x40, 0, 256, out fd);
                               fromDevice = fd[ADV_ENET_SETTINGS_BYTE];
                               
                           }
                           else
                           {
                               fromDevice = isCon ? EEPROM.CON_ADV_ENET_SETTINGS_BYTE : EEPROM.REM_ADV_ENET_SETTINGS_BYTE;
                           }
                           
                           toDevice = fromDevice.ClearBit(3);
                           MyCommController.I2CWrite(0x40, 1, ADV_ENET_SETTINGS_BYTE, toDevice);

                       }));
            }
        }

        /// <summary>
        /// Re-copies the stored configuration into the FPGA model's Config properties, undoing
        /// unsaved edits made in the view.
        /// </summary>
        public RelayCommand RestoreCurrentSettingsCommand
        {

            get
            {
                return _restoreCurrentSettingsCommand ??
                    (_restoreCurrentSettingsCommand = new RelayCommand(() =>
                    {
                        RestoreConfigSettingsToCurrent();

                    }));
            }
        }

        #endregion


        #region Public Methods
        /// <summary>
        /// Raised by SetNotification once the error message is in NotificationText. It is the only
        /// signal for a failed read.
        /// </summary>
        public event EventHandler PushNotification;
        public void OnPushNotification()
        {
            if (PushNotification != null)
                PushNotification(this, EventArgs.Empty);
        }

        /// <summary>
        /// Polling entry point. After a failed device read it returns false, having published the
        /// error and set IsFirstRefresh so the next call reinitializes; otherwise it returns true.
        /// dataLogging and getRealTime force reads that would otherwise depend on which panels are
        /// open.
        /// </summary>
        public bool RefreshData(bool dataLogging, bool getRealTime)
        {
            var refreshData = true;
            // Full initialization. It takes control of the card, then reads EEPROM7, EEPROM6,
            // FPGA0, FPGA1, console FPGA1, SFP A0 and SFP A2 in that order. The FPGA reads must
            // come before the video generators and RestoreConfigSettingsToCurrent, which use the
            // FPGA revision, role and firmware number.
            if (IsFirstRefresh)
            {
                // Logs the time of day to the console each time control of the card is taken.
                Console.WriteLine(DateTime.Now.TimeOfDay);
                TakeControl(IsFarCard);

                // Each failure names the device, resets IsFirstRefresh and returns at once, so the
                // devices after it are not read on this call.
                if (!(EEPROM.RefreshEeprom7Data(IsFarCard)))
                {
                    SetNotification(I2CAddress.EEPROM7);
                    IsFirstRefresh = true;
                    return false;
                }

                if (!(EEPROM.RefreshEeprom6Data(IsFarCard)))
                {
                    SetNotification(I2CAddress.EEPROM6);
                    IsFirstRefresh = true;
                    return false;
                }
                if (!(FPGA.RefreshFPGA0(IsFarCard)))
                {
                    SetNotification(I2CAddress.FPGA0);
                    IsFirstRefresh = true;
                    return false;
                }
                if (!(FPGA.RefreshFPGA1(IsFarCard)))
                {
                    SetNotification(I2CAddress.FPGA1);
                    IsFirstRefresh = true;
                    return false;
                }
                // A failure of the console FPGA1 read is also reported under the FPGA1 address.
                if (!(FPGA.RefreshConsoleFPGA1(IsFarCard)))
                {
                    SetNotification(I2CAddress.FPGA1);
                    IsFirstRefresh = true;
                    return false;
                }
                
                if (!(SFP.RefreshSFPA0(IsFarCard)))
                {
                    SetNotification(I2CAddress.SFPA0);
                    IsFirstRefresh = true;
                    return false;
                }
                if (!(SFP.RefreshSFPA2(IsFarCard)))
                {
                    SetNotification(I2CAddress.SFPA2);
                    IsFirstRefresh = true;
                    return false;
                }
                // Generators that are already enabled are skipped. The rest are updated from the
                // FPGA revision, console flag and firmware number.
                if (Ch1VideoGen.VideoGenEnabled == false)
                {
                    Ch1VideoGen.UpdateGenerator(FPGA.FPGARevision, (DBBool)FPGA.IsConsole, FPGA.FWNumber);
                }
                if (Ch2VideoGen.VideoGenEnabled == false)
                {
                    Ch2VideoGen.UpdateGenerator(FPGA.FPGARevision, (DBBool)FPGA.IsConsole, FPGA.FWNumber);
                }
                if (Ch3VideoGen.VideoGenEnabled == false)
                {
                    Ch3VideoGen.UpdateGenerator(FPGA.FPGARevision, (DBBool)FPGA.IsConsole, FPGA.FWNumber);
                }
                // Slots are probed only here; the periodic path reuses these objects. A card
                // inserted later is therefore seen only after a failure forces a new first
                // refresh. IsFirstRefresh is still true when passed to each card.
                LSExp1 = CreateExpansionCard(Slots.LS_1, IsFarCard);
                LSExp1.RefreshData(IsFirstRefresh);
                LSExp2 = CreateExpansionCard(Slots.LS_2, IsFarCard);
                LSExp2.RefreshData(IsFirstRefresh);
                LSExp3 = CreateExpansionCard(Slots.LS_3, IsFarCard);
                LSExp3.RefreshData(IsFirstRefresh);
                LSExp4 = CreateExpansionCard(Slots.LS_4, IsFarCard);
                LSExp4.RefreshData(IsFirstRefresh);

                ExpSlot1 = CreateExpansionCard(Slots.MS_1, IsFarCard);
                ExpSlot1.RefreshData(IsFirstRefresh);
                ExpSlot2 = CreateExpansionCard(Slots.MS_2, IsFarCard);
                ExpSlot2.RefreshData(IsFirstRefresh);
                ExpSlot3 = CreateExpansionCard(Slots.MS_3, IsFarCard);
                ExpSlot3.RefreshData(IsFirstRefresh);
                ExpSlot4 = CreateExpansionCard(Slots.MS_4, IsFarCard);
                ExpSlot4.RefreshData(IsFirstRefresh);

                // Copies stored LED header directions, card mode and video 1 direction into the
                // FPGA model's Config properties once the device data is current.
                RestoreConfigSettingsToCurrent();
                OnPropertyChanged("Description");
                // IsFirstRefresh is cleared only after every step succeeded, so any earlier
                // failure leaves initialization pending.
                refreshCount++;
                IsFirstRefresh = false;
                // This path returns before the empty-name PropertyChanged at the end of the
                // method, so only the individual notifications above reach the bindings.
                return true;
            }
            else 
            {
                // refreshCount % 1 is zero for every integer, so this block runs on every periodic
                // call.
                if (refreshCount%1 == 0)
            {
                // The fast-changing data read on every periodic call: FPGA0, FPGA1, console FPGA1
                // and EEPROM6.
                if (!(FPGA.RefreshFPGA0(IsFarCard)))
                {
                    SetNotification(I2CAddress.FPGA0);
                    IsFirstRefresh = true;
                    return false;
                }

                if (!(FPGA.RefreshFPGA1(IsFarCard)))
                {
                    SetNotification(I2CAddress.FPGA1);
                    IsFirstRefresh = true;
                    return false;
                }
                if (!(FPGA.RefreshConsoleFPGA1(IsFarCard)))
                {
                    SetNotification(I2CAddress.FPGA1);
                    IsFirstRefresh = true;
                    return false;
                }

                if (!(EEPROM.RefreshEeprom6Data(IsFarCard)))
                {
                    SetNotification(I2CAddress.EEPROM6);
                    IsFirstRefresh = true;
                    return false;
                }

                // The LP EEPROM6 data is read only while FPGA.LinkLed is true.
                if(FPGA.LinkLed == true)
                {
                    if (!(EEPROM.RefreshLPEeprom6Data(IsFarCard)))
                    {
                        SetNotification(I2CAddress.EEPROM6);
                        IsFirstRefresh = true;
                        return false;
                    }
                }

                // SFP A2 is read only when the optics panel is open or logging or real-time data
                // is requested. SFP A0 is left to the slow reload.
                if ((IsOpticsOpen || dataLogging || getRealTime))
                {
                    if (!(SFP.RefreshSFPA2(IsFarCard)))
                    {
                        SetNotification(I2CAddress.SFPA2);
                        IsFirstRefresh = true;
                        return false;
                    }
                }

                // PHY status is read only when FPGARevision, parsed as hex, is at least 0xA1 or
                // FWNumber, parsed as hex, equals 4, and then only for the Ethernet panel or
                // logging. Example: "A0" is 160 and fails the first test, while "B2" is 178 and
                // passes. A string that is not valid hex throws here instead of returning false.
                if ((int.Parse(FPGA.FPGARevision, System.Globalization.NumberStyles.HexNumber) >= 0xA1) || (Convert.ToInt16(FPGA.FWNumber, 16) == 4))
                {
                    if (IsEthernetInfoOpen || dataLogging)
                    {
                        if (!(EthernetPhy1.RefreshPHYREAD(IsFarCard)))
                        {
                            SetNotification(I2CAddress.PHYREAD);
                            IsFirstRefresh = true;
                            return false;
                        }
                    }
                }

                // Generator status is polled only while the video panel is open.
                if (IsVideoInfoOpen)
                {
                    Ch1VideoGen.RefreshGeneratorStatus();
                    Ch2VideoGen.RefreshGeneratorStatus();
                    Ch3VideoGen.RefreshGeneratorStatus();
                }

                // Each expansion object is refreshed only if it is a real card and its panel is
                // open. EmptyExpansion placeholders are never refreshed.
                if (!(LSExp1 is EmptyExpansion))
                {
                    if (LSExp1.IsOpen)
                    {
                        LSExp1.RefreshData(false);
                    }
                }
                if (!(LSExp2 is EmptyExpansion))
                {
                    if (LSExp2.IsOpen)
                    {
                        LSExp2.RefreshData(false);
                    }
                }
                if (!(LSExp3 is EmptyExpansion))
                {
                    if (LSExp3.IsOpen)
                    {
                        LSExp3.RefreshData(false);
                    }
                }
                if (!(LSExp4 is EmptyExpansion))
                {
                    if (LSExp4.IsOpen)
                    {
                        LSExp4.RefreshData(false);
                    }
                }

                if (!(ExpSlot1 is EmptyExpansion))
                {
                    if (ExpSlot1.IsOpen)
                    {
                        ExpSlot1.RefreshData(false);
                    }
                }
                if (!(ExpSlot2 is EmptyExpansion))
                {
                    if (ExpSlot2.IsOpen)
                    {
                        ExpSlot2.RefreshData(false);
                    }
                }
                if (!(ExpSlot3 is EmptyExpansion))
                {
                    if (ExpSlot3.IsOpen)
                    {
                        ExpSlot3.RefreshData(false);
                    }
                }
                if (!(ExpSlot4 is EmptyExpansion))
                {
                    if (ExpSlot4.IsOpen)
                    {
                        ExpSlot4.RefreshData(false);
                    }
                }
            }
            // Slow reload: EEPROM7 and SFP A0 are re-read, control is taken again and idle video
            // generators are updated. The counter then restarts at 0, and the increment below
            // makes it 1.
            if (refreshCount%500 == 0)
            {
                if (!(EEPROM.RefreshEeprom7Data(IsFarCard)))
                {
                    SetNotification(I2CAddress.EEPROM7);
                    IsFirstRefresh = true;
                    return false;
                }

                if (!(SFP.RefreshSFPA0(IsFarCard)))
                {
                    SetNotification(I2CAddress.SFPA0);
                    IsFirstRefresh = true;
                    return false;
                }

                Console.WriteLine(DateTime.Now.TimeOfDay);
                TakeControl(IsFarCard);

                if (Ch1VideoGen.VideoGenEnabled == false)
                {
                    Ch1VideoGen.UpdateGenerator(FPGA.FPGARevision, (DBBool)FPGA.IsConsole, FPGA.FWNumber);
                }
                if (Ch2VideoGen.VideoGenEnabled == false)
                {
                    Ch2VideoGen.UpdateGenerator(FPGA.FPGARevision, (DBBool)FPGA.IsConsole, FPGA.FWNumber);
                }
                if (Ch3VideoGen.VideoGenEnabled == false)
                {
                    Ch3VideoGen.UpdateGenerator(FPGA.FPGARevision, (DBBool)FPGA.IsConsole, FPGA.FWNumber);
                }
                
                OnPropertyChanged("Description");
                refreshCount = 0;
            }
            // Counted only on calls that get this far. A failed read returns earlier without
            // counting.
            refreshCount++;

            }
            // An empty property name tells WPF bindings that every property of this object may
            // have changed, so all bound values are re-read after each periodic refresh.
            OnPropertyChanged(string.Empty);

            return refreshData;
        }
        #endregion

        #region Video
        /// <summary>
        /// Packs channel 1's mode, format and pattern into one control byte and writes it to
        /// register 0x08 of device 0x43 (near) or 0x63 (far). Layout: mode in bits 7..6, format in
        /// bits 5..3, pattern in bits 2..1, and bit 0 set. Example: mode 1, format 2, pattern 3
        /// gives 0x40 | 0x10 | 0x06 | 0x01 = 0x57.
        /// </summary>
        public void EnableVideoGenerationCh1(bool isFarCard)
        {
            var si = isFarCard ? 0x63 : 0x43;
            const int ri = 0x08;
            var overrideError = true;

            try
            {
                // Convert.ToByte throws when a Val cannot be converted to a byte. The catch
                // reports that with an error box and leaves VideoGenEnabled unchanged.
                var videoByte0 = Convert.ToByte(Ch1VideoGen.VideoGenFormat.Val);
                var videoByte0mode = Convert.ToByte(Ch1VideoGen.VideoGenMode.Val);
                var videoByte0pattern = Convert.ToByte(Ch1VideoGen.VideoGenPattern.Val);

                // A value wider than its field spills into the next field, and bits shifted past
                // bit 7 are dropped by the byte cast. For example, format 8 lands in bit 6, inside
                // the mode field.
                var newByte = (byte)((videoByte0mode << 6) | (videoByte0 << 3) | (videoByte0pattern << 1) | 0x01);

                overrideError &= MyCommController.I2CWrite(si, 1, ri, newByte);
                // VideoGenEnabled records whether the write succeeded. That flag also decides
                // whether RefreshData calls UpdateGenerator for this channel.
                Ch1VideoGen.VideoGenEnabled = overrideError;
            }
            catch (Exception)
            {
                MessageBox.Show("Command Error!", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Same packing as channel 1, written to register 0x0A.
        /// </summary>
        public void EnableVideoGenerationCh2(bool isFarCard)
        {
            var si = isFarCard ? 0x63 : 0x43;
            const int ri = 0x0A;
            var overrideError = true;

            try
            {
                var videoByte0 = Convert.ToByte(Ch2VideoGen.VideoGenFormat.Val);
                var videoByte0mode = Convert.ToByte(Ch2VideoGen.VideoGenMode.Val);
                var videoByte0pattern = Convert.ToByte(Ch2VideoGen.VideoGenPattern.Val);

                var newByte = (byte)((videoByte0mode << 6) | (videoByte0 << 3) | (videoByte0pattern << 1) | 0x01);

                overrideError &= MyCommController.I2CWrite(si, 1, ri, newByte);
                Ch2VideoGen.VideoGenEnabled = overrideError;
            }
            catch (Exception)
            {
                MessageBox.Show("Command Error!", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Same packing as channel 1, written to register 0x0C.
        /// </summary>
        public void EnableVideoGenerationCh3(bool isFarCard)
        {
            var si = isFarCard ? 0x63 : 0x43;
            const int ri = 0x0C;
            var overrideError = true;

            try
            {
                var videoByte0 = Convert.ToByte(Ch3VideoGen.VideoGenFormat.Val);
                var videoByte0mode = Convert.ToByte(Ch3VideoGen.VideoGenMode.Val);
                var videoByte0pattern = Convert.ToByte(Ch3VideoGen.VideoGenPattern.Val);

                var newByte = (byte)((videoByte0mode << 6) | (videoByte0 << 3) | (videoByte0pattern << 1) | 0x01);

                overrideError &= MyCommController.I2CWrite(si, 1, ri, newByte);
                Ch3VideoGen.VideoGenEnabled = overrideError;
            }
            catch (Exception)
            {
                MessageBox.Show("Command Error!", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Writes 0x00 to channel 1's register, clearing the enable bit and every field.
        /// VideoGenEnabled becomes false only if the write succeeds. Exceptions are caught with no
        /// message, unlike the enable methods.
        /// </summary>
        public void DisableVideoGenerationCh1(bool isFarCard)
        {
            var si = isFarCard ? 0x63 : 0x43;
            const int ri = 0x08;
            var overrideError = true;

            try
            {
                var newByte = (byte)0x00;

                overrideError &= MyCommController.I2CWrite(si, 1, ri, newByte);
                Ch1VideoGen.VideoGenEnabled = !overrideError;
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Same as DisableVideoGenerationCh1 for register 0x0A.
        /// </summary>
        public void DisableVideoGenerationCh2(bool isFarCard)
        {
            var si = isFarCard ? 0x63 : 0x43;
            const int ri = 0x0A;
            var overrideError = true;

            try
            {
                var newByte = (byte)0x00;

                overrideError &= MyCommController.I2CWrite(si, 1, ri, newByte);
                Ch2VideoGen.VideoGenEnabled = !overrideError;
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Same as DisableVideoGenerationCh1 for register 0x0C.
        /// </summary>
        public void DisableVideoGenerationCh3(bool isFarCard)
        {
            var si = isFarCard ? 0x63 : 0x43;
            const int ri = 0x0C;
            var overrideError = true;

            try
            {
                var newByte = (byte)0x00;

                overrideError &= MyCommController.I2CWrite(si, 1, ri, newByte);
                Ch3VideoGen.VideoGenEnabled = !overrideError;
            }
            catch (Exception)
            {

            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Copies stored configuration into the FPGA model's Config properties. LED header pins
        /// 2..9 become Output when their EEPROM flag is true and Input otherwise, a console using
        /// the CON_ flags and a remote the LP_REM_ flags. Card mode and video 1 direction come from
        /// the FPGA's live status, and the EEPROM model then restores its own LS settings.
        /// </summary>
        public void RestoreConfigSettingsToCurrent()
        {
            if (FPGA.IsConsole)
            {
                FPGA.Config_pin2 = EEPROM.CON_LED_HEADER_PIN2_DIR ? LEDHeaderPinDirection.Output : LEDHeaderPinDirection.Input;
                FPGA.Config_pin3 = EEPROM.CON_LED_HEADER_PIN3_DIR ? LEDHeaderPinDirection.Output : LEDHeaderPinDirection.Input;
                FPGA.Config_pin4 = EEPROM.CON_LED_HEADER_PIN4_DIR ? LEDHeaderPinDirection.Output : LEDHeaderPinDirection.Input;
                FPGA.Config_pin5 = EEPROM.CON_LED_HEADER_PIN5_DIR ? LEDHeaderPinDirection.Output : LEDHeaderPinDirection.Input;
                FPGA.Config_pin6 = EEPROM.CON_LED_HEADER_PIN6_DIR ? LEDHeaderPinDirection.Output : LEDHeaderPinDirection.Input;
                FPGA.Config_pin7 = EEPROM.CON_LED_HEADER_PIN7_DIR ? LEDHeaderPinDirection.Output : LEDHeaderPinDirection.Input;
                FPGA.Config_pin8 = EEPROM.CON_LED_HEADER_PIN8_DIR ? LEDHeaderPinDirection.Output : LEDHeaderPinDirection.Input;
                FPGA.Config_pin9 = EEPROM.CON_LED_HEADER_PIN9_DIR ? LEDHeaderPinDirection.Output : LEDHeaderPinDirection.Input;
            }
            else
            {
                FPGA.Config_pin2 = EEPROM.LP_REM_LED_HEADER_PIN2_DIR ? LEDHeaderPinDirection.Output : LEDHeaderPinDirection.Input;
                FPGA.Config_pin3 = EEPROM.LP_REM_LED_HEADER_PIN3_DIR ? LEDHeaderPinDirection.Output : LEDHeaderPinDirection.Input;
                FPGA.Config_pin4 = EEPROM.LP_REM_LED_HEADER_PIN4_DIR ? LEDHeaderPinDirection.Output : LEDHeaderPinDirection.Input;
                FPGA.Config_pin5 = EEPROM.LP_REM_LED_HEADER_PIN5_DIR ? LEDHeaderPinDirection.Output : LEDHeaderPinDirection.Input;
                FPGA.Config_pin6 = EEPROM.LP_REM_LED_HEADER_PIN6_DIR ? LEDHeaderPinDirection.Output : LEDHeaderPinDirection.Input;
                FPGA.Config_pin7 = EEPROM.LP_REM_LED_HEADER_PIN7_DIR ? LEDHeaderPinDirection.Output : LEDHeaderPinDirection.Input;
                FPGA.Config_pin8 = EEPROM.LP_REM_LED_HEADER_PIN8_DIR ? LEDHeaderPinDirection.Output : LEDHeaderPinDirection.Input;
                FPGA.Config_pin9 = EEPROM.LP_REM_LED_HEADER_PIN9_DIR ? LEDHeaderPinDirection.Output : LEDHeaderPinDirection.Input;
            }

            FPGA.ConfigCardMode = FPGA.IsConsole ? CardMode.Console : CardMode.Remote;
            FPGA.ConfigVid1IO = FPGA.IsV1Input ? VideoIOStatus.Input : VideoIOStatus.Output;
            EEPROM.RestoreLSSettingsToCurrent();
        }

        /// <summary>
        /// Builds every device model on the shared controller. The numbers 1..3 and 1..2 select
        /// each video generator's and serial control's channel. Backing fields are set directly, so
        /// no PropertyChanged is raised during construction.
        /// </summary>
        private void InitProperties()
        {
            _eeprom = new Eeprom(MyCommController, IsFarCard);
            _sfp = new SFP(MyCommController);
            _fpga = new FPGA(MyCommController, IsFarCard);
            _ch1VideoGen = new VideoGenerator(IsFarCard, MyCommController,1);
            _ch2VideoGen = new VideoGenerator(IsFarCard, MyCommController,2);
            _ch3VideoGen = new VideoGenerator(IsFarCard, MyCommController,3); 
            _ethernetPhy1 = new EthernetPhy(MyCommController);
            _ch1SerControl = new SerialControl(IsFarCard, MyCommController,1);
            _ch2SerControl = new SerialControl(IsFarCard, MyCommController,2);
        }

        /// <summary>
        /// The message names the side, the device's Description() text and its enum value as two
        /// hex digits; an enum value of 10, for example, prints as "at address 0x0A.".
        /// </summary>
        private void SetNotification(I2CAddress i2C)
        {
             var card = IsFarCard == true ? "Far Card " : "Near Card ";
            // Writes the backing field, so no PropertyChanged for NotificationText is raised here;
            // PushNotification carries the signal.
            _notificationText = card + "I2C Error: Failed to read " + i2C.Description() + " at address 0x" + ((int)i2C).ToString("X2") +".";
            OnPushNotification();
        }

        /// <summary>
        /// Writes 1 to sub-address 0x01 (near) or 0x81 (far) of device 0x43, with the sub-address
        /// taken from the IsFarCard property. ReleaseControl writes 0 to the same place.
        /// </summary>
        private void TakeControl(bool isFarCard)
        {
            var devAddress = 0x43;
            var subAddress = IsFarCard ? 0x81 : 0x01;
            MyCommController.I2CWrite(devAddress, 1, subAddress, 1);
        }

        private void ReleaseControl(bool isFarCard)
        {
            var devAddress = 0x43;
            var subAddress = IsFarCard ? 0x81 : 0x01;
            MyCommController.I2CWrite(devAddress, 1, subAddress, 0);
        }

        /// <summary>
        /// Identifies the card in a slot from byte 1 of its 256-byte dump: 0x16 gives EXExpansion,
        /// 0x17 gives VDXExpansion and 0x18 gives DXExpansion. Any other value, or a failed read,
        /// gives an EmptyExpansion.
        /// </summary>
        private IExpansionCard CreateExpansionCard(Slots slot, bool isFarCard)
        {
            // The slot's enum value is used as the device address, offset by 0x20 on the far card;
            // a slot value of 0x30, for example, would be read at 0x50.
            var devAddress = (int)slot;
            if (isFarCard)
            {
                devAddress += 0x20;
            }
            var opnCardType = true;
            var fromDevice = new byte[256];
            opnCardType &= MyCommController.I2CRead(devAddress, 0, 256, out fromDevice); 
            if (opnCardType)
            {
                switch (fromDevice[1])
                {
                    case 0x16:
                        {
                        return new EXExpansion(MyCommController, isFarCard, slot);
                    }
                    case 0x17:
                        {
                        return new VDXExpansion(MyCommController, isFarCard, slot);
                    }
                    case 0x18:
                        {
                        return new DXExpansion(MyCommController, isFarCard, slot);
                    }
                    default:
                        {
                        return new EmptyExpansion();
                    }
                }
            }
            return new EmptyExpansion();
        }

        /// <summary>
        /// Dispatcher.Invoke runs the cursor change synchronously on the UI thread, whichever
        /// thread calls the Apply methods.
        /// </summary>
        private void SetCursorToWait()
        {
                Application.Current.Dispatcher.Invoke(new Action(() => Mouse.OverrideCursor = Cursors.Wait));
        }

        /// <summary>
        /// Setting OverrideCursor to null hands the cursor back to the elements under the mouse.
        /// </summary>
        private void FreeCursor()
        {

                Application.Current.Dispatcher.Invoke(new Action(() => Mouse.OverrideCursor = null));
        }
        #endregion

        #region INotifyPropertyChanged
        /// <summary>
        /// NonSerialized on the field target keeps the event's backing delegate field out of binary
        /// serialization.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate first means that a handler removed on another thread between
            // the null test and the call cannot cause a NullReferenceException.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
