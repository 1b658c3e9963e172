/*
 * Wraps a native handle value that starts at zero; NullHandle returns a new zero pointer on every
 * read.
 */
using System;

namespace DraraVex.BlueTooth
{
	internal class BtHandle
	{
		IntPtr m_Handle;

		internal static IntPtr NullHandle
		{
			get{ return new IntPtr(0);}
		}

		public BtHandle()
		{
			m_Handle = new IntPtr(0);
		}

		internal IntPtr HandleValue
		{
			get{return this.m_Handle;}
			set{this.m_Handle = value;}
		}
	}
}
