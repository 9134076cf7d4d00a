namespace Example
{
    using System;
    using AxMWRFREADERLib;
    using MWRFREADERLib;


    /// <summary>
    /// Writes TEXT to BLOCK of the card in the reader's field and reads it back, through AxMwRFCtrl
    /// with the stand-in in stubs/ attached in place of the ActiveX control.
    /// </summary>
    public static class Program {
        private static AxMwRFCtrl reader;

        public static int Main(string[] args) {
            short block;
            if (args.Length != 2 || !short.TryParse(args[0], out block)) {
                Console.WriteLine("usage: Example.exe BLOCK TEXT");
                return 2;
            }
            reader = new AxMwRFCtrl();
            MwRFCtrl.AttachTo(reader);
            string text = args[1], key = "FFFFFFFFFFFF";
            Step("OpenReader", reader.OpenReader());
            Step("OpenCard", reader.OpenCard(1));
            reader.RF_LoadKey(0, (short)(block / 4), ref key);
            Step("RF_LoadKey", key);
            reader.RF_Authentication(0, (short)(block / 4));
            Step("RF_Authentication", "sector " + block / 4);
            string hex = reader.MF_a_hex(ref text, (short)Math.Min(text.Length, 16));
            Step("MF_a_hex", hex);
            string data = hex.Substring(0, Math.Min(hex.Length, 32)).PadRight(32, '0');
            reader.MF_Write(block, ref data);
            Step("MF_Write", data);
            string read = reader.MF_Read(block);
            Step("MF_Read", read);
            string back = reader.MF_hex_a(ref read, 32).TrimEnd('\0');
            Step("MF_hex_a", back);
            reader.RF_Beep(10);
            Step("RF_Beep", "");
            reader.CloseCard();
            Step("CloseCard", "");
            reader.CloseReader();
            Step("CloseReader", "");
            return 0;
        }

        /// <summary>
        /// Prints the step's result and LastRet, and stops the program when LastRet is non-zero.
        /// </summary>
        private static void Step(string name, string result) {
            short lastRet = reader.LastRet;
            Console.WriteLine("{0}: {1} (LastRet {2})", name, result, lastRet);
            if (lastRet != 0) {
                Console.WriteLine("{0} failed", name);
                Environment.Exit(1);
            }
        }
    }
}
