/*
 * Covers two Model914Card features. WriteFeatureSet turns the hex unlock and feature codes into
 * bytes and writes each code last byte first. A console card gets them at 0x43 register 0x30 and
 * 0x41 register 0x80, and a remote card gets one 16-byte run at 0x43 register 0xB0. Data logging
 * uses SelectLogFile to pick a file in the current directory, and each refresh appends a row. A
 * failed write turns logging off and a failed create clears the file selection, and both are
 * reported on the console.
 */
using System;
using System.IO;
using System.Text;
using Xunit;

namespace Model914.Diagnostics.Tests
{
    public class FeatureSetAndLoggingTests
    {
        [Fact]
        public void FeatureSetIsWrittenByteReversedToTheConsoleOrRemoteRegisters()
        {
            using (var standIn = new CardStandIn())
            {
                var card = new Model914Card(standIn.PortName);
                var comms = card.MyCommController;
                card.ConfigToolUnlockCode = "0102030405060708";
                card.ConfigToolFeatureCode = "A1A2A3A4A5A6A7A8";

                card.ConfigToolIsConsole = true;
                card.WriteFeatureSet();
                Assert.True(comms.I2CRead(0x43, 0x30, 8, out var consoleUnlock));
                Assert.True(comms.I2CRead(0x41, 0x80, 8, out var consoleFeature));
                // "0102030405060708" parses to the bytes 01 to 08, which are stored with 08 first.
                Assert.Equal(new byte[] { 8, 7, 6, 5, 4, 3, 2, 1 }, consoleUnlock);
                Assert.Equal(new byte[] { 0xA8, 0xA7, 0xA6, 0xA5, 0xA4, 0xA3, 0xA2, 0xA1 }, consoleFeature);

                card.ConfigToolUnlockCode = "1112131415161718";
                card.ConfigToolIsConsole = false;
                card.WriteFeatureSet();
                Assert.True(comms.I2CRead(0x43, 0xB0, 16, out var remote));
                // For a remote card, the eight reversed unlock bytes come first, followed by the
                // eight reversed feature bytes.
                Assert.Equal(new byte[] { 0x18, 0x17, 0x16, 0x15, 0x14, 0x13, 0x12, 0x11, 0xA8, 0xA7, 0xA6, 0xA5, 0xA4, 0xA3, 0xA2, 0xA1 }, remote);
                comms.SerialPort.Close();
            }
        }

        [Fact]
        public void EachRefreshLogsARowUnderTheHeaderOfTheChosenFile()
        {
            var workingDirectory = Directory.GetCurrentDirectory();
            var directory = Directory.CreateTempSubdirectory("model914-log-").FullName;
            string path;
            string[] lines;
            using (var standIn = new CardStandIn())
            {
                var card = new Model914Card(standIn.PortName);
                var comms = card.MyCommController;
                CardStandIn.Load(comms, 0x41, 0, Encoding.ASCII.GetBytes("NEAR-SERIAL-0001"));
                CardStandIn.Load(comms, 0x41, 32, Encoding.ASCII.GetBytes("ASSEMBLY-NEAR-01"));
                CardStandIn.Load(comms, 0x61, 0, Encoding.ASCII.GetBytes("FAR-SERIAL-00002"));
                CardStandIn.Load(comms, 0x38, 92, new byte[] { 0x20 });         // SFP internally calibrated
                CardStandIn.Load(comms, 0x39, 96, new byte[] { 0x19, 0x80 });   // 25.5 C
                CardStandIn.Load(comms, 0x42, 2, new byte[] { 0xA1 });          // FPGA revision A1
                CardStandIn.Load(comms, 0x44, 1, new byte[] { 0x00, 0x04 });    // PHY: link up

                // The current directory is process-wide, so the finally block restores it even if
                // SelectLogFile throws.
                Directory.SetCurrentDirectory(directory); // where the dialog's default file name lands
                try
                {
                    card.SelectLogFile();
                }
                finally
                {
                    Directory.SetCurrentDirectory(workingDirectory);
                }
                path = card.FilePath;
                Assert.True(card.ValidFile);
                Assert.True(card.NewFile);
                Assert.Equal(directory, Path.GetDirectoryName(path));

                card.IsDataLoggingEnabled = true;
                Assert.True(CardStandIn.Refresh(card, 2));
                lines = File.ReadAllLines(path);

                // A log file that can't be written stops the logging, and the user is told.
                File.Delete(path);
                // A directory with the log file's name makes the next log write fail.
                Directory.CreateDirectory(path);
                Assert.Contains("Log File Not Written", CardStandIn.ConsoleOutput(() => CardStandIn.Refresh(card)));
                Assert.False(card.IsDataLoggingEnabled);

                // A file that can't be created leaves no file selected, and the user is told.
                Directory.SetCurrentDirectory(path);
                Directory.Delete(path);
                try
                {
                    Assert.Contains("Log File Not Selected", CardStandIn.ConsoleOutput(card.SelectLogFile));
                }
                finally
                {
                    Directory.SetCurrentDirectory(workingDirectory);
                }
                Assert.False(card.ValidFile);
            }

            // The file's lines were captured before the failures were forced, so they can be
            // checked after the temporary directory is removed.
            Directory.Delete(directory, true);
            Assert.Equal("Near Card Info:,NEAR-SERIAL-0001,ASSEMBLY-NEAR-01," + new string('\0', 16) + "," + new string('\0', 16), lines[3]);
            Assert.StartsWith("Far Card Info:,FAR-SERIAL-00002,", lines[4]);
            Assert.Equal(",Serial Num", lines[7].Substring(0, 11));
            Assert.Equal(10, lines.Length);
            foreach (var row in new[] { lines[8], lines[9] })
            {
                var fields = row.Split(',');
                Assert.Equal("NEAR-SERIAL-0001", fields[1]);
                // Field 6 is the SFP temperature. The bytes 19 80 at 0x39 register 96 give 25 plus
                // one half, 25.5.
                Assert.Equal("25.5", fields[6]);
                Assert.Equal("FAR-SERIAL-00002", fields[15]);
            }
            Assert.Equal("True", lines[9].Split(',')[14]); // near Ethernet Link, read by the periodic pass
        }
    }
}
