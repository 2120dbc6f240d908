/*
 * Enumerations for card addresses, register field values and settings. Where a member has a
 * Description attribute, ByteExtensions.Description returns that text for display. Members with no
 * attribute fall back to their name. Most values are set explicitly so that a byte read from a
 * register can be cast straight to the enum.
 */
using System.ComponentModel;

namespace Model914.Diagnostics.Utilities
{
    /// <summary>
    /// These have no Description attributes, so Description() returns the member name, for example
    /// "I2CRead".
    /// </summary>
    public enum SerialCommandType
    {
        Idle,
        I2CRead,
        I2CWrite
    }

    /// <summary>
    /// Far is Near plus the Slots.S2 offset: 0x42 + 0x20 = 0x62. The tests seed the near card's
    /// status at 0x42 and the far card's at 0x62.
    /// </summary>
    public enum FPGA0Index
    {
        Near = 0x42,
        Far = 0x62
    }

    /// <summary>
    /// SecFar is Secondary plus the same 0x20 offset (0x43 + 0x20 = 0x63). Near has no far
    /// counterpart in this enum.
    /// </summary>
    public enum FPGA1Index
    {
        Near = 0x40,
        Secondary = 0x43,
        SecFar = 0x63
    }

    public enum Slots
    {
        /// <summary>
        /// S2 is an offset, not a slot. Adding it to a slot address gives the far card's copy of
        /// that address, for example LS_1 0x46 + 0x20 = 0x66.
        /// </summary>
        [Description("Far Card Offset")]
        S2 = 0x20,
        [Description("LS Slot 1")]
        LS_1 = 0x46,
        [Description("LS Slot 2")]
        LS_2 = 0x47,
        [Description("LS Slot 3")]
        LS_3 = 0x48,
        [Description("LS Slot 4")]
        LS_4 = 0x49,
        /// <summary>
        /// Expansion slots step by two while LS slots step by one, so each expansion slot address +
        /// 1 falls between two slots. Changing one of these values could make it collide with a
        /// neighbour.
        /// </summary>
        [Description("Expansion Slot 1")]
        MS_1 = 0x4A,
        [Description("Expansion Slot 2")]
        MS_2 = 0x4C,
        [Description("Expansion Slot 3")]
        MS_3 = 0x4E,
        [Description("Expansion Slot 4")]
        MS_4 = 0x50
    }

    public enum TimeoutValueCFG
    {
        [Description("Disabled")]
        Disabled = 0,
        [Description("Timeout Counter")]
        TimeoutCounter = 1,
        [Description("Preamble Counter")]
        PreambleCounter = 2
    }

    /// <summary>
    /// Unknown sits at 3, not at the end, so SDI3G_B (4) is a known mode even though it is above
    /// Unknown. Raw values 5 and up match no member.
    /// </summary>
    public enum VideoModes
    {
        [Description("HD-SDI")]
        HDSDI = 0,
        [Description("SD-SDI")]
        SDSDI = 1,
        [Description("3G-SDI")]
        SDI3G = 2,
        [Description("Unknown")]
        Unknown = 3,
        [Description("3G-SDI Level B")]
        SDI3G_B = 4
    }

    /// <summary>
    /// No values are given, so members are numbered by position, 0 for _270Mbs through 5 for
    /// Unknown. Inserting or reordering a member changes the number each one stands for.
    /// </summary>
    public enum VideoFrequencies
    {
        [Description("270 Mb/s")]
        _270Mbs,
        [Description("1.485 Gb/s")]
        _1_485Gbs,
        [Description("1.485/1.001 Gb/s")]
        _1_485oddGbs,
        [Description("2.97 Gb/s")]
        _2_97Gbs,
        [Description("2.97/1.001 Gb/s")]
        _2_97oddGbs,
        [Description("Unknown")]
        Unknown
    }

    /// <summary>
    /// Unknown is pinned at 0, and the rest follow by position: NTSC is 1 and _1080p60 is 18.
    /// Reordering shifts every later value.
    /// </summary>
    public enum VideoFormats
    {
        [Description("Unknown")]
        Unknown = 0,
        [Description("NTSC")]
        NTSC,
        [Description("PAL")]
        PAL,
        [Description("720p 50 Hz")]
        _720p50,
        [Description("720p 59.94 Hz")]
        _720p59_94,
        [Description("720p 60 Hz")]
        _720p60,
        [Description("1080i 50 Hz")]
        _1080i50,
        [Description("1080i 59.94 Hz")]
        _1080i59_94,
        [Description("1080i 60 Hz")]
        _1080i60,
        [Description("1080pSF 23.98 Hz")]
        _1080pSF23_98,
        [Description("1080pSF 24 Hz")]
        _1080pSF24,
        [Description("1080p 23.98 Hz")]
        _1080p23_98,
        [Description("1080p 24 Hz")]
        _1080p24,
        [Description("1080p 25 Hz")]
        _1080p25,
        [Description("1080p 29.97 Hz")]
        _1080p29_97,
        [Description("1080p 30 Hz")]
        _1080p30,
        [Description("1080p 50 Hz")]
        _1080p50,
        [Description("1080p 59.94 Hz")]
        _1080p59_94,
        [Description("1080p 60 Hz")]
        _1080p60
    }

    /// <summary>
    /// Numbered by position from 0, so Unknown is 7.
    /// </summary>
    public enum VideoPatterns
    {
        [Description("Color Bars")]
        ColorBars,
        [Description("Checkfield")]
        Checkfield,
        [Description("75% Color Bars")]
        ColorBars75,
        [Description("100% Color Bars")]
        ColorBars100,
        [Description("Format Color Bars")]
        ColorBarswithFormat,
        [Description("Black Screen")]
        BlackScreen,
        [Description("Focal Logo")]
        FocalLogo,
        [Description("Unknown")]
        Unknown
    }

    public enum TextJustification
    {
        Left,
        Center,
        Right
    }

    public enum TextDirection
    {
        TopDown
    }

    /// <summary>
    /// DISABL takes the next position, 4.
    /// </summary>
    public enum SerialProtocol
    {
        [Description("TTL")]
        TTL,
        [Description("RS232")]
        RS232,
        [Description("RS422")]
        RS422,
        [Description("RS485")]
        RS485,
        [Description("Disabled")]
        DISABL
    }

    /// <summary>
    /// No member has the value 5. Casting 5 gives an unnamed value whose Description() is "5".
    /// </summary>
    public enum OldSerialProtocolSelections
    {
        [Description("RS232")]
        RS232 = 0,
        [Description("RS422")]
        RS422 = 1,
        [Description("RS485-1ms")]
        RS485_1ms = 2,
        [Description("RS485-2us")]
        RS485_2us = 3,
        [Description("RS485-Prog")]
        RS485_p = 4,
        [Description("Disabled")]
        Off = 6
    }

    public enum SerialTermStatus
    {
        [Description("Disabled")]
        Disabled = 0,
        [Description("Enabled")]
        Enabled = 1
    }

    public enum SerialEnableStatus
    {
        [Description("Disabled")]
        Disabled = 0,
        [Description("Enabled")]
        Enabled = 1
    }

    public enum VideoEnableStatus
    {
        [Description("Disabled")]
        Disabled = 0,
        [Description("Enabled")]
        Enabled = 1
    }

    public enum VideoIOStatus
    {
        [Description("Output")]
        Output = 0,
        [Description("Input")]
        Input = 1
    }

    /// <summary>
    /// Only the exact byte 0xAB reads as Unlocked. Any other nonzero byte matches neither member,
    /// and its Description() is the number itself.
    /// </summary>
    public enum VideoLockStatus
    {
        [Description("Locked")]
        Locked = 0,
        [Description("Unlocked")]
        Unlocked = 0xAB
    }

    public enum SquelchAdjStatus
    {
        [Description("Disabled")]
        Disabled = 0,
        [Description("Enabled")]
        Enabled = 1
    }

    public enum TradeHD_SDIforGbESetting
    {
        [Description("Disabled")]
        Disabled = 0,
        [Description("Enabled")]
        Enabled = 1
    }

    /// <summary>
    /// The three speeds share their names and values 0–2 with LinkSpeedSettings. Only this enum
    /// adds Unknown, at 3.
    /// </summary>
    public enum LinkSpeed
    {
        [Description("10 Base T")]
        Link10BT,
        [Description("100 Base T")]
        Link100BT,
        [Description("1000 Base T")]
        Link1000BT,
        [Description("Unknown")]
        Unknown
    }

    public enum LinkSpeedSettings
    {
        [Description("10 Base T")]
        Link10BT = 0,
        [Description("100 Base T")]
        Link100BT = 1,
        [Description("1000 Base T")]
        Link1000BT = 2
    }

    public enum Pinout485
    {
        [Description("Option A")]
        OPT_A = 0,
        [Description("Option B")]
        OPT_B = 1
    }

    public enum SerialPinState
    {
        [Description("Rx")]
        Rx = 0,
        [Description("Tx")]
        Tx = 1,
        [Description("Tx/Rx")]
        TxRx = 2
    }

    /// <summary>
    /// Every named cause except Unknown is a single bit, and 0x0010 is left out. The enum has no
    /// Flags attribute, so two causes together, such as Watchdog | PowerOn (0xA0), print as "160".
    /// </summary>
    public enum ResetCause
    {
        [Description("Unknown")]
        Unknown = 0,
        [Description("Low-leakage wakeup")]
        Wakeup = 0x0001,
        [Description("Low-voltage detect")]
        LowVoltage = 0x0002,
        [Description("Loss of clock")]
        LossOfClock = 0x0004,
        [Description("Loss of lock")]
        LossOfLock = 0x0008,
        [Description("Watchdog")]
        Watchdog = 0x0020,
        [Description("External reset pin")]
        ResetPin = 0x0040,
        [Description("Power-on reset")]
        PowerOn = 0x0080,
        [Description("JTAG")]
        Jtag = 0x0100,
        [Description("Core lockup")]
        Lockup = 0x0200,
        [Description("Software reset")]
        Software = 0x0400,
        [Description("MDM-AP system reset request")]
        MdmAp = 0x0800,
        [Description("EzPort reset")]
        EzPort = 0x1000,
        [Description("Stop mode acknowledge error")]
        StopAckError = 0x2000
    }

    /// <summary>
    /// Unknown is 255, the largest byte value, kept apart from the revision codes 0–2.
    /// </summary>
    public enum PCBARevision
    {
        [Description("Rev 8 or earlier")]
        Rev8 = 0,
        [Description("Rev 9")]
        Rev9 = 1,
        [Description("Rev 10")]
        Rev10 = 2,
        [Description("Unknown")]
        Unknown = 255
    }

    public enum VdxPcbaRevision
    {
        [Description("Rev 1")]
        Rev1 = 0,
        [Description("Unknown")]
        Unknown = 255
    }
}
