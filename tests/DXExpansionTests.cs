/*
 * Drives a DX expansion card in LS slot 1 at I2C address 0x46 from start to end. Registers are
 * preloaded, one refresh decodes them into DXExpansion and its DXFpga, and each setting or command
 * is then checked by reading back the registers it wrote. The order of steps matters. The channel
 * 2 write lands in the 0x1C block only because Remote mode was applied just before it. The restore
 * then returns the mode to Console, and the lock check expects the 0xAB preloaded at 0xC5.
 */
using System.Text;
using Model914.Diagnostics.Models;
using Model914.Diagnostics.Utilities;
using Xunit;

namespace Model914.Diagnostics.Tests
{
    public class DXExpansionTests
    {
        [Fact]
        public void DXCardInAnLsSlotDecodesItsPageAndAppliesItsSettings()
        {
            using (var standIn = new CardStandIn())
            {
                var card = new Model914Card(standIn.PortName);
                var comms = card.MyCommController;
                CardStandIn.Load(comms, 0x46, 1, new byte[] { 0x18, 0xA3 });             // DX, FPGA revision A3
                CardStandIn.Load(comms, 0x46, 6, new byte[] { 0x3E, 0x40, 0x00, 0x01 }); // LEDs: Rx 1 active, link valid; channel 1; console
                CardStandIn.Load(comms, 0x46, 0x30, Encoding.ASCII.GetBytes("DX-SERIAL-000001"));
                CardStandIn.Load(comms, 0x46, 0xC5, new byte[] { 0xAB });                // unlocked
                Assert.True(CardStandIn.Refresh(card));

                var dx = Assert.IsType<DXExpansion>(card.NearCardDiagnostics.LSExp1);
                var fpga = dx.DXFpga;
                Assert.Equal("Expansion LS_1: DX - Console", dx.DisplayName);
                Assert.Equal("LS Exp 1- DX", fpga.DisplayName);
                Assert.Equal("DX-SERIAL-000001", fpga.SerialNumber);
                Assert.True(fpga.Serial1Rx);
                Assert.False(fpga.Serial2Rx);
                Assert.True(fpga.ExpLinkValid);
                Assert.True(fpga.IsDXUnlocked);
                Assert.False(fpga.IsDXLocked);
                Assert.Equal(CardMode.Console, fpga.ConfigCardMode); // restored on the first refresh

                // Console serial channel 1: programmable RS485, terminated, pinout B, 100 ms timeout.
                var ch1 = fpga.Ch1SerialControl;
                Assert.IsAssignableFrom<System.ComponentModel.INotifyPropertyChanged>(ch1); // views see its changes
                ch1.Protocol = DXSerialProtocolSelections.RS485_p;
                ch1.Termination = SerialTermStatus.Enabled;
                ch1.Pinout = Pinout485.OPT_B;
                ch1.SerialTimeout = 100;
                Assert.True(ch1.UpdateSerialParams());
                // The same four channel 1 bytes, 6F 76 01 02, must appear both at 0xC8 and at
                // 0x10.
                Assert.Equal(new byte[] { 0x6F, 0x76, 0x01, 0x02 }, CardStandIn.Read(comms, 0x46, 0xC8, 4));
                Assert.Equal(new byte[] { 0x6F, 0x76, 0x01, 0x02 }, CardStandIn.Read(comms, 0x46, 0x10, 4));
                Assert.Equal(new byte[2], CardStandIn.Read(comms, 0x46, 0xC6, 2)); // write buffer disabled again

                fpga.ConfigCardMode = CardMode.Remote;
                fpga.SetConfigurationCommand.Execute(null);
                // Remote mode writes 01 FE at 0xC0, and the same 0xFE is also expected in register
                // 9.
                Assert.Equal(new byte[] { 0x01, 0xFE }, CardStandIn.Read(comms, 0x46, 0xC0, 2));
                Assert.Equal(0xFE, CardStandIn.Read(comms, 0x46, 0x09, 1)[0]);

                // Now a remote card: channel 2 RS232 goes to the remote registers.
                var ch2 = fpga.Ch2SerialControl;
                ch2.Protocol = DXSerialProtocolSelections.RS232;
                ch2.Termination = SerialTermStatus.Disabled;
                ch2.ApplySerialParamsCommand.Execute(null);
                // RS232 with termination off gives 48 00 00 00 at 0x1C, not in the 0x10 block that
                // channel 1 used while the card was a console.
                Assert.Equal(new byte[] { 0x48, 0x00, 0x00, 0x00 }, CardStandIn.Read(comms, 0x46, 0x1C, 4));

                fpga.RestoreCurrentSettingsCommand.Execute(null);
                // After the restore, ConfigCardMode is Console again, as the first refresh decoded
                // it, and no longer the Remote setting applied above.
                Assert.Equal(CardMode.Console, fpga.ConfigCardMode);

                fpga.DXLEDPanelConfig = DXLEDPanelModeStatus.Panel;
                fpga.SetDXPanelConfigurationCommand.Execute(null);
                // Panel LED mode is written as the single byte 0x01 at 0xB8.
                Assert.Equal(new byte[] { 0x01 }, CardStandIn.Read(comms, 0x46, 0xB8, 1));

                fpga.SetDXLockCommand.Execute(null);
                // Locking writes 0x00 at 0xC5, and unlocking writes back 0xAB, the value the
                // refresh decoded as unlocked.
                Assert.Equal(0x00, CardStandIn.Read(comms, 0x46, 0xC5, 1)[0]);
                fpga.SetDXUnlockCommand.Execute(null);
                Assert.Equal(0xAB, CardStandIn.Read(comms, 0x46, 0xC5, 1)[0]);
                comms.SerialPort.Close();
            }
        }
    }
}
