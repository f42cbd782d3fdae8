using System.Runtime.InteropServices;

namespace TELSALIA.Logic.TaskWrapper.Printer
{
    public enum PrinterCommandType
    {
        CONFIGURE,
    }

    /// <summary>
    /// A printer on the network: its address goes in, the engine fills in its name.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct NetworkPrinterItem
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string ipAddress;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string name;
    }

    /// <summary>
    /// The printers the engine found on the network: the first count of items.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct NetworkPrinterList
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public NetworkPrinterItem[] items;

        public int count;
    }

    /// <summary>
    /// A printer queue (an installed printer) by name.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct PrinterQueueItem
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string name;
    }

    /// <summary>
    /// The installed printers the engine prints to: the first count of items.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct PrinterQueueList
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public PrinterQueueItem[] items;

        public int count;

        public static PrinterQueueList Default
        {
            get { return new PrinterQueueList() { items = new PrinterQueueItem[64], count = 0 }; }
        }
    }
}
