/*
 * Declares callback delegate types; those marked Cdecl can be handed to native code as cdecl
 * function pointers, while the two unmarked ones use the platform default.
 */
using System.Runtime.InteropServices;

namespace SmartWorks_MFP6
{
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void MFPPrinerDllPrinterStatusChange(int value, int detail, int errorCode);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void MFPPrinerDllMonitorErrorCallback(int value);
    public delegate void ScannerUtillCallBack(int value);
    internal delegate void USBChangeDelegate();
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate bool MFPPrinterMaintenanceCallback(int value, int detail);
}
