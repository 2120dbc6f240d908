/*
 * Checks CommController against the card on CardStandIn's port. Single and block I2C writes must
 * read back at the registers written, and a write made after CardStandIn is disposed must throw
 * while SafeToClose stays true. A read on a port that cannot be opened returns false with null
 * data.
 */
using System;
using Model914.Diagnostics.Models;
using Xunit;

namespace Model914.Diagnostics.Tests
{
    public class CommControllerTests
    {
        [Fact]
        public void WritesAndBlockWritesAreReadBackFromTheCard()
        {
            using (var card = new CardStandIn())
            {
                var comms = new CommController(card.PortName);

                Assert.True(comms.I2CWrite(0x41, 1, 0x05, 0xAB));
                Assert.True(comms.I2CBlockWrite(0x3A, 3, 0x80, new byte[] { 0xC1, 0x02, 0xFF }));
                // Two bytes from register 4 span the untouched register 4, which reads 0x00, and
                // the 0xAB written at register 5.
                Assert.True(comms.I2CRead(0x41, 0x04, 2, out var written));
                // Five bytes from 0x7F frame the three bytes written at 0x80 with one untouched
                // zero byte on each side.
                Assert.True(comms.I2CRead(0x3A, 0x7F, 5, out var block));
                comms.SerialPort.Close();

                Assert.Equal(new byte[] { 0x00, 0xAB }, written);
                Assert.Equal(new byte[] { 0x00, 0xC1, 0x02, 0xFF, 0x00 }, block);
            }
        }

        // A write that throws (the card has gone) must release the port, or every later call waits forever.
        [Fact]
        public void AWriteThatThrowsReleasesThePort()
        {
            CommController comms;
            using (var card = new CardStandIn())
            {
                comms = new CommController(card.PortName);
                Assert.True(comms.I2CWrite(0x41, 1, 0x05, 0xAB));
            }

            // The using block has disposed CardStandIn, so this write has no card left to reach.
            Assert.ThrowsAny<Exception>(() => comms.SerialWrite("FOCAL_DIAGNOSTICS_START"));
            Assert.True(comms.SafeToClose);
        }

        [Fact]
        public void ReadOnAPortThatDoesNotExistFails()
        {
            var comms = new CommController("/nonexistent/model914-port");

            Assert.False(comms.I2CRead(0x41, 0, 16, out var data));
            Assert.Null(data);
        }
    }
}
