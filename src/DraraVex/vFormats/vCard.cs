using System;
using System.Collections;

namespace DraraVex.vFormats
{
	/// <summary>
	/// A vCard
	/// </summary>
	public class VCard
	{
		ArrayList props = new ArrayList();
		/// <summary>
		/// Constructor
		/// </summary>
		public VCard()
		{
		}
		
		/// <summary>
		/// add a new property to the vCard
		/// </summary>
		/// <param name="prop">The new property</param>
		public void AddProperty(VProperty prop)
		{
			props.Add(prop);
		}
			
		/// <summary>
		/// Gets all the properties
		/// </summary>
		public VProperty[] Properties
		{
			// Returns a new array on each call, so changing the array does not change the card.
			get {return (VProperty[])props.ToArray(typeof(VProperty));}
		}

		/// <summary>
		/// gets the LUID (Local Unique IDentifier)
		/// </summary>
		/// <returns>the LUID</returns>
		public string GetLUID()
		{
			for(int i=0; i < props.Count; i++)
			{
				VProperty vp = (VProperty)props[i];

				// The match is exact and case-sensitive; the first property named X-IRMC-LUID
				// wins, and null is returned when there is none. A property without a name, from a
				// line without a colon, matches nothing.
				if (String.Compare(vp.Name, "X-IRMC-LUID") ==0)
					return vp.Value;
			}
			return null;
		}
		
		/// <summary>
		/// Gets all the properties of a given type
		/// </summary>
		/// <param name="PropName">The property Name to search for</param>
		/// <returns>An array of properties of the vard that matches the
		/// given property name. May be empty</returns>
		public VProperty[] GetProperties(string PropName)
		{
			VProperty vp;
			ArrayList returnList = new ArrayList();
			for(int i=0; i < props.Count; i++)
			{
				vp = ( VProperty)props[i];
			
				if (String.Compare(vp.Name, PropName) ==0)
				{
					returnList.Add(vp);
				}
			}
			return (VProperty [])returnList.ToArray(typeof(VProperty));
		}
	}
}
