using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace Model914.Diagnostics.Tests
{
    // Starts the card stand-in with stubs/CardConsole/start-card.sh on a fresh serial port path.
    public sealed class CardStandIn : IDisposable
    {
        private readonly Process _process;

        public CardStandIn()
        {
            PortName = Path.Combine(Path.GetTempPath(), "model914-card-" + Guid.NewGuid().ToString("N"));
            var dir = AppContext.BaseDirectory;
            // This walks up from the build output to the folder holding the script. If no folder
            // has it, the walk reaches the root, GetDirectoryName gives null, and Path.Combine
            // throws.
            while (!File.Exists(Path.Combine(dir, "stubs", "CardConsole", "start-card.sh")))
                dir = Path.GetDirectoryName(dir);
            _process = Process.Start(new ProcessStartInfo("bash", Path.Combine(dir, "stubs", "CardConsole", "start-card.sh") + " " + PortName));
            // This waits at most 120 s, ending early when the port path exists or the script has
            // exited. It does not throw if the port never appears.
            var deadline = DateTime.Now.AddSeconds(120);
            while (!File.Exists(PortName) && DateTime.Now < deadline && !_process.HasExited)
                Thread.Sleep(100);
            Thread.Sleep(1000);
        }

        public string PortName { get; }

        // Puts bytes into the card's memory through its console protocol, 32 bytes a block write.
        public static void Load(Model914.Diagnostics.Models.CommController comms, int device, int start, byte[] bytes)
        {
            // A 70-byte load goes as 32, 32 and 6 bytes, at start, start + 32 and start + 64.
            for (int i = 0; i < bytes.Length; i += 32)
            {
                var block = new byte[Math.Min(32, bytes.Length - i)];
                Array.Copy(bytes, i, block, 0, block.Length);
                if (!comms.I2CBlockWrite(device, block.Length, start + i, block))
                    throw new InvalidOperationException("block write to " + device.ToString("X2") + " failed");
            }
        }

        // Reads registers back from the card's memory.
        public static byte[] Read(Model914.Diagnostics.Models.CommController comms, int device, int register, int count)
        {
            Xunit.Assert.True(comms.I2CRead(device, register, count, out var data));
            return data;
        }

        // Starts the refresh, waits for that many completed refreshes (or a failure), and stops it.
        // The refresh thread pauses itself in the handler, so that no pass runs on after the stop.
        public static bool Refresh(Model914.Diagnostics.Model914Card card, int refreshes = 1)
        {
            var done = new System.Threading.ManualResetEventSlim();
            var completed = false;
            // Once the count has passed zero, later completions do nothing here. The handlers stay
            // subscribed.
            card.DataRefreshComplete += (sender, e) => { if (--refreshes == 0) { completed = true; card.PauseDataRefresh(); done.Set(); } };
            card.DataRefreshFail += (sender, e) => { card.PauseDataRefresh(); done.Set(); };
            card.StartDataRefresh(true);
            // The method returns false if a failure or the 120 s timeout ends the wait.
            done.Wait(TimeSpan.FromSeconds(120));
            card.StopDataRefresh();
            return completed;
        }

        // Stops a running refresh once its current pass has ended.
        public static void StopWhenIdle(Model914.Diagnostics.Model914Card card)
        {
            var idle = new System.Threading.ManualResetEventSlim();
            EventHandler pause = (sender, e) => { card.PauseDataRefresh(); idle.Set(); };
            card.DataRefreshComplete += pause;
            card.DataRefreshFail += pause;
            // If no pass ends within 60 s, the refresh is stopped anyway.
            idle.Wait(TimeSpan.FromSeconds(60));
            card.StopDataRefresh();
        }

        // Runs the action and returns what it wrote to the console, where the message box stand-in shows its text.
        public static string ConsoleOutput(Action action)
        {
            var output = new StringWriter();
            var stdout = Console.Out;
            Console.SetOut(output);
            try { action(); }
            finally { Console.SetOut(stdout); }
            return output.ToString();
        }

        public void Dispose()
        {
            // Kill(true) ends the whole process tree, not only bash.
            _process.Kill(true);
            _process.WaitForExit();
        }
    }
}
