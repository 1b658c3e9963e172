/*
 * Holds a service's name, GUID and an internal SDP record. ToString returns the name, so a null
 * name yields null.
 */
using System;

namespace DraraVex.Comm
{
	public class ServiceInfo
	{
		string sName;
		Guid m_ServiceID;
		SdpRecordStruct m_SDPRecord;

		internal SdpRecordStruct SDPRecord
		{
			get {return this.m_SDPRecord;}
			set {this.m_SDPRecord = value;}
		}

		public virtual string Name
		{
			get {return this.sName;}
			set {this.sName = value;}
		}

		public virtual Guid ServiceID
		{
			get {return this.m_ServiceID;}
			set {this.m_ServiceID = value;}
		}
	
		public override string ToString()
		{
			return this.Name;
		}

	}
}
