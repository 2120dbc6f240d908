/*
 * Models one video generator channel on a device reached through a CommController, turning status
 * bytes read over I2C into mode, frequency, format and pattern values for WPF binding, and writing
 * user selections back as bit fields. UpdateGenerator must run first: it sets the console flag and
 * firmware strings and calls SetupDataPointers, which fixes the two status byte indexes that every
 * decoder and writer uses. RefreshGeneratorStatus replaces RawData, which re-raises change
 * notifications for all decoded properties. Setting a VideoGen* property writes to the device at
 * once. Each write reads the status block back first and changes only its own bits, so the other
 * fields survive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MvvmFoundation.Wpf;
using System.ComponentModel;
using System.Windows;
using Model914.Diagnostics.Utilities;

namespace Model914.Diagnostics.Models
{
    /// <summary>
    /// Each instance serves one channel, 1 to 3, of a near or far card. The channel and far-card
    /// flags together choose which bytes of the status block belong to it.
    /// </summary>
    public class VideoGenerator : INotifyPropertyChanged
    {

        #region Private Members
        /// <summary>
        /// Far cards add 128 to every status index and are read at device address 0x62 instead of
        /// 0x42 in UpdateGenerator.
        /// </summary>
        private bool _isFarCard = false;
        /// <summary>
        /// Starts UNKNOWN until UpdateGenerator stores the caller's value. It is then tested as a
        /// boolean by the pointer setup, the list builders and the pattern decoder.
        /// </summary>
        private Utilities.DBBool _isConsole = Utilities.DBBool.UNKNOWN;
        private string _description = null;
        /// <summary>
        /// Firmware revision and number are kept as hex text. They start as "00" so that ToDisplay
        /// and the revision checks parse them to 0 before the first UpdateGenerator call.
        /// </summary>
        private string _fpgaFwRev = "00";
        private string _fpgaFwNum = "00";
        private CommController _myCommController;
        private int _channel = 0;
        /// <summary>
        /// -1 is the WPF value for no selection in a combo box. ClearSelectedItems restores all
        /// four indexes to it.
        /// </summary>
        private int _selectedModeIndex = -1;
        private int _selectedFreqIndex = -1;
        private int _selectedFormIndex = -1;
        private int _selectedPattIndex = -1;
        /// <summary>
        /// Starts as an empty-named entry with code 0, so the getters never return null before the
        /// user picks an item. Calls such as Convert.ToByte(VideoGenPattern.Val) then have a value
        /// to read.
        /// </summary>
        private VideoPattern _videoGenPattern = new VideoPattern("", "", "",0);
        private VideoFormat _videoGenFormat = new VideoFormat("", 0);
        private VideoMode _videoGenMode = new VideoMode("", 0);
        private VideoFrequency _videoGenFrequency = new VideoFrequency("", 0);
        private bool _videoGenEnabled = false;
        /// <summary>
        /// Holds the last list handed out by MyGenFormats. The getter returns this instance
        /// whenever a rebuilt list compares equal to it.
        /// </summary>
        public List<VideoFormat> localList1 = new List<VideoFormat>(1) { new VideoFormat("", 1) };
        public List<VideoFrequency> localList2 = new List<VideoFrequency>(1) { new VideoFrequency("", 1) };
        private List<VideoPattern> _myPatterns = new List<VideoPattern>(3) { new VideoPattern("", "", "",1) };
      
        private List<VideoMode> _myGenModes = new List<VideoMode>(3) { new VideoMode("", 0) };
        /// <summary>
        /// All zero until the first refresh. Zeros decode as mode code 0 (HD-SDI), format code 0
        /// and a clear odd bit, which CurVideoFormat reports as 720p50.
        /// </summary>
        private byte[] _rawData = new byte[255];
        private bool _isVideoOut = false;
        private bool _isSdEnabled = false;
        private bool _isHdEnabled = false;
        private bool _is3GEnabled = false;
        /// <summary>
        /// True when at least one of the SD, HD or 3G capability bits was set at the last
        /// UpdateGenerator call. ToDisplay requires it.
        /// </summary>
        private bool _notAllDisabled = false;

        //Variables for combo box open state
        private bool _videoModeOpen = false;
        private bool _videoFreqOpen = false;
        private bool _videoFormatOpen = false;
        private bool _videoPatternOpen = false;

        /// <summary>
        /// Index into RawData of the channel's main status byte. Bits 7-6 hold the mode, bits 5-3
        /// the format, bits 2-1 the pattern and bit 0 the enable flag. The defaults 8 and 16 equal
        /// what SetupDataPointers assigns for channel 1 on a near console card.
        /// </summary>
        public int statusPointer1 = 8;
        /// <summary>
        /// Index of the control byte. Bit 0 selects the 1/1.001 (odd) rate, and bits 1, 2, 3 and 5
        /// flag the special patterns decoded by CurVideoPattern.
        /// </summary>
        public int statusPointer2 = 16;
        #endregion Private Members

        #region Constructors

        /// <summary>
        /// Only stores identity and the link. The status pointers keep their channel-1 defaults
        /// until UpdateGenerator calls SetupDataPointers. Channel 2 gets Description "Ch2:".
        /// </summary>
        public VideoGenerator(bool isFarCard, CommController comms, int Ch)
        {
            this.IsFarCard = isFarCard;
            this.Description = "Ch" + Ch.ToString() + ":";
            this.Channel = Ch;
            this.MyCommController = comms;
        }

        #endregion

        #region Properties

        public bool IsFarCard
        {
            get { return _isFarCard; }
            set { _isFarCard = value; OnPropertyChanged("IsFarCard"); }
        }

        public Utilities.DBBool IsConsole
        {
            get { return _isConsole; }
            set { _isConsole = value; OnPropertyChanged("IsConsole"); }
        }

        public string FPGAFWRev
        {
            get { return _fpgaFwRev; }
            set { _fpgaFwRev = value; OnPropertyChanged("FPGAFWRev"); }
        }

        public string FPGAFWNum
        {
            get { return _fpgaFwNum; }
            set { _fpgaFwNum = value; OnPropertyChanged("FPGAFWNum"); }
        }

        public string Description
        {
            get { return _description; }
            set { _description = value; OnPropertyChanged("Description"); }
        }

        public CommController MyCommController
        {
            get { return _myCommController; }
            set { _myCommController = value; OnPropertyChanged("MyCommController"); }
        }

        public int Channel
        {
            get { return _channel; }
            set { _channel = value; OnPropertyChanged("Channel"); }
        }

        /// <summary>
        /// Bound to combo box selection. Changing it writes nothing to the device; writes happen
        /// only through the VideoGen* setters.
        /// </summary>
        public int SelectedModeIndex
        {
            get { return _selectedModeIndex; }
            set { _selectedModeIndex = value; OnPropertyChanged("SelectedModeIndex"); }
        }

        public int SelectedFreqIndex
        {
            get { return _selectedFreqIndex; }
            set { _selectedFreqIndex = value; OnPropertyChanged("SelectedFreqIndex"); }
        }

        public int SelectedFormIndex
        {
            get { return _selectedFormIndex; }
            set { _selectedFormIndex = value; OnPropertyChanged("SelectedFormIndex"); }
        }

        public int SelectedPattIndex
        {
            get { return _selectedPattIndex; }
            set { _selectedPattIndex = value; OnPropertyChanged("SelectedPattIndex"); }
        }

        /// <summary>
        /// Each of these four setters stores the field before calling its Update method, so that
        /// method can read sibling selections, for example UpdateGeneratorFormat reading
        /// VideoGenMode. The device write finishes before the change notification is raised.
        /// </summary>
        public VideoPattern VideoGenPattern
        {
            get { return _videoGenPattern; }
            set { _videoGenPattern = value; UpdateGeneratorPattern(value); OnPropertyChanged("VideoGenPattern"); }
        }

        public VideoFormat VideoGenFormat
        {
            get { return _videoGenFormat; }
            set { _videoGenFormat = value; UpdateGeneratorFormat(value); OnPropertyChanged("VideoGenFormat"); }
        }

        public VideoMode VideoGenMode
        {
            get { return _videoGenMode; }
            set { _videoGenMode = value; UpdateGeneratorMode(value); OnPropertyChanged("VideoGenMode"); }
        }

        public VideoFrequency VideoGenFrequency
        {
            get { return _videoGenFrequency; }
            set { _videoGenFrequency = value; UpdateGeneratorFequency(value); OnPropertyChanged("VideoGenFrequency"); }
        }

        public bool VideoGenEnabled
        {
            get { return _videoGenEnabled; }
            set { _videoGenEnabled = value; OnPropertyChanged("VideoGenEnabled"); }
        }

        /// <summary>
        /// Each read rebuilds the list from the current decoded hardware state, not from the
        /// pending user selection. If the new list is element-wise equal to the cached one, the
        /// cached instance is returned so the bound control keeps the same object.
        /// </summary>
        public List<VideoFormat> MyGenFormats
        {
            get
            {
                List<VideoFormat> tempF = GetFormats();
                if (!tempF.SequenceEqual(localList1))
                {
                    localList1 = tempF;
                    return tempF;
                }
                else
                    return localList1;
            }
            // The setter discards the assigned value, so assignments have no effect and the next
            // read rebuilds from GetFormats.
            set
            {
                return;
            }
        }

        /// <summary>
        /// Same rebuild-and-compare scheme as MyGenFormats, fed by GetFrequency and cached in
        /// localList2.
        /// </summary>
        public List<VideoFrequency> MyGenFrequency
        {
            get
            {

                List<VideoFrequency> tempF = GetFrequency();
                if (!tempF.SequenceEqual(localList2))
                {
                    localList2 = tempF;
                    return tempF;
                }
                else
                    return localList2;
            }
            set
            {
                return;
            }
        }
        
        /// <summary>
        /// Same rebuild-and-compare scheme, fed by GetPatterns and cached in _myPatterns.
        /// </summary>
        public List<VideoPattern> MyGenPatterns
        {
            get
            {
                List<VideoPattern> tempI = GetPatterns();
                if (!tempI.SequenceEqual(_myPatterns))
                {
                    _myPatterns = tempI;
                    return tempI;
                }
                else
                    return _myPatterns;
            }
            set
            {
                return;
            }
        }

        /// <summary>
        /// Same rebuild-and-compare scheme, fed by GetModes. Its setter also ignores the value,
        /// including the new list assigned in UpdateGenerator.
        /// </summary>
        public List<VideoMode> MyGenModes
        {
            get
            {
                List<VideoMode> temp = GetModes();
                if (!temp.SequenceEqual(_myGenModes))
                {
                    _myGenModes = temp;
                    return temp;
                }
                else
                    return _myGenModes;
            }
            set
            {
                return;
            }
        }

        public bool IsVideoOut
        {
            get { return _isVideoOut; }
            set { _isVideoOut = value; OnPropertyChanged("IsVideoOut"); }
        }

        public bool isSdEnabled
        {
            get { return _isSdEnabled; }
            set { _isSdEnabled = value; OnPropertyChanged("isSdEnabled"); }
        }

        public bool isHdEnabled
        {
            get { return _isHdEnabled; }
            set { _isHdEnabled = value; OnPropertyChanged("isHdEnabled"); }
        }

        public bool is3GEnabled
        {
            get { return _is3GEnabled; }
            set { _is3GEnabled = value; OnPropertyChanged("is3GEnabled"); }
        }

        public bool NotAllDisabled
        {
            get { return _notAllDisabled; }
            set { _notAllDisabled = value; OnPropertyChanged("NotAllDisabled"); }
        }

        /// <summary>
        /// The channel is shown when at least one mode is enabled and one more condition holds: the
        /// output bit says video out, the revision is 0xA1 or later, or the firmware number is 4 or
        /// more.
        /// </summary>
        public bool ToDisplay
        {
            get 
            {
                // The single & and | operators do not short-circuit, so both hex parses always
                // run. Text that is not hex throws FormatException from this getter. Example:
                // FPGAFWRev "A1" parses to 161, so the result is true whenever NotAllDisabled is
                // set.
                return (NotAllDisabled & (IsVideoOut | (Int32.Parse(FPGAFWRev, System.Globalization.NumberStyles.HexNumber) >= 161) | (Int32.Parse(FPGAFWNum, System.Globalization.NumberStyles.HexNumber) >= 4)));
            }
        }

        /// <summary>
        /// When the drop-down opens, a notification for MyGenModes makes the binding re-read the
        /// getter, which rebuilds the list from the latest state. Closing raises only the
        /// open-state notification.
        /// </summary>
        public bool VideoModeOpen
        {
            get { return _videoModeOpen; }
            set
            {
                _videoModeOpen = value;
                OnPropertyChanged("VideoModeOpen");
                if (_videoModeOpen)
                    OnPropertyChanged("MyGenModes");
            }
        }

        public bool VideoFreqOpen
        {
            get { return _videoFreqOpen; }
            set
            {
                _videoFreqOpen = value;
                OnPropertyChanged("VideoFreqOpen");
                if (_videoFreqOpen)
                    OnPropertyChanged("MyGenFrequency");
            }
        }

        public bool VideoFormatOpen
        {
            get { return _videoFormatOpen; }
            set
            {
                _videoFormatOpen = value;
                OnPropertyChanged("VideoFormatOpen");
                if (_videoFormatOpen)
                    OnPropertyChanged("MyGenFormats");
            }
        }

        public bool VideoPatternOpen
        {
            get { return _videoPatternOpen; }
            set
            {
                _videoPatternOpen = value;
                OnPropertyChanged("VideoPatternOpen");
                if (_videoPatternOpen)
                    OnPropertyChanged("MyGenPatterns");
            }
        }


        /// <summary>
        /// Assigning a new block re-raises every property decoded from it, so bound views refresh
        /// after RefreshGeneratorStatus. Mutating the existing array in place raises nothing.
        /// </summary>
        public byte[] RawData
        {
            get { return _rawData; }
            set { _rawData = value; 
                    OnPropertyChanged("RawData");
                    OnPropertyChanged("CurVideoMode");
                    OnPropertyChanged("CurVideoFreq");
                    OnPropertyChanged("CurVideoFormat");
                    OnPropertyChanged("CurVideoPattern");
                    OnPropertyChanged("ShowStatusText");
                }
        }

        /// <summary>
        /// Takes the top two bits of the status byte. For example, 0xA5 shifted right 6 gives 2,
        /// which is SDI3G. The value ranges only from 0 to 3, so the default branch cannot be
        /// reached.
        /// </summary>
        public Utilities.VideoModes CurVideoMode
        {
            get 
            {
                switch (RawData[statusPointer1] >> 6)
                {
                    case 0:
                        return Utilities.VideoModes.HDSDI;
                    case 1:
                        return Utilities.VideoModes.SDSDI;
                    case 2:
                        return Utilities.VideoModes.SDI3G;
                    case 3:
                        return Utilities.VideoModes.Unknown;
                    default:
                        return Utilities.VideoModes.Unknown;
                }
            }
        }

        /// <summary>
        /// Bit 0 of the control byte picks the 1/1.001 rate for the decoded mode. SD has no odd
        /// rate, so SD with the bit set reports Unknown.
        /// </summary>
        public Utilities.VideoFrequencies CurVideoFreq
        {
            get
            {
                byte temp = RawData[statusPointer2];
                switch(CurVideoMode)
                {
                    case Utilities.VideoModes.HDSDI:
                        if (temp.BitIsSet(0))
                            return Utilities.VideoFrequencies._1_485oddGbs;
                        else
                            return Utilities.VideoFrequencies._1_485Gbs;                        
                    case Utilities.VideoModes.SDSDI:
                        if (temp.BitIsSet(0))
                            return Utilities.VideoFrequencies.Unknown;
                        else
                            return Utilities.VideoFrequencies._270Mbs;                        
                    case Utilities.VideoModes.SDI3G:
                        if (temp.BitIsSet(0))
                            return Utilities.VideoFrequencies._2_97oddGbs;
                        else
                            return Utilities.VideoFrequencies._2_97Gbs;                        
                    default:
                        return Utilities.VideoFrequencies.Unknown;
                }
            }
        }
        
        /// <summary>
        /// Bits 5-3 of the status byte give a format code, and its meaning depends on both the mode
        /// and the odd bit. For example, 0xA5 gives (0xA5 &gt;&gt; 3) &amp; 7 = 4, and with mode 3G
        /// and bit 0 of the control byte set the result is 1080p59_94. Any code, mode and rate pair
        /// without a listed format returns Unknown.
        /// </summary>
        public Utilities.VideoFormats CurVideoFormat
        {
            get 
            {
                // The mask keeps only three bits, so the value is 0 to 7 and the outer default
                // cannot be reached.
                byte curVideoFormat = (byte)((RawData[statusPointer1] >> 3) & 7);
                byte curVideoFrequency = RawData[statusPointer2];
                switch(curVideoFormat)
                {
                    case 0:
                        switch (CurVideoMode)
                        {
                            case Utilities.VideoModes.HDSDI:
                                if (curVideoFrequency.BitIsSet(0))
                                    return Utilities.VideoFormats.Unknown;
                                else
                                    return Utilities.VideoFormats._720p50;
                            case Utilities.VideoModes.SDSDI:
                                return Utilities.VideoFormats.NTSC;
                            default:
                                return Utilities.VideoFormats.Unknown;
                        }
                    case 1:
                        switch (CurVideoMode)
                        {
                            case Utilities.VideoModes.HDSDI:
                                if (curVideoFrequency.BitIsSet(0))
                                    return Utilities.VideoFormats._1080pSF23_98;
                                else
                                    return Utilities.VideoFormats._1080pSF24;
                                
                            case Utilities.VideoModes.SDSDI:
                                return Utilities.VideoFormats.PAL;
                            default:
                                return Utilities.VideoFormats.Unknown;
                        }
                    case 2:
                        switch (CurVideoMode)
                        {
                            case Utilities.VideoModes.HDSDI:
                                if (curVideoFrequency.BitIsSet(0))
                                    return Utilities.VideoFormats._1080i59_94;
                                else
                                    return Utilities.VideoFormats._1080i60;
                                
                            default:
                                return Utilities.VideoFormats.Unknown;
                        }
                      case 3:
                        switch (CurVideoMode)
                        {
                            case Utilities.VideoModes.HDSDI:
                                if (curVideoFrequency.BitIsSet(0))
                                    return Utilities.VideoFormats.Unknown;
                                else
                                    return Utilities.VideoFormats._1080i50;
                                
                            default:
                                return Utilities.VideoFormats.Unknown;
                        }
                    // Code 4 is the only code shared by HD and 3G. It means 1080p at 30 or 29.97
                    // on HD, and 60 or 59.94 on 3G.
                    case 4:
                        switch (CurVideoMode)
                        {
                            case Utilities.VideoModes.HDSDI:
                                if (curVideoFrequency.BitIsSet(0))
                                    return Utilities.VideoFormats._1080p29_97;
                                else
                                    return Utilities.VideoFormats._1080p30;
                            case Utilities.VideoModes.SDI3G:
                                if (curVideoFrequency.BitIsSet(0))
                                    return Utilities.VideoFormats._1080p59_94;
                                else
                                    return Utilities.VideoFormats._1080p60;
                            default:
                                return Utilities.VideoFormats.Unknown;
                        }
                    case 5:
                        switch (CurVideoMode)
                        {
                            case Utilities.VideoModes.HDSDI:
                                if (curVideoFrequency.BitIsSet(0))
                                    return Utilities.VideoFormats.Unknown;
                                else
                                    return Utilities.VideoFormats._1080p25;
                            case Utilities.VideoModes.SDI3G:
                                if (curVideoFrequency.BitIsSet(0))
                                    return Utilities.VideoFormats.Unknown;
                                else
                                    return Utilities.VideoFormats._1080p50;
                            default:
                                return Utilities.VideoFormats.Unknown;
                        }
                    case 6:
                        switch (CurVideoMode)
                        {
                            case Utilities.VideoModes.HDSDI:
                                if (curVideoFrequency.BitIsSet(0))
                                    return Utilities.VideoFormats._1080p23_98;
                                else
                                    return Utilities.VideoFormats._1080p24;
                            default:
                                return Utilities.VideoFormats.Unknown;
                        }
                    case 7:
                        switch (CurVideoMode)
                        {
                            case Utilities.VideoModes.HDSDI:
                                if (curVideoFrequency.BitIsSet(0))
                                    return Utilities.VideoFormats._720p59_94;
                                else
                                    return Utilities.VideoFormats._720p60;
                            default:
                                return Utilities.VideoFormats.Unknown;
                        }
                    default:
                        return Utilities.VideoFormats.Unknown;
                }

               
            }
        }

        /// <summary>
        /// The control-byte flags take priority in this order: bit 3, then bit 1, then bit 2, then
        /// bit 5. Only when none is set does the two-bit pattern code in the status byte count, and
        /// then only on a console.
        /// </summary>
        public Utilities.VideoPatterns CurVideoPattern
        {
            get 
            {
                byte curVideoPattern = (byte)((RawData[statusPointer1] >> 1) & 3);
                byte curVideoEnable = RawData[statusPointer2];
                // Bit 3 is checked first, so it wins even when other pattern flags are also set.
                if (curVideoEnable.BitIsSet(3))
                    return Utilities.VideoPatterns.BlackScreen;
                else if (curVideoEnable.BitIsSet(1))
                    return Utilities.VideoPatterns.FocalLogo;
                else if (curVideoEnable.BitIsSet(2))
                {
                    if (curVideoEnable.BitIsSet(5))
                        return Utilities.VideoPatterns.ColorBarswithFormat;
                    return Utilities.VideoPatterns.ColorBars100;
                } 
                else if (curVideoEnable.BitIsSet(5))
                    return Utilities.VideoPatterns.ColorBars100;
                else if (IsConsole)
                {
                    // Bits 2-1 give a code of 0 to 3. Codes 0 to 2 match the Val numbers
                    // GetPatterns offers consoles, and 3 has no pattern.
                    switch (curVideoPattern)
                    {
                        case 0:
                            return Utilities.VideoPatterns.ColorBars;
                        case 1:
                            return Utilities.VideoPatterns.Checkfield;
                        case 2:
                            return Utilities.VideoPatterns.ColorBars75;
                        default:
                            return Utilities.VideoPatterns.Unknown;
                    }
                }
                else
                    return Utilities.VideoPatterns.Unknown;
            }
        }

        /// <summary>
        /// Reports bit 2 of the control byte, the same bit CurVideoPattern uses for the color-bar
        /// patterns.
        /// </summary>
        public bool ShowStatusText
        {
            get { return RawData[statusPointer2].BitIsSet(2); }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Must run before the status getters and the write methods are meaningful. It sets
        /// IsConsole and then the pointers, in that order, because SetupDataPointers reads
        /// IsConsole. It returns false, leaving the capability flags as they were, when the block
        /// read fails.
        /// </summary>
        public bool UpdateGenerator(string fwRev, Utilities.DBBool isConsole, string fwNum)
        {
            IsConsole = isConsole;  
            SetupDataPointers();           
            FPGAFWRev = fwRev;
            FPGAFWNum = fwNum;
            // The capability byte lives on a different device address from the status block at
            // 0x43 used elsewhere.
            int add = (IsFarCard) ? 0x62 : 0x42;
            // Channels 1 to 3 map to bytes 9 to 11 of the 0x100-byte block.
            int offset = (Channel + 8);
            bool resFin = true;
            byte[] data = new byte[256];
            resFin &= MyCommController.I2CRead(add, 0, 0x100, out data);
            if (resFin)                        
            {
                bool tempSpec = isSdEnabled;
                bool tempHd = isHdEnabled;
                bool temp3G = is3GEnabled;
                // Bit 0 clear means the channel is a video output. Bits 1 to 3 enable SD, HD and
                // 3G.
                IsVideoOut = !(data[offset].BitIsSet(0));
                isSdEnabled = data[offset].BitIsSet(1);
                isHdEnabled = data[offset].BitIsSet(2);
                is3GEnabled = data[offset].BitIsSet(3);
                // The mode list is touched only when a capability bit differs from the previous
                // call, judged by the values saved just above.
                if (tempSpec != isSdEnabled || 
                    tempHd != isHdEnabled || 
                    temp3G != is3GEnabled)
                {
                    MyGenModes = new List<VideoMode>();
                    if (isSdEnabled)
                        MyGenModes.Add(new VideoMode("SD-SDI", 1));
                    if (isHdEnabled)
                        MyGenModes.Add(new VideoMode("HD-SDI", (int)Utilities.VideoModes.HDSDI));
                    if (is3GEnabled)
                        MyGenModes.Add(new VideoMode("3G-SDI", 2));
                }
                // Sets NotAllDisabled to true when at least one mode is enabled, for example when
                // only 3G is set.
                if (isHdEnabled | is3GEnabled | isSdEnabled)
                    NotAllDisabled = true;
                else
                    NotAllDisabled = false;
                // ToDisplay has no backing field, so its change has to be announced by hand after
                // its inputs change.
                OnPropertyChanged("ToDisplay");
            }


            return resFin;
        }

        /// <summary>
        /// Sets the enable bit in the channel's status byte. On firmware revision 0xA0 or later it
        /// also writes the two secondary bytes for the selected frequency, format and mode.
        /// VideoGenEnabled becomes true only if every read and write succeeded.
        /// </summary>
        public void EnableVideoGeneration(bool isFarCard)
        {
            int add = 0x43;
            bool resFin = true;
            try
            {
                //Get values from GUI               
                byte frequ = Convert.ToByte(VideoGenFrequency.Val);
                byte form = Convert.ToByte(VideoGenFormat.Val);
                byte mode = Convert.ToByte(VideoGenMode.Val);
                // Only the low two bits of the pattern code fit the status field, so 254 and 255
                // become 2 and 3.
                byte patt = (byte)(Convert.ToByte(VideoGenPattern.Val) & 3);
                byte writeData = (byte)((byte)(mode << 6) | (byte)(form << 3) | (byte)(patt << 1) | 1);
                // The byte written is the one read back from the device at statusPointer1, which
                // keeps the mode, format and pattern bits already in hardware. The value composed
                // just above is replaced by this read.
                resFin &= ReadByte(statusPointer1, out writeData);
                if (resFin)
                {
                    writeData |= 1;
                    // GetStartAddr gives the same index as statusPointer1 for channels 1 to 3, so
                    // this writes back the byte that was just read.
                    resFin &= MyCommController.I2CWrite(add, 0x01, (byte)GetStartAddr(), writeData);
                }

                //Write the secondary frequency and format to FW implemented.
                if (Convert.ToInt16(FPGAFWRev, 16) >= 160)
                {
                    // The secondary pair goes to the start index plus 34 and 35. For example,
                    // channel 1 on a near console card has start 8, so it writes to 42 and 43.
                    byte[] newFreqForm = GenerateSecFormat(frequ, form, mode);
                    resFin &= MyCommController.I2CWrite(add, 0x01, (byte)(GetStartAddr() + 34), newFreqForm[0]);
                    resFin &= MyCommController.I2CWrite(add, 0x01, (byte)(GetStartAddr() + 35), newFreqForm[1]);
                    
                }

                // Any exception, such as a NullReferenceException from a null selection or an
                // out-of-range Val in Convert.ToByte, is caught below, and VideoGenEnabled then
                // stays unchanged.
                VideoGenEnabled = resFin;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Clears only bit 0 of the channel's status byte and leaves mode, format and pattern as
        /// they are on the device.
        /// </summary>
        public void DisableVideoGeneration(bool isFarCard)
        {
            int add = 0x43;
            bool resFin = true;
            try
            {
                byte tempByte;
                resFin &= ReadByte(statusPointer1, out tempByte);
                if (resFin)
                {
                    // 0xFE masks off the enable bit. For example, 0xA5 becomes 0xA4.
                    tempByte &= 0xFE;
                    resFin &= MyCommController.I2CWrite(add, 0x01, (byte)GetStartAddr(), tempByte);
                }

                // A failed read or write leaves VideoGenEnabled reported as true.
                VideoGenEnabled = !resFin;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Writes the current selections to device 0x40, which has two bytes per channel: the
        /// control byte at Channel*2+1 and the status byte at Channel*2. On revision 0xA0 or later
        /// it also writes the secondary pair at Channel*2+8 and +9. It returns false on any
        /// exception or on any failed write.
        /// </summary>
        public bool SaveDefault()
        {
            int add = 0x40;
            // Channel 1 gives 2, so it writes 3 and 2, then 10 and 11. Channel 3 writes 7 and 6,
            // then 14 and 15.
            int pointer = Channel * 2;
            bool resFin = true;
            try
            {
                //Get values from GUI
                
                byte frequ = Convert.ToByte(VideoGenFrequency.Val);
                // Masks keep the format at 3 bits and the mode at 2 bits, so they cannot spill
                // into neighbouring fields when shifted.
                byte form = (byte)(Convert.ToByte(VideoGenFormat.Val) & 7);
                byte mode = (byte)(Convert.ToByte(VideoGenMode.Val) & 3);
                byte patt = (byte)(Convert.ToByte(VideoGenPattern.Val) & 3);

                byte writeData;
                // Patterns are told apart by display name, so the names here must match those
                // built in GetPatterns and checked in UpdateGeneratorPattern.
                if (VideoGenPattern.Name == "Focal Logo")
                {
                    // The pattern flags are ORed with the frequency code, which is 0 or 1 and so
                    // lands in bit 0, the odd-rate bit.
                    writeData = (byte)(0x12 | frequ);
                    resFin &= MyCommController.I2CWrite(0x40, 0x01, (byte)(pointer + 1), writeData);
                    // For the named patterns the two-bit pattern code is zeroed and bit 0 is set,
                    // so the saved default starts with the generator enabled.
                    writeData = (byte)((byte)(mode << 6) | (byte)(form << 3) | 0x00 | 1);
                    resFin &= MyCommController.I2CWrite(add, 0x01, (byte)(pointer), writeData);
                }
                else if (VideoGenPattern.Name == "100% Color Bars")
                {
                    writeData = (byte)(0x20 | frequ);
                    resFin &= MyCommController.I2CWrite(0x40, 0x01, (byte)(pointer + 1), writeData);
                    writeData = (byte)((byte)(mode << 6) | (byte)(form << 3) | 0x00 | 1);
                    resFin &= MyCommController.I2CWrite(add, 0x01, (byte)(pointer), writeData);
                }
                else if (VideoGenPattern.Name == "Black Screen")
                {
                    writeData = (byte)(0x18 | frequ);
                    resFin &= MyCommController.I2CWrite(0x40, 0x01, (byte)(pointer + 1), writeData);
                    writeData = (byte)((byte)(mode << 6) | (byte)(form << 3) | 0x00 | 1);
                    resFin &= MyCommController.I2CWrite(add, 0x01, (byte)(pointer), writeData);
                }
                else if (VideoGenPattern.Name == "Format Color Bars")
                {
                    writeData = (byte)(0x24 | frequ);
                    resFin &= MyCommController.I2CWrite(0x40, 0x01, (byte)(pointer + 1), writeData);
                    writeData = (byte)((byte)(mode << 6) | (byte)(form << 3) | 0x00 | 1);
                    resFin &= MyCommController.I2CWrite(add, 0x01, (byte)(pointer), writeData);
                }
                else
                {
                    writeData = (byte)(0x00 | frequ);
                    resFin &= MyCommController.I2CWrite(0x40, 0x01, (byte)(pointer + 1), writeData);
                    // Ordinary patterns clear the control flags and carry their code in bits 2-1.
                    // For example, mode 0, format 7 and pattern 1 give 0x00 | 0x38 | 0x02 | 1 =
                    // 0x3B.
                    writeData = (byte)((byte)(mode << 6) | (byte)(form << 3) | (byte)(patt << 1) | 1);
                    resFin &= MyCommController.I2CWrite(add, 0x01, (byte)(pointer), writeData);
                }

                // A revision is parsed as hex, so "A0" equals 160. A text that is not hex throws,
                // and the catch below then returns false.
                if (Convert.ToInt16(FPGAFWRev, 16) >= 160)
                {
                    // The unmasked Val values are passed here, and GenerateSecFormat treats any
                    // combination it does not list as two zero bytes.
                    byte[] newFreqForm = GenerateSecFormat(Convert.ToByte(VideoGenFrequency.Val), Convert.ToByte(VideoGenFormat.Val), Convert.ToByte(VideoGenMode.Val));
                    resFin &= MyCommController.I2CWrite(0x40, 0x01, (byte)(pointer + 8), newFreqForm[0]);
                    resFin &= MyCommController.I2CWrite(0x40, 0x01, (byte)(pointer + 9), newFreqForm[1]);
                   
                }
            }
            catch (Exception)
            {
                // Writes completed before the exception are not undone.
                return false;
            }
            return resFin;
        }

        /// <summary>
        /// Reads the 0x43 status block into a fresh array. The device data is left unchanged if the
        /// read fails.
        /// </summary>
        public void RefreshGeneratorStatus()
        {
            int add = 0x43;
            byte[] tempData = new byte[255];
            // The read asks for 0xFF bytes, which is enough for a far-card index of 128 + 25 =
            // 153.
            if (MyCommController.I2CRead(add, 0x00, 0xFF, out tempData))
            {
                RawData = tempData;
                // The enable flag is derived after RawData is replaced, so it uses the new block.
                VideoGenEnabled = RawData[statusPointer1].BitIsSet(0);
            }          
        }

        /// <summary>
        /// Sets only the combo indexes, so nothing is sent to the device.
        /// </summary>
        public void ClearSelectedItems()
        {
            SelectedModeIndex = -1;
            SelectedFreqIndex = -1;
            SelectedFormIndex = -1;
            SelectedPattIndex = -1;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// SD is offered only on consoles. HD and 3G follow the capability flags from
        /// UpdateGenerator. SD uses code 1 and 3G code 2, the values CurVideoMode decodes from the
        /// top two bits.
        /// </summary>
        public List<VideoMode> GetModes()
        {
            List<VideoMode> temp = new List<VideoMode>();
            try
            {
                if (IsConsole)
                    if (isSdEnabled)
                        temp.Add(new VideoMode("SD-SDI", 1));
                if (isHdEnabled)
                    temp.Add(new VideoMode("HD-SDI", (int)Utilities.VideoModes.HDSDI));
                if (is3GEnabled)
                    temp.Add(new VideoMode("3G-SDI", 2));   
            }
            catch (Exception)
            {
            }
            return temp;
        }

        /// <summary>
        /// Builds the rate choices for the decoded mode. Val 0 is the normal rate and 1 the 1/1.001
        /// rate, matching bit 0 of the control byte. An Unknown mode gives an empty list.
        /// </summary>
        public List<VideoFrequency> GetFrequency()
        {
            List<VideoFrequency> temp = new List<VideoFrequency>();
            try
            {
                if (CurVideoMode == Utilities.VideoModes.SDSDI)
                {
                    temp.Add(new VideoFrequency("270 Mb/s", 0));
                }
                else if (CurVideoMode == Utilities.VideoModes.HDSDI)
                {
                    temp.Add(new VideoFrequency("1.485 Gb/s", 0));
                    temp.Add(new VideoFrequency("1.485/1.001 Gb/s", 1));
                }
                else if (CurVideoMode == Utilities.VideoModes.SDI3G)
                {
                    temp.Add(new VideoFrequency("2.97 Gb/s", 0));
                    temp.Add(new VideoFrequency("2.97/1.001 Gb/s", 1));
                }
            }
            catch (Exception)
            {
            }
            return temp;
        }

        /// <summary>
        /// Offers the format codes that CurVideoFormat can decode for the current mode and rate.
        /// For example, HD at the odd rate offers codes 7, 4, 6 and 2. An Unknown mode gives an
        /// empty list.
        /// </summary>
        public List<VideoFormat> GetFormats()
        {
            List<VideoFormat> temp = new List<VideoFormat>();
            try
            {
                if (CurVideoMode == Utilities.VideoModes.SDSDI)
                {
                    temp.Add(new VideoFormat("NTSC", 0));
                    temp.Add(new VideoFormat("PAL", 1));
                }
                else if (CurVideoMode == Utilities.VideoModes.SDI3G)
                {
                    // At the 3G odd rate only code 4 is valid, because code 5 with bit 0 set
                    // decodes as Unknown.
                    if (this.CurVideoFreq == Utilities.VideoFrequencies._2_97oddGbs)
                    {
                        temp.Add(new VideoFormat("1080p 59.94 Hz", 4));
                    }
                    else
                    {
                        temp.Add(new VideoFormat("1080p 50 Hz", 5));
                        temp.Add(new VideoFormat("1080p 60 Hz", 4));
                    }
                }
                else if (CurVideoMode == Utilities.VideoModes.HDSDI)
                {
                    // The odd HD rate lacks codes 0, 3 and 5, whose odd decodes are Unknown.
                    if (this.CurVideoFreq == Utilities.VideoFrequencies._1_485oddGbs)
                    {
                        temp.Add(new VideoFormat("720p 59.94 Hz", 7));
                        temp.Add(new VideoFormat("1080p 29.97 Hz", 4));
                        temp.Add(new VideoFormat("1080p 23.98 Hz", 6));
                        temp.Add(new VideoFormat("1080i 59.94 Hz", 2));
                    }
                    else
                    {
                        temp.Add(new VideoFormat("720p 50 Hz", 0));
                        temp.Add(new VideoFormat("720p 60 Hz", 7));
                        temp.Add(new VideoFormat("1080p 24 Hz", 6));
                        temp.Add(new VideoFormat("1080p 25 Hz", 5));
                        temp.Add(new VideoFormat("1080p 30 Hz", 4));
                        temp.Add(new VideoFormat("1080i 50 Hz", 3));
                        temp.Add(new VideoFormat("1080i 60 Hz", 2));
                    }
                }
            }
            catch (Exception)
            {
            }
            return temp;
        }

        /// <summary>
        /// Consoles get the pattern codes 0 to 2 that go into status bits 2-1, plus the flag-based
        /// patterns. Non-consoles get only the flag-based ones. The flag-based patterns carry Val
        /// 252 to 255 and are applied by name, not by code. An Unknown mode yields an empty list.
        /// </summary>
        public List<VideoPattern> GetPatterns()
        {
            List<VideoPattern> temp = new List<VideoPattern>();
            try
            {
                // Both branches return inside the try, so the final return is reached only after
                // an exception, for example from parsing FPGAFWRev.
                if (IsConsole)
                {
                    if (CurVideoMode == Utilities.VideoModes.SDSDI)
                    {
                        temp.Add(new VideoPattern("Color Bars", "../Images/SMPTE219_ColorBars.png", "SMPTE EG 1 Color Bars", 0));
                        temp.Add(new VideoPattern("Checkfield", "../Images/CheckField.png", "SDI Pathological Checkfield", 1));
                    }
                    else if (CurVideoMode == Utilities.VideoModes.HDSDI || CurVideoMode == Utilities.VideoModes.SDI3G)
                    {
                        temp.Add(new VideoPattern("Color Bars", "../Images/SMPTE219_ColorBars.png", "SMPTE RP 219 Color Bars", 0));
                        temp.Add(new VideoPattern("Checkfield", "../Images/CheckField.png", "SDI Pathological Checkfield", 1));
                        temp.Add(new VideoPattern("75% Color Bars", "../Images/75ColorBars.png", "75% Colored bars", 2));
                        temp.Add(new VideoPattern("100% Color Bars", "../Images/100ColorBars.png", "100% Colored Bars", 254));
                        temp.Add(new VideoPattern("Focal Logo", "../Images/focal_logo_black_background.png", "Focal Logo", 255));
                        // Black screen and format bars need revision 0xA0 or later, the same
                        // threshold used for the secondary format writes.
                        if (Convert.ToInt16(FPGAFWRev, 16) >= 160)
                            temp.Add(new VideoPattern("Black Screen", "../Images/black_background.png", "Black Screen", 253));
                        if (Convert.ToInt16(FPGAFWRev, 16) >= 160)
                            temp.Add(new VideoPattern("Format Color Bars", "../Images/100ColorBars.png", "Color Bars with video format overlay", 252));
                    }
                    return temp;
                }
                else
                {
                    // Non-console SD offers only 100% bars.
                    if (CurVideoMode == Utilities.VideoModes.SDSDI)
                    {
                        temp.Add(new VideoPattern("100% Color Bars", "../Images/100ColorBars.png", "100% Colored Bars", 254));
                    }
                    else if (CurVideoMode == Utilities.VideoModes.HDSDI || CurVideoMode == Utilities.VideoModes.SDI3G)
                    {                        
                        temp.Add(new VideoPattern("100% Color Bars", "../Images/100ColorBars.png", "100% Colored Bars", 254));
                        temp.Add(new VideoPattern("Focal Logo", "../Images/focal_logo_black_background.png", "Focal Logo", 255));
                        if (Convert.ToInt16(FPGAFWRev, 16) >= 160)
                            temp.Add(new VideoPattern("Black Screen", "../Images/black_background.png", "Black Screen", 253));
                        if (Convert.ToInt16(FPGAFWRev, 16) >= 160)
                            temp.Add(new VideoPattern("Format Color Bars", "../Images/100ColorBars.png", "Color Bars with video format overlay", 252));
                    }
                    return temp;
                }
            }
            catch (Exception)
            {
            }
            return temp;
        }

        /// <summary>
        /// Returns the status byte index for channels 1 to 3, the same values SetupDataPointers
        /// gives statusPointer1. For example, channel 3 on a far non-console card gives 22 + 128 =
        /// 150. Any other channel gives 0.
        /// </summary>
        private int GetStartAddr()
        {
            int offSet = (IsFarCard) ? 128 : 0;

              switch (Channel)
                {
                   case 1:
                        return ((IsConsole) ? 8 + offSet : 20 + offSet);
                    case 2:
                       return ((IsConsole) ? 10 + offSet : 21 + offSet);
                    case 3:
                        return ((IsConsole) ? 12 + offSet : 22 + offSet);
                    default:
                        return 0;
               }                 
        }

        /// <summary>
        /// Computes Channel + 15, plus 7 off-console and 128 on a far card. For example, channel 2
        /// on a near console gives 17. For channels 1 to 3 this equals the statusPointer2 that
        /// SetupDataPointers assigns.
        /// </summary>
        private int GetFreqAddr()
        {
            int offSet = (IsFarCard) ? 128 : 0;
            int consoleOff = (IsConsole) ? 0 : 7;
            int value = 15;
            return (Channel + value + consoleOff + offSet);
        }

        /// <summary>
        /// Chooses both RawData indexes from Channel, IsConsole and IsFarCard. Channel 2 on a far
        /// console card gives 138 and 145. It has to run after IsConsole is set, and
        /// UpdateGenerator does so.
        /// </summary>
        private void SetupDataPointers()
        {
            int offSet = (IsFarCard) ? 128 : 0;
            switch (Channel)
            {
                case 1:
                    statusPointer1 = (IsConsole) ? 8 + offSet : 20 + offSet;
                    statusPointer2 = (IsConsole) ? 16 + offSet : 23 + offSet;
                
                    break;
                case 2:
                    statusPointer1 = (IsConsole) ? 10 + offSet : 21 + offSet;
                    statusPointer2 = (IsConsole) ? 17 + offSet : 24 + offSet;
                    break;
                case 3:
                    statusPointer1 = (IsConsole) ? 12 + offSet : 22 + offSet;
                    statusPointer2 = (IsConsole) ? 18 + offSet : 25 + offSet;
                    break;
                // For channels outside 1 to 3 the pointers keep their previous values, initially 8
                // and 16.
                default:
                    break;
            }
        }

        /// <summary>
        /// Reads the whole 0x43 block to extract one byte at the given index. On a failed read it
        /// returns false and res is 0, and the callers then skip their write.
        /// </summary>
        private bool ReadByte(int reg, out byte res)
        {
            int add = 0x43;
            byte[] data = new byte[0xFF];
            if (MyCommController.I2CRead(add, 0x00, 0xFF, out data))
            {
                res = data[reg];
                return true;
            }
            res = 0;
            return false;
        }

        /// <summary>
        /// Read-modify-write of the mode field. 0x3F keeps bits 5-0 and the code goes into bits
        /// 7-6. For example, 0xA5 with code 0 becomes 0x25. A null selection writes nothing.
        /// </summary>
        private void UpdateGeneratorMode(VideoMode vMode)
        {
            int add = 0x43;
            if (vMode == null)
                return;
            byte currentMode;
            if (ReadByte(statusPointer1, out currentMode))
            {
                // The byte cast drops any bits shifted past bit 7, so only the low two bits of the
                // code survive.
                byte writeData = (byte)((currentMode & 0x3F) | (byte)(vMode.Val << 6));
                MyCommController.I2CWrite(add, 0x01, (byte)(statusPointer1), writeData);
            }
        }

        /// <summary>
        /// Read-modify-write of bit 0 of the control byte only. 0xFE keeps the pattern flags, so
        /// code 1 turns 0x20 into 0x21.
        /// </summary>
        private void UpdateGeneratorFequency(VideoFrequency vFreq)
        {
            int add = 0x43;
            if (vFreq == null)
                return;
            byte currentFreq;
            if (ReadByte(statusPointer2, out currentFreq))
            {
                // Val is ORed in unmasked, so a code above 1 would also set higher flag bits.
                byte writeData = (byte)((currentFreq & 0xFE) | (byte)(vFreq.Val));
                MyCommController.I2CWrite(add, 0x01, (byte)(statusPointer2), writeData);
            }
        }

        /// <summary>
        /// Replaces the format field, bits 5-3, of the status byte. On revision 0xA0 or later it
        /// also writes the secondary pair built from the current frequency and mode selections.
        /// </summary>
        private void UpdateGeneratorFormat(VideoFormat vFormat)
        {
            int add = 0x43;
            if (vFormat == null)
                return;
            byte currentFormat;

            // The secondary write below runs even when this read fails.
            bool resFin = ReadByte(statusPointer1, out currentFormat);

            //Write the primary format.
            if (resFin)
            {
                // 0xC7 clears bits 5-3. For example, 0xA5 becomes 0x85, and format 5 then gives
                // 0x85 | 0x28 = 0xAD.
                byte writeData = (byte)((currentFormat & 0xC7) | (byte)(vFormat.Val << 3));
                MyCommController.I2CWrite(add, 0x01, (byte)(statusPointer1), writeData);
            }

            // Write the secondary frequency and format to FW implemented.
            if (Convert.ToInt16(FPGAFWRev, 16) >= 160)
            {
                // The new format is passed explicitly, while frequency and mode come from the
                // stored selections, so those must already be set.
                byte[] newFreqForm = GenerateSecFormat(Convert.ToByte(VideoGenFrequency.Val), Convert.ToByte(vFormat.Val), Convert.ToByte(VideoGenMode.Val));
                resFin &= MyCommController.I2CWrite(add, 0x01, (byte)(GetStartAddr() + 34), newFreqForm[0]);
                resFin &= MyCommController.I2CWrite(add, 0x01, (byte)(GetStartAddr() + 35), newFreqForm[1]);

            } 
           
        }

        /// <summary>
        /// Flag-based patterns rewrite the control byte, keeping only bits 0 and 4 (mask 0x11) and
        /// setting the pattern's flags. Other patterns clear those flags and store their code in
        /// bits 2-1 of the status byte. The flags set here are the ones CurVideoPattern decodes.
        /// </summary>
        private void UpdateGeneratorPattern(VideoPattern vPat)
        {
            int add = 0x43;
            if (vPat == null)
                return;
            byte currentCtrl;
            byte currentPattern;

            if (vPat.Name == "Focal Logo")
            {
                if (ReadByte(statusPointer2, out currentCtrl))
                {
                    // Bit 1 is the flag CurVideoPattern reports as the logo pattern.
                    byte writeData = (byte)((currentCtrl & 0x11) | 0x02);
                    MyCommController.I2CWrite(add, 0x01, (byte)(statusPointer2), writeData);
                }                
            }
            else if (vPat.Name == "100% Color Bars")
            {
                if (ReadByte(statusPointer2, out currentCtrl))
                {
                    byte writeData = (byte)((currentCtrl & 0x11) | 0x20);
                    MyCommController.I2CWrite(add, 0x01, (byte)(statusPointer2), writeData);
                }
            }
            else if (vPat.Name == "Black Screen")
            {
                if (ReadByte(statusPointer2, out currentCtrl))
                {
                    byte writeData = (byte)((currentCtrl & 0x11) | 0x08);
                    MyCommController.I2CWrite(add, 0x01, (byte)(statusPointer2), writeData);
                }
            }
            else if (vPat.Name == "Format Color Bars")
            {
                if (ReadByte(statusPointer2, out currentCtrl))
                {
                    // 0x24 sets bits 2 and 5, which CurVideoPattern decodes as color bars with the
                    // format overlay.
                    byte writeData = (byte)((currentCtrl & 0x11) | 0x24);
                    MyCommController.I2CWrite(add, 0x01, (byte)(statusPointer2), writeData);
                }
            }
            else
            {
                // The flags are cleared first, because CurVideoPattern ignores the code in bits
                // 2-1 while any of them is set.
                if (ReadByte(statusPointer2, out currentCtrl))
                {
                    byte writeDataB = (byte)(currentCtrl & 0x11);
                    MyCommController.I2CWrite(add, 0x01, (byte)(statusPointer2), writeDataB);
                }

                if (ReadByte(statusPointer1, out currentPattern))
                {
                    // 0xF9 clears bits 2-1. For example, code 2 turns 0xA1 into 0xA5.
                    byte writeData = (byte)((currentPattern & 0xF9) | (byte)(vPat.Val << 1));
                    MyCommController.I2CWrite(add, 0x01, (byte)(statusPointer1), writeData);
                }
            }
        }


      

        /// <summary>
        /// Maps a frequency, format and mode selection to the two-byte value written at the
        /// secondary offsets. Modes use the same codes as the status byte: 0 is HD, 1 is SD and 2
        /// is 3G. Any combination not listed returns two zero bytes.
        /// </summary>
        private byte[] GenerateSecFormat(byte freq, byte form, byte mode)
        {
            if (mode == 0) //HD
            {
                // Frequency 1 is the 1/1.001 rate, the same meaning as bit 0 of the control byte.
                if (freq == 1) //Odd
                {
                    switch (form)
                    {
                        case 7:// 720p 59.94
                            return new byte[2] { 0x61, 0x01 }; 
                        case 4:// 1080p 29.97
                            return new byte[2] { 0x60, 0x01 };                            
                        case 6:// 1080p 23.98
                            return new byte[2] { 0x21, 0x01 };                            
                        case 2:// 1080i 59.94
                            return new byte[2] { 0x60, 0x00 };                            
                        default:
                            return new byte[2] { 0x00, 0x00 };                            
                    }
                }
                else if (freq == 0) //Non-Odd
                {
                    switch (form)
                    {
                        case 0:// 720p 50
                            return new byte[2] { 0x91, 0x01 };                            
                        case 7:// 720p 60
                            return new byte[2] { 0xB1, 0x01 };                            
                        case 6:// 1080p 24
                            return new byte[2] { 0x30, 0x01 };                            
                        case 5:// 1080p 25
                            return new byte[2] { 0x50, 0x01 };                            
                        case 4:// 1080p 30
                            return new byte[2] { 0x70, 0x01 };                            
                        case 3:// 1080i 50
                            return new byte[2] { 0x50, 0x00 };                            
                        case 2:// 1080i 60
                            return new byte[2] { 0x70, 0x00 };                             
                        default:
                            return new byte[2] { 0x00, 0x00 };                            
                    }
                }
            }
            else if (mode == 1) //Console Mode
            {
                // For SD only formats 0 and 1 have values. Other formats fall through to the final
                // zero pair.
                if (form == 0)
                    return new byte[2] { 0x08, 0x00 };                    
                else if (form == 1)
                    return new byte[2] { 0x09, 0x00 };                    
            }
            else if (mode == 2) // 3G Mode
            {
                if (freq == 1)//Odd
                {
                    // At the 3G odd rate every format gives the same pair, since 1080p59.94 is the
                    // only one offered there.
                    return new byte[2] { 0xA0, 0x01 };                    
                }
                else if (freq == 0) //Non-Odd
                {
                    if (form == 5)// 1080p 50
                        return new byte[2] { 0x90, 0x01 };                        
                    else if (form == 4)// 1080p 60
                        return new byte[2] { 0xB0, 0x01 };                        
                    else
                        return new byte[2] { 0x00, 0x00 };                        
                }
            }
            // Reached for a mode above 2, an HD or 3G frequency above 1, or an SD format above 1.
            return new byte[2] { 0x00, 0x00 };            
        }

        #endregion

        #region Events and Commands

        /// <summary>
        /// Raises the PropertyChanged event.
        /// </summary>
        /// <param name="propertyName">The name of the changed property.</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Handlers run synchronously on the calling thread, so the device writes in the
            // VideoGen* setters finish before listeners are told.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// The field: target puts the attribute on the compiler-made event field, so binary
        /// serialization does not try to save the subscribed handlers.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        RelayCommand _enabledVideoGeneration;

        /// <summary>
        /// Created on first access and then reused, so every binding shares one command instance.
        /// The isFarCard argument passed is the current IsFarCard value.
        /// </summary>
        public RelayCommand EnabledVideoGeneration
        {
            get
            {
                if (_enabledVideoGeneration == null)
                {
                    _enabledVideoGeneration = new RelayCommand(
                        () =>
                        {
                            EnableVideoGeneration(IsFarCard);
                        });
                }

                return _enabledVideoGeneration;
            }
        }

        RelayCommand _disabledVideoGeneration;

        /// <summary>
        /// Lazily created like the enable command, and it passes the current IsFarCard in the same
        /// way.
        /// </summary>
        public RelayCommand DisabledVideoGeneration
        {
            get
            {
                if (_disabledVideoGeneration == null)
                {
                    _disabledVideoGeneration = new RelayCommand(
                        () =>
                        {
                            DisableVideoGeneration(IsFarCard);
                        });
                }

                return _disabledVideoGeneration;
            }
        }

        RelayCommand _saveAsDefaultCommand;

        /// <summary>
        /// Lazily created like the other commands. It wraps SaveDefault with a message box, because
        /// SaveDefault reports failure only through its return value.
        /// </summary>
        public RelayCommand SaveAsDefaultCommand
        {
            get
            {
                if (_saveAsDefaultCommand == null)
                {
                    _saveAsDefaultCommand = new RelayCommand(
                        () =>
                        {
                            // A false result covers both a failed I2C write and a caught
                            // exception, and the same generic error box is shown for either.
                            if (!SaveDefault())
                                MessageBox.Show("Command Error!", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        });
                }

                return _saveAsDefaultCommand;
            }
        }
        #endregion
         
    }
}
