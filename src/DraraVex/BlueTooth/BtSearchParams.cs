/*
 * Holds device search options in managed form and converts them in ToNative into the native search
 * structure that BtScanner's device enumeration passes to the Bluetooth API.
 */
using System.Runtime.InteropServices;

namespace DraraVex.BlueTooth
{
	internal class BtSearchParams
	{
		public const double MAX_SEARCH_TIME = -1;

		bool m_ReturnAuthenticated;
		bool m_ReturnRemembered;
		bool m_ReturnUnknown;
		bool m_ReturnConnected;
		double m_SearchTimeOut;
		BtHandle m_hRadio;

		public BtHandle Handle
		{
			get{return this.m_hRadio;}
			set{this.m_hRadio = value;}
		}

		public double SearchTimeOut
		{
			get{return this.m_SearchTimeOut;}
			set{this.m_SearchTimeOut = value;}
		}

		public bool ReturnAuthenticated
		{
			get{return this.m_ReturnAuthenticated;}
			set{this.m_ReturnAuthenticated = value;}
		}
		public bool ReturnRemembered
		{
			get{return this.m_ReturnRemembered;}
			set{this.m_ReturnRemembered = value;}
		}
		public bool ReturnUnknown
		{
			get{return this.m_ReturnUnknown;}
			set{this.m_ReturnUnknown = value;}
		}

		public bool ReturnConnected
		{
			get{return this.m_ReturnConnected;}
			set{this.m_ReturnConnected = value;}
		}

		internal BtNativeSearchParams ToNative()
		{
			BtNativeSearchParams SearchParam = new BtNativeSearchParams();

			// Any timeout other than -1 is divided by 1.28 and truncated by the byte cast: 10
			// gives 7.8, stored as 7. A timeout of -1 selects 45.
			if (this.m_SearchTimeOut != MAX_SEARCH_TIME)
			{
				SearchParam.cTimeoutMultiplier = (byte)(this.m_SearchTimeOut / 1.28);
			}
			else
			{
				SearchParam.cTimeoutMultiplier = 45; // max search period
			}
			SearchParam.dwSize = (uint) Marshal.SizeOf(SearchParam);

			// A zero timeout (multiplier 0) turns off the inquiry, so only cached devices are
			// returned. Any other value, including -1, issues an inquiry.
			if (m_SearchTimeOut == 0)
			{
				SearchParam.fIssueInquiry = false; // use cache
			}
			else
			{
				SearchParam.fIssueInquiry = true; // get new devices
			}

			SearchParam.fReturnAuthenticated = this.m_ReturnAuthenticated;
			SearchParam.fReturnConnected = this.m_ReturnConnected;
			SearchParam.fReturnRemembered = this.m_ReturnRemembered;
			SearchParam.fReturnUnknown = this.m_ReturnUnknown;

			// With no radio handle set, the zero handle is passed.
			if (m_hRadio != null)
			{
				SearchParam.hRadio = this.m_hRadio.HandleValue;
			}
			else
			{
				SearchParam.hRadio = BtHandle.NullHandle;
			}

			return SearchParam;
		}

	}
}
