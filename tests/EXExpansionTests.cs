/*
 * Exercises an EX expansion card in main slot 1. Its status page is read at I2C address 0x4A and
 * its settings are written at 0x4B. One refresh decodes the preloaded page. Configuration,
 * Ethernet advertisement, force, packet counter and lock commands are then each checked by reading
 * the written registers back. The Ethernet force checks depend on what the status page holds when
 * they run: with 0x63 and 0x91 loaded to match, both applies verify, but with only the force byte
 * loaded the apply reports an error.
 */
using System.Text;
using Model914.Diagnostics.Models;
using Model914.Diagnostics.Utilities;
using Xunit;

namespace Model914.Diagnostics.Tests
{
    public class EXExpansionTests
    {
        [Fact]
        public void EXCardInASlotDecodesItsPageAndAppliesItsSettings()
        {
            using (var standIn = new CardStandIn())
            {
                var card = new Model914Card(standIn.PortName);
                var comms = card.MyCommController;
                CardStandIn.Load(comms, 0x4A, 1, new byte[] { 0x16, 0xB2 });               // EX, FPGA revision B2
                CardStandIn.Load(comms, 0x4A, 5, new byte[] { 0x11, 0x21 });               // Rev 5, 50 FPGA; PHY 2 LED on, channel 1, console
                CardStandIn.Load(comms, 0x4A, 9, new byte[] { 0x10, 0x03 });               // dual expansion; 439 mV
                CardStandIn.Load(comms, 0x4A, 0x24, new byte[] { 0x34, 0x12 });            // CU1 Tx fill level
                CardStandIn.Load(comms, 0x4A, 0x64, new byte[] { 0x04, 0x00, 0x80, 0x01 }); // CU1 PHY: link up, 100BT half and full
                CardStandIn.Load(comms, 0x4A, 0xC0, Encoding.ASCII.GetBytes("EX-SERIAL-000001"));
                CardStandIn.Load(comms, 0x4B, 6, new byte[] { 0xAB, 0x55 });               // unlocked; packet counter control
                Assert.True(CardStandIn.Refresh(card));

                var ex = Assert.IsType<EXExpansion>(card.NearCardDiagnostics.ExpSlot1);
                var fpga = ex.EXFpga;
                Assert.Equal("Expansion MS_1: EX - Console", ex.DisplayName);
                Assert.Equal("Exp 1- EX", fpga.DisplayName);
                Assert.Equal("EX-SERIAL-000001", fpga.SerialNumber);
                Assert.Equal(ExPcbaRevision.Rev5, fpga.HWRevision);
                Assert.Equal(ExFpgaChip.FPGA_50, fpga.ChipVersion);
                Assert.False(fpga.PHY1Led);
                Assert.True(fpga.PHY2Led);
                Assert.True(fpga.IsDualExpansion);
                // The bytes 34 12 preloaded at 0x24 decode least significant byte first, giving
                // 0x1234.
                Assert.Equal(0x1234, fpga.TxFillLevelCU1);
                Assert.True(fpga.LinkUpCU1);
                Assert.True(fpga.Is100BTFullCapableCU1 && fpga.Is100BTHalfCapableCU1);
                Assert.True(fpga.IsEXUnlocked);
                Assert.Equal(CardMode.Console, fpga.ConfigCardMode); // restored on the first refresh
                // TempDriverVoltage reads as 3, the byte loaded at register 10.
                Assert.Equal(3, fpga.TempDriverVoltage);

                fpga.ConfigCardMode = CardMode.Remote;
                fpga.ExpansionInterfaceMode = ExpIntfMode.Dual;
                fpga.SetConfigurationCommand.Execute(null);
                // Remote mode with the dual interface writes 1F 03 00 01 from register 2 at 0x4B.
                // The first three of those bytes must also appear from register 9 at 0x4A.
                Assert.Equal(new byte[] { 0x1F, 0x03, 0x00, 0x01 }, CardStandIn.Read(comms, 0x4B, 2, 4));
                Assert.Equal(new byte[] { 0x1F, 0x03, 0x00 }, CardStandIn.Read(comms, 0x4A, 9, 3));
                fpga.RestoreCurrentSettingsCommand.Execute(null);
                Assert.Equal(CardMode.Console, fpga.ConfigCardMode);

                // Console CU1: advertise bits are written inverted, read back from the status page.
                fpga.SetEthernet1ConfigBitCommand.Execute("0");
                // Setting bit "0" for CU1 gives 0x01 in register 0x10 and leaves 0x11 at zero. The
                // same 0x01 is expected at 0x4A register 0x84.
                Assert.Equal(new byte[] { 0x01, 0x00 }, CardStandIn.Read(comms, 0x4B, 0x10, 2));
                Assert.Equal(0x01, CardStandIn.Read(comms, 0x4A, 0x84, 1)[0]);
                fpga.ClearEthernet1ConfigBitCommand.Execute("0");
                Assert.Equal(0x00, CardStandIn.Read(comms, 0x4B, 0x10, 1)[0]);
                fpga.SetEthernet2ConfigBitCommand.Execute("8");
                // CU2's pair starts at 0x13, three registers past CU1's 0x10. Bit "8" falls in its
                // second byte, giving 00 01.
                Assert.Equal(new byte[] { 0x00, 0x01 }, CardStandIn.Read(comms, 0x4B, 0x13, 2));
                fpga.ClearEthernet2ConfigBitCommand.Execute("8");
                Assert.Equal(0x00, CardStandIn.Read(comms, 0x4B, 0x14, 1)[0]);

                fpga.ApplyEthCu1ConfigsCommand.Execute(null);
                // After the apply, the two CU1 settings bytes at 0x4B 0x10 must equal the status
                // bytes at 0x4A 0x84.
                Assert.Equal(0x01, CardStandIn.Read(comms, 0x4B, 0x0E, 1)[0]); // CU1 write trigger
                Assert.Equal(CardStandIn.Read(comms, 0x4B, 0x10, 2), CardStandIn.Read(comms, 0x4A, 0x84, 2));

                // The status page reads back what was written: every speed advertised but 10BT full
                // (advertisement bit 0, read back from 0x66 bit 6 clear, 0x94 for CU2); not forced (0x63 bit 4).
                CardStandIn.Load(comms, 0x4A, 0x63, new byte[] { 0x10, 0x04, 0x00, 0xA0, 0x01, 0x00, 0x03 });
                CardStandIn.Load(comms, 0x4A, 0x91, new byte[] { 0x10, 0x00, 0x00, 0xA0, 0x01, 0x00, 0x03 });
                fpga.CuPort1.Advertise10BTFull = AdvertiseSetting.Disabled;
                fpga.CuPort2.Advertise10BTFull = AdvertiseSetting.Disabled;
                // With the status pages loaded to match, both applies return true, and the first
                // settings byte of each port is 0x01.
                Assert.True(fpga.ApplyEthForceCfg(fpga.CuPort1));
                Assert.Equal(0x01, CardStandIn.Read(comms, 0x4B, 0x10, 1)[0]);
                Assert.True(fpga.ApplyEthForceCfg(fpga.CuPort2));
                Assert.Equal(0x01, CardStandIn.Read(comms, 0x4B, 0x13, 1)[0]);

                // Only the force byte reads back otherwise: not verified, the user is told, and the second
                // try writes the settings page again, not the status page.
                CardStandIn.Load(comms, 0x4A, 0x63, new byte[] { 0x00 });
                CardStandIn.Load(comms, 0x4A, 0x0E, new byte[] { 0x5A, 0x5A, 0x5A, 0x5A });
                // The error text goes to the console, which CardStandIn.ConsoleOutput captures
                // while the command runs.
                Assert.Contains("Error: Command Error!", CardStandIn.ConsoleOutput(() => fpga.ApplyEthCu1ConfigsCommand.Execute(null)));
                // Register 0x0E at 0x4A still holds the 5A bytes loaded just before, so the retry
                // left the status page untouched.
                Assert.Equal(new byte[] { 0x5A, 0x5A, 0x5A, 0x5A }, CardStandIn.Read(comms, 0x4A, 0x0E, 4));

                fpga.ResetPacketCountersCommand.Execute(null);
                // Resetting the packet counters leaves 0x00 in register 7, where 0x55 was
                // preloaded.
                Assert.Equal(0x00, CardStandIn.Read(comms, 0x4B, 7, 1)[0]);
                fpga.SetEXLockCommand.Execute(null);
                Assert.Equal(0x00, CardStandIn.Read(comms, 0x4B, 6, 1)[0]);
                fpga.SetEXUnlockCommand.Execute(null);
                Assert.Equal(0xAB, CardStandIn.Read(comms, 0x4B, 6, 1)[0]);
                comms.SerialPort.Close();
            }
        }
    }
}
