namespace Tests
{
    using System.Reflection;
    using System.Windows.Forms;
    using AxMWRFREADERLib;
    using MWRFREADERLib;
    using Xunit;


    public class AxMwRFCtrlTests {
        /// <summary>
        /// A control with the stand-in attached, its reader and card open and the sector authenticated
        /// with the default key A.
        /// </summary>
        private static AxMwRFCtrl Authenticated(short sector) {
            AxMwRFCtrl reader = new AxMwRFCtrl();
            MwRFCtrl.AttachTo(reader);
            string key = "FFFFFFFFFFFF";
            reader.OpenReader();
            reader.OpenCard(1);
            reader.RF_LoadKey(0, sector, ref key);
            reader.RF_Authentication(0, sector);
            // LastRet holds only the status of the last call. A failure in an earlier step still
            // shows up here, because authentication needs both an open card and a loaded key.
            Assert.Equal(0, reader.LastRet);
            return reader;
        }

        [Fact]
        public void ReaderOpensBeepsResetsAndCloses() {
            AxMwRFCtrl reader = Authenticated(0);
            Assert.NotEmpty(reader.OpenReader());
            reader.RF_Beep(10);
            Assert.Equal(0, reader.LastRet);
            Assert.NotEmpty(reader.MF_Read(1));
            reader.MF_Reset(10);
            Assert.Equal(0, reader.LastRet);
            reader.MF_Read(1);
            Assert.NotEqual(0, reader.LastRet);
            reader.CloseReader();
            // CloseReader clears the open flag, so even RF_Beep, which needs nothing else, fails
            // after it.
            reader.RF_Beep(10);
            Assert.NotEqual(0, reader.LastRet);
        }

        [Fact]
        public void CardSerialIsTheStartOfBlockZeroAndClosedCardFails() {
            AxMwRFCtrl reader = Authenticated(0);
            // Opening the card again drops the authentication, which is why the sector is
            // authenticated again before block 0 is read. The serial is 4 random bytes, shown as 8
            // hex digits.
            string serial = reader.OpenCard(1);
            Assert.Matches("^[0-9A-F]{8}$", serial);
            reader.RF_Authentication(0, 0);
            Assert.StartsWith(serial, reader.MF_Read(0));
            reader.CloseCard();
            reader.MF_Read(0);
            Assert.NotEqual(0, reader.LastRet);
        }

        [Fact]
        public void WrongKeyFailsAuthentication() {
            AxMwRFCtrl reader = Authenticated(1);
            string key = "A0A1A2A3A4A5";
            // RF_LoadKey checks only its arguments, so loading the wrong key succeeds. The
            // mismatch with the trailer's FFFFFFFFFFFF appears only at authentication.
            reader.RF_LoadKey(0, 1, ref key);
            Assert.Equal(0, reader.LastRet);
            reader.RF_Authentication(0, 1);
            Assert.NotEqual(0, reader.LastRet);
        }

        [Fact]
        public void BlocksReadBackAsWritten() {
            AxMwRFCtrl reader = Authenticated(1);
            // Blocks 4 and 5 both lie in sector 1, which is authenticated.
            string first = "00112233445566778899AABBCCDDEEFF", second = "FFEEDDCCBBAA99887766554433221100";
            reader.MF_Write(4, ref first);
            reader.MF_Write(5, ref second);
            Assert.Equal(first, reader.MF_Read(4));
            Assert.Equal(second, reader.MF_Read(5));
            Assert.Equal(0, reader.LastRet);
        }

        [Fact]
        public void ValueBlocksAddSubtractAndCopy() {
            AxMwRFCtrl reader = Authenticated(2);
            // Block 8 becomes a value block holding 100. Increment puts 120 in the transfer
            // buffer, and Transfer writes it to block 9. Decrement of block 9 then gives 115,
            // which goes back into 9. Restore copies the unchanged 100 from block 8 into the
            // buffer, and Transfer puts it in block 10.
            reader.MF_InitValue(8, 100);
            reader.MF_Increment(8, 20);
            reader.MF_Transfer(9);
            reader.MF_Decrement(9, 5);
            reader.MF_Transfer(9);
            Assert.Equal(115, reader.MF_ReadValue(9));
            reader.MF_Restore(8);
            reader.MF_Transfer(10);
            Assert.Equal(100, reader.MF_ReadValue(10));
            Assert.Equal(0, reader.LastRet);
        }

        [Fact]
        public void SamResetsAndAnswersGetChallenge() {
            AxMwRFCtrl reader = Authenticated(0);
            Assert.NotEmpty(reader.MF_Sam_rst(0));
            Assert.Equal(0, reader.LastRet);
            // CLA 00, INS 84, P1 and P2 00, Le 08: eight random bytes come back as 16 hex digits,
            // followed by the status 9000.
            string apdu = "0084000008";
            Assert.Matches("^[0-9A-F]{16}9000$", reader.MF_Sam_trn(ref apdu));
        }

        [Fact]
        public void TextAndHexConvertBothWays() {
            AxMwRFCtrl reader = Authenticated(0);
            string text = "hello card";
            // Only the first 5 characters are converted. Appending 20 gives 12 digits, and hexLen
            // 10 keeps just the first ten, so the trailing space is never decoded.
            string hex = reader.MF_a_hex(ref text, 5);
            Assert.Equal("68656C6C6F", hex);
            hex += "20";
            Assert.Equal("hello", reader.MF_hex_a(ref hex, 10));
        }

        [Fact]
        public void ControlThatNoHostAttachedThrows() {
            AxMwRFCtrl reader = new AxMwRFCtrl();
            Assert.Throws<AxHost.InvalidActiveXStateException>(() => reader.OpenReader());
            // Calling AttachInterfaces directly, without a COM host, still leaves the control
            // unusable, so both a method and the LastRet property keep throwing.
            typeof(AxMwRFCtrl).GetMethod("AttachInterfaces", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(reader, null);
            Assert.Throws<AxHost.InvalidActiveXStateException>(() => reader.OpenReader());
            Assert.Throws<AxHost.InvalidActiveXStateException>(() => reader.LastRet);
        }
    }
}
