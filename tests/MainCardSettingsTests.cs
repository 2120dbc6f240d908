/*
 * Checks the main card commands after a refresh that decodes the near card as console and the far
 * card as remote. Each command writes at I2C address 0x40 and is read back there. Console settings
 * use register 8 for the PHY and 12 for the advanced byte, and remote settings use 9 and 13. The
 * FPGA test also covers configuration, FOS, video error threshold and lock registers at 0x40, 0x43
 * and 0x60. Several expected values are built from values the refresh decoded, so the preloads and
 * the order of steps matter.
 */
using Model914.Diagnostics.Utilities;
using Xunit;

namespace Model914.Diagnostics.Tests
{
    public class MainCardSettingsTests
    {
        [Fact]
        public void EthernetAndLedHeaderCommandsWriteTheConsoleOrRemoteRegisters()
        {
            using (var standIn = new CardStandIn())
            {
                var card = new Model914Card(standIn.PortName);
                var comms = card.MyCommController;
                CardStandIn.Load(comms, 0x42, 15, new byte[] { 0x40 });              // near (console): PHY settings status
                CardStandIn.Load(comms, 0x40, 0x0A, new byte[] { 0x05, 0x00, 0x20 }); // LED header directions, advanced Ethernet
                CardStandIn.Load(comms, 0x62, 5, new byte[] { 0x04 });               // far: firmware 4 ...
                CardStandIn.Load(comms, 0x62, 6, new byte[] { 0x40 });               // ... configured as remote
                Assert.True(CardStandIn.Refresh(card));
                var near = card.NearCardDiagnostics;
                var far = card.FarCardDiagnostics;
                Assert.True(near.FPGA.IsConsole);
                Assert.False(far.FPGA.IsConsole);

                near.SetPhySettingCommand.Execute("5");
                // Bit 5 is added to the 0x40 preloaded at FPGA0 register 15, giving 0x60. Clearing
                // bit 6 next gives 0x00, so it starts from that 0x40 again, not from the 0x60 just
                // written.
                Assert.Equal(0x60, CardStandIn.Read(comms, 0x40, 8, 1)[0]);
                near.ClearPhySettingCommand.Execute("6");
                Assert.Equal(0x00, CardStandIn.Read(comms, 0x40, 8, 1)[0]);
                near.SetLEDHeaderPinOutputCommand.Execute("1");
                Assert.Equal(0x07, CardStandIn.Read(comms, 0x40, 10, 1)[0]);
                near.SetLEDHeaderPinInputCommand.Execute("0");
                // Clearing pin 0 gives 0x04, the preloaded 0x05 without bit 0, not 0x06 from the
                // 0x07 just written.
                Assert.Equal(0x04, CardStandIn.Read(comms, 0x40, 10, 1)[0]);
                near.TurnOnLinkFaultPassThroughCommand.Execute(null);
                Assert.Equal(0x24, CardStandIn.Read(comms, 0x40, 12, 1)[0]);
                near.TurnOnSpeedSyncCommand.Execute(null);
                // Each advanced-byte command starts from the preloaded 0x20: link fault gives
                // 0x24, speed sync 0x23, and the HD trade 0x28, with off returning to 0x20.
                Assert.Equal(0x23, CardStandIn.Read(comms, 0x40, 12, 1)[0]);
                near.TurnOnTradeHDforGbE.Execute(null);
                Assert.Equal(0x28, CardStandIn.Read(comms, 0x40, 12, 1)[0]);
                near.TurnOffTradeHDforGbE.Execute(null);
                Assert.Equal(0x20, CardStandIn.Read(comms, 0x40, 12, 1)[0]);

                // Console: the PHY settings go to EEPROM6 register 8 and are read back from FPGA0 register 15.
                near.EthernetPhy1.Advertise1000BTHalf = AdvertiseSetting.Disabled;
                near.EthernetPhy1.Advertise100BTHalf = AdvertiseSetting.Disabled;
                near.EthernetPhy1.Advertise10BTHalf = AdvertiseSetting.Disabled;
                near.EthernetPhy1.Advertise1000BTFull = AdvertiseSetting.Disabled;
                near.EthernetPhy1.PhyMSPreference = EthernetMSPreference.Master;
                Assert.True(near.ApplyPhyConfig());
                Assert.Equal(0x0B, CardStandIn.Read(comms, 0x40, 8, 1)[0]);
                // Remote far card: register 9, read back from FPGA0 register 29.
                far.EthernetPhy1.Advertise10BTFull = AdvertiseSetting.Disabled;
                Assert.True(far.ApplyPhyConfig());
                Assert.Equal(0x66, CardStandIn.Read(comms, 0x40, 9, 1)[0]); // 1000BT half is off by default

                // Forcing (auto negotiation setting enabled): the advanced settings byte gets bit 4,
                // and the forced speed (10 Mbit by default) clears bits 6 and 5.
                Assert.True(near.ApplyForceConfig());
                // Forcing writes register 12 for the near card and register 13 for the far card,
                // and each must read 0x10.
                Assert.Equal(0x10, CardStandIn.Read(comms, 0x40, 12, 1)[0]);
                Assert.True(far.ApplyForceConfig());
                Assert.Equal(0x10, CardStandIn.Read(comms, 0x40, 13, 1)[0]);
                comms.SerialPort.Close();
            }
        }

        [Fact]
        public void FpgaConfigurationFosVideoThresholdAndLockCommands()
        {
            using (var standIn = new CardStandIn())
            {
                var card = new Model914Card(standIn.PortName);
                var comms = card.MyCommController;
                CardStandIn.Load(comms, 0x42, 2, new byte[] { 0xB4, 0x00, 0x00, 0x04 }); // near: FPGA rev B4, firmware 4
                CardStandIn.Load(comms, 0x62, 2, new byte[] { 0xB4, 0x00, 0x00, 0x04 });
                CardStandIn.Load(comms, 0x40, 0x0A, new byte[] { 0x05 });                  // LED header: pins 2 and 4 out
                Assert.True(CardStandIn.Refresh(card));
                var fpga = card.NearCardDiagnostics.FPGA;

                fpga.Config_pin3 = LEDHeaderPinDirection.Output;
                fpga.FOSConfig = FOSStatus.Enabled;
                fpga.ConfigVid1IO = VideoIOStatus.Input;
                fpga.ConfigSquelchAdj = SquelchAdjStatus.Enabled;
                fpga.SetConfigurationCommand.Execute(null);
                // Pins 2, 3 and 4 map to bits 0, 1 and 2, so adding pin 3 as an output turns the
                // preloaded 0x05 into 0x07.
                Assert.Equal(0x07, CardStandIn.Read(comms, 0x40, 0x0A, 1)[0]);
                Assert.Equal(0x01, CardStandIn.Read(comms, 0x40, 0x19, 1)[0]);
                Assert.Equal(0x42, CardStandIn.Read(comms, 0x40, 0x01, 1)[0]);

                var farFpga = card.FarCardDiagnostics.FPGA;
                farFpga.ConfigCardMode = CardMode.Remote;
                farFpga.SetConfigurationCommand.Execute(null);
                // The far card's configuration is checked at 0x43 registers 0x82 and 0x83 and at
                // 0x60 register 1, not at 0x40.
                Assert.Equal(0x01, CardStandIn.Read(comms, 0x43, 0x82, 1)[0]);
                Assert.Equal(0x01, CardStandIn.Read(comms, 0x43, 0x83, 1)[0]);
                Assert.Equal(0x01, CardStandIn.Read(comms, 0x60, 0x01, 1)[0]);

                fpga.FOSModeConfig = FOSModeStatus.Manual;
                fpga.FOSFiberConfig = FOSFiberStatus.Fib_A;
                fpga.SetFOSConfigurationCommand.Execute(null);
                // Manual FOS on fiber A leaves 0x05 in register 0x19, which held 0x01 after FOS
                // was enabled.
                Assert.Equal(0x05, CardStandIn.Read(comms, 0x40, 0x19, 1)[0]);

                fpga.VidErrThreshSettingCh1 = 0x1234;
                fpga.ApplyVidConfigCommand.Execute(null);
                // The threshold 0x1234 is stored least significant byte first: 0x34 at 0x40 and
                // 0x12 at 0x41.
                Assert.Equal(0x34, CardStandIn.Read(comms, 0x40, 0x40, 1)[0]);
                Assert.Equal(0x12, CardStandIn.Read(comms, 0x40, 0x41, 1)[0]);

                fpga.SetHDEUnlockCommand.Execute(null);
                // Unlocking writes 0xAB at 0x43 register 6, and locking writes 0x00 there.
                Assert.Equal(0xAB, CardStandIn.Read(comms, 0x43, 0x06, 1)[0]);
                fpga.SetHDELockCommand.Execute(null);
                Assert.Equal(0x00, CardStandIn.Read(comms, 0x43, 0x06, 1)[0]);
                comms.SerialPort.Close();
            }
        }
    }
}
