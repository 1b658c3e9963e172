/*
 * Models OBEX packets as an opcode byte plus a list of headers kept by OBEXHeadersContainer.
 * Incoming bytes are parsed into that list one header at a time by OBEXFactory.GetHeader. Outgoing
 * packets are built by Marshal as the opcode, a two-byte big-endian total length, then each
 * header's own bytes. Responses use the same layout with a response code in the opcode byte, and
 * the connect response puts version, flags and maximum packet size between the length and the
 * headers.
 */
using System;
using System.IO;
using System.Collections;
namespace DraraVex.OBEX
{
  public class OBEXCommand:OBEXHeadersContainer{
	  private  byte fOpCode;

    public OBEXCommand ()
		  {
	    }
    public OBEXCommand(byte AnOpCode,OBEXHeader[] AHeaders)
		  {
			  fOpCode = AnOpCode;
			  // ArrayList copies the array's elements, so headers added later don't touch the
			  // caller's array.
			  this.fHeaders = new ArrayList(AHeaders);
		  }

	    public OBEXCommand(byte AnOpCode)
		  {
			  fOpCode = AnOpCode;
			  this.fHeaders = new ArrayList();
		  }

	    public OBEXCommand(OBEXOpCode AnOpCode)
      {
			  fOpCode = (byte)AnOpCode;
			  this.fHeaders = new ArrayList();
		  }

	  /// <summary>
	  /// OpCode and CmdCode share one byte; neither checks the value, so a byte with no OBEXOpCode
	  /// member is kept as an unnamed enum value.
	  /// </summary>
	  internal byte OpCode{
		  get{return fOpCode;}
		  set{ fOpCode = value;}
	  }
	  
	  public OBEXOpCode CmdCode {
		  get{return (OBEXOpCode)fOpCode;}
		  set{ fOpCode = (byte)value;}
	  }

	  internal virtual UInt32 ReadHeaders(byte[] buffer, UInt32 offset)
	  {
		  return ReadHeaders(buffer,offset,(UInt32)(buffer.Length - offset));
	  }

    internal virtual UInt32 ReadHeaders(byte[] buffer, UInt32 offset, UInt32 len)
	  {
		  UInt32 pos = offset;
		  OBEXHeader aHeader = null;
		  // GetHeader moves pos past each header it reads. The loop stops once len bytes are
		  // consumed or no header can be read, and the result is the count of bytes consumed. For
		  // example, headers of 5 and 8 bytes with len 13 return 13.
		  while (pos-offset < len){
			  aHeader = OBEXFactory.GetHeader(buffer,ref pos);
			  if (aHeader == null)
				  break;
			  AddHeader(aHeader);
		  }
		  return pos-offset;
	  }
	
	  protected UInt32 GetMarshaledLen()
	  {
		  // Three bytes cover the opcode and the two length bytes; each header is marshaled here
		  // only to be measured, and Marshal marshals it again to write it.
		  UInt32 theLen = 3; //OpCode Size + Lenght
		  foreach(OBEXHeader aHeader in OBEXHeaders)
			  theLen += (UInt32)aHeader.Marshal().Length;
		  return theLen;
	  }

	  public virtual byte[] Marshal()
	  {
		  MemoryStream theStream = new MemoryStream();
		  UInt32 theLen = GetMarshaledLen();
		  theStream.WriteByte(this.OpCode);
		  // The length field holds 16 bits, high byte first; a 1000-byte packet (0x03E8) is
		  // written as 0x03, 0xE8.
		  theStream.WriteByte((byte)(theLen >> 8));
		  theStream.WriteByte((byte)theLen);
		  byte[] buf;
		  foreach(OBEXHeader aHeader in OBEXHeaders){
			  buf = aHeader.Marshal();
			  theStream.Write(buf,0,buf.Length);
		  }
		  return theStream.ToArray();
	  }
  }
	
  public class OBEXResponse:OBEXCommand
  {
	  public OBEXResponse(byte Code):base(Code){}
    public OBEXResponse(OBEXRespCode Code):base((byte)Code){}
	  public OBEXRespCode ResponseCode{
		  get{return (OBEXRespCode)OpCode;}
		  set{OpCode = (byte)value;}
	  }
  }
	
  public class OBEXSuccessResponse: OBEXResponse
  {
	  public OBEXSuccessResponse():base(OBEXRespCode.OBEX_OK){}
  }
	
  public class OBEXErrorResponse: OBEXResponse
  {
	  public OBEXErrorResponse():base(OBEXRespCode.OBEX_BAD_REQUEST){}
  }
	
  public class OBEXContinueResponse: OBEXResponse
  {
	  public OBEXContinueResponse():base(OBEXRespCode.OBEX_CONTINUE){}
  }
	
  public class OBEXConnectResponse: OBEXResponse
  {
	  private byte fFlags;
	  private byte fVersion;
	  private UInt16 fMaxPacketLen = 0;
	
	  /// <summary>
	  /// The version, flags and maximum packet length are copied from the client's connect request,
	  /// so the response echoes the client's values.
	  /// </summary>
	  public OBEXConnectResponse(OBEXConnectCmd AConnectRequest):base (OBEXRespCode.OBEX_OK) 
	  {
		  fFlags = AConnectRequest.OBEXFlags;
		  fVersion = AConnectRequest.OBEXVersion;
		  fMaxPacketLen = AConnectRequest.MaxOBEXPack;
	  }
	  public UInt16 MaxOBEXPack{
		  get{return fMaxPacketLen;}
	  }
	  public override byte[] Marshal()
	  {
		  MemoryStream theStream = new MemoryStream();
		  UInt32 theLen = GetMarshaledLen();
		  // The four extra bytes are the version, the flags and the two-byte maximum packet
		  // length; with no headers the response is 7 bytes long.
		  theLen += 4;
		  theStream.WriteByte(this.OpCode);
		  theStream.WriteByte((byte)(theLen >> 8));
		  theStream.WriteByte((byte)theLen);
		  theStream.WriteByte(fVersion);
		  theStream.WriteByte(fFlags);
		  theStream.WriteByte((byte)(MaxOBEXPack>>8));
		  theStream.WriteByte((byte)MaxOBEXPack);
		  byte[] buf;
		  foreach(OBEXHeader aHeader in OBEXHeaders){
			  buf = aHeader.Marshal();
			  theStream.Write(buf,0,buf.Length);
		  }
		  return theStream.ToArray();
	  }
  }
}
