using System;
using System.Threading;
using Xunit;

namespace Model914.Diagnostics.Tests
{
    public class UserAccessTests
    {
        [Fact]
        public void UserReadWriteAndPhyWriteRunWhileTheRefreshRuns()
        {
            using (var standIn = new CardStandIn())
            {
                // a pass every 10 s: the reads and writes below fall between two passes, not behind one that runs past their 1 s wait
                var card = new Model914Card(standIn.PortName, 10000);
                var refreshed = new ManualResetEventSlim();
                card.DataRefreshComplete += (sender, e) => refreshed.Set();
                card.DataRefreshFail += (sender, e) => { };
                card.NearCardDiagnostics.IsOpen = true; // as the view does for the card it shows
                card.StartDataRefresh(false);
                Assert.True(refreshed.Wait(TimeSpan.FromSeconds(60)));

                card.WriteAddress = "3B";
                card.StartWriteAddress = "10";
                card.I2CValue = "5A";
                card.UserI2CWrite();
                Assert.Equal("Command Successful", card.UserI2CWriteResponse);
                Assert.False(card.dataPaused);

                card.ReadAddress = "3B";
                card.StartReadAddress = "F";
                card.Bytes2Read = "3";
                card.UserI2CRead();
                Assert.True(card.I2CReadSuccess);
                Assert.Equal(new byte[] { 0x00, 0x5A, 0x00 }, card.I2CReadResponse);

                card.PhyWriteNear = false;
                card.PhyWriteAddr = "4";
                card.PhyWriteValue = "1234";
                card.UserPhyWrite();
                Assert.Equal("Command Successful", card.UserPhyWriteResponse);
                card.ReadAddress = "43";
                card.StartReadAddress = "9C";
                card.UserI2CRead();
                // value MSB and the PHY register address with its write bit; the LSB register is cleared last
                Assert.Equal(new byte[] { 0x00, 0x12, 0x24 }, card.I2CReadResponse);

                card.I2CValue = "not hex";
                card.UserI2CWrite();
                Assert.Equal("Write Failed", card.UserI2CWriteResponse);
                card.PhyWriteValue = "not hex";
                card.UserPhyWrite();
                Assert.Equal("Write Failed", card.UserPhyWriteResponse);
                card.ReadAddress = "not hex";
                card.UserI2CRead();
                Assert.False(card.I2CReadSuccess);
                Assert.False(card.dataPaused);
                Assert.True(card.IsAutoDataRefreshEnabled);
                CardStandIn.StopWhenIdle(card);
            }
        }
    }
}
