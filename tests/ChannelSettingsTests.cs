using System.Linq;
using Model914.Diagnostics.Models;
using Model914.Diagnostics.Utilities;
using Xunit;

namespace Model914.Diagnostics.Tests
{
    public class ChannelSettingsTests
    {
        [Fact]
        public void LsChannelAndSerialChannelSettings()
        {
            using (var standIn = new CardStandIn())
            {
                // The same CommController is used both for the model and for seeding and reading
                // back registers.
                var card = new Model914Card(standIn.PortName);
                var comms = card.MyCommController;
                CardStandIn.Load(comms, 0x42, 5, new byte[] { 0x10 });       // near: console, product rev 1 (Rev C+)
                CardStandIn.Load(comms, 0x62, 5, new byte[] { 0x04, 0x40 }); // far: firmware 4, remote, older PCBA
                CardStandIn.Load(comms, 0x40, 0x0E, new byte[] { 0x02 });    // console LS channel 2 is DX
                // Everything below depends on the values read in this single refresh.
                Assert.True(CardStandIn.Refresh(card));
                var near = card.NearCardDiagnostics;

                // These are staged values; nothing reaches the card until
                // ApplyLSConfigurationSettings.
                near.EEPROM.TempCONCH1LSType = LSChannelType.DX;
                near.EEPROM.TempCONCH2LSType = LSChannelType.AX;
                near.EEPROM.TempCONCH3LSType = LSChannelType.DX;
                Assert.True(near.EEPROM.ApplyLSConfigurationSettings());
                Assert.Equal(new byte[] { 0x05, 0x05 }, CardStandIn.Read(comms, 0x40, 0x0E, 2));
                // Restore brings back the types read at the last refresh, which came from the 0x02
                // seeded at 0x0E, not the ones just applied, because no refresh ran after the
                // apply. So CH1 is AX and CH2 is DX.
                near.EEPROM.RestoreCurrentLSSettingsCommand.Execute(null);
                Assert.Equal(LSChannelType.AX, near.EEPROM.TempCONCH1LSType);
                Assert.Equal(LSChannelType.DX, near.EEPROM.TempCONCH2LSType);

                // Console, Rev C+: programmable RS485 with termination and its timeout in 0.2692 ms steps.
                near.Ch1SerialControl.Protocol = DXSerialProtocolSelections.RS485_p;
                // 100 / 0.2692 is about 371, or 0x0173, which appears low byte first as 0x73, 0x01
                // after the first byte at register 16.
                near.Ch1SerialControl.SerialTimeout = 100;
                near.Ch1SerialControl.ApplySerialParamsCommand.Execute(null);
                Assert.Equal(new byte[] { 0x94, 0x73, 0x01 }, CardStandIn.Read(comms, 0x40, 16, 3));
                near.Ch2SerialControl.Protocol = DXSerialProtocolSelections.TTL;
                // UpdateSerialParams returns whether the write went through. Channel 2's byte
                // lands at register 19, three past channel 1's.
                Assert.True(near.Ch2SerialControl.UpdateSerialParams());
                Assert.Equal(0xD2, CardStandIn.Read(comms, 0x40, 19, 1)[0]);

                // Remote, older PCBA: the old protocol list, remote registers.
                var far = card.FarCardDiagnostics;
                // The far card was seeded as remote with the older PCBA, so the old protocol list
                // applies, yet the write is checked on device 0x40.
                far.Ch2SerialControl.ProtocolOldPCBA = OldSerialProtocolSelections.RS422;
                Assert.True(far.Ch2SerialControl.UpdateSerialParams());
                Assert.Equal(0x16, CardStandIn.Read(comms, 0x40, 35, 1)[0]);
                // The port is closed here, and the board below uses its own CommController.
                comms.SerialPort.Close();

                // A board that can't be read: the settings are not applied, and the user is told.
                var unplugged = new SerialControl(false, new CommController("/nonexistent/model914-port"), 1);
                Assert.Contains("Error: Command Error!", CardStandIn.ConsoleOutput(() => unplugged.ApplySerialParamsCommand.Execute(null)));
            }
        }

        [Fact]
        public void VideoGeneratorSelectionsEnableDisableSaveAndDecode()
        {
            using (var standIn = new CardStandIn())
            {
                var card = new Model914Card(standIn.PortName);
                var comms = card.MyCommController;
                CardStandIn.Load(comms, 0x42, 2, new byte[] { 0xA0 });         // FPGA revision A0
                CardStandIn.Load(comms, 0x42, 9, new byte[] { 0x0E });         // channel 1: output, SD/HD/3G
                CardStandIn.Load(comms, 0x42, 14, new byte[] { 0x01 });        // console feature set
                CardStandIn.Load(comms, 0x43, 8, new byte[] { 0x06 });
                Assert.True(CardStandIn.Refresh(card));
                var gen = card.NearCardDiagnostics.Ch1VideoGen;
                Assert.True(gen.NotAllDisabled);
                // The modes are offered in the order SD, HD, 3G, which is not their VideoModes
                // numbering (HD is 0, SD is 1).
                Assert.Equal(new[] { "SD-SDI", "HD-SDI", "3G-SDI" }, gen.MyGenModes.Select(m => m.Name));

                // Choosing a mode writes at once, with no apply command: register 8 of 0x43 goes
                // from 0x06 to 0x86.
                gen.VideoGenMode = gen.MyGenModes.Single(m => m.Name == "3G-SDI");
                Assert.Equal(0x86, CardStandIn.Read(comms, 0x43, 8, 1)[0]);
                // CurVideoMode is read back from the card here, not taken from the selection.
                gen.RefreshGeneratorStatus();
                Assert.Equal(VideoModes.SDI3G, gen.CurVideoMode);
                gen.VideoGenFrequency = gen.MyGenFrequency.Single(f => f.Name == "2.97/1.001 Gb/s");
                gen.RefreshGeneratorStatus();
                gen.VideoGenFormat = gen.MyGenFormats.Single(f => f.Name == "1080p 59.94 Hz");
                gen.VideoGenPattern = gen.MyGenPatterns.Single(p => p.Name == "Focal Logo");
                // After the frequency, format and pattern selections, register 8 holds 0xA6,
                // register 16 holds 0x03 and registers 42–43 hold 0xA0, 0x01.
                Assert.Equal(0xA6, CardStandIn.Read(comms, 0x43, 8, 1)[0]);
                Assert.Equal(0x03, CardStandIn.Read(comms, 0x43, 16, 1)[0]);
                Assert.Equal(new byte[] { 0xA0, 0x01 }, CardStandIn.Read(comms, 0x43, 42, 2));

                gen.EnabledVideoGeneration.Execute(null);
                Assert.True(gen.VideoGenEnabled);
                // Enabling sets only bit 0 (0xA6 to 0xA7), and disabling clears it again.
                Assert.Equal(0xA7, CardStandIn.Read(comms, 0x43, 8, 1)[0]);
                gen.RefreshGeneratorStatus();
                Assert.Equal(VideoFrequencies._2_97oddGbs, gen.CurVideoFreq);
                Assert.Equal(VideoFormats._1080p59_94, gen.CurVideoFormat);
                Assert.Equal(VideoPatterns.FocalLogo, gen.CurVideoPattern);
                gen.DisabledVideoGeneration.Execute(null);
                Assert.False(gen.VideoGenEnabled);
                Assert.Equal(0xA6, CardStandIn.Read(comms, 0x43, 8, 1)[0]);

                gen.SaveAsDefaultCommand.Execute(null);
                Assert.Equal(new byte[] { 0xA1, 0x13 }, CardStandIn.Read(comms, 0x40, 2, 2));
                // Saving as default copies the format bytes from registers 42–43 of 0x43 into
                // registers 10–11 of 0x40.
                Assert.Equal(new byte[] { 0xA0, 0x01 }, CardStandIn.Read(comms, 0x40, 10, 2));

                // With no format chosen nothing can be saved or enabled, and the user is told.
                gen.VideoGenFormat = null;
                Assert.Contains("Error: Command Error!", CardStandIn.ConsoleOutput(() => gen.SaveAsDefaultCommand.Execute(null)));
                Assert.Contains("Error: Command Error!", CardStandIn.ConsoleOutput(() => card.NearCardDiagnostics.EnableVideoGenerationCh1(false)));

                // The modes offered are the ones the card has enabled.
                CardStandIn.Load(comms, 0x42, 9, new byte[] { 0x04 });         // channel 1: output, HD only
                var changed = new System.Collections.Generic.List<string>();
                gen.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);
                Assert.True(gen.UpdateGenerator("A0", DBBool.DBTrue, "01"));
                // Rebuilding the mode list raises PropertyChanged for isSdEnabled and leaves only
                // HD-SDI.
                Assert.Contains("isSdEnabled", changed);
                Assert.Equal(new[] { "HD-SDI" }, gen.MyGenModes.Select(m => m.Name));
                comms.SerialPort.Close();
            }
        }
    }
}
