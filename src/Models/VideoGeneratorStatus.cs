/*
 * Decodes one video generator channel from a raw status byte array. The constructor picks two byte
 * offsets from the channel number, from whether the card is a console, and from whether it is the
 * far side, which adds 128 to both. Read-only accessors then pull bit fields out of those two
 * bytes: the first byte gives enable, mode, format code and pattern, while bit 0 of the second
 * byte selects the odd-rate variant. Frequency and format both depend on the decoded mode, so all
 * three read the same MyData.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Model914.Diagnostics.Utilities;

namespace Model914.Diagnostics.Models
{
    public class VideoGeneratorStatus : FormattedData
    {
        #region Class Variables

        public int directionPointer;
        /// <summary>
        /// Raw status bytes; every interpretation accessor indexes into this array at StartLoc or
        /// SecondLoc.
        /// </summary>
        private byte[] _myData;
        private string _description;
        private bool _isFarCard;
        private DBBool _isConsole;
        private int _startLoc;
        private int _secondLoc;

        #endregion 

        #region Constructors

        /// <summary>
        /// On a console the first and second bytes for channels 1, 2 and 3 are 8/16, 10/17 and
        /// 12/18; otherwise they are 20/23, 21/24 and 22/25. Example: ch 2, far side, not console
        /// gives c = 128, StartLoc 21 + 128 = 149 and SecondLoc 24 + 128 = 152.
        /// </summary>
        public VideoGeneratorStatus(byte[] data, int ch, bool isFarSide, bool isConsole)
        {
            MyData = data; //this includes the data stream from the i2c stream to the dx
            // IsFarCard and IsConsole must be set before the switch, which reads both to compute
            // the offsets.
            IsFarCard = isFarSide;
            IsConsole = (DBBool)isConsole;
            Description = "Ch" + ch.ToString() + ":"; //used for gui identification
            // The far-side copy of each byte is read 128 positions later in the same array.
            int c = (IsFarCard)? 128: 0;
            // A channel outside 1 to 3 matches no case, so StartLoc and SecondLoc keep their
            // default of 0 and every accessor reads byte 0.
            switch (ch)
            {
                case 1:
                    StartLoc = (IsConsole) ? 8 + c : 20 + c;
                    SecondLoc = (IsConsole) ? 16 + c : 23 + c;
                    break;
                case 2:
                    StartLoc = (IsConsole) ? 10+ c : 21 + c;
                    SecondLoc = (IsConsole) ? 17 + c : 24 + c;                    
                    break;
                case 3:
                    StartLoc = (IsConsole) ? 12 + c : 22 + c;
                    SecondLoc = (IsConsole) ? 18 + c : 25 + c;
                    break;
            }
        }
        #endregion

        #region Class Accessors

        public byte[] MyData
        {
            get { return _myData; } //the returned data is the values the VG status call on the dx returns
            set { _myData = value; OnMyPropertyChanged("MyData"); }
        }

        public string Description
        {
            get { return _description; }
            set { _description = value; OnPropertyChanged("Description"); }
        }

        public bool IsFarCard
        {
            get { return _isFarCard; }
            set { _isFarCard = value; OnPropertyChanged("IsFarCard"); }
        }

        public DBBool IsConsole
        {
            get { return _isConsole; }
            set { _isConsole = value; OnPropertyChanged("IsConsole"); }
        }

        public int StartLoc //this is for starting video generator #x location
        {
            get { return _startLoc; }
            set { _startLoc = value; OnMyPropertyChanged("StartLoc"); }
        }

        public int SecondLoc
        {
            get { return _secondLoc; }
            set { _secondLoc = value; OnMyPropertyChanged("SecondLoc"); }
        }

        #endregion

        #region Interpretation Accessors

        public string bitPattern
        {
            get {
                try
                {
                    // Both reads are inside the try, so a null MyData or an offset past its end
                    // yields the string "error" instead of an exception. Example: bytes 0x4B and
                    // 0x01 give "4B01".
                    byte StartByte = MyData[StartLoc];
                    byte SecondByte = MyData[SecondLoc];

                    string str = StartByte.ToString("X2") + SecondByte.ToString("X2");
                    return str;
                }
                catch (Exception) { return "error"; }
            }
        }

        /// <summary>
        /// Unlike bitPattern, this and the accessors below have no try/catch, so a null or short
        /// MyData throws to the caller.
        /// </summary>
        public bool IsEnabled
        {
            get { return this.MyData[StartLoc].BitIsSet(0); }
        }

        public VideoModes CurVideoMode
        {
            get
            {
                // The shift drops the lower six bits, leaving 0 to 3, and 3 falls to Unknown.
                // Example: 0x4B is 0100 1011, which shifts to 1, so SDSDI.
                byte vidmode = (byte)(MyData[StartLoc] >> 6); //upper 2 bits are video mode encoded in this way
                switch (vidmode)
                {
                    case 0: return VideoModes.HDSDI;
                    case 1: return VideoModes.SDSDI;
                    case 2: return VideoModes.SDI3G;
                    default: return VideoModes.Unknown;
                }
            }
        }

        public VideoFrequencies CurVideoFreq
        {
            get
            {
                // The local is named StartByte but reads the byte at SecondLoc; only its bit 0 is
                // used, and only for HD and 3G, where a set bit picks the odd-rate variant, while
                // SD ignores it.
                byte StartByte = MyData[SecondLoc];
                switch (CurVideoMode)
                {
                    case VideoModes.HDSDI:
                        if (!StartByte.BitIsSet(0)) { return VideoFrequencies._1_485Gbs; }
                        else { return VideoFrequencies._1_485oddGbs; }
                    case VideoModes.SDSDI:
                        return VideoFrequencies._270Mbs;
                    case VideoModes.SDI3G:
                        if (!StartByte.BitIsSet(0)) { return VideoFrequencies._2_97Gbs; }
                        else { return VideoFrequencies._2_97oddGbs; }
                    default:
                        return VideoFrequencies.Unknown;
                }
            }
        }

        public VideoFormats CurVideoFormat
        {
            get
            {
                // Shift binds tighter than &, so this is (byte >> 3) & 7, a value 0 to 7. Example:
                // 0x4B >> 3 is 9 (01001), and 9 & 7 is 1, which gives PAL when the mode is SDSDI.
                byte vidform = (byte)(MyData[StartLoc] >> 3 & 0b111); //bits 5,4 and 3 are the video format
                byte StartByte = MyData[SecondLoc];

                // Each format code is resolved first against the mode, then against bit 0 of the
                // second byte. Codes 2, 3, 6 and 7 are defined only for HD, and pairs with no
                // odd-rate variant, such as code 0 on HD, return Unknown when that bit is set.
                switch (vidform)
                {
                    case 0:
                        switch (CurVideoMode)
                        {
                            case VideoModes.HDSDI:
                                if (!StartByte.BitIsSet(0)) { return VideoFormats._720p50; }
                                else { return VideoFormats.Unknown; }
                            case VideoModes.SDSDI:
                                return VideoFormats.NTSC;
                            default:
                                return VideoFormats.Unknown;
                        }
                    case 1:
                        switch (CurVideoMode)
                        {
                            case VideoModes.HDSDI:
                                if (!StartByte.BitIsSet(0)) { return VideoFormats._1080pSF24; }
                                else { return VideoFormats._1080pSF23_98; }
                            case VideoModes.SDSDI:
                                return VideoFormats.PAL;
                            default:
                                return VideoFormats.Unknown;
                        }
                    case 2:
                        switch (CurVideoMode)
                        {
                            case VideoModes.HDSDI:
                                if (!StartByte.BitIsSet(0)) { return VideoFormats._1080i60; }
                                else { return VideoFormats._1080i59_94; }
                            default:
                                return VideoFormats.Unknown;
                        }
                    case 3:
                        switch (CurVideoMode)
                        {
                            case VideoModes.HDSDI:
                                if (!StartByte.BitIsSet(0)) { return VideoFormats._1080i50; }
                                else { return VideoFormats.Unknown; }
                            default:
                                return VideoFormats.Unknown;
                        }
                    case 4:
                        switch (CurVideoMode)
                        {
                            case VideoModes.HDSDI:
                                if (!StartByte.BitIsSet(0)) { return VideoFormats._1080p30; }
                                else { return VideoFormats._1080p29_97; }
                            case VideoModes.SDI3G:
                                if (!StartByte.BitIsSet(0)) { return VideoFormats._1080p60; }
                                else { return VideoFormats._1080p59_94; }
                            default:
                                return VideoFormats.Unknown;
                        }
                    case 5:
                        switch (CurVideoMode)
                        {
                            case VideoModes.HDSDI:
                                if (!StartByte.BitIsSet(0)) { return VideoFormats._1080p25; }
                                else { return VideoFormats.Unknown; }
                            case VideoModes.SDI3G:
                                if (!StartByte.BitIsSet(0)) { return VideoFormats._1080p50; }
                                else { return VideoFormats.Unknown; }
                            default:
                                return VideoFormats.Unknown;
                        }
                    case 6:
                        switch (CurVideoMode)
                        {
                            case VideoModes.HDSDI:
                                if (!StartByte.BitIsSet(0)) { return VideoFormats._1080p24; }
                                else { return VideoFormats._1080p23_98; }
                            default:
                                return VideoFormats.Unknown;
                        }
                    case 7:
                        switch (CurVideoMode)
                        {
                            case VideoModes.HDSDI:
                                if (!StartByte.BitIsSet(0)) { return VideoFormats._720p60; }
                                else { return VideoFormats._720p59_94; }
                            default:
                                return VideoFormats.Unknown;
                        }
                    default:
                        return VideoFormats.Unknown;
                }
            }
        }

        public VideoPatterns CurVideoPattern //bits 2 and 1 are the test pattern mode
        {
            get
            {
                // Example: (0x4B >> 1) & 3 is 0010 0101 & 11, which is 1, so Checkfield; a code of
                // 3 returns Unknown.
                byte vidpat = (byte)(MyData[StartLoc] >> 1 & 0b11);
                switch (vidpat)
                {
                    case 0: return VideoPatterns.ColorBars;
                    case 1: return VideoPatterns.Checkfield;
                    case 2: return VideoPatterns.ColorBars75;
                    default:
                        return VideoPatterns.Unknown;
                }
            }
        }
        #endregion
    }
}
