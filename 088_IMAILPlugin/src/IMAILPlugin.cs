/*
 * Administers a Windows mail server in three ways: editing its registry tree under HKLM, running
 * its command-line domain and user tools, and rewriting text files under each domain's home
 * directory. Every public command returns 0 on success or 1 on failure. Errors go to standard
 * error and lists go to standard output, one item per line. A domain's home directory comes from
 * its TopDir registry value through GetHomedir. File paths built from caller input go through
 * CheckPathUnder, which throws when they leave that directory. User aliases, mailing lists,
 * distribution lists, postmaster and the catch-all all share one _aliases registry key per domain,
 * so the existence checks look there.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.IO;
using System.Security.Cryptography;
using Microsoft.Win32;
using System.Diagnostics;
using System.ServiceProcess;

namespace IMAILPlugin
{
	/// <summary>
	/// Holds no fields and every member is static, so each command reads what it needs from the
	/// registry or files at call time and commands can run as separate processes in any order.
	/// </summary>
	public class IMAILPlugin
	{
		//-----------------------------------------------
		
		public static int AddDomain(string DomainName, string IpAddress, string MailBoxDirectory, int MaxMailBoxes, string MailDomainOwner, string MailDomainOwnerPassword, string ipsite, string EnableMailingLists, string EnableDomainAliases, string EnableDistributionLists, string EnableSpamFilters, string EnableUserAliases, string EnableForwards, string EnableAutoresponders, string EnableWebAccess)
		{
			// Provisioning runs in a fixed order. First the domain tool runs. Then its default
			// root account is replaced by the owner, postmaster and catch-all are pointed at the
			// owner, the owner's web flag is set, and the folders are created. SetDomainUserFlags
			// opens the owner's own registry key, so it must follow AddUser.
			string cmdargs;
			string DomainManagementRegistryPath = @"SOFTWARE\Ipswitch\IMail\Domains\" + DomainName;
			string AliasesRegistryPath = DomainManagementRegistryPath + @"\Users\_aliases";
			
			// Names shorter than three characters are rejected before anything is created, so this
			// failure leaves no partial domain.
			if (MailDomainOwner.Length < 3) {
				Console.Error.WriteLine("Site administrator name must be at least 3 characters long");
				return 1;
			}

			// -1 stands for no limit and becomes 9999999 before it is passed to the tool's -r
			// option.
			if (MaxMailBoxes == -1) {
				MaxMailBoxes = 9999999;
			}

			// When ipsite is "1" the domain is bound to IpAddress; any other value passes the
			// literal VIRTUAL instead of an address.
			if (ipsite == "1") {
				cmdargs = @"-h " + QuoteArgument(DomainName) + @" -i " + QuoteArgument(IpAddress) + @" -t " + QuoteArgument(MailBoxDirectory) + @" -r " + MaxMailBoxes;
			}
			else {
				cmdargs = @"-h " + QuoteArgument(DomainName) + @" -i VIRTUAL -t " + QuoteArgument(MailBoxDirectory) + @" -r " + MaxMailBoxes;
			}
			
			// The domain tool signals success with exit code 0. ExecuteCommand returns -1 when the
			// process cannot be started, which also fails here.
			int retval = ExecuteCommand(DomainManagementCommand(), cmdargs);
			if (retval != 0) {
				Console.Error.WriteLine("Unable to provision mail domain");
				return 1;
			}

			//Delete the application created root user
			DeleteUser(DomainName, "root");
			// The results of these user and flag calls are not checked; only the domain tool's
			// exit code decides this method's return value.
			AddUser(DomainName, MailDomainOwner, MailDomainOwnerPassword, "", "", "", "1", "1", EnableWebAccess);
			// Sets bits 0x400 and 0x100 together (0x500) on the owner's Flags value, leaving its
			// other bits as they are.
			SetDomainUserFlags(DomainName, MailDomainOwner, 0x400 + 0x100, true);
			
			//Set Postmaster address and catchall address to site administrator address
			SetCatchallUser(DomainName, MailDomainOwner + "@" + DomainName);
			RegistryKey reg_key = Registry.LocalMachine.OpenSubKey(AliasesRegistryPath, true);
			reg_key.SetValue("postmaster", (MailDomainOwner + "@" + DomainName));
			reg_key.Close();
			
			//set web access
			if (EnableWebAccess == "1") {
				SetDomainUserFlags(DomainName, MailDomainOwner, 0x80, true);
			}
			else {
				SetDomainUserFlags(DomainName, MailDomainOwner, 0x80, false);
			}
			
			//Create the directories for Lists and DistributionLists
			System.IO.Directory.CreateDirectory(MailBoxDirectory + @"\Users");
			// CreateDirectory does nothing for a folder that already exists, so re-running this
			// step is harmless.
			System.IO.Directory.CreateDirectory(MailBoxDirectory + @"\DistributionLists");
			System.IO.Directory.CreateDirectory(MailBoxDirectory + @"\Lists");
			
			return 0;
		}

		//-----------------------------------------------
		
		public static int EditDomain(string DomainName, int MaxMailBoxes, string EnableMailingLists, string EnableDomainAliases, string EnableDistributionLists, string EnableSpamFilters, string EnableUserAliases, string EnableForwards, string EnableAutoresponders, string EnableWebAccess)
		{
			// Only the web-access bit and the mailbox limit are applied. Each subkey under Users
			// is treated as an account, except _aliases, which holds alias values and is skipped.
			string DomainManagementRegistryPath = @"SOFTWARE\Ipswitch\IMail\Domains\" + DomainName + @"\Users";
			bool bset = false;
			string[] users;

			try {
				// Key2Array throws on registry errors, which is reported as failure here.
				users = Key2Array(Registry.LocalMachine, DomainManagementRegistryPath);
			}
			catch (Exception) {
				Console.Error.WriteLine("Unable to query users on mail domain");
				return 1;
			}
			if (EnableWebAccess == "1") {
				bset = true;
			}
			else {
				bset = false;
			}
			// The 0x80 bit follows EnableWebAccess for every user of the domain, not only the
			// owner.
			foreach (string username in users) {
				if (username == "_aliases") {
					continue;
				}
				SetDomainUserFlags(DomainName, username, 0x80, bset);
			}

			try{
				string MaxMailBoxesRegistryPath = @"SOFTWARE\Ipswitch\IMail\Domains\" + DomainName;
				// The limit is stored with one added, so 50 becomes MaxUsers 51 and -1 becomes
				// 10000000.
				SetMaxMailBoxes(MaxMailBoxes, MaxMailBoxesRegistryPath);
			}
			catch (Exception e) {
    				Console.Error.WriteLine(e.Message);
				return 1;
			}
			return 0;
		}

		//-----------------------------------------------
		
		public static int SuspendUser(string DomainName, string UserName)
		{
			// -active is passed to the user tool for the given mailbox; ResumeUser sends +active.
			string cmdargs = @"-m " + QuoteArgument(UserName) + " -h " + QuoteArgument(DomainName) + " -active";
			
			int retval = ExecuteCommand(UserManagementCommand(), cmdargs);
			// The user tool reports success with exit code 1, unlike the domain tool's 0.
			// ResumeUser, AddUser, EditUser and DeleteUser use the same test.
			if (retval != 1) {
				Console.Error.WriteLine("Unable to suspend mail user");
				return 1;
			}
			
			return 0;
		}

		//-----------------------------------------------
		
		public static int ResumeUser(string DomainName, string UserName)
		{
			string cmdargs = @"-m " + QuoteArgument(UserName) + " -h " + QuoteArgument(DomainName) + " +active";
			
			int retval = ExecuteCommand(UserManagementCommand(), cmdargs);
			if (retval != 1) {
				Console.Error.WriteLine("Unable to resume mail user");
				return 1;
			}
			
			return 0;
		}

		//-----------------------------------------------
		
		public static int SuspendDomain(string DomainName)
		{
			// Suspends a whole domain by setting bit 0x1 in the Flags value of every account under
			// Users; ResumeDomain clears that bit.
			string DomainManagementRegistryPath = @"SOFTWARE\Ipswitch\IMail\Domains\" + DomainName + @"\Users";
			string[] users;
			
			try {
				users = Key2Array(Registry.LocalMachine, DomainManagementRegistryPath);
			}
			catch (Exception) {
				Console.Error.WriteLine("Unable to query users on mail domain");
				return 1;
			}
			
			foreach (string username in users) {
				if (username == "_aliases") {
					continue;
				}
				// SetDomainUserFlags signals failure by returning false, which is ignored, so one
				// unreadable account does not stop the loop.
				SetDomainUserFlags(DomainName, username, 0x1, true);
			}
			return 0;

		}

		//-----------------------------------------------
		
		public static int ResumeDomain(string DomainName)
		{
			string DomainManagementRegistryPath = @"SOFTWARE\Ipswitch\IMail\Domains\" + DomainName + @"\Users";
			string[] users;

			try {
				users = Key2Array(Registry.LocalMachine, DomainManagementRegistryPath);
			}
			catch (Exception) {
				Console.Error.WriteLine("Unable to query users on mail domain");
				return 1;
			}
			
			foreach (string username in users) {
				if (username == "_aliases") {
					continue;
				}
				// Clears bit 0x1, so a Flags value of 0x81 becomes 0x80.
				SetDomainUserFlags(DomainName, username, 0x1, false);
			}

			return 0;
		}

		//-----------------------------------------------    	    

		public static int DeleteDomain(string DomainName)
		{
			// Deletion is done entirely by the domain tool with -delete; this method touches no
			// registry keys or files itself.
			string cmdargs = "-h " + QuoteArgument(DomainName) + " -delete";

			int retval = ExecuteCommand(DomainManagementCommand(), cmdargs);
			if (retval != 0) {
				Console.Error.WriteLine("Unable to delete IMAIL domain");
				return 1;
			}

			return 0;
		}

		//-----------------------------------------------
		
		public static int AddDomainAlias(string DomainName, string DomainAlias)
		{
			// Domain aliases are not stored under the domain's own key. Its Address value names a
			// sibling key under Domains, whose multi-string Aliases value is read, extended with
			// the new alias at the end, and written back.
			string DomainManagementRegistryPath = @"SOFTWARE\Ipswitch\IMail\Domains\" + DomainName;
			string[] oldDomainAliases;
			ArrayList ItemList = new ArrayList();
			string[] newDomainAliases;
			RegistryKey rkey;
			string IPAddress, SubKey;

			// DomainAliasExists searches every key under Domains, so an alias already used by any
			// domain is refused.
			if (DomainAliasExists(DomainAlias)) {
				Console.Error.WriteLine("The domain alias already exists!");
				return 1;
			}
			
			//try to obtain the old domain aliases
			rkey = null;
			try {
				IPAddress = RegistryGetValue(Registry.LocalMachine, DomainManagementRegistryPath, "Address");
				SubKey = @"SOFTWARE\Ipswitch\IMail\Domains\" + IPAddress;
				rkey = Registry.LocalMachine.OpenSubKey(SubKey);
				// The cast requires a multi-string value; a value of any other kind throws and is
				// reported as a configuration error.
				oldDomainAliases = (string[]) rkey.GetValue("Aliases");
				rkey.Close();
			}
			catch (Exception) {
				if (rkey != null) {
					rkey.Close();
				}
				Console.Error.WriteLine("Error in configuring IMAIL Server!");
				return 1;
			}
			
			//get an array list of all the old domain aliases
			foreach (string alias in oldDomainAliases) {
				ItemList.Add(alias);
			}
			
			//Add the new domain alias
			ItemList.Add(DomainAlias);

			//convert ArrayList to a string array
			newDomainAliases = (string[]) ItemList.ToArray(typeof(string));

			// Create new entry with "Aliases" data
			try {
				rkey = null;
				// Reopened with write access, because the handle used for reading was read-only.
				rkey = Registry.LocalMachine.OpenSubKey(SubKey, true);
				rkey.SetValue("Aliases", newDomainAliases);
				rkey.Close();
			}
			catch (Exception) {
				if (rkey != null) {
					rkey.Close();
				}
				Console.Error.WriteLine("Unable to add domain alias");
				return 1;
			}
			
			return 0;
		}

		//-----------------------------------------------
		
		public static int DeleteDomainAlias(string DomainName, string DomainAlias)
		{
			// Uses the same Address indirection as AddDomainAlias to find the key holding the
			// Aliases list.
			string DomainManagementRegistryPath = @"SOFTWARE\Ipswitch\IMail\Domains\" + DomainName;
			string[] oldDomainAliases;
			ArrayList ItemList = new ArrayList();
			string[] newDomainAliases;
			RegistryKey rkey;
			string IPAddress, SubKey;
			
			//try to obtain the old domain aliases
			rkey = null;
			try {
				IPAddress = RegistryGetValue(Registry.LocalMachine, DomainManagementRegistryPath, "Address");
				SubKey = @"SOFTWARE\Ipswitch\IMail\Domains\" + IPAddress;
				rkey = Registry.LocalMachine.OpenSubKey(SubKey);
				oldDomainAliases = (string[]) rkey.GetValue("Aliases");
				rkey.Close();
			}
			catch (Exception) {
				if (rkey != null) {
					rkey.Close();
				}
				Console.Error.WriteLine("Error in configuring IMAIL Server!");
				return 1;
			}
			
			//get an array list of all the old domain aliases except for the alias to be deleted
			foreach (string alias in oldDomainAliases) {
				// Comparison ignores case, so deleting Mail.Example.com removes mail.example.com.
				// Every matching entry is dropped. An alias that is not present leaves the list
				// unchanged, but it is still written back and reported as success.
				if (DomainAlias.ToLower() != alias.ToLower()) {
					ItemList.Add(alias);
				}
			}
			
			//convert ArrayList to a string array
			newDomainAliases = (string[]) ItemList.ToArray(typeof(string));

			// Create new entry with "Aliases" data
			try {
				rkey = null;
				rkey = Registry.LocalMachine.OpenSubKey(SubKey, true);
				rkey.SetValue("Aliases", newDomainAliases);
				rkey.Close();
			}
			catch (Exception) {
				if (rkey != null) {
					rkey.Close();
				}
				Console.Error.WriteLine("Unable to delete domain alias");
				return 1;
			}
			
			return 0;
		}

		//-----------------------------------------------
		
		public static int GetDomainAliasList(string DomainName)
		{
			// Reads the same Aliases value as AddDomainAlias and prints one alias per line. Any
			// failure, including a missing key, prints nothing to standard output and returns 1.
			string DomainManagementRegistryPath = @"SOFTWARE\Ipswitch\IMail\Domains\" + DomainName;
			ArrayList DomainAliasList = new ArrayList();
			string[] aliases;
			DomainAlias alias;
			string IPAddress, DomainManagementSubKey;
			RegistryKey rkey;
			DomainAlias[] domainaliasArray;

			try {
				IPAddress = RegistryGetValue(Registry.LocalMachine, DomainManagementRegistryPath, "Address");
				DomainManagementSubKey = @"SOFTWARE\Ipswitch\IMail\Domains\" + IPAddress;
				rkey = Registry.LocalMachine.OpenSubKey(DomainManagementSubKey);
				aliases = (string[]) rkey.GetValue("Aliases");
				rkey.Close();

				foreach (string s in aliases) {
					alias = new DomainAlias(s);
					DomainAliasList.Add(alias);
				}
				domainaliasArray = (DomainAlias[]) DomainAliasList.ToArray(typeof(DomainAlias));
				foreach (DomainAlias s in domainaliasArray) {
					Console.Out.WriteLine(s.DomainAliasName);
				}
			}
			catch (Exception) {
				Console.Error.WriteLine("Unable to get list of domain aliases.");
				return 1;
			}
			return 0;
		}

		//-----------------------------------------------
		
		public static int AddUser(string DomainName, string UserName, string Password, string FirstName, string MiddleName, string LastName, string UserEnableForwards, string UserEnableAutoresponders, string UserEnableWebAccess)
		{
			string RealName;
			int retval;
			string cmdargs;
			
			// The parts are joined with single spaces even when empty, so AddDomain's three empty
			// names produce a RealName of two spaces.
			RealName = FirstName + " " + MiddleName + " " + LastName;

			// The length check runs before the tool is started, so a short name never reaches it.
			if (UserName.Length < 3) {
				Console.Error.WriteLine("Username must be at least 3 characters long");
				return 1;
			}

			// Each value goes through QuoteArgument so spaces, quotes and backslashes reach the
			// tool as one argument each.
			cmdargs = @"-u " + QuoteArgument(UserName) + " -h " + QuoteArgument(DomainName) + @" -n " + QuoteArgument(RealName) + @" -p " + QuoteArgument(Password);
			retval = ExecuteCommand(UserManagementCommand(), cmdargs);
			if (retval != 1) {
				Console.Error.WriteLine("Unable to add mail user");
				return 1;
			}

			//set web access
			if (UserEnableWebAccess == "1") {
				// Web access is applied only after the tool succeeds, because SetDomainUserFlags
				// needs the new account's registry key to exist.
				SetDomainUserFlags(DomainName, UserName, 0x80, true);
			}
			else {
				SetDomainUserFlags(DomainName, UserName, 0x80, false);
			}
			return 0;
		}

		//-----------------------------------------------
		
		public static int EditUser(string DomainName, string UserName, string Password, string FirstName, string MiddleName, string LastName, string UserEnableForwards, string UserEnableAutoresponders, string UserEnableWebAccess)
		{
			string RealName;
			int retval;
			string cmdargs;
			
			RealName = FirstName + " " + MiddleName + " " + LastName;

			if (UserName.Length < 3) {
				Console.Error.WriteLine("Username must be at least 3 characters long");
				return 1;
			}

			// -mod modifies an existing account. Name and password are always sent, so an empty
			// Password is passed as an empty quoted argument.
			cmdargs = @"-mod -u " + QuoteArgument(UserName) + " -h " + QuoteArgument(DomainName) + @" -n " + QuoteArgument(RealName) + @" -p " + QuoteArgument(Password);
			retval = ExecuteCommand(UserManagementCommand(), cmdargs);
			if (retval != 1) {
				Console.Error.WriteLine("Unable to add mail user");
				return 1;
			}

			//set web access
			if (UserEnableWebAccess == "1") {
				SetDomainUserFlags(DomainName, UserName, 0x80, true);
			}
			else {
				SetDomainUserFlags(DomainName, UserName, 0x80, false);
			}
			return 0;
		}

		//-----------------------------------------------
		
		public static int DeleteUser(string DomainName, string UserName)
		{
			// -kill removes the account. AddDomain uses this call to drop the default root account
			// and ignores its result.
			string cmdargs = "-kill -u " + QuoteArgument(UserName) + " -h " + QuoteArgument(DomainName);
			int retval = ExecuteCommand(UserManagementCommand(), cmdargs);
			if (retval != 1) {
				Console.Error.WriteLine("Unable to delete mail user");
				return 1;
			}
			return 0;
		}

		//-----------------------------------------------
		
		public static int AddUserAlias(string DomainName, string UserName, string UserAlias)
		{
			string DomainManagementRegistryPath = @"SOFTWARE\Ipswitch\IMail\Domains\" + DomainName;
			string AliasesRegistryPath = DomainManagementRegistryPath + @"\Users\_aliases";
			RegistryKey alias_key;
			
			// Verify that the alias does not already exist
			alias_key = Registry.LocalMachine.OpenSubKey(AliasesRegistryPath);
			// UserExists checks value names in the same _aliases key, plus the reserved names
			// admin and root. So an alias cannot reuse the name of a mailing list, distribution
			// list or another alias.
			if (UserExists(DomainName, UserAlias)) {
				Console.Error.WriteLine("The distribution list/mailing list/user alias already exists with the same name");
				return 1;
			}
	
			try{
				// RegistrySetValue creates _aliases if it is missing.
				RegistrySetValue(Registry.LocalMachine, AliasesRegistryPath, UserAlias, UserName + "@" + DomainName);
			}
			catch (Exception) {
				Console.Error.WriteLine("Unable to add user alias");
				return 1;
			}
			return 0;
		}

		//-----------------------------------------------
		
		public static int DeleteUserAlias(string DomainName, string UserName, string UserAlias)
		{
			string DomainManagementRegistryPath = @"SOFTWARE\Ipswitch\IMail\Domains\" + DomainName;
			string AliasesRegistryPath = DomainManagementRegistryPath + @"\Users\_aliases";

			try {
				// RegistryDeleteValue swallows every error, so this returns 0 even when the alias
				// or the key does not exist.
				RegistryDeleteValue(Registry.LocalMachine, AliasesRegistryPath, UserAlias);
			}
			catch (Exception) {
				Console.Error.WriteLine("Unable to deleteuser alias");
				return 1;
			}
			return 0;
		}

		//-----------------------------------------------
		
		public static int GetUserAliasList(string DomainName, string UserName)
		{
			string DomainManagementRegistryPath = @"SOFTWARE\Ipswitch\IMail\Domains\" + DomainName;
			string AliasesRegistryPath = DomainManagementRegistryPath + @"\Users\_aliases";
			Hashtable user_alias_list;
			ArrayList UserAliasList = new ArrayList();
			// Aliases are found by their data, not their name: any _aliases value whose data
			// equals this exact address counts.
			string user_email_address = UserName + "@" + DomainName;
			UserAlias alias;
			UserAlias[] userAliasArray;

			try {
				// Value2Hashtable returns null for a missing key, which makes the loop throw and
				// the method report failure.
				user_alias_list = Value2Hashtable(Registry.LocalMachine, AliasesRegistryPath);
			
				foreach (String key in user_alias_list.Keys) {
					// Equals is case-sensitive. The postmaster and nobody values that AddDomain
					// points at the owner also match here and are printed as the owner's aliases
					// unless changed.
					if (((string) user_alias_list[key]).Equals(user_email_address)) {
						alias = new UserAlias(key);
						UserAliasList.Add(alias);
					}
				}
			}
			catch (Exception) {
				Console.Error.WriteLine("Unable to obtain user alias list");
				return 1;
			}
			userAliasArray = (UserAlias[]) UserAliasList.ToArray(typeof(UserAlias));

			foreach (UserAlias useralias in userAliasArray) {
				Console.Out.WriteLine(useralias.UserAliasName);
			}
			return 0;
		}

		//-----------------------------------------------
		
		public static int AddForward(string DomainName, string UserName, string UserForward)
		{
			// Forwards are kept as one comma-separated line in users\<user>\forward.ima under the
			// domain home. CheckPathUnder throws out of the method when UserName leads outside
			// users.
			string homedir = GetHomedir(DomainName);
			string FileName = CheckPathUnder(homedir + @"\users", homedir + @"\users\" + UserName + @"\forward.ima");

			// ForwardExists goes through GetForwardList, which also prints the current forwards to
			// standard output.
			if (ForwardExists(UserForward, DomainName, UserName)) {
				Console.Error.WriteLine("Forward address already exists");
				return 1;
			}
			
			try {
				StreamWriter outputFile = new StreamWriter(FileName, true);
				if (outputFile.BaseStream.Length != 0) {
					outputFile.Write(",");
				}
				outputFile.Write(UserForward);
				outputFile.Close();
			}
			catch (Exception) {
				Console.Error.WriteLine("Unable to add forward");
				return 1;
			}
			return 0;
		}

		//-----------------------------------------------
		
		private static bool ForwardExists(string forwardaddress, string DomainName, string UserName)
		{
			// The match ignores case. A missing forward file yields an empty list and so returns
			// false.
			ForwardAddress[] forwardaddressArray;
			GetForwardList(DomainName, UserName, out forwardaddressArray);
			
			foreach (ForwardAddress item in forwardaddressArray) {
				if (item.EmailAddress.ToLower() == forwardaddress.ToLower()) {
					return true;
				}
			}
			return false;
		}

		//-----------------------------------------------
		
		public static int DeleteForward(string DomainName, string UserName, string UserForward)
		{
			string homedir = GetHomedir(DomainName);
			// The list is rebuilt without the entries that exactly and case-sensitively match
			// UserForward; ForwardExists, by contrast, ignores case.
			string FileName = CheckPathUnder(homedir + @"\users", homedir + @"\users\" + UserName + "\\forward.ima");
			ForwardAddress[] forwardaddressArray;
			
			GetForwardList(DomainName, UserName, out forwardaddressArray);
			String forwardaddresses = "";
			// Each kept address gets a trailing comma. Removing b from a,b,c builds a,c, and the
			// final comma is then cut below.
			foreach (ForwardAddress item in forwardaddressArray) {
				if (!item.EmailAddress.Equals(UserForward)) {
					forwardaddresses += item.EmailAddress;
					forwardaddresses += ",";
				}
			}
			
			//Remove the extra "," that might have got appended
			if (forwardaddresses.Length > 0) {
				forwardaddresses = forwardaddresses.Remove(forwardaddresses.Length - 1, 1);
			}
			
			// An empty result deletes the file instead of leaving it empty. File.Delete does not
			// throw when the file is already gone.
			if (forwardaddresses.Length == 0) {
				System.IO.File.Delete(FileName);
			}
			else {
				// Write errors are swallowed and the method still returns 0.
				try {
					StreamWriter outputFile = new StreamWriter(FileName, false);
					outputFile.Write(forwardaddresses);
					outputFile.Close();
				}
				catch (Exception) {
				}
			}
			return 0;
		}

		//-----------------------------------------------
		
		public static int SetAutoResponder(string DomainName, string UserName, string Subject, string Message)
		{
			string homedir = GetHomedir(DomainName);
			// The reply text goes to users\<user>\vacation.ima and replaces any earlier content
			// rather than appending to it.
			string FileName = CheckPathUnder(homedir + @"\users", homedir + @"\users\" + UserName + "\\vacation.ima");
			
			if (System.IO.File.Exists(FileName)) {
				// Both branches write the same way. Only the branch for a new file catches errors
				// and returns 1; write errors on an existing file propagate to the caller.
				StreamWriter outputFile = new StreamWriter(FileName, false);
				outputFile.Write(Message);
				outputFile.Close();
			}
			else {
				try {
					StreamWriter outputFile = new StreamWriter(FileName, false);
					outputFile.Write(Message);
					outputFile.Close();
				}
				catch (Exception e) {
					Console.Error.WriteLine("Failed in setting AutoResponder" + e.Message);
					return 1;
				}
			}
			return 0;
		}

		//-----------------------------------------------
		
		public static int GetAutoResponder(string DomainName, string UserName)
		{
			String Message = "";
 			string homedir = GetHomedir(DomainName);
			string FileName = CheckPathUnder(homedir + @"\users", homedir + @"\users\" + UserName + @"\vacation.ima");
			// A missing or unreadable file prints nothing and still returns 0, so callers see
			// empty output rather than an error.
			if (System.IO.File.Exists(FileName)) {
				try {
					StreamReader inputFile = new StreamReader(FileName);
					Message = inputFile.ReadToEnd();
					inputFile.Close();
				}
				catch (Exception) {
					Message = "";
					return 0;
				}
			}
			else {
					return 0;
			}
			// A blank line is printed before the reply text.
			Console.Out.WriteLine("");
			Console.Out.WriteLine(Message);
			return 0;
		}
		
		//-----------------------------------------------
		
		public static int DeleteAutoResponder(string DomainName, string UserName)
		{
			string homedir = GetHomedir(DomainName);
			string FileName = CheckPathUnder(homedir + @"\users", homedir + @"\users\" + UserName + @"\vacation.ima");
			// Deleting a reply that does not exist is not an error.
			if (System.IO.File.Exists(FileName)) {
				System.IO.File.Delete(FileName);
			}
			return 0;

		}

		//-----------------------------------------------
		
		public static int StartMailServer()
		{
			// Starts the five server services by name, allowing up to 60 seconds each.
			// StartSCMService throws on the first failure, so later services are not tried and the
			// exception leaves this method instead of a return code.
			StartSCMService("IMail SMTP Server",60);
			StartSCMService("IMail POP3 Server",60);
			StartSCMService("IMail IMAP4 Server",60);
			StartSCMService("IMail Queue Manager Service",60);
			StartSCMService("IMail Web Service",60);
			return 0;
		}

		//-----------------------------------------------
		
		public static int StopMailServer()
		{
			// Stops the same five services in the same order with the same timeout; a service that
			// is not Running is left alone.
			StopSCMService("IMail SMTP Server",60);
			StopSCMService("IMail POP3 Server",60);
			StopSCMService("IMail IMAP4 Server",60);
			StopSCMService("IMail Queue Manager Service",60);
			StopSCMService("IMail Web Service",60);
			return 0;
		}
		
		//-----------------------------------------------
		
		public static int IsInstalled()
		{
			try {
				// Installation is judged only by whether the Global key has a Version value;
				// RegistryGetValue throws when the key or the value is missing.
				RegistryGetValue(Registry.LocalMachine, @"SOFTWARE\Ipswitch\IMail\Global", "Version");
			}
			catch (Exception) {
    				Console.Error.WriteLine("IMAIL Server is not installed on your system");
				return 1;
			}
			return 0;
		}

		//-----------------------------------------------
		
		public static int ChangeNetworkSettings(string OldServerIP, string OldServerFQDN, string NewServerIP, string NewServerFQDN)
		{
			// The server's own entry appears twice under Domains. One key is named by host name,
			// and its Address value holds the IP. The other key is named by IP, and its Official
			// value holds the host name. Each changed name is handled by renaming its key and
			// updating the cross-reference in the other key.
			string UpperDomainManagementRegistryPath, LowerDomainManagementRegistryPath;

			//Change the IP Address and FQDN
			if (OldServerFQDN != NewServerFQDN) {
				UpperDomainManagementRegistryPath = @"SOFTWARE\Ipswitch\IMail\Domains\" + NewServerFQDN;
				LowerDomainManagementRegistryPath = @"SOFTWARE\Ipswitch\IMail\Domains\" + OldServerFQDN;
				// RenameRegistryKey copies the tree and then deletes the old key, swallowing any
				// error. So a missing old key leaves nothing renamed, and no failure code is
				// returned.
				RenameRegistryKey(LowerDomainManagementRegistryPath, UpperDomainManagementRegistryPath);
				// When the IP changes too, the renamed host-name key gets the new IP now, and the
				// IP key is renamed in the next block. Otherwise the unchanged IP key's Official
				// value is pointed at the new host name.
				if (OldServerIP != NewServerIP) {
					RegistrySetValue(Registry.LocalMachine, UpperDomainManagementRegistryPath, "Address", NewServerIP);
				}
				else {
					RegistrySetValue(Registry.LocalMachine, @"SOFTWARE\Ipswitch\IMail\Domains\" + OldServerIP, "Official", NewServerFQDN);
				}

				//change the following registry entries
				UpperDomainManagementRegistryPath = @"SOFTWARE\Ipswitch\IMail\Global\";
				RegistrySetValue(Registry.LocalMachine, UpperDomainManagementRegistryPath, "HostName", NewServerFQDN);
				RegistrySetValue(Registry.LocalMachine, UpperDomainManagementRegistryPath, "AlertAddress", "root@" + NewServerFQDN);
				RegistrySetValue(Registry.LocalMachine, UpperDomainManagementRegistryPath, "RedirAddress", "root@" + NewServerFQDN);
			}

			//Change the IP Address and FQDN
			if (OldServerIP != NewServerIP) {
				UpperDomainManagementRegistryPath = @"SOFTWARE\Ipswitch\IMail\Domains\" + NewServerIP;
				LowerDomainManagementRegistryPath = @"SOFTWARE\Ipswitch\IMail\Domains\" + OldServerIP;
				RenameRegistryKey(LowerDomainManagementRegistryPath, UpperDomainManagementRegistryPath);
				if (OldServerFQDN != NewServerFQDN) {
					RegistrySetValue(Registry.LocalMachine, UpperDomainManagementRegistryPath, "Official", NewServerFQDN);
				}
				else {
					// With the host name unchanged, the existing host-name key only gets the new
					// Address.
					LowerDomainManagementRegistryPath = @"SOFTWARE\Ipswitch\IMail\Domains\" + OldServerFQDN;
					RegistrySetValue(Registry.LocalMachine, LowerDomainManagementRegistryPath, "Address", NewServerIP);
				}
			}
			// Always returns 0; errors from RegistrySetValue propagate as exceptions instead.
			return 0;
		}

		//-----------------------------------------------	
		
		public static int ChangeDomainIP(string DomainName, string IPAddress)
		{
			try {
				string UpperDomainManagementRegistryPath, LowerDomainManagementRegistryPath;
				string oldIP;
				string newsubKeyValue;

				// Moves the domain's address key in four steps. It reads Address, copies the whole
				// old-IP key tree to a key named by the new IP, updates Address, and only then
				// deletes the old tree. A failure before the delete therefore leaves the original
				// key intact.
				UpperDomainManagementRegistryPath = @"SOFTWARE\Ipswitch\IMail\Domains\" + DomainName;

				// get current registry values
				oldIP = RegistryGetValue(Registry.LocalMachine, UpperDomainManagementRegistryPath, "Address");
				LowerDomainManagementRegistryPath = @"SOFTWARE\Ipswitch\IMail\Domains\" + oldIP;
				// Registry2Hashtable returns null for a missing key, which makes
				// Hashtable2Registry throw; either way the catch reports failure.
				Hashtable ht = Registry2Hashtable(Registry.LocalMachine,LowerDomainManagementRegistryPath);

				// set new registry entries
				newsubKeyValue = @"SOFTWARE\Ipswitch\IMail\Domains\" + IPAddress;
				Hashtable2Registry(Registry.LocalMachine,newsubKeyValue,ht);
				RegistrySetValue(Registry.LocalMachine, UpperDomainManagementRegistryPath, "Address", IPAddress);
				RemoveSubKey(Registry.LocalMachine, LowerDomainManagementRegistryPath);
			}
			catch (Exception) {
				Console.Error.WriteLine("Could not change the domain IP");
				return 1;
			}

			return 0;
		}

		//-----------------------------------------------
		
		public static int GetForwardList(string DomainName, string UserName, out ForwardAddress []addressArray)
		{
			// ForwardExists and DeleteForward also use this method, and every call prints the
			// addresses it finds, one per line.
			string homedir = GetHomedir(DomainName);
			string forwardfile = CheckPathUnder(homedir + @"\users", homedir + @"\users\" + UserName + "\\forward.ima");
			ArrayList forwardAddressList = new ArrayList();
			
			try {
				// Any read error, including a missing file, is swallowed and yields an empty
				// array.
				StreamReader inputFile = new StreamReader(forwardfile);
				string forwardAddresses = inputFile.ReadToEnd();
				inputFile.Close();
				
				// Split keeps empty pieces, so an empty file yields one empty address and a,,b
				// yields three entries.
				string [] forwardaddr1 = forwardAddresses.Split(new char[] {','});
				ForwardAddress fwd;
				foreach (string forwardaddr in forwardaddr1) {
					fwd = new ForwardAddress(forwardaddr);
					forwardAddressList.Add(fwd);
				}
			}
			catch (Exception) {
			}

			addressArray = (ForwardAddress[]) forwardAddressList.ToArray(typeof(ForwardAddress));			
			foreach (ForwardAddress fwd in addressArray) {
				Console.Out.Write(fwd.EmailAddress + "\n");
			}
			return 0;
		}

		//-----------------------------------------------
		
		public static int GetMailURL(string DomainName)
		{
			// The URL is built from the domain name and the fixed port 8383; nothing is read from
			// the server.
			string url = "http://" + DomainName + ":8383";
			Console.Out.WriteLine(url);
			return 0;
		}

		//-----------------------------------------------
		
		public static int SetMailURL(string DomainName)
		{
			// This command always fails with 1.
			Console.Error.WriteLine("This functionality is not provided by IMAIL mail server");
			return 1;
		}

		//-----------------------------------------------
		
		public static int GetSpamFilterList(string DomainName)
		{
			string homedir = GetHomedir(DomainName);
			ArrayList speclist=new ArrayList();
			// Spam filters are lines of the domain's rules.ima. Only lines that IsRuleSupported
			// accepts are listed; other rules are ignored.
			string ruleFile=homedir + @"\rules.ima";
			string line,spamaddr;

			// No rules file means an empty list and a return of 0.
			if (System.IO.File.Exists(ruleFile)) {
				StreamReader inputFile = new StreamReader(ruleFile);
				while (inputFile.Peek() >= 0) {
					line =  inputFile.ReadLine();
					if (IsRuleSupported(line)) {
						ExtractSpamFilterAddress(line, out spamaddr);
						SpamFilter sf = new SpamFilter(spamaddr);
						speclist.Add(sf);
					}
				}
				inputFile.Close();
			}
			SpamFilter [] spamfilterArray = (SpamFilter[]) speclist.ToArray(typeof(SpamFilter));
			foreach (SpamFilter sf in spamfilterArray)
				Console.Out.Write(sf.SpamFilterAddress+"\n");
			return 0;
		}

		//-----------------------------------------------
		
		public static int AddSpamFilter(string DomainName, string SpamFilter, string SpamType)
		{
			string homedir = GetHomedir(DomainName);
			string ruleFile;
			string spamfilter = SpamFilter;
			SpamFilterType sptype;
			string spamtype=SpamType.ToLower();

			// The address must be recognized as an IP, an email or a domain before anything is
			// written.
			sptype = GetSpamFilterType(spamfilter);
			if (sptype == SpamFilterType.UnknownSpamFilter) {
				Console.Error.WriteLine("Invalid spam filter address specified");
				return 1;
			}
			// Duplicates are found among supported rules, ignoring case.
			if (SpamFilterExists(spamfilter, homedir)) {
				Console.Error.WriteLine("The spam filter address already exists");
				return 1;
			}
			ruleFile=homedir + @"\rules.ima";
			StreamWriter outputFile = new StreamWriter(ruleFile, true);
			if (spamtype == "domain" || spamtype == "email") {
				outputFile.WriteLine("F~" + spamfilter + ":NUL");
			}
			else {
				outputFile.WriteLine("H~[" + spamfilter + "]:NUL");
			}
			outputFile.Close();
			return 0;
		}

		//-----------------------------------------------
		
		public static int DeleteSpamFilter(string DomainName, string SpamFilter)
		{
			string tmpfile, ruleFile;
			string homedir = GetHomedir(DomainName);
			string spamfilter = SpamFilter;
			
			ruleFile =  homedir + @"\rules.ima";
			// The temporary file has a relative name, so it is created in the process's current
			// directory, not beside rules.ima.
			tmpfile = "rules.ima.$$$";
			
			// A missing rules.ima throws FileNotFoundException out of the method before anything
			// is written.
			StreamReader inputFile = new StreamReader(ruleFile);
			StreamWriter outputFile = new StreamWriter(tmpfile);
			while (inputFile.Peek() >= 0) {
				string line =  inputFile.ReadLine();
				// Unsupported rules are copied through unchanged; supported rules are dropped when
				// their address matches, ignoring case.
				if (IsRuleSupported(line)) {
					string spamaddr;
					ExtractSpamFilterAddress(line, out spamaddr);
					if (spamaddr.ToLower() != spamfilter.ToLower()) {
						outputFile.WriteLine(line);
					}
				}
				else {
					outputFile.WriteLine(line);
				}
			}
			inputFile.Close();
			outputFile.Close();
			
			// Copying with overwrite and then deleting the temporary file replaces the rules
			// file's content in place.
			System.IO.File.Copy(tmpfile, ruleFile, true);
			System.IO.File.Delete(tmpfile);
			return 0;
		}

		//-----------------------------------------------
		
		public static int AddMailingList(string DomainName, string MailingListName)
		{
			RegistryKey reg_key;

			string[] s2;
			string s3;
			string mailinglist = MailingListName;
			
			//RegistryPaths
			string DomainManagementRegistryPath = @"SOFTWARE\Ipswitch\IMail\Domains\" + DomainName;
			string AliasesRegistryPath = DomainManagementRegistryPath + @"\Users\_aliases";
			// GetHomedir runs before the name checks, so an unknown domain throws from
			// RegistryGetValue.
			string homedir = GetHomedir(DomainName);
			string listFile = homedir + @"\Lists\lists.txt";
			// The result is discarded; the call only makes a list name that escapes Lists throw
			// before anything is written.
			CheckPathUnder(homedir + @"\Lists", homedir + @"\Lists\" + mailinglist);
			string ListsRegistryPath = DomainManagementRegistryPath + @"\_lists";

			if (MailingListName.Length < 3) {
				Console.Error.WriteLine("The mailing list should contain alteast three characters.");
				return 1;
			}
		
			// Mailing lists share the _aliases namespace with user aliases and distribution lists.
			if (UserExists(DomainName, MailingListName)) {
				Console.Error.WriteLine("The distribution list/mailing list/user alias already exists with the same name");
				return 1;
			}
	
			string admin = RegistryGetValue(Registry.LocalMachine, AliasesRegistryPath, "postmaster");
			s2 = admin.Split(new char[1] {'@'});
			s3 = s2[0];
			
			// CreateSubKey opens the key if it already exists, so these defaults overwrite earlier
			// settings of a list with this name.
			reg_key = Registry.LocalMachine.CreateSubKey(ListsRegistryPath + "\\" + mailinglist);
			reg_key.SetValue("Administrator", s3);
			reg_key.SetValue("DigestMailbox", "");
			reg_key.SetValue("DigestSubject", "");
			reg_key.SetValue("DisableListCommand", 0);
			reg_key.SetValue("EnableAuthPosters", 0);
			reg_key.SetValue("EnableDigest", 0);
			reg_key.SetValue("EnableDigestHeader", 0);
			reg_key.SetValue("EnableDigestSeparator", 0);
			reg_key.SetValue("EnableDigestTrailer", 0);
			reg_key.SetValue("EnableHeader", 0);
			reg_key.SetValue("EnableHeadersTrailersForDigestPostings", 0);
			reg_key.SetValue("EnableSubjectMods", 0);
			reg_key.SetValue("EnableSubjectUnsubscribes", 0);
			reg_key.SetValue("EnableTrailer", 0);
			reg_key.SetValue("LastProcessingTime", "NotProcessed");
			reg_key.SetValue("Limit", 0);
			reg_key.SetValue("OtherPeriodicity", "");
			reg_key.SetValue("Password", 0);
			reg_key.SetValue("Periodicity", "WEEKLY");
			reg_key.SetValue("PrivateList", 0);
			reg_key.SetValue("ReplyToList", 0);
			reg_key.SetValue("Restricted", 1);
			reg_key.SetValue("Split", 25);
			reg_key.SetValue("StripNonTextAttachments", 0);
			reg_key.SetValue("UsePassword", 0);
			reg_key.Close();
			
			// Four _aliases values wire up the list. owner-<name> and <name>-owner both hold
			// Administrator. A shared per-domain entry is written next. Last comes the list name
			// itself, whose data is a line starting with a pipe character, built from the domain
			// and the list name.
			reg_key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(AliasesRegistryPath, true);
			reg_key.SetValue("owner-" + mailinglist, "Administrator");
			reg_key.SetValue(mailinglist + "-owner", "Administrator");
			reg_key.SetValue("imailsrv", "| imailsrv " + DomainName);
			reg_key.SetValue(mailinglist, "| imailsrv " + DomainName + " " + mailinglist);
			reg_key.Close();
			
			// lists.txt gets the name twice, separated by two spaces; DeleteMailingList matches on
			// the text before the first space.
			StreamWriter outputFile = new StreamWriter(listFile, true);
			outputFile.WriteLine(mailinglist + "  " + mailinglist);
			outputFile.Close();
			
			// The list folder receives users.txt and users.lst from AddMailingListMember.
			System.IO.Directory.CreateDirectory(homedir + @"\Lists\" + mailinglist);
			return 0;
		}

		//-----------------------------------------------
		
		public static int DeleteMailingList(string DomainName, string MailingListName)
		{
			// The temporary file is named after the list with $$$ appended and is created in the
			// current directory.
			string tmpfile = MailingListName + "$$$";

			//RegistryPaths
			string DomainManagementRegistryPath = @"SOFTWARE\Ipswitch\IMail\Domains\" + DomainName;
			string AliasesRegistryPath = DomainManagementRegistryPath + @"\Users\_aliases";
			string homedir = GetHomedir(DomainName);
			string listFile =  homedir + @"\Lists\lists.txt";
			CheckPathUnder(homedir + @"\Lists", homedir + @"\Lists\" + MailingListName);
			string ListsRegistryPath = DomainManagementRegistryPath + @"\_lists";
			
			// StreamReader throws if lists.txt is missing, before any registry change is made.
			StreamReader inputFile = new StreamReader(listFile);
			StreamWriter outputFile = new StreamWriter(tmpfile);
			
			string line;
			string[] l2;
			while (inputFile.Peek() >= 0) {
				line =  inputFile.ReadLine();
				// Splitting on a single space means a line such as news  news gives news as its
				// first piece, which is compared ignoring case.
				l2 = line.Split(new char[1] {' '});
				if (l2[0].ToLower() != MailingListName.ToLower()) {
					outputFile.WriteLine(line);
				}
			}
			
			inputFile.Close();
			outputFile.Close();
			
			System.IO.File.Copy(tmpfile, listFile, true);
			System.IO.File.Delete(tmpfile);

			// DeleteSubKey throws if the list key is missing or has subkeys, which stops the
			// method before the aliases and folder are touched.
			Microsoft.Win32.Registry.LocalMachine.DeleteSubKey(ListsRegistryPath + "\\" + MailingListName);
			
			RegistryKey reg_key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(AliasesRegistryPath, true);
			// DeleteValue without its second argument throws when a value is absent. The shared
			// per-domain entry written by AddMailingList is left in place.
			reg_key.DeleteValue("owner-" + MailingListName);
			reg_key.DeleteValue(MailingListName + "-owner");
			reg_key.DeleteValue(MailingListName);
			reg_key.Close();
			// The recursive delete also removes the member files. Each step runs in order, and an
			// exception in one leaves all later steps undone.
			System.IO.Directory.Delete(homedir + @"\Lists\" + MailingListName, true);
			return 0;
		}		

		//-----------------------------------------------
		
		public static int AddMailingListMember(string DomainName, string MailingListName, string MailingListMemberName, string MailingListMemberEmailAddress)
		{
			string members;
			string homedir = GetHomedir(DomainName);
			string mailinglist = MailingListName;
			// Duplicates are judged by address alone, ignoring case, against users.txt.
			MailingListMember mailinglistmember = new MailingListMember(MailingListMemberName, MailingListMemberEmailAddress);

			if (MailingListMemberExists(mailinglist, mailinglistmember.MailingListMemberEmail, homedir)) {
				Console.Error.WriteLine("The mailing list member already exists");
				return 1;
			}

			members = CheckPathUnder(homedir + @"\Lists", homedir + @"\Lists\" + mailinglist + @"\users.txt");
			StreamWriter outputFile = new StreamWriter(members, true);
			outputFile.WriteLine("<" + mailinglistmember.MailingListMemberEmail + @"> """ + mailinglistmember.MailingListMemberName + @"""");
			outputFile.Close();
			
			// users.lst keeps only <email>. Both files are appended and are created if absent.
			members = CheckPathUnder(homedir + @"\Lists", homedir + @"\Lists\" + mailinglist + @"\users.lst");
			outputFile = new StreamWriter(members, true);
			outputFile.WriteLine("<" + mailinglistmember.MailingListMemberEmail + ">");
			outputFile.Close();

			return 0;
		}

		//-----------------------------------------------
		
		public static int DeleteMailingListMember(string DomainName, string MailingListName, string MailingListMemberEmailAddress)
		{
			string tmpfilename1, tmpfilename2;
			string users1, users2;
			string mailinglist = MailingListName;
			string homedir = GetHomedir(DomainName);
			string mailinglistmemberaddress = MailingListMemberEmailAddress;
			
			// Both files are rewritten from users.txt alone. users.lst is regenerated as <email>
			// for each kept line, so anything present only in users.lst is lost. The temporary
			// files are relative to the current directory.
			users1 = CheckPathUnder(homedir + @"\Lists", homedir + @"\Lists\" + mailinglist + @"\users.txt");
			tmpfilename1 = "users.txt.$$$";
			users2 = CheckPathUnder(homedir + @"\Lists", homedir + @"\Lists\" + mailinglist + @"\users.lst");
			tmpfilename2 = "users.lst.$$$";
			
			StreamReader inputFile1 = new StreamReader(users1);
			StreamWriter outputFile1 = new StreamWriter(tmpfilename1);
			StreamWriter outputFile2 = new StreamWriter(tmpfilename2);
			while (inputFile1.Peek() >= 0) {
				string line1 =  inputFile1.ReadLine();
				string name, email;
				SplitMemberNameAndEmail(line1, out name, out email);
				// The parsed address is compared ignoring case, and every matching line is
				// removed.
				if (email.ToLower() != mailinglistmemberaddress.ToLower()) {
					outputFile1.WriteLine(line1);
					outputFile2.WriteLine("<" + email + ">");
				}
	
			}
			inputFile1.Close();
			outputFile1.Close();
			outputFile2.Close();
			
			// Both temporary files are copied over the originals with overwrite, then deleted.
			System.IO.File.Copy(tmpfilename1, users1, true);
			System.IO.File.Copy(tmpfilename2, users2, true);
			System.IO.File.Delete(tmpfilename1);
			System.IO.File.Delete(tmpfilename2);
			return 0;
		}

		//-----------------------------------------------
		
		public static int GetMailingListList(string DomainName)
		{
			string [] mailinglistArray;
			ArrayList mailinglist = new ArrayList();
			string DomainManagementRegistryPath = @"SOFTWARE\Ipswitch\IMail\Domains\" + DomainName;
			// Lists are the subkeys of _lists that AddMailingList creates. A missing key makes
			// Key2Array return null, the loop throw, and the swallowed error print nothing with a
			// return of 0.
			string DomainManagementSubKey = DomainManagementRegistryPath + @"\_lists";

			try {
				mailinglistArray = Key2Array(Registry.LocalMachine, DomainManagementSubKey);
				foreach (string s in mailinglistArray) {
					MailingList ml = new MailingList(s);
					mailinglist.Add(ml);
				}
			}
			catch (Exception) {
			}
			MailingList[] mailinglistItems = (MailingList[]) mailinglist.ToArray(typeof(MailingList));
			foreach (MailingList ml in mailinglistItems) {
				Console.Write(ml.MailingListName + "\n");
			}
			return 0;
		}

		//-----------------------------------------------
		
		public static int GetMailingListMemberList(string DomainName, string MailingListName)
		{
			ArrayList memberlist = new ArrayList();
			string line;
			string members;
			string homedir = GetHomedir(DomainName);
			string mailinglist = MailingListName;

			members = CheckPathUnder(homedir + @"\Lists", homedir + @"\Lists\" + mailinglist + @"\users.txt");
			// Members print as Name:email; a missing users.txt prints nothing.
			if (System.IO.File.Exists(members)) {
				StreamReader Members = new StreamReader(members);
				while (Members.Peek() >= 0) {
					line = Members.ReadLine();
					string MemberName, MemberEmail;
					// A line without a space makes SplitMemberNameAndEmail throw, and this method
					// does not catch it.
					SplitMemberNameAndEmail(line, out MemberName, out MemberEmail);
					MailingListMember mailinglistmember = new MailingListMember(MemberName, MemberEmail);
					memberlist.Add(mailinglistmember);
				}
				Members.Close();
			}
			MailingListMember[] mailinglistmemberArray = (MailingListMember[]) memberlist.ToArray(typeof(MailingListMember));
			foreach (MailingListMember mlm in mailinglistmemberArray) {
				Console.Out.Write(mlm.MailingListMemberName + ":" + mlm.MailingListMemberEmail + "\n");
			}
			return 0;
		}

		//-----------------------------------------------
		
		public static int AddDistributionList(string DomainName, string DistributionListName)
		{
			string filePath;
			bool bret = false;
			string homedir = GetHomedir(DomainName);
			string distr = DistributionListName;
			// A distribution list is a file <home>\<name>.lst plus an _aliases value named after
			// the list whose data is that file's path. GetDistributionListList recognizes lists by
			// that file existing.
			string DomainManagementRegistryPath = @"SOFTWARE\Ipswitch\IMail\Domains\" + DomainName;
			string AliasesRegistryPath = DomainManagementRegistryPath + @"\Users\_aliases";

			if (distr.Length < 3) {
				Console.Error.WriteLine("The distribution list should contain alteast three characters.");
				return 1;
			}
			
			try {
				// Errors from UserExists, such as a missing _aliases key, are swallowed and
				// treated as the name being free.
				bret = UserExists(DomainName, DistributionListName);
			}
			catch {
			}

			if (bret) {
				// This message is written to standard output, unlike the other errors.
				Console.WriteLine("The distribution list/mailing list/user alias already exists with the same name");
				return 1;
			}
			
			// For example, home D:\mail\ex and name sales give D:\mail\ex\sales.lst.
			filePath = CheckPathUnder(homedir, string.Format("{0}\\{1}{2}", homedir, DistributionListName, ".lst"));
			// File.Create truncates an existing file of the same name to empty.
			System.IO.FileStream fs = System.IO.File.Create(filePath);
			fs.Close();

			RegistrySetValue(Registry.LocalMachine, AliasesRegistryPath, distr, filePath);
			return 0;
		}

		//-----------------------------------------------
		
		public static int DeleteDistributionList(string DomainName, string DistributionListName)
		{
			string filePath;
			string homedir = GetHomedir(DomainName);
			string DomainManagementRegistryPath = @"SOFTWARE\Ipswitch\IMail\Domains\" + DomainName;
			string AliasesRegistryPath = DomainManagementRegistryPath + @"\Users\_aliases";

			filePath = CheckPathUnder(homedir, string.Format("{0}\\{1}{2}", homedir, DistributionListName, ".lst"));
			// File.Delete and RegistryDeleteValue both pass silently when the target is already
			// gone, so this returns 0 once the home directory is found.
			System.IO.File.Delete(filePath);
			
			RegistryDeleteValue(Registry.LocalMachine, AliasesRegistryPath, DistributionListName);
			return 0;
		}
		
		//-----------------------------------------------
		
		public static int GetDistributionListList(string DomainName)
		{
			Hashtable distributionlistHashTable;
			string DomainManagementRegistryPath = @"SOFTWARE\Ipswitch\IMail\Domains\" + DomainName;
			string AliasesRegistryPath = DomainManagementRegistryPath + @"\Users\_aliases";
			ArrayList distributionlist = new ArrayList();
			try {
				distributionlistHashTable = Value2Hashtable(Registry.LocalMachine, AliasesRegistryPath);
				foreach (string name in distributionlistHashTable.Keys) {
					// Only values whose data is the path of an existing file are listed. Alias and
					// postmaster entries hold addresses and list entries hold pipe lines, so those
					// are skipped.
					if (System.IO.File.Exists((string) distributionlistHashTable[name])) {
						DistributionList dl = new DistributionList(name);
						distributionlist.Add(dl);
					}
				}
			}
			catch (Exception) {
			}
			DistributionList[] distributionlistArray = (DistributionList[]) distributionlist.ToArray(typeof(DistributionList));
			foreach (DistributionList dl in distributionlistArray) {
				Console.Out.Write(dl.DistributionListName + "\n");
			}
			return 0;
		}

		//-----------------------------------------------
		
		public static int AddDistributionListMember(string DomainName, string DistributionListName, string DistributionListMemberEmailAddress)
		{
			String filestr;
			string homedir = GetHomedir(DomainName);
			string distr = DistributionListName;
			string memberaddress = DistributionListMemberEmailAddress;
			filestr = CheckPathUnder(homedir, string.Format("{0}\\{1}{2}", homedir, DistributionListName, ".lst"));

			// DistributionListMemberExists reads the whole file through
			// GetDistributionListMemberList. That call prints the current members and throws when
			// the .lst file does not exist, which is not caught here.
			if (DistributionListMemberExists(DomainName, distr, memberaddress)) {
				Console.Error.WriteLine("The member already exists");
				return 1;
			}

			try {
				// Members are stored one address per line, appended to the end.
				StreamWriter outputFile = new StreamWriter(filestr, true);
				outputFile.WriteLine(memberaddress);
				outputFile.Close();
			}
			catch (Exception) {
				Console.Error.WriteLine("Failed in adding distribution list member");
				return 1;
			}
			return 0;
		}

		//-----------------------------------------------
		
		public static int DeleteDistributionListMember(string DomainName, string DistributionListName, string DistributionListMemberEmailAddress)
		{
			string homedir = GetHomedir(DomainName);
			DistributionListMember[] distlistmemberaddress = null;
			// All members are read before the StreamWriter below is opened, because opening it
			// without append truncates the file. Reversing these steps would lose the list.
			GetDistributionListMemberList(DomainName, DistributionListName, out distlistmemberaddress);

			string filePath = CheckPathUnder(homedir, string.Format("{0}\\{1}{2}", homedir, DistributionListName, ".lst"));
			StreamWriter outputFile = new StreamWriter(filePath);
			
			foreach (DistributionListMember member in distlistmemberaddress) {
				// Comparison ignores case and removes every matching line; an address not present
				// rewrites the same list.
				if (member.DistributionListMemberAddress.ToLower() != DistributionListMemberEmailAddress.ToLower()) {
					outputFile.WriteLine(member.DistributionListMemberAddress);
				}
			}
			outputFile.Close();			
			return 0;
		}

		//-----------------------------------------------
		
		public static int GetDistributionListMemberList(string DomainName, string DistributionListName, out DistributionListMember [] distributionlistmemberArray)
		{
			ArrayList memberlist = new ArrayList();
			string homedir = GetHomedir(DomainName);
			DistributionListMember member;

			string filePath = CheckPathUnder(homedir, string.Format("{0}\\{1}{2}", homedir, DistributionListName, ".lst"));
			StreamReader sReader = new StreamReader(filePath);
			while (sReader.Peek() >= 0) {
 				// Each line becomes one member, blank lines included. The array is also printed,
 				// so internal callers produce output too.
 				member = new DistributionListMember(sReader.ReadLine());
				memberlist.Add(member);
			}
			sReader.Close();
			
			distributionlistmemberArray = (DistributionListMember []) memberlist.ToArray(typeof(DistributionListMember));

			foreach (DistributionListMember dlmember in distributionlistmemberArray) {
				Console.Out.Write(dlmember.DistributionListMemberAddress + "\n");
			}
			return 0;
	
		}
		
		//-----------------------------------------------
		
		public static int GetCatchallUser(string DomainName)
		{
			string catchalluser;
			string DomainManagementRegistryPath = @"SOFTWARE\Ipswitch\IMail\Domains\" + DomainName;
			string AliasesRegistryPath = DomainManagementRegistryPath + @"\Users\_aliases";

			try {
				RegistryKey rkey = Registry.LocalMachine.OpenSubKey(AliasesRegistryPath, true);
				// The catch-all target is the nobody value in _aliases. A missing key or value
				// throws and returns 1.
				catchalluser = rkey.GetValue("nobody").ToString();
			}
			catch (Exception) {
				Console.Error.WriteLine("Failed in obtaining catchall user");
				return 1;
			}
			Console.Out.WriteLine(catchalluser);
			return 0;	
		}

		//-----------------------------------------------
		
		public static int SetCatchallUser(string DomainName, string CatchallUserEmailAddress)
		{
			string DomainManagementRegistryPath = @"SOFTWARE\Ipswitch\IMail\Domains\" + DomainName;
			string AliasesRegistryPath = DomainManagementRegistryPath + @"\Users\_aliases";

			// Overwrites nobody with the given address. A missing _aliases key makes OpenSubKey
			// return null and SetValue throw out of the method.
			RegistryKey rkey = Registry.LocalMachine.OpenSubKey(AliasesRegistryPath, true);
			rkey.SetValue("nobody", CatchallUserEmailAddress);

			rkey.Close();
			return 0;	
		}

		//-----------------------------------------------
		
		public static int ExportImportMailbox(string src, string dest)
		{
			try {
				// A missing source folder is not an error: nothing is copied and 0 is returned.
				// The same method serves export and import by swapping src and dest.
				if (System.IO.Directory.Exists(src)) {
					RecursiveDirectoryCopy(src, dest, null);
				}
			}
			catch (Exception ex) {
				Console.Error.WriteLine("Unable to export folder [{0}] to [{1}]. Error : {2}", src, dest, ex.Message);
				return 1;
			}
			return 0;	
		}


		//-----------------------------------------------
		
		private static bool UserExists(string DomainName, string UserName)
		{
			// admin and root always count as taken. Otherwise only value names in _aliases are
			// checked. OpenSubKey returns null for a missing key, and GetValue then throws.
			string homedir = GetHomedir(DomainName);
			string DomainManagementRegistryPath = @"SOFTWARE\Ipswitch\IMail\Domains\" + DomainName;
			string AliasesRegistryPath = DomainManagementRegistryPath + @"\Users\_aliases";

			//set the default users that will be created by IMAIL server
			if (UserName == "admin" || UserName == "root") {
				return true;
			}

			RegistryKey alias_key = Registry.LocalMachine.OpenSubKey(AliasesRegistryPath);
			if (alias_key.GetValue(UserName) != null) {
				return true;
			}
			return false;
		}

		//-----------------------------------------------
		
		private static string DomainManagementCommand()
		{
			// The domain tool is expected in the install directory that GetInstallLocation reads.
			return GetInstallLocation() + @"\adddomain.exe";
		}

		//-----------------------------------------------
		
		private static string GetInstallLocation()
		{
			// Reads the TopDir value of the Global key; RegistryGetValue throws if it is absent.
			return RegistryGetValue(Registry.LocalMachine, "SOFTWARE\\\\Ipswitch\\\\IMail\\\\Global", "TopDir");
		}

		//-----------------------------------------------
		
		private static string GetHomedir(string DomainName)
		{
			// Every file operation on a domain is rooted at this TopDir value, and an unknown
			// domain throws here.
			return RegistryGetValue(Registry.LocalMachine, "SOFTWARE\\\\Ipswitch\\\\IMail\\\\Domains\\" + DomainName, "TopDir");
		}

		//-----------------------------------------------

		private static string CheckPathUnder(string baseDir, string path)
		{
			// The trailing backslash on the root stops a sibling folder such as users2 from
			// passing as a prefix of users.
			string root = Path.GetFullPath(baseDir + @"\");
			string full = Path.GetFullPath(path);
			if (!full.StartsWith(root, StringComparison.OrdinalIgnoreCase)) {
				throw new UnauthorizedAccessException("Path is outside the domain directory: " + path);
			}
			// Returns the path as given, not the resolved form.
			return path;
		}
		
		//-----------------------------------------------

		private static bool MailingListMemberExists(string MailingList, string MailingListMemberEmail, string homedir)
		{
			// A missing members file means the list has no members.
			string membersFile = CheckPathUnder(homedir + @"\Lists", homedir + @"\Lists\" + MailingList + @"\users.txt");
			if (System.IO.File.Exists(membersFile)) {
				StreamReader inputFile = new StreamReader(membersFile);
				while (inputFile.Peek() >= 0) {
					string membernameemail =  inputFile.ReadLine();
					string MemberName, MemberEmail;
					SplitMemberNameAndEmail(membernameemail, out MemberName, out MemberEmail);
					if (MailingListMemberEmail.ToLower() == MemberEmail.ToLower()) {
						// The reader is closed before the early return as well as after the loop.
						inputFile.Close();
						return true;
					}
				}
				inputFile.Close();
			}
			return false;
		}

		//-----------------------------------------------
		
		private static void ExtractSpamFilterAddress(string Rule, out string SpamFilterAddress)
		{
			string filterline = Rule.Substring(2);
			string[] fl2 = filterline.Split(new char[1] {':'});
			SpamFilterAddress = fl2[0];
			if (SpamFilterAddress[0] == '[') {
				SpamFilterAddress = SpamFilterAddress.Trim(new char[1] { '[' });
				SpamFilterAddress = SpamFilterAddress.Trim(new char[1] { ']' });
			}
		}

		//-----------------------------------------------
		
		private static void SplitMemberNameAndEmail(string MemberNameAndEmail, out string MemberName, out string MemberEmail)
		{
			string[] ss;
			
			ss = MemberNameAndEmail.Split(new char[1] { ' '});
			MemberEmail = ss[0];
			// A line with no space makes Substring run past the end and throw.
			MemberName = MemberNameAndEmail.Substring(MemberEmail.Length + 1);
			MemberEmail = MemberEmail.TrimStart(new char[1] { '<' });
			MemberEmail = MemberEmail.TrimEnd(new char[1] { '>' });
			MemberName = MemberName.TrimStart(new char[1] { '"' });
			MemberName = MemberName.TrimEnd(new char[1] { '"' });
		}

		//-----------------------------------------------
		
		private static bool IsRuleSupported(string Rule)
		{
			// Only single-condition rules are accepted: the line must start with F~ or H~, contain
			// neither !AND! nor !OR!, and contain :NUL. DeleteSpamFilter preserves every other
			// line, and the listing and duplicate checks ignore it.
			if (Rule.StartsWith("F~") || Rule.StartsWith("H~")) {
				if (Rule.IndexOf("!AND!") == -1 && Rule.IndexOf("!OR!") == -1 &&  Rule.IndexOf(":NUL") >= 0 ) {
					return true;
				}
			}
			return false;
		}

		//-----------------------------------------------	
		
		private static void RemoveSubKey(RegistryKey parentkey, string subkey)
		{
			// DeleteSubKeyTree removes the key with all its subkeys, and any error is rethrown to
			// the caller.
			try
			{
				//remove all subkeys
				parentkey.DeleteSubKeyTree(subkey);
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		//-----------------------------------------------

		private static int ExecuteCommand(string command, string args)
		{
			// Runs the tool directly and waits for it to finish. The exit code is returned, or -1
			// if starting or waiting throws.
			int ret_val = 0;
			try {
				Process cmd = new Process();
				cmd.StartInfo.FileName = command;
				// UseShellExecute must be false for RedirectStandardOutput to be allowed.
				cmd.StartInfo.UseShellExecute = false;
				cmd.StartInfo.RedirectStandardOutput = true;
				// Arguments is a single command-line string, which is why callers quote each value
				// with QuoteArgument.
				cmd.StartInfo.Arguments = args;
				cmd.Start();
				cmd.WaitForExit();
				ret_val = cmd.ExitCode;
				cmd.Close();
			}
			catch(Exception e) {
				string s = e.Message;
				ret_val = -1;
			}
			return ret_val;
			
		}

		//-----------------------------------------------

		private static string QuoteArgument(string value)
		{
			// null is treated as empty and becomes the quoted empty argument "".
			if (value == null) {
				value = "";
			}
			string result = "\"";
			int backslashes = 0;
			// Follows the Windows command-line parsing rules: backslashes are literal unless they
			// precede a quote or the closing quote, where they must be doubled.
			foreach (char ch in value) {
				if (ch == '\\') {
					backslashes++;
					continue;
				}
				// Example: for a\"b, the run of one backslash before the quote becomes three
				// backslashes plus the quote, giving "a\\\"b".
				if (ch == '"') {
					result += new string('\\', backslashes * 2 + 1);
				}
				else {
					// Backslashes not followed by a quote are written back unchanged, so C:\dir
					// keeps its single backslash.
					result += new string('\\', backslashes);
				}
				result += ch;
				backslashes = 0;
			}
			// Trailing backslashes are doubled so the closing quote is not escaped, so C:\dir\
			// becomes "C:\dir\\".
			result += new string('\\', backslashes * 2) + "\"";
			return result;
		}
		
		//-----------------------------------------------
		
		private static bool SetMaxMailBoxes(int maxMailBoxValue, string MaxMailBoxesRegistryPath)
		{
			//Assume unlimited when maximum mailbox value is not set
			if (maxMailBoxValue == -1) {
				maxMailBoxValue = 9999999;
			}
			RegistryKey rkey = null;
			try {
				rkey = Registry.LocalMachine.OpenSubKey(MaxMailBoxesRegistryPath, true);
				// MaxUsers receives the limit plus one. Any failure, including a null key from
				// OpenSubKey, is reported by returning false rather than by throwing.
				rkey.SetValue("MaxUsers", maxMailBoxValue + 1);
				rkey.Close();
			}
			catch {
				if  (rkey != null) {
					rkey.Close();
				}
				return false;
			}
			return true;
		}

		//-----------------------------------------------

		private static bool SetDomainUserFlags(string Domain, string User, int FlagValue, bool bSet)
		{
			string DomainManagementRegistryPath;
			RegistryKey rkey = null;

			// Each account's Flags value lives in its own key under the domain's Users key.
			DomainManagementRegistryPath = @"SOFTWARE\Ipswitch\IMail\Domains\" + Domain + @"\Users\" + User;
			try {
				rkey = Registry.LocalMachine.OpenSubKey(DomainManagementRegistryPath, true);
				// Flags must be a DWORD. The unboxing cast throws for a missing value or any other
				// kind, which yields false.
				int dwValue = (int) rkey.GetValue("Flags");
				if (bSet) {
					// Only FlagValue's bits change. Setting 0x80 on 0x05 gives 0x85, and clearing
					// 0x1 from 0x85 gives 0x84.
					dwValue |= FlagValue;
				}
				else {
					dwValue &= ~(FlagValue);
				}
				rkey.SetValue("Flags", dwValue);
				rkey.Close();
			}
			catch {
				if (rkey != null) {
					rkey.Close();
				}
				return false;
			}
			return true;
		}

		//-----------------------------------------------

		private static SpamFilterType GetSpamFilterType(string SpamFilterAddress)
		{
			try {
				if (ValidateIPAddress(SpamFilterAddress)) {
					return SpamFilterType.IPSpamFilter;
				}
			}
			catch (Exception) {
			}
			try {
				if (ValidateEmail(SpamFilterAddress)) {
					return SpamFilterType.EmailSpamFilter;
				}
			}
			catch (Exception) {
			}
			try {
				if (ValidateFQDN(SpamFilterAddress)) {
					return SpamFilterType.DomainSpamFilter;
				}
			}
			catch (Exception) {
			}
			return SpamFilterType.UnknownSpamFilter;
		}

		//-----------------------------------------------

		private static bool ValidateIPAddress(string controlValue)
		{
			if (controlValue == "") {
				return false;
			}
			
			int controlValueLength = controlValue.Length;
			// Exactly four dot-separated parts are required, so 1.2.3 and 1.2.3.4.5 fail.
			string[] ipAddress = controlValue.Split(new char[] {'.'});			
			
			if (ipAddress.Length != 4) {
				return false;
			}
			
			foreach (string s in ipAddress) {
				try {
					// Convert.ToInt32 throws on text such as a, which counts as invalid; 256 and
					// -1 fail the range test.
					int ipsubpart = Convert.ToInt32(s);
					if (ipsubpart < 0 || ipsubpart > 255) {
						return false;
					}
				}
				catch (Exception) {
					return false;
				}
			}
			return true;
		}

		//-----------------------------------------------

		public static bool ValidateEmail(string email)
		{
			int emailLength = email.Length;
			if (emailLength == 0) {
				return false;
			}
			// Addresses longer than 200 characters are rejected before the regex runs.
			if (emailLength > 200) {
				return false;
			}
			Regex reg = new Regex(@"\w+([-+.]\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*");
			System.Text.RegularExpressions.Match m = reg.Match(email);
			string s = m.ToString();
			if (s != email || !m.Success) {
				return false;
			}
			return true;
		}

		//-----------------------------------------------

		private static bool ValidateFQDN(string controlValue)
		{
			if (controlValue == "") {
				return false;
			}
			// The whole name is capped at 63 characters, and a trailing dot is rejected.
			int controlValueLength = controlValue.Length;
			
			//max length should be 63
			if (controlValueLength > 63) {
				return false;
			}

			//should not end with "."
			if (controlValue.EndsWith(".")) {
				return false;
			}

			string[] keywords = controlValue.Split(new char[] {'.'});
			
			// At least one dot is required, so localhost fails.
			if (keywords.Length < 2) {
				return false;
			}

			string FQDNRegExp = "[a-zA-Z0-9-]+";
			int index = 0;

			// Each label must not start or end with a hyphen. An empty label before the last, as
			// in a..b, fails; a trailing empty label is already excluded by the EndsWith check.
			foreach (string s in keywords) {
			
				//sub-domain should not begin or end with "-"
				if (s.StartsWith("-")) {
					return false;
				}
				if (s.EndsWith("-")) {
					return false;
				}
			
				//sub domain 0 length is invalid
				if (s.Length == 0 && index < (keywords.Length - 1)) {
					return false;
				}
				// The match is not anchored, so the matched text must equal the whole label. ab_c
				// matches only ab and fails.
				Match match = Regex.Match(s, FQDNRegExp);
				string s1 = match.ToString();
				if (s1 != s) {
					return false;
				}
				index++;
			}
			return true;
		}

		//-----------------------------------------------
		
		private static bool DistributionListMemberExists(string DomainName, string DistributionList, string memberaddress)
		{
			DistributionListMember [] distlistmemberaddress = null;
			// Reading the members prints them, and it throws when the .lst file does not exist.
			GetDistributionListMemberList(DomainName, DistributionList, out distlistmemberaddress);
			foreach (DistributionListMember member in distlistmemberaddress) {
				if (member.DistributionListMemberAddress.ToLower() == memberaddress.ToLower()) {
					return true;
				}
			}
			return false;
		}

		//-----------------------------------------------

		private static bool SpamFilterExists(string SpamFilterAddress, string homedir)
		{
			string rulefile = homedir + @"\rules.ima";
			// Without a rules file there can be no duplicate.
			if (!System.IO.File.Exists(rulefile)) {
  				return false;
			}
			StreamReader inputFile = new StreamReader(rulefile);
			while (inputFile.Peek() >= 0) {
				string line = inputFile.ReadLine();
				if (IsRuleSupported(line)) {
					string spamaddr;
					ExtractSpamFilterAddress(line, out spamaddr);
					if (spamaddr.ToLower() == SpamFilterAddress.ToLower()) {
						inputFile.Close();
						return true;
					}
				}
			}
			inputFile.Close();
			return false;
		}
		
		//-----------------------------------------------
		
		private static bool MailingListExists(string MailingList, string AliasesRegistryPath)
		{
			// Looks for a value named after the list in the given alias key. OpenSubKey returns
			// null for a missing key, and GetValue then throws.
			RegistryKey alias_key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(AliasesRegistryPath);
			if (alias_key.GetValue(MailingList) != null) {
				return true;
			}
			return false;
		}

		//-----------------------------------------------
		
		private static bool DomainAliasExists(string domainalias)
		{
			string[] SubKeyNames;
			string[] oldDomainAliases;
			string SubKey;
			RegistryKey rkey;
			
			string DomainManagementRegistryPath = @"SOFTWARE\Ipswitch\IMail\Domains";
			
			// Scans every subkey of Domains, both name keys and address keys; only keys holding an
			// Aliases value contribute.
			SubKeyNames = Key2Array(Registry.LocalMachine, DomainManagementRegistryPath);
			foreach (string IPDomainKey in SubKeyNames) {
				SubKey = @"SOFTWARE\Ipswitch\IMail\Domains\" + IPDomainKey;
				rkey = null;
				try {
					rkey = Registry.LocalMachine.OpenSubKey(SubKey);
					oldDomainAliases = (string[]) rkey.GetValue("Aliases");
					rkey.Close();
					foreach (string alias in oldDomainAliases) {
						// Comparison ignores case, so Mail.Example.com matches mail.example.com.
						if (alias.ToLower() == domainalias.ToLower()) {
							return true;
						}
					}
				}
				catch (Exception) {
					// A key without an Aliases value leaves the array null and makes the loop
					// throw. The catch closes the handle and moves on to the next key.
					if (rkey != null) {
						rkey.Close();
					}
				}
			}
			return false;
			
		}

		//-----------------------------------------------

		private static string UserManagementCommand()
		{
			// The user tool is expected in the same install directory as the domain tool.
			return GetInstallLocation() + @"\adduser.exe";
		}

		//---------------------------------------------------
		
		public static void RecursiveDirectoryCopy(string srcdir, string destdir, string[] excludelist) 
		{ 
			// Check whether destination folder exists. If not, create it.
			if (!System.IO.Directory.Exists(destdir)) 
			{
		  		// Missing destination folders are created at every level of the recursion.
		  		System.IO.Directory.CreateDirectory(destdir);
			}
			
			// Now Create all the files in the destination dir.
			System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(srcdir);
			System.IO.FileInfo[] fis = di.GetFiles();
			foreach (System.IO.FileInfo fi in fis) 
			{ 
		 		// Calculate the filename in the destination.
			 	string destPath = System.IO.Path.Combine(destdir, fi.Name); 
		  		// Reparse points and excluded paths are skipped, and existing destination files
		  		// are overwritten.
		  		if (_ShouldCopy(fi.FullName, excludelist)) 
				{
					fi.CopyTo(destPath, true);
		  		}
			} 
			
			//free all the file info resources in the memory
			fis = null; 
		
			// Now Create all of the sub-directories
			System.IO.DirectoryInfo[] diSubDir = di.GetDirectories();
			foreach (System.IO.DirectoryInfo subDir in diSubDir) 
			{ 
		 		// recursive copy
				string destPath = System.IO.Path.Combine(destdir, subDir.Name); 
				// Skipping a folder also skips everything beneath it.
				if (_ShouldCopy(subDir.FullName, excludelist)) 
				{
					RecursiveDirectoryCopy(subDir.FullName, destPath, excludelist);
		  		}
			}
			
			//free all the dir info resources in the memory
			diSubDir = null; 
			di = null;
		} 
	
		//---------------------------------------------------
		
		private static bool _ShouldCopy(string path, string[] excludelist) 
		{
			// Never copy junction
			if ((System.IO.File.GetAttributes(path) & System.IO.FileAttributes.ReparsePoint) != 0) {
				// Junctions and other reparse points are never copied, so the copy does not follow
				// links out of or back into the tree.
				return false;
			}
			
			if (excludelist != null) {
				//copy only if the file is not on the exclude list
				foreach (string filename in excludelist) {
					// Exclude entries must be full paths, and the comparison ignores case.
					if (string.Compare(path, filename, true) == 0) {
						return false;
					}
				}
			}
		  	return true;
		}	

		//-----------------------------------------------	

		private static void RenameRegistryKey(string OldRegistryPath, string NewRegistryPath)
		{
			// A rename is a copy through a hashtable followed by deleting the old tree. Any error
			// is swallowed, including a missing source whose null table makes the copy throw. A
			// failure after the copy leaves both keys in place.
			try
			{
				Hashtable ht = Registry2Hashtable(Registry.LocalMachine, OldRegistryPath);
				Hashtable2Registry(Registry.LocalMachine,NewRegistryPath,ht);
				RemoveSubKey(Registry.LocalMachine, OldRegistryPath);
			}
			catch (Exception)
			{
				return;
			}
		}
			
		//-----------------------------------------------
		
		private static string RegistryGetValue(RegistryKey parentkey, string subkeyName, string name)
		{
			try
			{
				// A value of any kind is returned as its ToString text. A missing key or value
				// throws NullReferenceException, which callers treat as not found.
				RegistryKey rkey = parentkey.OpenSubKey(subkeyName);
				string s = rkey.GetValue(name).ToString();
				rkey.Close();
				return s;
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}
		
		//-----------------------------------------------
		
		private static void RegistrySetValue(RegistryKey parentkey, string subkeyName, string name, string namevalue)
		{
			try
			{
				RegistryKey rkey = parentkey.OpenSubKey(subkeyName, true);
				// A missing key is created, along with any missing parent keys, and the value is
				// always written as a string.
				if (rkey == null) {
					rkey = parentkey.CreateSubKey(subkeyName);
				}
				rkey.SetValue(name, namevalue);
				rkey.Close();
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}
		
		//-----------------------------------------------
		
		private static void RegistryDeleteValue(RegistryKey parentkey, string subkeyName, string name)
		{
			try
			{
				RegistryKey rkey = parentkey.OpenSubKey(subkeyName, true);
				// The false argument makes an absent value not an error; any other failure,
				// including a missing key, is swallowed too.
				rkey.DeleteValue(name, false);
				rkey.Close();
			}
			catch
			{
			}
		}
		
		//-----------------------------------------------
		
		private static string[] Key2Array(RegistryKey parentkey, string subkeyName)
		{
			try
			{
				string[] s1;
				RegistryKey rkey = parentkey.OpenSubKey(subkeyName, false);
				// A missing key gives null rather than an exception, so callers that loop over the
				// result then throw.
				if (rkey == null) {
					return null;
				}
				s1 = rkey.GetSubKeyNames();
				return s1;
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		//-----------------------------------------------
		
		public static void Hashtable2Registry(RegistryKey parentkey, string subkeyName, Hashtable ht)
		{
			try
			{
				// Opens or creates the target key, then writes each table entry. Nested tables
				// become subkeys, so a tree read by Registry2Hashtable is rebuilt.
				RegistryKey rkey = parentkey.OpenSubKey(subkeyName, true);
				if (rkey == null) {
					rkey = parentkey.CreateSubKey(subkeyName);
				}
				foreach (string key in ht.Keys)
				{
					// Null entries are skipped.
					if (ht[key] != null)
					{
						if (ht[key] is Hashtable)
						{
							Hashtable2Registry(rkey, key, (Hashtable) ht[key]);
						}
						else if (ht[key] is string[])
						{
							// Only a string array named Aliases stays a multi-string value. Any
							// other string array is joined into one string with the \xA0 character
							// between items.
							if (key == "Aliases") {
								string [] aliases = (string []) ht[key];
								rkey.SetValue(key, aliases);
							}
							else {
								string s = String.Join("\xA0", (string[]) ht[key]);
								rkey.SetValue(key, s);
							}
						}
						else
						{
							// Every other value, including numbers, is written as its ToString
							// text, so a copied DWORD becomes a string value.
							rkey.SetValue(key, ht[key].ToString());
						}
					}
				}
				rkey.Close();
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}
		
		//-----------------------------------------------
		
		public static Hashtable Registry2Hashtable(RegistryKey parentkey, string subkeyName)
		{
			Hashtable ht = new Hashtable();
			try
			{
				RegistryKey rkey = parentkey.OpenSubKey(subkeyName, false);
				if (rkey == null) {
					return null;
				}
				string [] valueNames = rkey.GetValueNames();
				foreach (string keyname in valueNames)
				{
					// Value names and subkey names share one table. A value and a subkey with the
					// same name make Add throw.
					ht.Add(keyname, rkey.GetValue(keyname));
				}

				string [] keyNames = rkey.GetSubKeyNames();
				foreach (string keyname in keyNames)
				{
					// Each subkey is stored as a nested Hashtable built by the same method; a
					// missing key gives null instead.
					ht.Add(keyname, Registry2Hashtable(rkey, keyname));
				}
				rkey.Close();
				return ht;
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}
		
		//-----------------------------------------------
		
		private static Hashtable Value2Hashtable(RegistryKey parentkey, string subkeyName)
		{
			Hashtable ht = new Hashtable();
			try
			{
				RegistryKey rkey = parentkey.OpenSubKey(subkeyName, false);
				if (rkey == null) {
					return null;
				}
				// Only values are collected, not subkeys; a missing key returns null instead of a
				// table.
				string [] valueNames = rkey.GetValueNames();
				foreach (string keyname in valueNames)
				{
					ht.Add(keyname, rkey.GetValue(keyname));
				}
				rkey.Close();
				return ht;
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}
		
		//-----------------------------------------------

		public static void StartSCMService(string serviceName, int timeout) {
			try {
				ServiceController service = new ServiceController(serviceName);
				// Only Stopped and Paused are acted on; Running or pending states return without
				// waiting.
				if (service.Status == ServiceControllerStatus.Stopped) {
					service.Start();
					// WaitForStatus throws a timeout exception after the given seconds. The outer
					// catch wraps that and every other error in one Exception with a fixed prefix.
					service.WaitForStatus(ServiceControllerStatus.Running,TimeSpan.FromSeconds(timeout));
					if (service.Status != ServiceControllerStatus.Running) {
						throw new Exception("SCM Service " + serviceName + " was stopped, but it is not responding");
					}
				}
				else if (service.Status == ServiceControllerStatus.Paused) {
					service.Continue();
					service.WaitForStatus(ServiceControllerStatus.Running,TimeSpan.FromSeconds(timeout));
					if (service.Status != ServiceControllerStatus.Running) {
						throw new Exception("SCM Service " + serviceName + " was paused, but it is not responding");
					}
				}
				service.Dispose();
				service.Close();
			}
			catch (Exception ex) {
				throw new Exception("Unable to Start the SCM Service. " + ex.Message);
			}
		}
		
		//-----------------------------------------------
		
		public static void StopSCMService(string Service, int timeout) {
			try {
				ServiceController service = new ServiceController(Service);

				// Only a Running service is stopped; Paused or pending services are left as they
				// are.
				if (service.Status == ServiceControllerStatus.Running) {
					service.Stop();
					service.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(timeout));
					if (service.Status != ServiceControllerStatus.Stopped) {
						throw new Exception("SCM service " + Service + " is not responding.");
					}
				}
				service.Dispose();
				service.Close();
			}
			catch (Exception ex) {
				throw new Exception("Unable to Stop the SCM Service. " + ex.Message);
			}
		}

		//-----------------------------------------------

		public static bool GetSCMServiceStatus(string serviceName, int timeout) {
			try {
				ServiceController sc = new ServiceController(serviceName);
				// Returns true only for Running, so paused or pending services count as false. A
				// service that cannot be queried throws, wrapped with its name.
				if (sc.Status == ServiceControllerStatus.Running) {
					sc.Dispose();
					sc.Close();
					return true;
				}
				else {
					sc.Dispose();
					sc.Close();
					return false;
				}
			}
			catch (Exception ex) {
				throw new Exception("Failed to get the status of SCM service " + serviceName + ". " + ex.Message);
			}
		}
	}
}
