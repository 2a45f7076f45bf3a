/*
 * Declares the COM IDispatch interface under its standard interface ID, so managed code can call
 * late-bound automation methods on a COM object directly.
 */
using System;
using System.Runtime.InteropServices;

namespace Zaltenor.SmartFormats.Converters
{
    /// <summary>
    /// Declared as IUnknown-based, so the four methods map in declared order onto the vtable slots
    /// after IUnknown, and reordering them would call the wrong slots.
    /// </summary>
    [ComImport, Guid("00020400-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IDispatch
    {
        [PreserveSig]
        int GetTypeInfoCount(out int Count);
        /// <summary>
        /// Without PreserveSig, a failing HRESULT is thrown as an exception and the type info
        /// itself is the return value.
        /// </summary>
        System.Runtime.InteropServices.ComTypes.ITypeInfo GetTypeInfo([MarshalAs(UnmanagedType.U4)] int iTInfo, [MarshalAs(UnmanagedType.U4)] int lcid);
        [PreserveSig]
        int GetIDsOfNames(
        ref Guid riid, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr)] string[] rgsNames, int cNames, int lcid, [MarshalAs(UnmanagedType.LPArray)] int[] rgDispId);

        [PreserveSig]
        int Invoke(
            int dispIdMember,
            ref Guid riid,
            [MarshalAs(UnmanagedType.U4)] int lcid,
            [MarshalAs(UnmanagedType.U4)] int dwFlags,
            ref System.Runtime.InteropServices.ComTypes.DISPPARAMS pDispParams,
            [Out, MarshalAs(UnmanagedType.LPArray)] object[] pVarResult,
            ref System.Runtime.InteropServices.ComTypes.EXCEPINFO pExcepInfo,
            [Out, MarshalAs(UnmanagedType.LPArray)] IntPtr[] pArgErr);
    }
}
