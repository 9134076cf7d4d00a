// Stand-in for the reader's ActiveX control, the reader, one 1K card in its field (16 sectors of
// 4 blocks of 16 bytes) and a SAM in its slot, none of which is on this machine. AttachTo does the
// ActiveX host's part of attaching it to an AxMwRFCtrl. LastRet is 0 after a call that succeeded
// and 1 after one that failed.
namespace MWRFREADERLib
{
    using System;
    using System.Linq;
    using System.Reflection;
    using System.Text;


    public class MwRFCtrl : IMwRFCtrl {
        private readonly Random random = new Random();
        private readonly byte[][] blocks = new byte[64][];
        private readonly string[,] loadedKeys = new string[16, 2];
        private bool readerOpen, cardOpen, samReset;
        private int authenticated = -1;
        private int? transferBuffer;
        private short lastRet;

        public MwRFCtrl() {
            for (int i = 0; i < 64; i++) {
                blocks[i] = i % 4 == 3 ? Parse("FFFFFFFFFFFFFF078069FFFFFFFFFFFF") : new byte[16];
            }
            byte[] serial = new byte[4];
            random.NextBytes(serial);
            serial.CopyTo(blocks[0], 0);
        }

        /// <summary>
        /// Puts a new stand-in into the control's field ocx, as AttachInterfaces does under a COM host.
        /// </summary>
        public static MwRFCtrl AttachTo(AxMWRFREADERLib.AxMwRFCtrl control) {
            MwRFCtrl ocx = new MwRFCtrl();
            typeof(AxMWRFREADERLib.AxMwRFCtrl).GetField("ocx", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(control, ocx);
            return ocx;
        }

        public short LastRet {
            get {
                return lastRet;
            }
        }

        public string OpenReader() {
            readerOpen = Check(true);
            return "RF reader stand-in 1.0";
        }

        public void CloseReader() {
            Check(true);
            readerOpen = cardOpen = samReset = false;
            authenticated = -1;
        }

        public string OpenCard(short mode) {
            cardOpen = Check(readerOpen);
            authenticated = -1;
            return cardOpen ? Hex(blocks[0], 0, 4) : "";
        }

        public void CloseCard() {
            Check(readerOpen);
            cardOpen = false;
            authenticated = -1;
        }

        public void RF_Beep(short _msec) {
            Check(readerOpen);
        }

        public void MF_Reset(short _msec) {
            CloseCard();
        }

        public void RF_LoadKey(short mode, short secnr, ref string key) {
            byte[] bytes = Parse(key);
            if (Check(readerOpen && (mode == 0 || mode == 4) && secnr >= 0 && secnr < 16 && bytes != null && bytes.Length == 6)) {
                loadedKeys[secnr, mode / 4] = Hex(bytes, 0, 6);
            }
        }

        public void RF_Authentication(short mode, short secnr) {
            bool ok = cardOpen && (mode == 0 || mode == 4) && secnr >= 0 && secnr < 16
                && Hex(blocks[secnr * 4 + 3], mode == 0 ? 0 : 10, 6) == loadedKeys[secnr, mode / 4];
            authenticated = Check(ok) ? secnr : -1;
        }

        public string MF_Read(short blocknr) {
            return Check(CanUse(blocknr)) ? Hex(blocks[blocknr], 0, 16) : "";
        }

        /// <summary>
        /// Any block of the authenticated sector is overwritten as given here, block 0 and the
        /// sector trailer included, whereas a real 1K card keeps block 0 read-only and lets the
        /// access bits in each trailer decide which writes it accepts.
        /// </summary>
        public void MF_Write(short blocknr, ref string databuff) {
            byte[] bytes = Parse(databuff);
            if (Check(CanUse(blocknr) && bytes != null && bytes.Length == 16)) {
                blocks[blocknr] = bytes;
            }
        }

        public void MF_InitValue(short blocknr, int val) {
            if (Check(CanUse(blocknr))) {
                blocks[blocknr] = ValueBlock(val, blocknr);
            }
        }

        public int MF_ReadValue(short blocknr) {
            return Check(IsValue(blocknr)) ? BitConverter.ToInt32(blocks[blocknr], 0) : 0;
        }

        public void MF_Increment(short blocknr, int val) {
            Buffer(blocknr, val);
        }

        public void MF_Decrement(short blocknr, int val) {
            Buffer(blocknr, -val);
        }

        public void MF_Restore(short blocknr) {
            Buffer(blocknr, 0);
        }

        public void MF_Transfer(short blocknr) {
            if (Check(CanUse(blocknr) && transferBuffer.HasValue)) {
                blocks[blocknr] = ValueBlock(transferBuffer.Value, blocknr);
            }
        }

        public string MF_Sam_rst(byte baud) {
            samReset = Check(readerOpen);
            return samReset ? "3B00" : "";
        }

        /// <summary>
        /// GET CHALLENGE (INS 84) answers Le random bytes and 9000; any other instruction 6D00.
        /// </summary>
        public string MF_Sam_trn(ref string samblock) {
            byte[] apdu = Parse(samblock);
            if (!Check(readerOpen && samReset && apdu != null && apdu.Length >= 4)) {
                return "";
            }
            if (apdu[1] != 0x84) {
                return "6D00";
            }
            byte[] challenge = new byte[apdu.Length > 4 ? apdu[4] : 0];
            random.NextBytes(challenge);
            return Hex(challenge, 0, challenge.Length) + "9000";
        }

        public string MF_hex_a(ref string hex, short hexLen) {
            byte[] bytes = hex != null && hexLen >= 0 && hexLen <= hex.Length ? Parse(hex.Substring(0, hexLen)) : null;
            return Check(bytes != null) ? Encoding.Default.GetString(bytes) : "";
        }

        public string MF_a_hex(ref string str, short strLen) {
            if (!Check(str != null && strLen >= 0 && strLen <= str.Length)) {
                return "";
            }
            byte[] bytes = Encoding.Default.GetBytes(str.Substring(0, strLen));
            return Hex(bytes, 0, bytes.Length);
        }

        private bool Check(bool ok) {
            lastRet = (short)(ok ? 0 : 1);
            return ok;
        }

        /// <summary>
        /// Puts the value block's value plus change into the card's transfer buffer.
        /// </summary>
        private void Buffer(short blocknr, int change) {
            if (Check(IsValue(blocknr))) {
                transferBuffer = BitConverter.ToInt32(blocks[blocknr], 0) + change;
            }
        }

        private bool CanUse(short blocknr) {
            return cardOpen && blocknr >= 0 && blocknr < 64 && blocknr / 4 == authenticated;
        }

        private bool IsValue(short blocknr) {
            return CanUse(blocknr) && blocks[blocknr].SequenceEqual(ValueBlock(BitConverter.ToInt32(blocks[blocknr], 0), blocks[blocknr][12]));
        }

        /// <summary>
        /// Value, inverted value, value as 4-byte little-endian ints, then address, inverted, address, inverted.
        /// </summary>
        private static byte[] ValueBlock(int val, int address) {
            byte[] value = BitConverter.GetBytes(val), block = new byte[16];
            for (int i = 0; i < 4; i++) {
                block[i] = block[i + 8] = value[i];
                block[i + 4] = (byte)~value[i];
                block[12 + i] = (byte)(i % 2 == 0 ? address : ~address);
            }
            return block;
        }

        private static string Hex(byte[] bytes, int start, int count) {
            return BitConverter.ToString(bytes, start, count).Replace("-", "");
        }

        private static byte[] Parse(string hex) {
            if (hex == null || hex.Length % 2 != 0 || !hex.All(Uri.IsHexDigit)) {
                return null;
            }
            byte[] bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++) {
                bytes[i] = Convert.ToByte(hex.Substring(2 * i, 2), 16);
            }
            return bytes;
        }
    }
}
