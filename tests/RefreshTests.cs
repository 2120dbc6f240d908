/*
 * Checks a whole Model914Card refresh. With registers preloaded for both cards, the first refresh
 * and one periodic pass must fill the near and far diagnostics. This covers the EEPROM serials and
 * console flag, video formats, SFP temperature, FPGA revision, Ethernet speed, and the expansion
 * object chosen for each slot from its type byte. With no port at all, the refresh fails and the
 * notification names the first device that could not be read.
 */
using System;
using System.Text;
using System.Threading;
using Model914.Diagnostics.Models;
using Model914.Diagnostics.Utilities;
using Xunit;

namespace Model914.Diagnostics.Tests
{
    public class RefreshTests
    {
        [Fact]
        public void RefreshDecodesBothCardsAndDetectsExpansionCards()
        {
            using (var standIn = new CardStandIn())
            {
                var card = new Model914Card(standIn.PortName);
                var comms = card.MyCommController;
                CardStandIn.Load(comms, 0x41, 0, Encoding.ASCII.GetBytes("NEAR-SERIAL-0001"));
                CardStandIn.Load(comms, 0x61, 0, Encoding.ASCII.GetBytes("FAR-SERIAL-00002"));
                CardStandIn.Load(comms, 0x41, 64, new byte[] { 0x00 });         // near card is a console card
                CardStandIn.Load(comms, 0x40, 0x0E, new byte[] { 0x01, 0x00 }); // console LS channel 1: DX, remote: AX
                CardStandIn.Load(comms, 0x42, 2, new byte[] { 0xA1 });          // FPGA revision A1
                CardStandIn.Load(comms, 0x42, 9, new byte[] { 0x01 });          // channel 1 is an input
                CardStandIn.Load(comms, 0x44, 1, new byte[] { 0x00, 0x04 });    // PHY: link up
                CardStandIn.Load(comms, 0x44, 62, new byte[] { 0x20 });         // PHY: 100 Mbit
                CardStandIn.Load(comms, 0x42, 16, new byte[] { 0x40, 0x91 });   // 720p 50 Hz
                CardStandIn.Load(comms, 0x62, 9, new byte[] { 0x01 });
                CardStandIn.Load(comms, 0x62, 16, new byte[] { 0x00, 0x70 });   // 1080i 60 Hz
                CardStandIn.Load(comms, 0x38, 92, new byte[] { 0x20 });         // SFP internally calibrated
                CardStandIn.Load(comms, 0x39, 96, new byte[] { 0x19, 0x80 });   // 25.5 C
                // Each slot's type byte sits at register 1 of its address: 0x18 gives DX, 0x16 EX
                // and 0x17 VDX, and 0x15 leaves an EmptyExpansion.
                CardStandIn.Load(comms, 0x46, 1, new byte[] { 0x18 });          // LS slot 1: DX
                CardStandIn.Load(comms, 0x4A, 1, new byte[] { 0x16 });          // slot 1: EX
                CardStandIn.Load(comms, 0x4C, 1, new byte[] { 0x17 });          // slot 2: VDX
                CardStandIn.Load(comms, 0x4E, 1, new byte[] { 0x15 });          // slot 3: no known card

                // Set before refreshing, so the Ethernet link speed asserted below is read while
                // this flag is open.
                card.NearCardDiagnostics.IsEthernetInfoOpen = true;

                Assert.True(CardStandIn.Refresh(card, 2)); // the first refresh, then the periodic pass

                var near = card.NearCardDiagnostics;
                var far = card.FarCardDiagnostics;
                Assert.Equal("NEAR-SERIAL-0001", near.EEPROM.SerialNumber);
                Assert.Equal("FAR-SERIAL-00002", far.EEPROM.SerialNumber);
                Assert.True(near.EEPROM.IsConsole);
                Assert.Equal(LSChannelType.DX, near.EEPROM.LSCH1Type);
                Assert.Equal(VideoFormats._720p50, near.FPGA.Ch1Status.RxFormat);
                Assert.Equal(VideoFormats._1080i60, far.FPGA.Ch1Status.RxFormat);
                Assert.Equal(25.5, near.SFP.Temperature.Measured, 3);
                Assert.Equal("A1", near.FPGA.FPGARevision);
                Assert.Equal(LinkSpeed.Link100BT, near.EthernetPhy1.EthernetLinkSpeed);
                Assert.IsType<DXExpansion>(near.LSExp1);
                Assert.IsType<EXExpansion>(near.ExpSlot1);
                Assert.IsType<VDXExpansion>(near.ExpSlot2);
                Assert.IsType<EmptyExpansion>(near.ExpSlot3);
                // Nothing was loaded for the far card's expansion slots, so its slot 1 is an
                // EmptyExpansion.
                Assert.IsType<EmptyExpansion>(far.ExpSlot1);
            }
        }

        [Fact]
        public void RefreshWithNoCardFailsAndNamesTheDevice()
        {
            var card = new Model914Card("/nonexistent/model914-port");

            Assert.False(CardStandIn.Refresh(card));
            // With no port, the first failure is EEPROM 7 at 0x41 on the near card, and the
            // notification text reports exactly that device and address.
            Assert.Equal("Near Card I2C Error: Failed to read EEPROM 7 at address 0x41.", card.NearCardDiagnostics.NotificationText);
        }
    }
}
