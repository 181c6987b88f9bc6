/*
 * Command-line entry point that moves this server to a new IP address and FQDN. It takes five
 * arguments and validates each one. It stops early if both values already match the current ones
 * or if the new IP is not on a local interface. It then logs on through SimpleConnection, applies
 * the change, updates the server IP, FQDN and name-based IP registry values, and logs out. If the
 * fifth argument is "yes", it also tries to restart the machine.
 */
namespace Networkconfiguration
{
    using System;
    using System.DirectoryServices;
    using Microsoft.Win32;
    using System.Net.Sockets;

    using NetworkConfigurationLib;


    public class NetworkConfigCLI
    {
        [STAThread]
        static void Main(string[] args)
        {
            
			validations ValidTest = new validations();

            // Any argument count other than five prints usage and exits before anything is read or
            // changed.
            if (args.Length !=5)
			{
				Console.WriteLine("Usage:");
				Console.WriteLine("  NetworkconfigurationCLI.exe <ServerIPAddress> <ServerFQDN> <username> < password> <DoRestart>");
				Console.WriteLine("  Example: NetworkconfigurationCLI.exe 10.20.34.45 mydomain.aa.xy admin minonex123 yes");
				return;
			}
			
			if (args.Length == 5)
			{
				SimpleConnection.GetServerIPAddress();
				SimpleConnection.GetServerFQDN();
				
				string NewIP 		= args[0];
				string NewFQDN 		= args[1];
				string Username 	= args[2];
				string Password 	= args[3];
				string ServerIPPath	= @"SOFTWARE\Minonex\WEBppliance";
                bool Execute = true;

                // The else-if chain reports only the first failed check, in the order username,
                // password, IP, FQDN. Execute stays true only when all four pass.
                if (!ValidTest.isValidateUsername(Username))
                {
                    Console.WriteLine("Please give valid login name");
                    Execute = false;
                }
                else if (!ValidTest.isValidatePassword(Password))
                {
                    Console.WriteLine("Please give valid password");
                    Execute = false;
                }
                else if (!ValidTest.isValidIPAddress(NewIP))
                {
                    Console.WriteLine("Please give valid IP Address");
                    Execute = false;
                }
                else if (!ValidTest.isValidFQDN(NewFQDN))
                {
                    Console.WriteLine("Please give valid FQDN");
                    Execute = false;
                }
                if (Execute)
                {
                    // Both values must already match for the run to end here. A change to either
                    // one continues.
                    if (NetworkConfigurationLib.SimpleConnection.GetServerIPAddress() == NewIP && NetworkConfigurationLib.SimpleConnection.GetServerFQDN() == NewFQDN)
                    {
                        Console.WriteLine("No change in IP Address or FQDN");
                        return;
                    }

                    if (!ValidTest.CheckNetInterface(NewIP))
                    {
                        Console.WriteLine("Specified IP address could not be found. Please add the IP address if not already added");
                        return ;
                    }

                    // s stays null if UpdateDBComputerName or the constructor throws. In that case
                    // only the logon message is printed, and no settings, registry values or
                    // restart follow.
                    SimpleConnection s = null;
                    try
                    {
                        NetworkConfigurationLib.SimpleConnection.UpdateDBComputerName();
                        s = new SimpleConnection(Username, Password, "");
                    }
                    catch (Exception)
                    {
                        Console.WriteLine("Logon failure: unknown user name or bad password.");
                    }
                    if (s != null)
                    {
                        s.ChangeServerIP(NewIP, NewFQDN);

                        // The redirect is set only when the FQDN read now differs from the
                        // requested one.
                        if (NetworkConfigurationLib.SimpleConnection.GetServerFQDN() != NewFQDN)
                        {
                            s.SetRedirect(NewFQDN);
                        }
                        
                        try
                        {
                            if (NetworkConfigurationLib.SimpleConnection.GetServerIPAddress() != NewIP)
                            {
                                string Namebased = NetworkConfigurationLib.SimpleConnection.GetNamebasedIP();
                                Namebased = Namebased.Replace(NetworkConfigurationLib.SimpleConnection.GetServerIPAddress(), NewIP);
                                NetworkConfigurationLib.SimpleConnection.SetRegistryValue(Registry.LocalMachine, @"SOFTWARE\Minonex\WEBppliance", "NamebasedIP", Namebased);
                                NetworkConfigurationLib.SimpleConnection.SetRegistryValue(Registry.LocalMachine, ServerIPPath, "ServerIP", NewIP);

                            }
                            if (NetworkConfigurationLib.SimpleConnection.GetServerFQDN() != NewFQDN)
                            {
                                NetworkConfigurationLib.SimpleConnection.SetRegistryValue(Registry.LocalMachine, ServerIPPath, "ServerFQDN", NewFQDN);
                            }
                        }
                        catch (Exception)
                        {
                            // A failed registry write is only reported, and logout and the
                            // optional restart still run.
                            Console.WriteLine("Could not update registry values for IP Address");
                        }
                        s.LogOut();
                        Console.WriteLine("Network Settings have been configured\n");
                      
						// The comparison ignores case, so "Yes" or "YES" also restarts. Any other
						// value skips the restart.
						if (args[4].ToLower() == "yes")
						{
							Console.WriteLine("The computer will be restarted for the changes to take effect.");
							ServerOps objSysOp = new ServerOps();
							// A false result from DoRestart leaves the restart to the operator.
							if(objSysOp.DoRestart() != true)
								Console.WriteLine("\nAuto restart could not be initiated, please restart manually.");
						}

					}
				}
			}		

        }
    }
}
