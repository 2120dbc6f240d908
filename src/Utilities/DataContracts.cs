/*
 * Enumerations whose integer values are the raw codes used for settings and status, each member
 * carrying a DescriptionAttribute with the text to show in place of the member name. Most
 * two-state settings map 1 and 0 to an on/off or paired choice, several status types add an
 * Unknown member at 255 outside their real range, and the I2C list gives near-end and far-end
 * targets. Nothing here converts or validates a value: casting an integer with no matching member
 * still succeeds, but the result has no Description.
 */
using Model914.Diagnostics.Models;
using System.ComponentModel;

namespace Model914.Diagnostics.Utilities
{
    /// <summary>
    /// Members here and in several enums below are declared 1 then 0, so their order in the source
    /// differs from their numeric order; compare and cast by value.
    /// </summary>
    public enum EthernetSpeedSyncSetting
    {
        [Description("Enabled")]
        Enabled = 1,
        [Description("Disabled")]
        Disabled = 0,
    }

    /// <summary>
    /// The members are named for auto-negotiation, but their descriptions read only Enabled and
    /// Disabled.
    /// </summary>
    public enum EthernetForceSetting
    {
        [Description("Enabled")]
        AutoNegEnabled = 1,
        [Description("Disabled")]
        AutoNegDisabled = 0,
    }

    public enum EthernetLfptSetting
    {
        [Description("Enabled")]
        Enabled = 1,
        [Description("Disabled")]
        Disabled = 0,
    }

    public enum EthernetMSPreference
    {
        [Description("Master")]
        Master = 1,
        [Description("Slave")]
        Slave = 0,
    }

    public enum EthernetMSSetting
    {
        [Description("Manual")]
        Manual = 1,
        [Description("Automatic")]
        Auto = 0,
    }

    public enum CardMode
    {
        [Description("Remote")]
        Remote = 1,
        [Description("Console")]
        Console = 0,
    }

    public enum AdvertiseSetting
    {
        [Description("Enabled")]
        Enabled = 1,
        [Description("Disabled")]
        Disabled = 0,
    }

    /// <summary>
    /// 255 sits outside the 0 to 2 range of the named versions, so it can stand for any code that
    /// has no member.
    /// </summary>
    public enum ConfigurationVersion
    {
        [Description("L1: Low Speed")]
        L1 = 0,
        [Description("M1: Medium Speed")]
        M1 = 1,
        [Description("H1: High Speed")]
        H1 = 2,
        [Description("Unknown")]
        Unknown = 255
    }

    public enum LinkDuplex
    {
        [Description("Half Duplex")]
        Half = 0,
        [Description("Full Duplex")]
        Full = 1,
        [Description("Unknown")]
        Unknown = 2
    }

    /// <summary>
    /// Same values as LinkDuplex without Unknown, so a selection can only be Half or Full while a
    /// read status can also be Unknown.
    /// </summary>
    public enum LinkDuplexSettings
    {
        [Description("Half Duplex")]
        Half = 0,
        [Description("Full Duplex")]
        Full = 1
    }

    public enum LSChannelType
    {
        [Description("914-DX")]
        DX = 1,
        [Description("914-AX")]
        AX = 0
    }

    /// <summary>
    /// Each far-end address is its near-end address plus 32: SFPA0 56 becomes 88 and EXP1SETTINGS
    /// 75 becomes 107. Values 70 to 73 and 102 to 105 have no member.
    /// </summary>
    public enum I2CAddress
    {
        [Description("SFP A0")]
        SFPA0 = 56,
        [Description("SFP A2")]
        SFPA2 = 57,
        [Description("EEPROM 0")]
        EEPROM0 = 58,
        [Description("EEPROM 1")]
        EEPROM1 = 59,
        [Description("EEPROM 2")]
        EEPROM2 = 60,
        [Description("EEPROM 3")]
        EEPROM3 = 61,
        [Description("EEPROM 4")]
        EEPROM4 = 62,
        [Description("EEPROM 5")]
        EEPROM5 = 63,
        [Description("EEPROM 6")]
        EEPROM6 = 64,
        [Description("EEPROM 7")]
        EEPROM7 = 65,
        [Description("FPGA Status Registers")]
        FPGA0 = 66,
        [Description("Volatile FPGA")]
        FPGA1 = 67,
        [Description("PHY Status Registers")]
        PHYREAD = 68,
        [Description("PHY Write Registers")]
        PHYWRITE = 69,
        [Description("Expansion Slot 1 Status")]
        EXP1STAT = 74,
        [Description("Expansion Slot 1 Settings")]
        EXP1SETTINGS = 75,
        [Description("SFP A0 - Far End")]
        SFPA0_FAR = 88,
        [Description("SFP A2 - Far End")]
        SFPA2_FAR = 89,
        [Description("EEPROM 0 - Far End")]
        EEPROM0_FAR = 90,
        [Description("EEPROM 1 - Far End")]
        EEPROM1_FAR = 91,
        [Description("EEPROM 2 - Far End")]
        EEPROM2_FAR = 92,
        [Description("EEPROM 3 - Far End")]
        EEPROM3_FAR = 93,
        [Description("EEPROM 4 - Far End")]
        EEPROM4_FAR = 94,
        [Description("EEPROM 5 - Far End")]
        EEPROM5_FAR = 95,
        [Description("EEPROM 6 - Far End")]
        EEPROM6_FAR = 96,
        [Description("EEPROM 7 - Far End")]
        EEPROM7_FAR = 97,
        [Description("FPGA Status Registers - Far End")]
        FPGA0_FAR = 98,
        [Description("Volatile FPGA - Far End")]
        FPGA1_FAR = 99,
        [Description("PHY Status Registers - Far End")]
        PHYREAD_FAR = 100,
        [Description("PHY Write Registers - Far End")]
        PHYWRITE_FAR = 101,
        [Description("Expansion Slot 1 Status - Far End")]
        EXP1STAT_FAR = 106,
        [Description("Expansion Slot 1 Settings- Far End")]
        EXP1SETTINGS_FAR = 107
    }

    /// <summary>
    /// Codes run 0, 1, 2 while the revisions they name are 4 or earlier, 5 and 9, so the revision
    /// number cannot be computed from the code.
    /// </summary>
    public enum ExPcbaRevision
    {
        [Description("Rev 4 or earlier")]
        Rev4 = 0,
        [Description("Rev 5")]
        Rev5 = 1,
        [Description("Rev 9")]
        Rev9 = 2,
        [Description("Unknown")]
        Unknown = 255
    }

    public enum ExFpgaChip
    {
        [Description("15 FPGA")]
        FPGA_15 = 0,
        [Description("50 FPGA")]
        FPGA_50 = 1,
        [Description("Unknown")]
        Unknown = 255
    }

    /// <summary>
    /// Each later revision sets one more low bit, giving 000, 001, 011 and 111; the other three-bit
    /// patterns have no member, and 255 is Unknown.
    /// </summary>
    public enum DxPcbaRevision
    {
        [Description("Rev 3 or earlier")]
        Rev3 = 0b000,
        [Description("Rev 4")]
        Rev4 = 0b001,
        [Description("Rev 5")]
        Rev5 = 0b011,
        [Description("Rev 6")]
        Rev6 = 0b111,
        [Description("Unknown")]
        Unknown = 255
    }

    public enum ExpIntfMode
    {
        [Description("Dual Expansion")]
        Dual = 1,
        [Description("Single Expansion")]
        Single = 0
    }

    public enum LEDHeaderPinDirection
    {
        [Description("Output")]
        Output = 0,
        [Description("Input")]
        Input = 1
    }

    /// <summary>
    /// Only 0 and 0xAB are named; any other bit combination cast to this type has no member or
    /// Description.
    /// </summary>
    public enum EthLockStatus //Bit 0 = Link Up, Bit 1 = Link Speed, Bit 2 = Link Duplex
    {
        [Description("Locked")]
        Locked = 0,
        [Description("Unlocked")]
        Unlocked = 0xAB
    }

    public enum HdeLockStatus //Bit 0 = Eq Bypass, Bit 1 = Eq Gain, Bit 2 = Adptv Eq En
    {
        [Description("Locked")]
        Locked = 0,
        [Description("Unlocked")]
        Unlocked = 0xAB
    }

    /// <summary>
    /// Codes 0 to 15 rise with the voltage and fill a four-bit range, and 255 is a separate Unknown
    /// member outside it.
    /// </summary>
    public enum DriverVoltage
    {
        [Description("253mV p-p")]
        mV253 = 0,
        [Description("316mV p-p")]
        mV316 = 1,
        [Description("377mV p-p")]
        mV377 = 2,
        [Description("439mV p-p")]
        mV439 = 3,
        [Description("499mV p-p")]
        mV499 = 4,
        [Description("561mV p-p")]
        mV561 = 5,
        [Description("621mV p-p")]
        mV621 = 6,
        [Description("682mV p-p")]
        mV682 = 7,
        [Description("743mV p-p")]
        mV743 = 8,
        [Description("799mV p-p")]
        mV799 = 9,
        [Description("857mV p-p")]
        mV857 = 10,
        [Description("909mV p-p")]
        mV909 = 11,
        [Description("959mV p-p")]
        mV959 = 12,
        [Description("1002mV p-p")]
        mV1002 = 13,
        [Description("1043mV p-p")]
        mV1043 = 14,
        [Description("1074mV p-p")]
        mV1074 = 15,
        [Description("Unknown")]
        Unknown = 255
    }

    public enum EqGainStatus
    {
        [Description("Auto")]
        Auto = 0,
        [Description("Boost")]
        Boost = 1
    }

    public enum EqBypassStatus
    {
        [Description("Disabled")]
        Disabled = 0,
        [Description("Enabled")]
        Enabled = 1
    }

    public enum DXLEDPanelModeStatus
    {
        [Description("Default")]
        Default = 0,
        [Description("LED Panel Option")]
        Panel = 1
    }

    public enum LEDHeaderOption
    {
        [Description("Option A")]
        OPTA = 0,
        [Description("Option B")]
        OPTB = 1
    }

    /// <summary>
    /// Codes run 0 to 6 with Disabled last at 6 rather than 0, so a zero code means RS232.
    /// </summary>
    public enum DXSerialProtocolSelections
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
        [Description("TTL")]
        TTL = 5,
        [Description("Disabled")]
        DSABL = 6
    }

    public enum KSZ9201LinkSpdSettings
    {
        [Description("10 Base Tx")]
        Link10BT = 0,
        [Description("100 Base Tx")]
        Link100BT = 1
    }

    /// <summary>
    /// None is 7, the highest code, so a zero code means custom text rather than no overlay.
    /// </summary>
    public enum ActiveOverlayType
    {
        [Description("Custom text")]
        Custom = 0,
        [Description("Date Time")]
        DateTime = 1,
        [Description("Channel Label")]
        Channel = 2,
        [Description("Video Format")]
        VideoFormat = 3,
        [Description("FPGA on chip temperature")]
        FPGATemp = 4,
        [Description("SFP Temperature")]
        SFPTemp = 5,
        [Description("SFP Rx Power")]
        SFPRxPwr = 6,
        [Description("None")]
        None = 7
    }

    /// <summary>
    /// Holds only Remote = 1, the CardMode value of the same name; CardMode's Console = 0 has no
    /// counterpart here.
    /// </summary>
    public enum DXFarCardMode
    {
        [Description("Remote")]
        Remote = 1
    }

    /// <summary>
    /// Manual is shown as Override through its Description.
    /// </summary>
    public enum FOSModeStatus
    {
        [Description("Auto")]
        Auto = 0,
        [Description("Override")]
        Manual = 1
    }

    public enum FOSFiberStatus
    {
        [Description("Fiber A")]
        Fib_A = 0,
        [Description("Fiber B")]
        Fib_B = 1
    }

    public enum FOSStatus
    {
        [Description("Disabled")]
        Disabled = 0,
        [Description("Enabled")]
        Enabled = 1
    }
}
