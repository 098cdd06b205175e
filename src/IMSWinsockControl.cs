/*
 * Declares the control's callable methods, each reached through COM by the DispId on its
 * attribute.
 */
namespace MSWinsockLib
{
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [DefaultMember("_RemoteHost"), Guid("248dd892-bb45-11cf-9abc-0080c7e7b78d"), ComImport, TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface IMSWinsockControl
    {
        [MethodImpl(MethodImplOptions.InternalCall), TypeLibFunc(TypeLibFuncFlags.FHidden), DispId(-552)]
        void AboutBox();
        /// <summary>
        /// Both arguments are optional objects marshalled as VARIANTs, so either can be left out
        /// and any value convertible to a VARIANT can be passed.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x40)]
        void Connect([In, MarshalAs(UnmanagedType.Struct), Optional] object RemoteHost, [In, Optional, MarshalAs(UnmanagedType.Struct)] object RemotePort);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x41)]
        void Listen();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x42)]
        void Accept([In] int requestID);
        /// <summary>
        /// data is marshalled as a VARIANT, so the call accepts any object that converts to one.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x43)]
        void SendData([In, MarshalAs(UnmanagedType.Struct)] object data);
        /// <summary>
        /// data is passed by ref in both directions: the caller supplies an object and reads back
        /// what the control stores in it. type and maxLen are optional VARIANTs.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x44)]
        void GetData([In, Out, MarshalAs(UnmanagedType.Struct)] ref object data, [In, MarshalAs(UnmanagedType.Struct), Optional] object type, [In, Optional, MarshalAs(UnmanagedType.Struct)] object maxLen);
        /// <summary>
        /// Takes the same arguments as GetData, and data is likewise written back through the ref
        /// parameter.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x45)]
        void PeekData([In, Out, MarshalAs(UnmanagedType.Struct)] ref object data, [In, Optional, MarshalAs(UnmanagedType.Struct)] object type, [In, Optional, MarshalAs(UnmanagedType.Struct)] object maxLen);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(70)]
        void Close();
        /// <summary>
        /// LocalPort and LocalIP are both optional, so either one can be omitted.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x47)]
        void Bind([In, MarshalAs(UnmanagedType.Struct), Optional] object LocalPort, [In, Optional, MarshalAs(UnmanagedType.Struct)] object LocalIP);
    }
}
