using Model914.Diagnostics.Utilities;
using Xunit;

namespace Model914.Diagnostics.Tests
{
    public class MainCardSettingsTests
    {
        private static byte Read(Models.CommController comms, int device, int register)
        {
            Assert.True(comms.I2CRead(device, register, 1, out var data));
            return data[0];
        }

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
                Assert.Equal(0x60, Read(comms, 0x40, 8));
                near.ClearPhySettingCommand.Execute("6");
                Assert.Equal(0x00, Read(comms, 0x40, 8));
                near.SetLEDHeaderPinOutputCommand.Execute("1");
                Assert.Equal(0x07, Read(comms, 0x40, 10));
                near.SetLEDHeaderPinInputCommand.Execute("0");
                Assert.Equal(0x04, Read(comms, 0x40, 10));
                near.TurnOnLinkFaultPassThroughCommand.Execute(null);
                Assert.Equal(0x24, Read(comms, 0x40, 12));
                near.TurnOnSpeedSyncCommand.Execute(null);
                Assert.Equal(0x23, Read(comms, 0x40, 12));
                near.TurnOnTradeHDforGbE.Execute(null);
                Assert.Equal(0x28, Read(comms, 0x40, 12));
                near.TurnOffTradeHDforGbE.Execute(null);
                Assert.Equal(0x20, Read(comms, 0x40, 12));

                // Console: the PHY settings go to EEPROM6 register 8 and are read back from FPGA0 register 15.
                near.EthernetPhy1.Advertise1000BTHalf = AdvertiseSetting.Disabled;
                near.EthernetPhy1.Advertise100BTHalf = AdvertiseSetting.Disabled;
                near.EthernetPhy1.Advertise10BTHalf = AdvertiseSetting.Disabled;
                near.EthernetPhy1.Advertise1000BTFull = AdvertiseSetting.Disabled;
                near.EthernetPhy1.PhyMSPreference = EthernetMSPreference.Master;
                Assert.True(near.ApplyPhyConfig());
                Assert.Equal(0x0B, Read(comms, 0x40, 8));
                // Remote far card: register 9, read back from FPGA0 register 29.
                far.EthernetPhy1.Advertise10BTFull = AdvertiseSetting.Disabled;
                Assert.True(far.ApplyPhyConfig());
                Assert.Equal(0x66, Read(comms, 0x40, 9)); // 1000BT half is off by default

                // Forcing (auto negotiation setting enabled): the advanced settings byte gets bit 4,
                // and the forced speed (10 Mbit by default) clears bits 6 and 5.
                Assert.True(near.ApplyForceConfig());
                Assert.Equal(0x10, Read(comms, 0x40, 12));
                Assert.True(far.ApplyForceConfig());
                Assert.Equal(0x10, Read(comms, 0x40, 13));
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
                Assert.Equal(0x07, Read(comms, 0x40, 0x0A));
                Assert.Equal(0x01, Read(comms, 0x40, 0x19));
                Assert.Equal(0x42, Read(comms, 0x40, 0x01));

                var farFpga = card.FarCardDiagnostics.FPGA;
                farFpga.ConfigCardMode = CardMode.Remote;
                farFpga.SetConfigurationCommand.Execute(null);
                Assert.Equal(0x01, Read(comms, 0x43, 0x82));
                Assert.Equal(0x01, Read(comms, 0x43, 0x83));
                Assert.Equal(0x01, Read(comms, 0x60, 0x01));

                fpga.FOSModeConfig = FOSModeStatus.Manual;
                fpga.FOSFiberConfig = FOSFiberStatus.Fib_A;
                fpga.SetFOSConfigurationCommand.Execute(null);
                Assert.Equal(0x05, Read(comms, 0x40, 0x19));

                fpga.VidErrThreshSettingCh1 = 0x1234;
                fpga.ApplyVidConfigCommand.Execute(null);
                Assert.Equal(0x34, Read(comms, 0x40, 0x40));
                Assert.Equal(0x12, Read(comms, 0x40, 0x41));

                fpga.SetHDEUnlockCommand.Execute(null);
                Assert.Equal(0xAB, Read(comms, 0x43, 0x06));
                fpga.SetHDELockCommand.Execute(null);
                Assert.Equal(0x00, Read(comms, 0x43, 0x06));
                comms.SerialPort.Close();
            }
        }
    }
}
