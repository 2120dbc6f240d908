using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Model914.Diagnostics.Models;
using Model914.Diagnostics.Utilities;
using Xunit;

namespace Model914.Diagnostics.Tests
{
    public class VDXExpansionTests
    {
        [Fact]
        public void VDXCardInASlotDecodesItsPageAndAppliesItsSettings()
        {
            using (var standIn = new CardStandIn())
            {
                var card = new Model914Card(standIn.PortName);
                var comms = card.MyCommController;
                CardStandIn.Load(comms, 0x4C, 1, new byte[] { 0x17, 0xA5 });              // VDX, FPGA revision A5
                CardStandIn.Load(comms, 0x4C, 5, new byte[] { 0x10, 0x22, 0x00, 0x00 });  // new PCBA; Vid 1 LED on, channel 1, console
                CardStandIn.Load(comms, 0x4C, 9, new byte[] { 0x0A, 0x05, 0x01 });         // both videos enabled; 561 mV; serial 1 Tx
                CardStandIn.Load(comms, 0x4C, 0x14, new byte[] { 0x02, 0x01, 0x00, 0x00 }); // link losses: 258
                CardStandIn.Load(comms, 0x4C, 0xC0, Encoding.ASCII.GetBytes("VDX-SERIAL-0001 "));
                CardStandIn.Load(comms, 0x4D, 6, new byte[] { 0xAB, 0x55 });               // unlocked; packet counter control
                Assert.True(CardStandIn.Refresh(card));

                var vdx = Assert.IsType<VDXExpansion>(card.NearCardDiagnostics.ExpSlot2);
                var fpga = vdx.VDXFpga;
                Assert.Equal("Expansion MS_2: VDX - Console", vdx.DisplayName);
                Assert.Equal("Exp 1- VDX", fpga.DisplayName);
                Assert.Equal("VDX-SERIAL-0001 ", fpga.SerialNumber);
                Assert.True(fpga.Vid1Led);
                Assert.False(fpga.Vid2Led);
                Assert.True(fpga.Vid1Enabled && fpga.Vid2Enabled && !fpga.Vid1IsInput);
                Assert.Equal(DriverVoltage.mV561, fpga.DriverVoltage);
                Assert.Equal(SerialPinState.Tx, fpga.SerialCh1HeaderPinState);
                Assert.Equal(258u, fpga.ExpLinkLossCount);
                Assert.True(fpga.IsVDXUnlocked);
                Assert.Equal(VideoEnableStatus.Enabled, fpga.ConfigVid1Status); // restored on the first refresh
                Assert.Equal(5, fpga.TempDriverVoltage);

                fpga.ConfigVid1IO = VideoIOStatus.Input;
                fpga.SetConfigurationCommand.Execute(null);
                Assert.Equal(new byte[] { 0x0E, 0x05, 0x01, 0x01 }, CardStandIn.Read(comms, 0x4D, 2, 4));
                Assert.Equal(new byte[] { 0x0E, 0x05, 0x01 }, CardStandIn.Read(comms, 0x4C, 9, 3));
                fpga.RestoreCurrentSettingsCommand.Execute(null);
                Assert.Equal(VideoIOStatus.Output, fpga.ConfigVid1IO);

                var ch1 = fpga.Ch1SerialControl;
                var changed = new List<string>();
                ((INotifyPropertyChanged)ch1).PropertyChanged += (sender, e) => changed.Add(e.PropertyName);
                ch1.Protocol = DXSerialProtocolSelections.RS422;
                ch1.Termination = SerialTermStatus.Enabled;
                Assert.Equal(new[] { "Protocol", "Termination" }, changed);
                Assert.True(ch1.UpdateSerialParams());
                Assert.Equal(0x96, CardStandIn.Read(comms, 0x4D, 0x10, 1)[0]);
                Assert.Equal(0x96, CardStandIn.Read(comms, 0x4C, 0x84, 1)[0]);
                Assert.Equal(0x01, CardStandIn.Read(comms, 0x4D, 0x0E, 1)[0]); // channel 1 shutdown protection restored

                fpga.ResetPacketCountersCommand.Execute(null);
                Assert.Equal(0x00, CardStandIn.Read(comms, 0x4D, 7, 1)[0]);
                fpga.SetVDXLockCommand.Execute(null);
                Assert.Equal(0x00, CardStandIn.Read(comms, 0x4D, 6, 1)[0]);
                fpga.SetVDXUnlockCommand.Execute(null);
                Assert.Equal(0xAB, CardStandIn.Read(comms, 0x4D, 6, 1)[0]);
                comms.SerialPort.Close();
            }
        }
    }
}
