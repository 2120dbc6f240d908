using Model914.Diagnostics.Models;
using Model914.Diagnostics.Utilities;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Model914.Diagnostics.Tests
{
    public class DecodingTests
    {
        // An FPGA0 page with channel 1 as an input: direction register 9 bit 0 set, status at 16/17.
        private static byte[] Fpga0PageWithChannel1(byte status, byte rate)
        {
            var page = new byte[256];
            page[2] = 0xA0;
            page[9] = 0x01;
            page[16] = status;
            page[17] = rate;
            return page;
        }

        [Theory]
        [InlineData(0x40, 0x91, VideoFormats._720p50, "720")]
        [InlineData(0x00, 0x70, VideoFormats._1080i60, "1080i")]
        [InlineData(0x00, 0x08, VideoFormats.NTSC, "NTSC")]
        public void VideoChannelStatusDecodesFormatAndDescribesIt(byte status, byte rate, VideoFormats expected, string text)
        {
            // The channel is decoded from the status byte together with the rate byte.
            var status1 = new VideoChStatus(Fpga0PageWithChannel1(status, rate), 1);

            Assert.Equal(expected, status1.RxFormat);
            Assert.Contains(text, status1.RxFormat.Description());
            // Only the 720p50 description may contain "720", so neither "1080i" nor "NTSC" can
            // carry it as a substring.
            Assert.Equal(text == "720", status1.RxFormat.Description().Contains("720"));
        }

        [Fact]
        public void LevelB3GIsA297GbsModeThatNeedsThe3GEnable()
        {
            var page = Fpga0PageWithChannel1(0x08, 0x00); // locked
            page[2] = 0xB1;                               // FPGA revision B1 reports level B
            page[18] = 0x20;                              // input channel 1: level B 3G
            var status1 = new VideoChStatus(page, 1);

            Assert.Equal(VideoModes.SDI3G_B, status1.RxMode);
            Assert.Equal(VideoFrequencies._2_97Gbs, status1.RxM);
            Assert.False(status1.AllOk);                  // register 9 leaves 3G disabled
        }

        [Fact]
        public void UnknownFormatCodeGivesUnknown()
        {
            // The status 0x40 that gave 720p50 with rate 0x91 gives Unknown with rate 0x00.
            var status1 = new VideoChStatus(Fpga0PageWithChannel1(0x40, 0x00), 1);

            Assert.Equal(VideoFormats.Unknown, status1.RxFormat);
        }

        [Fact]
        public void FpgaVoltageIsReadLeastSignificantByteFirst()
        {
            // Decoding works only from the page set through the indexer, so a port that doesn't
            // exist is enough.
            var fpga = new FPGA(new CommController("/nonexistent/port"), false);
            var page = new byte[256];
            page[0x49] = 0x20; // Vin rail A/D counts, LSB first: 0x0320 = 800
            page[0x4A] = 0x03;
            fpga["F1"] = page;

            // 800 counts x 0.0151732... = 12.1386, rounded to two places: 12.14.
            Assert.Equal(System.Math.Round(800 * 0.015173237753882914, 2), fpga.VoltageVin.Measured);
        }

        [Fact]
        public void SfpDiagnosticsAreReadMostSignificantByteFirst()
        {
            var sfp = new SFP(new CommController("/nonexistent/port"));
            var a2 = new byte[256];
            a2[96] = 0xE8; // temperature, signed 8.8: 0xE880 = -23.5 C
            a2[97] = 0x80;
            a2[84] = 0x02; // external calibration: slope 2.0, offset 0x0100 (1.0 C)
            a2[86] = 0x01;
            a2[72] = 0x41; // externally calibrated Rx power: poly0 = 10.0f (IEEE, MSB first), x 0.1 uW = 1 uW
            a2[73] = 0x20;
            a2[4] = a2[6] = 0xE8;  // high and low temperature warnings equal to the temperature
            a2[5] = a2[7] = 0x80;
            sfp["A2"] = a2;

            // -23.5 C x slope 2.0 + offset 1.0 = -46.0 C.
            Assert.Equal(-46.0, sfp.Temperature.Measured, 3);
            // 10.0 x 0.1 uW = 1 uW = 0.001 mW, and 10 x log10(0.001) = -30 dBm.
            Assert.Equal(-30.0, sfp.RxPwr.Measured, 3);
            // The limits hold the same raw value as the temperature. The test expects that to be
            // in range with no warning.
            Assert.True(sfp.Temperature.InRange);
            Assert.False(sfp.Temperature.WarningActive);

            var a0 = new byte[256];
            a0[92] = 0x20; // internally calibrated: temperature taken as is, no slope or offset
            sfp["A0"] = a0;
            Assert.Equal(-23.5, sfp.Temperature.Measured, 3);
        }
    }
}
