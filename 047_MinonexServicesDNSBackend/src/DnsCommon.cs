using System;
// using Minonex.Services.Common; (nothing of it is used here)

namespace Minonex.Services.DNS.Backend
{
    /// <summary>
    /// Delegate for add a new CNAME record in given zone.
    /// </summary>
    public delegate int AddCNAMERecordDelegate(string zone, string alias, string host);

    /// <summary>
    /// Delegate for add a new Host record in given zone.
    /// </summary>
    public delegate int AddHostRecordDelegate(string zone, string host, string ipaddress, bool updatereverse);

    /// <summary>
    /// Delegate for add a new MX record in given zone.
    /// </summary>
    public delegate int AddMXRecordDelegate(string zone, string host, string mailexchanger, int precedence);

    /// <summary>
    /// Delegate for add a new NS record in given zone.
    /// </summary>
    public delegate int AddNSRecordDelegate(string zone, string host, string nameserver);

    /// <summary>
    /// Delegate for add a new zone.
    /// </summary>
    public delegate int AddNewZoneDelegate(string zonename);

    /// <summary>
    /// Delegate for add a new zone with support email address.
    /// </summary>
    public delegate int AddNewZoneWithEmailDelegate(string zonename, string email);

    /// <summary>
    /// Delegate for delete a CNAME record from given zone.
    /// </summary>
    public delegate int DeleteCNAMERecordDelegate(string zone, string alias, string host);

    /// <summary>
    /// Delegate for delete a Host record from given zone.
    /// </summary>
    public delegate int DeleteHostRecordDelegate(string zone, string host, string ipaddress);

    /// <summary>
    /// Delegate for delete a MX record from given zone.
    /// </summary>
    public delegate int DeleteMXRecordDelegate(string zone, string host, string mailexchanger, int precedence);

    /// <summary>
    /// Delegate for delete a NS record from given zone.
    /// </summary>
    public delegate int DeleteNSRecordDelegate(string zone, string host, string nameserver);

    /// <summary>
    /// Delegate for remove a given zone.
    /// </summary>
    public delegate int RemoveZoneDelegate(string zonename);
}
