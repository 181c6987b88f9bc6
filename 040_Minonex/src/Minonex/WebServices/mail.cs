/*
 * Holds the mail service component's feature switches as eight public boolean flags, which the
 * constructor presets and Gethashtable copies into a Hashtable keyed by each flag's name. The base
 * constructor receives "mail" and "1.5.0", and Name and Version return the inherited name and
 * version fields.
 */
using System.Collections;
using Minonex.WebServices;
using System;
using System.Xml.Serialization;

namespace Minonex.WebServices
{
public class mail : SvcComps
{
	public bool EnableMailingLists;
	public bool EnableDomainAliases;
	public bool EnableDistributionLists;
	public bool EnableSpamFilters;
	public bool EnableUserAliases;
	public bool EnableWebAccess;
	public bool EnableForwards;
	public bool EnableAutoresponders;
	/// <summary>
	/// A new table of boxed copies is built on each call, so editing it leaves the flags unchanged.
	/// </summary>
	public override Hashtable Gethashtable()
	{
		Hashtable h = new Hashtable();
		h.Add("EnableMailingLists",EnableMailingLists);
		h.Add("EnableDomainAliases",EnableDomainAliases);
		h.Add("EnableDistributionLists",EnableDistributionLists);
		h.Add("EnableSpamFilters",EnableSpamFilters);
		h.Add("EnableUserAliases",EnableUserAliases);
		h.Add("EnableWebAccess",EnableWebAccess);
		h.Add("EnableForwards",EnableForwards);
		h.Add("EnableAutoresponders",EnableAutoresponders);
		return h;
	}
	
	public override string Name{get{return name;}
	}
	
	public override string Version{get{return version;}
	}
	
	/// <summary>
	/// Mailing lists and domain aliases start off, and the other six features start on.
	/// </summary>
	public mail():base("mail","1.5.0")
	{
		EnableMailingLists = false;
		EnableDomainAliases = false;
		EnableDistributionLists = true;
		EnableSpamFilters = true;
		EnableUserAliases = true;
		EnableWebAccess = true;
		EnableForwards = true;
		EnableAutoresponders = true;
	}
}
}
