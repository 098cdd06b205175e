/*
 * Declares the dispatch event interface that the control raises and the sink helper implements to
 * receive each event.
 */
namespace MSWinsockLib
{
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Dispatch-only, so the control reaches each method by its DispId through IDispatch rather
    /// than by vtable slot; declaration order does not matter, but the DispIds must match what the
    /// control sends.
    /// </summary>
    [Guid("248DD893-BB45-11cf-9ABC-0080C7E7B78D"), TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDispatchable), DefaultMember("DataArrival"), ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface DMSWinsockControlEvents
    {
        /// <summary>
        /// Description and CancelDisplay are by ref, which lets a handler change the message and
        /// the cancel flag the control sees after the call.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(6)]
        void Error(short Number, [MarshalAs(UnmanagedType.BStr)] ref string Description, int Scode, [MarshalAs(UnmanagedType.BStr)] string Source, [MarshalAs(UnmanagedType.BStr)] string HelpFile, int HelpContext, ref bool CancelDisplay);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(0)]
        void DataArrival(int bytesTotal);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(1)]
        void Connect();
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(2)]
        void ConnectionRequest(int requestID);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(5)]
        void Close();
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(3)]
        void SendProgress(int bytesSent, int bytesRemaining);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(4)]
        void SendComplete();
    }
}
