/*
 * Declares the standard Bluetooth service-class and protocol UUIDs as static Guids, and binds the
 * Winsock functions in ws2_32.dll that the library's Bluetooth sockets use. The bound functions
 * cover startup and cleanup, socket creation, connect, bind, listen, accept, send, recv, select,
 * socket options, and service lookup and registration. Winsock needs WSAStartup to succeed before
 * any other call here and a matching WSACleanup at the end. A service lookup runs
 * WSALookupServiceBegin, then WSALookupServiceNext until it reports no more results, then
 * WSALookupServiceEnd. Each import sets SetLastError, so GetLastSocketError can read why a call
 * failed.
 */
using System;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
namespace DraraVex
{
  /// <summary>
  /// Every UUID here is built on the Bluetooth base UUID ending -0000-1000-8000-00805F9B34FB, and
  /// only the first field differs, holding the short assigned number; for example
  /// SerialPortServiceClass_UUID carries 0x1101.
  /// </summary>
  public class ServiceUUID{
    /// <summary>
    /// The string constructor parses the hex text, but Guid.ToByteArray yields the first three
    /// fields least significant byte first, so putting one of these on the wire needs the swap that
    /// OBEXTarget.NetworkOrder does.
    /// </summary>
    public static Guid ServiceDiscoveryServerServiceClassID_UUID 
      = new Guid( "00001000-0000-1000-8000-00805F9B34FB");
    public static Guid BrowseGroupDescriptorServiceClassID_UUID 
      = new Guid( "00001001-0000-1000-8000-00805F9B34FB");
    public static Guid PublicBrowseGroupServiceClass_UUID 
      = new Guid( "00001002-0000-1000-8000-00805F9B34FB");
    public static Guid SerialPortServiceClass_UUID 
      = new Guid( "00001101-0000-1000-8000-00805F9B34FB");
    public static Guid LANAccessUsingPPPServiceClass_UUID 
      = new Guid( "00001102-0000-1000-8000-00805F9B34FB");
    public static Guid DialupNetworkingServiceClass_UUID 
      = new Guid( "00001103-0000-1000-8000-00805F9B34FB");
    public static Guid IrMCSyncServiceClass_UUID 
      = new Guid( "00001104-0000-1000-8000-00805F9B34FB");
    public static Guid OBEXObjectPushServiceClass_UUID 
      = new Guid( "00001105-0000-1000-8000-00805F9B34FB");
    public static Guid OBEXFileTransferServiceClass_UUID 
      = new Guid( "00001106-0000-1000-8000-00805F9B34FB");
    public static Guid IrMCSyncCommandServiceClass_UUID 
      = new Guid( "00001107-0000-1000-8000-00805F9B34FB");
    public static Guid HeadsetServiceClass_UUID 
      = new Guid( "00001108-0000-1000-8000-00805F9B34FB");
    public static Guid CordlessTelephonyServiceClass_UUID 
      = new Guid( "00001109-0000-1000-8000-00805F9B34FB");
    public static Guid AudioSourceServiceClass_UUID 
      = new Guid( "0000110A-0000-1000-8000-00805F9B34FB");
    public static Guid AudioSinkServiceClass_UUID 
      = new Guid( "0000110B-0000-1000-8000-00805F9B34FB");
    public static Guid AVRemoteControlTargetServiceClass_UUID 
      = new Guid( "0000110C-0000-1000-8000-00805F9B34FB");
    public static Guid AdvancedAudioDistributionServiceClass_UUID 
      = new Guid( "0000110D-0000-1000-8000-00805F9B34FB");
    public static Guid VideoConferencingServiceClass_UUID 
      = new Guid( "0000110F-0000-1000-8000-00805F9B34FB");
    public static Guid IntercomServiceClass_UUID 
      = new Guid( "00001110-0000-1000-8000-00805F9B34FB");
    public static Guid FaxServiceClass_UUID 
      = new Guid( "00001111-0000-1000-8000-00805F9B34FB");
    public static Guid HeadsetAudioGatewayServiceClass_UUID 
      = new Guid( "00001112-0000-1000-8000-00805F9B34FB");
    public static Guid WAPServiceClass_UUID 
      = new Guid( "00001113-0000-1000-8000-00805F9B34FB");
    public static Guid WAPClientServiceClass_UUID 
      = new Guid( "00001114-0000-1000-8000-00805F9B34FB");
    public static Guid PANUServiceClass_UUID 
      = new Guid( "00001115-0000-1000-8000-00805F9B34FB");
    public static Guid NAPServiceClass_UUID 
      = new Guid( "00001116-0000-1000-8000-00805F9B34FB");
    public static Guid GNServiceClass_UUID 
      = new Guid( "00001117-0000-1000-8000-00805F9B34FB");
    public static Guid DirectPrintingServiceClass_UUID 
      = new Guid( "00001118-0000-1000-8000-00805F9B34FB");
    public static Guid ReferencePrintingServiceClass_UUID 
      = new Guid( "00001119-0000-1000-8000-00805F9B34FB");
    public static Guid ImagingServiceClass_UUID 
      = new Guid( "0000111A-0000-1000-8000-00805F9B34FB");
    public static Guid ImagingResponderServiceClass_UUID 
      = new Guid( "0000111B-0000-1000-8000-00805F9B34FB");
    public static Guid ImagingAutomaticArchiveServiceClass_UUID 
      = new Guid( "0000111C-0000-1000-8000-00805F9B34FB");
    public static Guid HandsfreeServiceClass_UUID 
      = new Guid( "0000111E-0000-1000-8000-00805F9B34FB");
    public static Guid ImagingReferenceObjectsServiceClass_UUID 
      = new Guid( "0000111D-0000-1000-8000-00805F9B34FB");
    public static Guid HandsfreeAudioGatewayServiceClass_UUID 
      = new Guid( "0000111F-0000-1000-8000-00805F9B34FB");
    public static Guid ReflectedUIServiceClass_UUID 
      = new Guid( "00001121-0000-1000-8000-00805F9B34FB");
    public static Guid BasicPringingServiceClass_UUID 
      = new Guid( "00001122-0000-1000-8000-00805F9B34FB");
    public static Guid PrintingStatusServiceClass_UUID 
      = new Guid( "00001123-0000-1000-8000-00805F9B34FB");
    public static Guid HumanInterfaceDeviceServiceClass_UUID 
      = new Guid( "00001124-0000-1000-8000-00805F9B34FB");
    public static Guid HardcopyCableReplacementServiceClass_UUID 
      = new Guid( "00001125-0000-1000-8000-00805F9B34FB");
    public static Guid HCRPrintServiceClass_UUID 
      = new Guid( "00001126-0000-1000-8000-00805F9B34FB");
    public static Guid HCRScanServiceClass_UUID 
      = new Guid( "00001127-0000-1000-8000-00805F9B34FB");
    public static Guid CommonISDNAccessServiceClass_UUID 
      = new Guid( "00001128-0000-1000-8000-00805F9B34FB");
    public static Guid VideoConferencingGWServiceClass_UUID 
      = new Guid( "00001129-0000-1000-8000-00805F9B34FB");
    public static Guid UDIMTServiceClass_UUID 
      = new Guid( "0000112A-0000-1000-8000-00805F9B34FB");
    public static Guid UDITAServiceClass_UUID 
      = new Guid( "0000112B-0000-1000-8000-00805F9B34FB");
    public static Guid AudioVideoServiceClass_UUID 
      = new Guid( "0000112C-0000-1000-8000-00805F9B34FB");
    public static Guid PnPInformationServiceClass_UUID 
      = new Guid( "00001200-0000-1000-8000-00805F9B34FB");
    public static Guid GenericNetworkingServiceClass_UUID 
      = new Guid( "00001201-0000-1000-8000-00805F9B34FB");
    public static Guid GenericFileTransferServiceClass_UUID 
      = new Guid( "00001202-0000-1000-8000-00805F9B34FB");
    public static Guid GenericAudioServiceClass_UUID 
      = new Guid( "00001203-0000-1000-8000-00805F9B34FB");
    public static Guid GenericTelephonyServiceClass_UUID 
      = new Guid( "00001204-0000-1000-8000-00805F9B34FB");
    /// <summary>
    /// These three identify protocols rather than service classes, drawn from the same base UUID
    /// range.
    /// </summary>
    public static Guid L2CAP_PROTOCOL_UUID 
      = new Guid("00000100-0000-1000-8000-00805F9B34FB");
    public static Guid RFCOMM_PROTOCOL_UUID 
      = new Guid("00000003-0000-1000-8000-00805F9B34FB");
    public static Guid OBEX_PROTOCOL_UUID 
      = new Guid("00000008-0000-1000-8000-00805F9B34FB");
  }

  internal class WinsockNative{
    public const int SockAddrSize = 16;
    /// <summary>
    /// The value Winsock's socket and accept return on failure (INVALID_SOCKET has all bits set,
    /// which is -1 as a signed int), so compare returned handles against it.
    /// </summary>
    public const int InvalidSocket = -1;
    /// <summary>
    /// Winsock error codes as GetLastSocketError returns them; WsaENoMoreResults marks the end of
    /// a lookup's result set rather than a real failure.
    /// </summary>
    public const int WsaNoData = 11004;
    public const int WsaENoMore = 10102;
    public const int WsaENoMoreResults = 10110;
    /// <summary>
    /// Winsock returns this from send, recv or accept on a non-blocking socket when the operation
    /// can't finish yet; it means try again, not a broken connection.
    /// </summary>
    public const int WsaEWouldBlock = 10035;
    public const int WsaETimedOut = 10060;
    public const int WsaEMsgSize = 10040;
    public const int SockStream = 1;
    public const int AfBluetooth = 32;
    public const int ServiceNameFlagsDefault = 12;
    public const int SockRaw = 3;
    public const int IcmpProtocol = 1;
    public const int BthLookupFlagsRes = 1072;

    /// <summary>
    /// versionRequested packs the major version in the low byte and the minor in the high byte, so
    /// 2.2 is 0x0202; the result is 0 or an error code returned directly, not through
    /// GetLastSocketError.
    /// </summary>
    [DllImport("ws2_32.dll", EntryPoint = "WSAStartup", CharSet = CharSet.Unicode, SetLastError = true, BestFitMapping = false, ThrowOnUnmappableChar = true)]
    internal static extern int WSAStartup([In] short versionRequested, out WsaData wsaData);

    /// <summary>
    /// Winsock counts startups, so each successful WSAStartup needs one WSACleanup before the
    /// library is really released.
    /// </summary>
    [DllImport("ws2_32.dll", EntryPoint = "WSACleanup", CharSet = CharSet.Unicode, SetLastError = true, BestFitMapping = false, ThrowOnUnmappableChar = true)]
    internal static extern int WSACleanup();

    /// <summary>
    /// Returns the new handle as an IntPtr, or INVALID_SOCKET on failure with the reason in
    /// GetLastSocketError.
    /// </summary>
    [DllImport("ws2_32.dll", EntryPoint = "socket", CharSet = CharSet.Unicode, SetLastError = true, BestFitMapping = false, ThrowOnUnmappableChar = true)]
    internal static extern IntPtr socket(int addressFamily, int socketType, int protocol);

    /// <summary>
    /// address is the raw socket-address bytes and addressLength must match their size; the result
    /// is 0 on success or -1 with the error in GetLastSocketError.
    /// </summary>
    [DllImport("ws2_32.dll", EntryPoint = "connect", CharSet = CharSet.Unicode, SetLastError = true, BestFitMapping = false, ThrowOnUnmappableChar = true)]
    internal static extern int connect([In] IntPtr socketHandle, [In] byte[] address, [In] int addressLength);

    /// <summary>
    /// This overload takes a query set already laid out in unmanaged memory. The one below marshals
    /// a ServiceQueryStruct by ref. Both give a lookupHandle that WSALookupServiceNext reads and
    /// WSALookupServiceEnd must close.
    /// </summary>
    [DllImport("ws2_32.dll", EntryPoint = "WSALookupServiceBegin", CharSet = CharSet.Unicode, SetLastError = true, BestFitMapping = false, ThrowOnUnmappableChar = true)]
    internal static extern int WSALookupServiceBegin(IntPtr querySet, AccessFlags flags, out IntPtr lookupHandle);

    [DllImport("ws2_32.dll", EntryPoint = "WSALookupServiceBegin", CharSet = CharSet.Unicode, SetLastError = true, BestFitMapping = false, ThrowOnUnmappableChar = true)]
    internal static extern int WSALookupServiceBegin(ref ServiceQueryStruct querySet, AccessFlags flags, out IntPtr lookupHandle);

    /// <summary>
    /// bufferLength is in and out: when results is too small the call fails and writes the size it
    /// needs, so the caller can grow the buffer and retry; past the last result it fails with
    /// WsaENoMoreResults (older stacks may report WsaENoMore).
    /// </summary>
    [DllImport("ws2_32.dll", EntryPoint = "WSALookupServiceNext", CharSet = CharSet.Unicode, SetLastError = true, BestFitMapping = false, ThrowOnUnmappableChar = true)]
    internal static extern int WSALookupServiceNext(IntPtr lookupHandle, AccessFlags flags, ref int bufferLength, IntPtr results);

    /// <summary>
    /// Call this even after a lookup ends in WsaENoMoreResults, or the handle from
    /// WSALookupServiceBegin stays open.
    /// </summary>
    [DllImport("ws2_32.dll", EntryPoint = "WSALookupServiceEnd", CharSet = CharSet.Unicode, SetLastError = true, BestFitMapping = false, ThrowOnUnmappableChar = true)]
    internal static extern int WSALookupServiceEnd(IntPtr lookupHandle);

    /// <summary>
    /// addressStringLength is counted in characters, including the terminator, and is rewritten
    /// with the length needed or used, so the StringBuilder's capacity must be at least the value
    /// passed in.
    /// </summary>
    [DllImport("ws2_32.dll", EntryPoint = "WSAAddressToString", CharSet = CharSet.Unicode, SetLastError = true, BestFitMapping = false, ThrowOnUnmappableChar = true)]
    internal static extern int WSAAddressToString(IntPtr address, int addressLength, IntPtr protocolInfo, StringBuilder addressString, ref int addressStringLength);

    /// <summary>
    /// Same export, with the address passed as a DeviceRecord marshaled by ref instead of a raw
    /// pointer.
    /// </summary>
    [DllImport("ws2_32.dll", EntryPoint = "WSAAddressToString", CharSet = CharSet.Unicode, SetLastError = true, BestFitMapping = false, ThrowOnUnmappableChar = true)]
    internal static extern int WSAAddressToString(ref DeviceRecord address, int addressLength, IntPtr protocolInfo, StringBuilder addressString, ref int addressStringLength);

    /// <summary>
    /// The operation value decides whether the described service is registered or removed.
    /// </summary>
    [DllImport("ws2_32.dll", EntryPoint = "WSASetService", CharSet = CharSet.Unicode, SetLastError = true, BestFitMapping = false, ThrowOnUnmappableChar = true)]
    internal static extern int WSASetService(IntPtr registrationInfo, SendFlags operation, int flags);

    /// <summary>
    /// Declared without CharSet and with ExactSpelling because closesocket has no ANSI or Unicode
    /// variants; it frees the handle, which must not be used afterwards.
    /// </summary>
    [DllImport("ws2_32.dll", EntryPoint = "closesocket", ExactSpelling = true, SetLastError = true)]
    internal static extern int closesocket([In] IntPtr socketHandle);

    /// <summary>
    /// argument is in and out; setting the non-blocking mode this way makes later send, recv and
    /// accept able to fail with WsaEWouldBlock.
    /// </summary>
    [DllImport("ws2_32.dll", EntryPoint = "ioctlsocket", ExactSpelling = true, SetLastError = true)]
    internal static extern int ioctlsocket([In] IntPtr socketHandle, [In] int command, [In, Out] ref int argument);

    /// <summary>
    /// The option value is a single int passed by reference, so optionLength should be 4.
    /// </summary>
    [DllImport("ws2_32.dll", EntryPoint = "setsockopt", SetLastError = true)]
    internal static extern int setsockopt([In] IntPtr socketHandle, [In] SocketOptionLevel level, [In] SocketOptionName optionName, [In] ref int optionValue, [In] int optionLength);

    /// <summary>
    /// optionLength goes in as the space given for optionValue and comes back as the bytes written.
    /// </summary>
    [DllImport("ws2_32.dll", EntryPoint = "getsockopt", SetLastError = true)]
    internal static extern int getsockopt([In] IntPtr socketHandle, [In] SocketOptionLevel level, [In] SocketOptionName optionName, out int optionValue, [In, Out] ref int optionLength);

    /// <summary>
    /// Returns the count of bytes actually sent, which can be fewer than len, or -1 on error.
    /// </summary>
    [DllImport("ws2_32.dll", EntryPoint = "send", SetLastError = true)]
    internal static extern int send([In] IntPtr socketHandle, [In] byte[] buffer, [In] int len, [In] SocketFlags flags);

    /// <summary>
    /// Returns the count of bytes read, 0 once the peer has closed the connection gracefully, or -1
    /// on error.
    /// </summary>
    [DllImport("ws2_32.dll", EntryPoint = "recv", SetLastError = true)]
    internal static extern int recv([In] IntPtr socketHandle, [Out] byte[] buffer, [In] int len, [In] SocketFlags flags);

    [DllImport("ws2_32.dll", EntryPoint = "listen", SetLastError = true)]
    internal static extern int listen([In] IntPtr socketHandle, [In] int backlog);

    [DllImport("ws2_32.dll", EntryPoint = "bind", SetLastError = true)]
    internal static extern int bind([In] IntPtr socketHandle, [In] byte[] address, [In] int addressLength);

    /// <summary>
    /// how selects the direction closed: 0 stops receiving, 1 stops sending and 2 stops both; the
    /// handle still needs closesocket.
    /// </summary>
    [DllImport("ws2_32.dll", EntryPoint = "shutdown", SetLastError = true)]
    internal static extern int shutdown([In] IntPtr socketHandle, [In] int how);

    /// <summary>
    /// Winsock ignores socketCount. Each array is read as a socket set and rewritten in place to
    /// keep only the sockets that are ready. The return value counts the ready sockets, 0 means the
    /// timeout ran out, and -1 means an error.
    /// </summary>
    [DllImport("ws2_32.dll", EntryPoint = "select", SetLastError = true)]
    internal static extern int select([In] int socketCount, [In, Out] IntPtr[] readSockets, [In, Out] IntPtr[] writeSockets, [In, Out] IntPtr[] errorSockets, [In] ref TimeVal timeout);

    /// <summary>
    /// len goes in as the size of address and comes back as the bytes written.
    /// </summary>
    [DllImport("ws2_32.dll", EntryPoint = "getsockname", SetLastError = true)]
    internal static extern int getsockname([In] IntPtr socketHandle, [Out] byte[] address, [In, Out] ref int len);

    /// <summary>
    /// Returns a new handle for the accepted connection while the listening socket stays open;
    /// address receives the peer's address and len its size.
    /// </summary>
    [DllImport("ws2_32.dll", EntryPoint = "accept", CharSet = CharSet.Unicode, SetLastError = true, BestFitMapping = false, ThrowOnUnmappableChar = true)]
    internal static extern IntPtr accept([In] IntPtr socketHandle, [Out] byte[] address, [In, Out] ref int len);

    /// <summary>
    /// Valid only straight after the failing call: SetLastError makes the runtime save the thread's
    /// error at that moment, and a later P/Invoke can overwrite it.
    /// </summary>
    internal static int GetLastSocketError()
    {
      return Marshal.GetLastWin32Error();
    }
  }
}
