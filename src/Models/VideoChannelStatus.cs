/*
 * Decodes one video channel's fields from a raw status byte array into display values. For
 * channels 1 to 3, the constructor picks the direction byte and whether to read the input or
 * output block; the properties then read bits from MyData at those offsets. Most properties catch
 * any exception, such as an index past the array, and return a fallback. Several values build on
 * others: RxM uses RxMode, RxTRate uses ExceptionalFormat, which reads RxFamily and RxScan, and
 * AllOk combines lock, mode and enable flags.
 */
using System;
using System.Linq;
using Model914.Diagnostics.Utilities;

namespace Model914.Diagnostics.Models
{
    public class VideoChStatus : FormattedData
    {
        /// <summary>
        /// directionPointer indexes the byte holding the direction bit and enable flags. baseLoc is
        /// always the channel's input block and is used by GetRxMode whatever the direction.
        /// </summary>
        public int directionPointer, baseLoc;


        private byte[] _myData;
        int _startLoc, _ch;

        /// <summary>
        /// MyData is assigned before the switch because IsVideoIn reads it, and directionPointer is
        /// set before StartLoc for the same reason. Output blocks sit 176 bytes after input ones,
        /// e.g. channel 2 reads 20 as input or 196 as output. Any channel other than 1–3 leaves all
        /// three offsets at 0.
        /// </summary>
        public VideoChStatus(byte[] data, int ch)
        {
            Ch = ch;
            MyData = data;
            switch (ch)
            {
                case 1:
                    directionPointer = 9;
                    StartLoc = IsVideoIn ? 16 : 192;
                    baseLoc = 16;
                    break;
                case 2:
                    directionPointer = 10;
                    StartLoc = IsVideoIn ? 20 : 196;
                    baseLoc = 20;
                    break;
                case 3:
                    directionPointer = 11;
                    StartLoc = IsVideoIn ? 24 : 200;
                    baseLoc = 24;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Byte 2 as two hex digits, or an empty string if the array is too short. GetRxMode parses
        /// this value back.
        /// </summary>
        public string FPGARevision
        {
            get
            {
                try 
                {
                    return this.MyData[2].ToString("X2");
                }
                catch (Exception)
                {
                    return "";
                }
            }
        }
        /// <summary>
        /// Byte 5 as hex. Unlike FPGARevision it has no guard, so a short array throws here.
        /// </summary>
        public string FWNumber
        {
            get
            {
                return this.MyData[5].ToString("X2");
            }
        }
        public byte[] MyData { get { return _myData; } set { _myData = value; OnMyPropertyChanged("MyData"); } }
        public int StartLoc { get { return _startLoc; } set { _startLoc = value; OnMyPropertyChanged("StartLoc"); } }
        public int Ch { get { return _ch; } set { _ch = value; OnMyPropertyChanged("Ch"); } }

        /// <summary>
        /// Bit 0 of the direction byte marks an input. Bits 1–3 flag SD, HD and 3G as enabled, and
        /// AllOk checks the detected mode against them.
        /// </summary>
        public bool IsVideoIn { get { return MyData[directionPointer].BitIsSet(0); } }
        public bool IsSDEnabled { get { return MyData[directionPointer].BitIsSet(1); } }
        public bool IsHDEnabled { get { return MyData[directionPointer].BitIsSet(2); } }
        public bool Is3GEnabled { get { return MyData[directionPointer].BitIsSet(3); } }

        /// <summary>
        /// E.g. direction byte 0x0F with block bytes 0x28 and 0x60 shows "0F 2860".
        /// </summary>
        public string bitPattern
        {
            get
            {
                try
                {
                    return MyData[directionPointer].ToString("X2")
                    + " " + MyData[StartLoc].ToString("X2") + MyData[StartLoc + 1].ToString("X2");
                }
                catch(Exception)
                {
                    return "error";
                }
            }
        }
        /// <summary>
        /// Lock is bit 3 of the first block byte, so 0x28 counts as locked.
        /// </summary>
        public bool IsRxLock
        {
            get
            {
                try
                {
                    return MyData[StartLoc].BitIsSet(3);
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }
        public VideoModes RxMode
        {
            get
            {
                try
                {
                    return GetRxMode(MyData[StartLoc]);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                    return VideoModes.Unknown;
                }
            }
        }
        /// <summary>
        /// E.g. first block byte 0x88: (0x88 &gt;&gt; 4) &amp; 3 = 0 gives HDSDI, and bit 7 set
        /// gives the odd 1.485 rate.
        /// </summary>
        public VideoFrequencies RxM
        {
            get
            {
                try
                {
                    return GetRxM(MyData[StartLoc]);
                }
                catch (Exception)
                {
                    return VideoFrequencies.Unknown;
                }
            }
        }
        public VideoFormats RxFormat
        {
            get
            {
                try
                {
                    return GetRxFormat(MyData[StartLoc], MyData[StartLoc + 1]);
                }
                catch (Exception)
                {
                    return VideoFormats.Unknown;
                }
            }
        }
        public string RxFamily
        {
            get
            {
                try
                {
                    return GetRxFamily(MyData[StartLoc + 1]);
                }
                catch(Exception)
                {
                    return "err";
                }
            }
        }
        public string RxScan
        {
            get
            {
                try
                {
                    return GetRxScan(MyData[StartLoc]);
                }
                catch (Exception)
                {
                    return "err";
                }
            }
        }
        public string RxTRate
        {
            get
            {
                try
                {
                    return GetRxTRate(MyData[StartLoc + 1]);
                }
                catch(Exception)
                {
                    return "err";
                }
            }
        }
        /// <summary>
        /// Carrier is bit 1 of the third block byte.
        /// </summary>
        public bool CarrierDetect
        {
            get
            {
                try
                {
                    return MyData[StartLoc + 2].BitIsSet(1);
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }
        //Sometimes these formats lock up as 1080i and but should actually be reported as 720p or 1080p
        public bool ExceptionalFormat
        {
            get
            {
                // True for interlaced 1080 and for the 525 and 625 families. The "err" returned by
                // a failed read contains none of these strings, so errors count as not
                // exceptional.
                bool _1080i = RxFamily.Contains("1080") & RxScan.Contains("i");
                bool _525 = RxFamily.Contains("525");
                bool _625 = RxFamily.Contains("625");

                return _1080i || _525 || _625;
            }
        }
        //All
        public bool AllOk
        {
            // An unlocked channel counts as OK because there is no mode to check. A locked one
            // fails only when its mode's standard is disabled, e.g. HDSDI with bit 2 of the
            // direction byte clear.
            get
            {
                if (!this.IsRxLock)
                {
                    return true;
                }
                if (this.RxMode == VideoModes.SDSDI && !this.IsSDEnabled)
                {
                    return false;
                }
                if (this.RxMode == VideoModes.HDSDI && !this.IsHDEnabled)
                {
                    return false;
                }
                if ((this.RxMode == VideoModes.SDI3G || this.RxMode == VideoModes.SDI3G_B) && !this.Is3GEnabled)
                {
                    return false;
                }
                return true;
            }
        }


        //This information can be read from available read frame data
        public VideoModes GetRxMode(byte val)
        {
            // On FPGA revision 0xB1 or later, or firmware number 0x04, a level-B 3G flag in the
            // input block's third byte overrides the mode: bit 4 for output channels, bit 5 for
            // inputs. Parsing throws if FPGARevision is empty; RxMode catches that and returns
            // Unknown.
            if (Convert.ToUInt16(FPGARevision, 16) >= 0xb1 || Convert.ToInt16(FWNumber, 16) == 0x04)
            {
                if (IsVideoIn == false && MyData[baseLoc + 2].BitIsSet(4))
                {
                    return VideoModes.SDI3G_B;
                }
                if (IsVideoIn == true && MyData[baseLoc + 2].BitIsSet(5))
                {
                    return VideoModes.SDI3G_B;
                } 
            }
            // Otherwise bits 5–4 of val decide, e.g. 0x28 gives (0x28 >> 4) & 3 = 2, which is
            // SDI3G. A value of 3 gives Unknown.
            switch ((val >> 4) & 0x3)
            {
                case 0:
                    return VideoModes.HDSDI;
                case 1:
                    return VideoModes.SDSDI;
                case 2:
                    return VideoModes.SDI3G;
                default:
                    return VideoModes.Unknown;
            }
        }
        public VideoFrequencies GetRxM(byte val)
        {
            // The mode comes from RxMode, which reads MyData[StartLoc] itself, not from val. val
            // only supplies bit 7, which picks the odd rate variant.
            switch (RxMode)
            {
                case VideoModes.HDSDI:
                    return val.BitIsSet(7) ? VideoFrequencies._1_485oddGbs : VideoFrequencies._1_485Gbs;
                case VideoModes.SDSDI:
                    return VideoFrequencies._270Mbs;
                case VideoModes.SDI3G:
                case VideoModes.SDI3G_B:
                    return val.BitIsSet(7) ? VideoFrequencies._2_97oddGbs : VideoFrequencies._2_97Gbs;
                default: return VideoFrequencies.Unknown;
            }
        }
        public VideoFormats GetRxFormat(byte val1, byte val2)
        {
            byte family, rate, variant;

            // Bit 6 of the first byte is the bit GetRxScan reads as "p": clear selects the
            // interlaced and SD table, set selects the progressive ones. The second byte's high
            // nibble is the rate code and its low nibble the variant. E.g. 0x28 with 0x60 gives
            // 1080i59.94, and 0x68 with 0xA1 gives 720p59.94.
            family = (byte) ((val1 & 0x40) >> 6);
            rate = (byte) ((val2 & 0xF0) >> 4);
            variant = (byte) (val2 & 0x0F);
            if (!family.BitIsSet(0))
            {
                switch (variant)
                {
                    case 0:
                        switch (rate)
                        {
                            case 5:
                                return VideoFormats._1080i50;
                            case 6:
                                return VideoFormats._1080i59_94;
                            case 7:
                                return VideoFormats._1080i60;
                            default:
                                return VideoFormats.Unknown;
                        }
                    case 8:
                        return VideoFormats.NTSC;
                    case 9:
                        return VideoFormats.PAL;
                    default:
                        return VideoFormats.Unknown;
                }
            }
            else
            {
                switch (variant)
                {
                    case 0:
                        switch (rate)
                        {
                            case 0:
                                return VideoFormats.Unknown;
                            case 2:
                                return VideoFormats._1080p23_98;
                            case 3:
                                return VideoFormats._1080p24;
                            case 5:
                                return VideoFormats._1080p25;
                            case 6:
                                return VideoFormats._1080p29_97;
                            case 7:
                                return VideoFormats._1080p30;
                            case 9:
                                return VideoFormats._1080p50;
                            case 10:
                                return VideoFormats._1080p59_94;
                            case 11:
                                return VideoFormats._1080p60;
                            default:
                                return VideoFormats.Unknown;
                        }
                    case 1:
                        // Modes 12, 13 and 14 (720p30, 720p29.97, and 7230p24)
                        // have the same C Payload IDs as 1080p modes
                        switch (rate)
                        {
                            case 9:
                                return VideoFormats._720p50;
                            case 10:
                                return VideoFormats._720p59_94;
                            case 11:
                                return VideoFormats._720p60;
                            default:
                                return VideoFormats.Unknown;
                        }
                    default:
                        return VideoFormats.Unknown;
                }
            }
        }
        public string GetRxTRate(byte val)
        {
            // The rate code is the high nibble. For exceptional formats, codes 5, 6 and 7 read as
            // 50, 59.94 and 60 Hz rather than 25, 29.97 and 30 Hz, so 0x60 on interlaced 1080
            // shows "59.94 Hz".
            int framerateActual = val >> 4;
            if (ExceptionalFormat)
            {
                switch (framerateActual)
                {
                    case 5: return "50 Hz";
                    case 6: return "59.94 Hz";
                    case 7: return "60 Hz";
                    default: return "err";
                }
            }
            else
            {
                switch (framerateActual)
                {
                    case 0: return "None";
                    case 2: return "23.98 Hz";
                    case 3: return "24 Hz";
                    case 5: return "25 Hz";
                    case 6: return "29.97 Hz";
                    case 7: return "30 Hz";
                    case 9: return "50 Hz";
                    case 10: return "59.94 Hz";
                    case 11: return "60 Hz";
                    default: return "err";
                }
            }
        }
        public string GetRxFamily(byte val)
        {
            // The family is the low nibble, the same nibble GetRxFormat treats as the variant.
            // Code 15 gives "unknown" and unlisted codes give "err".
            switch (val & 0x0F)
            {
                case 0: return "1080";
                case 1: return "720";
                case 8: return "525";
                case 9: return "625";
                case 15: return "unknown";
                default: return "err";
            }
        }
        public string GetRxScan(byte val)
        {
            // Bit 6 of the first block byte: clear gives "i", set gives "p".
            switch ((val >> 6) & 0x01)
            {
                case 0: return "i";
                case 1: return "p";
                default: return "err";
            }
        }
    }
}
