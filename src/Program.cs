using System;

namespace Model914.Diagnostics
{
    public static class Program
    {
        // Starts the auto refresh of both cards on the serial port named by the first argument
        // (else the card's default) and prints each card after every refresh; Enter stops it.
        // Both cards are shown, so both are open: later passes read a card only when it is open.
        public static void Main(string[] args)
        {
            var card = args.Length > 0 ? new Model914Card(args[0]) : new Model914Card();
            // Handlers are attached before the refresh starts so the outcome of the first pass is
            // printed too.
            card.DataRefreshComplete += (sender, e) => PrintCards(card, false);
            card.DataRefreshFail += (sender, e) => PrintCards(card, true);
            card.NearCardDiagnostics.IsOpen = true;
            card.FarCardDiagnostics.IsOpen = true;
            card.StartDataRefresh(true);
            Console.ReadLine();
            // Runs only after Enter is pressed, so refresh events keep printing until then.
            card.StopDataRefresh();
        }

        private static void PrintCards(Model914Card card, bool failed)
        {
            foreach (var diagnostics in new[] { card.NearCardDiagnostics, card.FarCardDiagnostics })
            {
                // The notification text is appended only after a failed refresh. A successful pass
                // shows identity, revision and comms state alone.
                Console.WriteLine((diagnostics.IsFarCard ? "Far card: " : "Near card: ") + diagnostics.Description +
                                  ", serial " + diagnostics.EEPROM.SerialNumber +
                                  ", FPGA rev " + diagnostics.FPGA.FPGARevision +
                                  ", comms " + (diagnostics.CommsResponding ? "responding" : "not responding") +
                                  (failed ? ", " + diagnostics.NotificationText : ""));
            }
        }
    }
}
