/*
 * Turns the comma-separated PowerToolList string into an int array under the key "PowerToolList",
 * and leaves the table empty when the string is empty.
 */
using System.Collections;
using Minonex.WebServices;
using System;
using System.Xml.Serialization;
namespace Minonex.WebServices
{
public class powertools: SvcComps
{
	public string PowerToolList;
	public override Hashtable Gethashtable()
	{
		Hashtable h = new Hashtable();
		// Each piece goes to int.Parse, so "3,7" gives {3, 7}, while "3," throws a
		// FormatException.
		if(PowerToolList!="")
		{
			string[] s =PowerToolList.Split(',');
			int[] ptls = new int[s.Length];
			for(int i=0;i<s.Length;i++)
			{
				ptls[i]=int.Parse(s[i]);
			}
			h.Add("PowerToolList",ptls);
		}
		return h;
	}
	public override string Name{get{return name;}
	}
	public override string Version{get{return version;}
	}
	public powertools():base("powertools","1.0.0")
	{
		PowerToolList="";
	}
}
}
