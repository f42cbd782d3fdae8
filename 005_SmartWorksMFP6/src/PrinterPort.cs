/*
 * Manages Windows printer ports through WMI and the spooler API. SetPrintersPort and
 * GetPrinterPortName find printers with a WQL LIKE query on the name, then write or read their
 * PortName. CreateEthernetPort normalises an IPv4 address, checks for an existing TCP/IP port of
 * that name, and creates one only if none exists. GetPortNames calls EnumPortsA twice and keeps
 * only network-monitor ports, and GetPortList copies that result into a caller's list.
 * FindComPorts lists serial ports separately, from Plug and Play device captions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Management;
using System.Text.RegularExpressions;

namespace SmartWorks_MFP6 {
  class PrinterPort {

    /// <summary>
    /// With Level 2 this fills a buffer with PORT_INFO_2 records, puts the required byte count in
    /// pcbNeeded and the record count in pcReturned, and returns nonzero on success.
    /// </summary>
    [DllImport("winspool.drv", EntryPoint = "EnumPortsA", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
    public static extern int EnumPorts(string pName, int Level, IntPtr lpbPorts, int cbBuf, ref int pcbNeeded, ref int pcReturned);


    /// <summary>
    /// Default scope shared by CreateEthernetPort and CheckPrinterPort, so the existence check and
    /// the creation query the same namespace.
    /// </summary>
    ManagementScope managementScope = new ManagementScope();

    /// <summary>
    /// Backslashes are doubled before quotes are escaped, so the backslashes added for quotes are
    /// not doubled again; for example a\b'c becomes a\\b\'c, and null becomes "".
    /// </summary>
    private static string EscapeWql(string value) {
      if (value == null) {
        return "";
      }
      return value.Replace("\\", "\\\\").Replace("'", "\\'");
    }

    public bool SetPrintersPort(string printerName, string portName) {
      bool isPortChanged = false;

      // The leading % matches every printer whose name ends with printerName, so all such printers
      // get the new port, not only an exact match.
      string queryString = string.Format(
                   "SELECT * from Win32_Printer WHERE Name LIKE '%{0}'", EscapeWql(printerName));
      ManagementScope Mscope = new ManagementScope(@"\root\cimv2");
      Mscope.Connect();

      ManagementObjectSearcher searcher =
      new ManagementObjectSearcher(queryString);

      foreach (ManagementObject printer in searcher.Get()) {
        printer["PortName"] = portName;
        // Put writes the changed PortName back; the result is true if at least one printer was
        // updated and false if none matched.
        printer.Put();
        isPortChanged = true;
      }
      return isPortChanged;
    }

    public bool CreateEthernetPort(string name, string ip) {
      String firstOct = null;
      String secondOct = null;
      String thirdOct = null;
      String fourthOct = null;

      String IP;
      String[] arrOctets = ip.Split(new char[] { '.' });
      if (arrOctets.Length == 4) {
        for (int i = 0; i < 4; i++) {
          String octet = arrOctets[i];
          do {
            if (octet.Length > 1 && octet.StartsWith("0")) {
              octet = octet.Remove(0, 1);
            }
          } while (octet.Length > 1 && octet.StartsWith("0"));

          switch (i) {
            case (0):
              firstOct = octet;
              break;
            case (1):
              secondOct = octet;
              break;
            case (2):
              thirdOct = octet;
              break;
            case (3):
              fourthOct = octet;
              break;
          }
        }
      }

      // If the input did not split into four non-blank parts, it is used unchanged as the host
      // address.
      if (String.IsNullOrWhiteSpace(firstOct) ||
          String.IsNullOrWhiteSpace(secondOct) ||
          String.IsNullOrWhiteSpace(thirdOct) ||
          String.IsNullOrWhiteSpace(fourthOct)) {
        IP = ip;
      } else {
        IP = firstOct + "." + secondOct + "." + thirdOct + "." + fourthOct;
      }


      // An existing TCP/IP port with this name counts as success and is left untouched, even if
      // its address differs from ip.
      if (CheckPrinterPort(name)) {
        return true;
      }

      ManagementClass managementClass = new ManagementClass(managementScope,
        new ManagementPath("Win32_TCPIPPrinterPort"), new ObjectGetOptions());

      managementClass.Get();

      ManagementObject printerPort = managementClass.CreateInstance();

      printerPort.SetPropertyValue("Name", name);
      // In Win32_TCPIPPrinterPort, Protocol 1 is raw printing; with port 9100 and SNMP off, this
      // gives a plain raw socket port.
      printerPort.SetPropertyValue("Protocol", 1);
      printerPort.SetPropertyValue("HostAddress", IP);
      printerPort.SetPropertyValue("PortNumber", 9100);
      printerPort.SetPropertyValue("SNMPEnabled", false);
      printerPort.Put();

      return true;
    }

    public string GetPrinterPortName(string printerName) {
      string queryString = string.Format(
                   "SELECT * from Win32_Printer WHERE Name LIKE '%{0}'", EscapeWql(printerName));

      ManagementObjectSearcher searcher =
      new ManagementObjectSearcher("root\\CIMV2", queryString, new EnumerationOptions() {
        ReturnImmediately = false, UseAmendedQualifiers = true, EnsureLocatable = true,
        DirectRead = true, EnumerateDeep = true });

      string port = "";

      foreach (ManagementObject printer in searcher.Get()) {
        // LIKE also matches names that only end with printerName, so an exact check is needed; the
        // first exact match with a non-null PortName wins, otherwise "" is returned.
        if (printer.GetPropertyValue("Name").ToString() == printerName) {
          var portTemp = printer.GetPropertyValue("PortName");
          if (portTemp != null) {
            port = portTemp.ToString();
            break;
          }
        }
      }

      return port;

    }

    /// <summary>
    /// Compares each TCP/IP port's name to the argument with exact, case-sensitive string equality.
    /// </summary>
    private bool CheckPrinterPort(string PrinterPortName) {
      bool portExist = false;

      ObjectQuery printerPortQuery = new ObjectQuery("SELECT * FROM Win32_TCPIPPrinterPort");
      ManagementObjectSearcher printerPortSearcher = new ManagementObjectSearcher(managementScope, printerPortQuery);

      foreach (ManagementObject printerPort in printerPortSearcher.Get()) {
        if (printerPort["Name"].ToString() == PrinterPortName) {
          return true;
        }
      }
      return portExist;
    }

    public void GetPortList(List<string> portList) {
      portList.Clear();
      List<string> comPorts = GetPortNames();
      foreach (var cp in comPorts) {
        portList.Add(cp);
      }
    }

    /// <summary>
    /// Turns a caption such as "USB Serial Device (COM3)" into "COM3"; only devices reporting
    /// ConfigManagerErrorCode 0 are searched.
    /// </summary>
    public static List<string> FindComPorts() {
      using (var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_PnPEntity WHERE ConfigManagerErrorCode = 0")) {
        return searcher.Get()
                     .OfType<ManagementBaseObject>()
                     .Select(port => Regex.Match(port["Caption"].ToString(), @"\((COM\d*)\)"))
                     .Where(match => match.Success)
                     .Select(match => match.Groups[1].Value)
                     .ToList();
      }
    }

    /// <summary>
    /// Appends the Name of each object returned by the query in the given namespace, without
    /// clearing portList first.
    /// </summary>
    void QueryWMIPorts(string query, string root, List<string> portList) {

      ManagementObjectSearcher searcher =
        new ManagementObjectSearcher(root, query, new EnumerationOptions() {
          ReturnImmediately = false, UseAmendedQualifiers = true, EnsureLocatable = true,
          DirectRead = true, EnumerateDeep = true });

      foreach (ManagementObject printer in searcher.Get()) {
        var val = printer.GetPropertyValue("Name");
        if (val != null) {
          string portName = val.ToString();
          portList.Add(portName);
        }
      }
    }

    /// <summary>
    /// The field order mirrors the native PORT_INFO_2 record, and the struct's default Ansi strings
    /// match EnumPortsA, so Marshal.PtrToStructure can read records straight from the buffer.
    /// </summary>
    public struct PORT_INFO_2 {
      public string pPortName;
      public string pMonitorName;
      public string pDescription;
      public PortType fPortType;
      internal int Reserved;
    }

    [Flags]
    public enum PortType {
      write = 0x1,
      read = 0x2,
      redirected = 0x4,
      net_attached = 0x8
    }

    public List<string> GetPortNames() {
      int pcbNeeded = 0;
      int pcReturned = 0;
      


      System.IntPtr pPorts = System.IntPtr.Zero;
      System.IntPtr tPorts = System.IntPtr.Zero;
      List<string> ports = new List<string>();

      PORT_INFO_2[] info = null;

      //First, pass null pointers to determine how large a buffer we need 
      EnumPorts("", 2, pPorts, 0, ref pcbNeeded, ref pcReturned);

      try {
        // The first call passed a zero-size buffer only to learn pcbNeeded; one extra byte is
        // allocated beyond that.
        pPorts = Marshal.AllocHGlobal((System.Convert.ToInt32(pcbNeeded + 1)));

        // The records sit back to back in the buffer, so the pointer advances by the managed size
        // of PORT_INFO_2 for each one.
        if (EnumPorts("", 2, pPorts, pcbNeeded, ref pcbNeeded, ref pcReturned) != 0) {
          tPorts = pPorts;

          info = new PORT_INFO_2[pcReturned];

          for (var i = 0; i < pcReturned; i++) {
            info[i] = (PORT_INFO_2)Marshal.PtrToStructure(tPorts, typeof(PORT_INFO_2));
            tPorts += Marshal.SizeOf(typeof(PORT_INFO_2));
          }

          tPorts = System.IntPtr.Zero;
        }

        // Only ports whose monitor is "Dynamic Print Monitor" or "TCPMON.DLL" are returned; local,
        // COM and other ports are dropped.
        for (int i = 0; i < pcReturned; i++) {
          if (info[i].pMonitorName == "Dynamic Print Monitor"
                  || info[i].pMonitorName == "TCPMON.DLL") {
            ports.Add(info[i].pPortName);
          }
        }

        return ports;
      } catch (Exception ex) {
        System.Console.WriteLine(String.Format("Error getting available ports: {0}", ex.Message));
        System.Console.ReadLine();
        return null;
      } finally {
        // The unmanaged buffer is freed on every path, including the early return and the
        // exception path.
        if (pPorts != System.IntPtr.Zero) {
          Marshal.FreeHGlobal(pPorts);
          pPorts = tPorts = System.IntPtr.Zero;
        }
      }
    }
  }
}
