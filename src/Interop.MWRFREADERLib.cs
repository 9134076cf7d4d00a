/*
 * Declares the reader control's members: opening and closing the reader and the card, loading a
 * sector key and authenticating with it, reading and writing 16-byte blocks as hex, working on
 * value blocks through a transfer buffer, exchanging hex APDUs with the SAM slot, and converting
 * between text and hex. LastRet reports the status of the last call.
 */
namespace MWRFREADERLib
{
    /// <summary>
    /// The interface of the reader's ActiveX control that AxMWRFREADERLib.AxMwRFCtrl forwards to.
    /// </summary>
    public interface IMwRFCtrl {
        short LastRet { get; }
        string OpenReader();
        void CloseReader();
        string OpenCard(short mode);
        void CloseCard();
        void RF_Beep(short _msec);
        void RF_LoadKey(short mode, short secnr, ref string key);
        void RF_Authentication(short mode, short secnr);
        string MF_Read(short blocknr);
        void MF_Write(short blocknr, ref string databuff);
        void MF_InitValue(short blocknr, int val);
        int MF_ReadValue(short blocknr);
        void MF_Increment(short blocknr, int val);
        void MF_Decrement(short blocknr, int val);
        void MF_Restore(short blocknr);
        void MF_Transfer(short blocknr);
        void MF_Reset(short _msec);
        string MF_Sam_rst(byte baud);
        string MF_Sam_trn(ref string samblock);
        string MF_hex_a(ref string hex, short hexLen);
        string MF_a_hex(ref string str, short strLen);
    }
}
