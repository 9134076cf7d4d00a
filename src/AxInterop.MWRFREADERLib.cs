/*
 * Exposes a COM ActiveX control to Windows Forms by wrapping it in an AxHost subclass whose
 * members forward one-to-one to the control's IMwRFCtrl interface. AxHost creates the control from
 * the class ID given to the base constructor and then calls AttachInterfaces, which stores the
 * interface in a private field. Every property and method reads that field and throws
 * InvalidActiveXStateException, naming itself, while it is null. Otherwise it passes its arguments
 * through unchanged and returns the control's result. The control must therefore be created and
 * attached before any member here is used.
 */
namespace AxMWRFREADERLib 
{
    using System;
    using System.ComponentModel;
    using System.Drawing.Design;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;
    using System.Windows.Forms;
    
    
    /// <summary>
    /// The GUID here and the one passed to the base constructor name the same class, so keep the
    /// two identical when either changes.
    /// </summary>
    [DesignTimeVisible(true)]
    [AxHost.ClsidAttribute("{524bfa54-1715-4436-b2b9-dc5e248bc1c3}")]
    public class AxMwRFCtrl : AxHost {
        /// <summary>
        /// Written only by AttachInterfaces; stays null if that attach fails.
        /// </summary>
        private MWRFREADERLib.IMwRFCtrl ocx;
        
        /// <summary>
        /// AxHost takes the class ID without braces and uses it to instantiate the ActiveX object
        /// once the host is created.
        /// </summary>
        public AxMwRFCtrl() : 
                base("524bfa54-1715-4436-b2b9-dc5e248bc1c3") {
        }
        
        /// <summary>
        /// Hidden from designer serialization, so the form designer never emits code that reads
        /// this value; it only reports what the control returns.
        /// </summary>
        [DispId(1)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual short LastRet {
            get {
                if ((ocx == null)) {
                    // PropertyGet tells the caller that a property read, not a method call,
                    // happened before the control was attached.
                    throw new AxHost.InvalidActiveXStateException("LastRet", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return ocx.LastRet;
            }
        }
        
        public virtual void CloseReader() {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("CloseReader", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.CloseReader();
        }
        
        /// <summary>
        /// The returned string comes straight from the control; the wrapper neither checks nor
        /// parses it.
        /// </summary>
        public virtual string OpenCard(short mode) {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("OpenCard", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.OpenCard(mode);
        }
        
        public virtual void CloseCard() {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("CloseCard", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.CloseCard();
        }
        
        public virtual void RF_Beep(short _msec) {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("RF_Beep", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.RF_Beep(_msec);
        }
        
        /// <summary>
        /// key is passed by ref, so the control can write into the caller's variable, and the
        /// caller's string may differ after the call returns.
        /// </summary>
        public virtual void RF_LoadKey(short mode, short secnr, ref string key) {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("RF_LoadKey", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.RF_LoadKey(mode, secnr, ref key);
        }
        
        public virtual void RF_Authentication(short mode, short secnr) {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("RF_Authentication", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.RF_Authentication(mode, secnr);
        }
        
        public virtual string MF_Read(short blocknr) {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("MF_Read", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.MF_Read(blocknr);
        }
        
        /// <summary>
        /// Like RF_LoadKey, databuff is by ref, so the caller's buffer variable can be replaced by
        /// the control.
        /// </summary>
        public virtual void MF_Write(short blocknr, ref string databuff) {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("MF_Write", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.MF_Write(blocknr, ref databuff);
        }
        
        public virtual void MF_InitValue(short blocknr, int val) {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("MF_InitValue", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.MF_InitValue(blocknr, val);
        }
        
        public virtual int MF_ReadValue(short blocknr) {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("MF_ReadValue", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.MF_ReadValue(blocknr);
        }
        
        public virtual void MF_Increment(short blocknr, int val) {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("MF_Increment", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.MF_Increment(blocknr, val);
        }
        
        public virtual void MF_Decrement(short blocknr, int val) {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("MF_Decrement", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.MF_Decrement(blocknr, val);
        }
        
        public virtual void MF_Restore(short blocknr) {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("MF_Restore", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.MF_Restore(blocknr);
        }
        
        public virtual void MF_Transfer(short blocknr) {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("MF_Transfer", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.MF_Transfer(blocknr);
        }
        
        public virtual void MF_Reset(short _msec) {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("MF_Reset", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.MF_Reset(_msec);
        }
        
        /// <summary>
        /// baud is a single byte handed to the control as is; the wrapper applies no range check.
        /// </summary>
        public virtual string MF_Sam_rst(byte baud) {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("MF_Sam_rst", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.MF_Sam_rst(baud);
        }
        
        /// <summary>
        /// Both the return value and the by-ref samblock can carry data back from the control.
        /// </summary>
        public virtual string MF_Sam_trn(ref string samblock) {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("MF_Sam_trn", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.MF_Sam_trn(ref samblock);
        }
        
        public virtual string OpenReader() {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("OpenReader", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.OpenReader();
        }
        
        /// <summary>
        /// hexLen is forwarded separately from hex, and nothing here checks that it matches the
        /// string's actual length.
        /// </summary>
        public virtual string MF_hex_a(ref string hex, short hexLen) {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("MF_hex_a", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.MF_hex_a(ref hex, hexLen);
        }
        
        /// <summary>
        /// As with MF_hex_a, the length argument is not reconciled with str before forwarding.
        /// </summary>
        public virtual string MF_a_hex(ref string str, short strLen) {
            if ((ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("MF_a_hex", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.MF_a_hex(ref str, strLen);
        }
        
        /// <summary>
        /// AxHost calls this after creating the control and before its members are used.
        /// </summary>
        protected override void AttachInterfaces() {
            try {
                // The cast fails if the object does not implement IMwRFCtrl. The empty catch
                // swallows that failure and leaves ocx null, so every later call throws
                // InvalidActiveXStateException.
                ocx = ((MWRFREADERLib.IMwRFCtrl)(this.GetOcx()));
            }
            catch (Exception) {
            }
        }
    }
}
