/*
 * Registers a mail add-on by writing the command-line values under a registry key, filling the
 * placeholders of the template mail.xml found under the install path, and saving the result beside
 * it as <server>_<version>.xml. It then runs registerService.vbs on that file twice, first for PE
 * and then for CP. Every step reports through _Log. A failure in the registry write, the copy or
 * either script run is logged and returns exit code 1, and full success returns 0.
 */
using System;
using System.IO;
using Microsoft.Win32;
using System.Diagnostics;

namespace RegisterMailAddon
{
    class RegisterMailAddon
    {
        /// <summary>
        /// Appended to InstallPath with no separator, so InstallPath must end in a backslash for
        /// the mail.xml paths built below to be valid.
        /// </summary>
        private const string c_mail_xml_rel_path = "cp\\admin\\bin\\serviceComponents\\mail";
        private const string c_registerservice_rel_path = "util\\registerService.vbs";
        /// <summary>
        /// Passed as the second script argument in both registrations.
        /// </summary>
        private const string c_pluginversion = "1.5.0";
        /// <summary>
        /// _Log writes this file at the root of the system drive.
        /// </summary>
        private const string c_logfile = "register_mail.log";
        
        [STAThread]
        static int Main(string[] args)
        {
            // 3XCompliantAPI is optional
            if (args.Length < 6 || args.Length > 7)
            {
                // Arguments are positional: args[0] to args[5] fill the registry values in the
                // order written below, and args[6] is the optional compliance flag.
                Console.Out.WriteLine("Usage: RegisterMailAddon VendorName MailServerName MailServerVersion MailAPIExtension MailAPIInterpreter MailAPIInterpreterParams 3XCompliantAPI");
                return 1;
            }

            string MailServerName = args[1];
            string MailServerVersion = args[2];

            // create registry
            try
            {
                RegistryKey parent_key = Registry.LocalMachine;
                // CreateSubKey also opens an existing key, so a rerun overwrites the earlier
                // values. Writing under LocalMachine needs administrator rights.
                RegistryKey subkey = parent_key.CreateSubKey("SOFTWARE\\Minonex\\WEBppliance\\mailaddon");

                subkey.SetValue("VendorName", args[0]);
                subkey.SetValue("MailServerName", MailServerName);
                subkey.SetValue("MailServerVersion", MailServerVersion);
                subkey.SetValue("MailAPIExtension", args[3]);
                subkey.SetValue("MailAPIInterpreter", args[4]);
                subkey.SetValue("MailAPIInterpreterParams", args[5]);
                // With six arguments a 3xcompliantapi value left by an earlier run stays in place.
                if (args.Length == 7)
                {
                    subkey.SetValue("3xcompliantapi", args[6]);
                }

                subkey.Close();
                parent_key.Close();

                _Log("Registry settings done");
            }
            catch (Exception exp)
            {
                _Log("Failed in setting the registry. Error : {0}", exp.Message);
                return 1;
            }

            // Get the install path
            RegistryKey install_path_key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Minonex\\WEBppliance");
            // This read sits outside any try, so a missing key or value ends the program with an
            // exception instead of a logged error and exit code 1.
            string IP = install_path_key.GetValue("InstallPath").ToString();

            // Replace mail.xml with the proper values
            string mailxmlFileBasePath = string.Format("{0}{1}\\mail.xml", IP, c_mail_xml_rel_path);
            string mailxml;
            // The template is only read and never changed. For example, InstallPath "C:\W\" gives
            // "C:\W\cp\admin\bin\serviceComponents\mail\mail.xml".
            using (StreamReader mailReader = new StreamReader(mailxmlFileBasePath))
            {
                mailxml = mailReader.ReadToEnd();
                mailReader.Close();
            }

            // Replace the existing placeholders with the actual values.
            mailxml = mailxml.Replace("%MAIL_SERVER_NAME%", MailServerName);
            // Replace substitutes every occurrence of a placeholder, not only the first.
            mailxml = mailxml.Replace("%MAIL_SERVER_VERSION%", MailServerVersion);
            // The default value is same as MailServerName
            mailxml = mailxml.Replace("%MAIL_SERVER_L10N_NAME%", MailServerName);

            // write the new mail xml into a temp file. Register service will use this file later.
            string mailxmlTempPath = System.IO.Path.GetTempFileName();
            // GetTempFileName has already created this as an empty file, which is overwritten
            // here.
            using (StreamWriter mailWriter = new StreamWriter(mailxmlTempPath))
            {
                mailWriter.Write(mailxml);
                mailWriter.Close();
            }

            // Copy the xml file to propper location. The file should be
            // renamed from mail.xml to <mailserverName->_<mailserverversion>.xml
            string mailxmlFilePath = string.Format("{0}{1}\\{2}_{3}.xml", IP, c_mail_xml_rel_path, MailServerName, MailServerVersion);
            // With server "MailX" and version "2.0" the target is "...\mail\MailX_2.0.xml". An
            // existing file of that name is overwritten.
            try
            {
                System.IO.File.Copy(mailxmlTempPath, mailxmlFilePath, true);
            }
            catch (Exception exp)
            {
                _Log("Unable to copy the addon xml file from {0} to {1}. Error : {2}", mailxmlTempPath, mailxmlFilePath, exp.Message);
                return 1;
            }

            // Register the addon
            // PE
            string RegServicePath = string.Format("\"{0}\"", Path.Combine(IP, c_registerservice_rel_path));
            // The XML path is quoted because the install path may contain spaces. It is followed
            // by the plugin version, the target (PE or CP) and WWP.
            string args_pe = string.Format("\"{0}\" {1} PE WWP", mailxmlFilePath, c_pluginversion);
            string args_cp = string.Format("\"{0}\" {1} CP WWP", mailxmlFilePath, c_pluginversion);

            try
            {
                _Log("Register PE plugin : {0} {1}", RegServicePath, args_pe);
                Process pe = new Process();
                pe.StartInfo.FileName = RegServicePath;
                pe.StartInfo.Arguments = args_pe;
                pe.StartInfo.CreateNoWindow = true;
                pe.Start();
                // Waiting makes ExitCode readable. A nonzero code throws into the catch below, so
                // CP registration is never attempted after a failed PE registration.
                pe.WaitForExit();
                if (pe.ExitCode != 0)
                {
                    throw new Exception(string.Format("Registering PE plugin failed with error code {0}", pe.ExitCode.ToString()));
                }
                _Log("Done");

                _Log("Register CP plugin : {0} {1}", RegServicePath, args_cp);
                Process cp = new Process();
                cp.StartInfo.FileName = RegServicePath;
                cp.StartInfo.Arguments = args_cp;
                cp.StartInfo.CreateNoWindow = true;
                cp.Start();
                cp.WaitForExit();
                if (cp.ExitCode != 0)
                {
                    throw new Exception(string.Format("Registering CP plugin failed with error code {0}", cp.ExitCode.ToString()));
                }
                _Log("Done");
            }
            catch (Exception exp)
            {
                _Log("Failed while registering mail addon. Error : {0}", exp.Message);
                return 1;
            }

            // A failed delete is ignored. The early returns above skip this step, so the temp file
            // stays behind on those failures.
            try
            {
                // delete temp file
                System.IO.File.Delete(mailxmlTempPath);
            }
            catch { }

            _Log("Mail add-on registration done!");
            return 0;
        }
		

        /// <summary>
        /// Private function for logging
        /// </summary>
        /// <param name="message"></param>
        /// <param name="args"></param>
        private static void _Log(string message, params object[] args)
        {
            // On a system drive C: this gives "C:\register_mail.log".
            String logPath = String.Format("{0}\\{1}",
                Environment.ExpandEnvironmentVariables("%SystemDrive%"), c_logfile);
            String str = "";

            // The message goes through String.Format only when arguments are given, so a message
            // without arguments may contain braces.
            if (args.Length > 0)
                str = String.Format(message, args);
            else
                str = message;

            // The file is opened in append mode, and each entry gets the local time as a prefix.
            using (StreamWriter sw = new StreamWriter(logPath, true))
            {
                sw.WriteLine("{0} : {1}", DateTime.Now, str);
                sw.Close();
            }

            Console.WriteLine(str);
        }        
    }
}
