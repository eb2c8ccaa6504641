/*
 * Shows and manages the license kept under the tool's current-user registry key. The constructor
 * reads the active request (GUID) and License values and fills the status boxes. It then moves any
 * loose GUID_ or License_ values from the tool key into the Requests and Licenses subkeys, and
 * loads the stored license names into the combo box. Backup copies the active pair into those
 * subkeys under the shown version. Remove deletes the active pair, and Switch parks the active
 * pair and makes the selected stored pair active. CheckforGUID, CheckforLic and VersionBox.Text
 * carry state from the constructor into the button handlers, and Remove and Switch both end by
 * restarting the application.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;

namespace MSS60_Binary_Modification_Tool
{
    /// <summary>
    /// Interaction logic for LicenseMaintenance.xaml
    /// </summary>
    public partial class DeActivateLicense : Window
    {
        public string[] decodedvals;
        public string tempdecode;
        public string heh;
        public string heh2;

        public string MachineIDReq;
        public string MachineIDAct;

        public string LicenseTypeReq;
        public string LicenseTypeAct;

        public string BinaryVerReq;
        public string BinaryVerAct;

        public string GUIDKey;
        public string CheckforReq;
        /// <summary>
        /// Raw active license value read by the constructor; it stays null when the License value
        /// is missing, and SwitchButton_Click uses that to decide whether there is an active pair
        /// to park.
        /// </summary>
        public string CheckforLic;
        public string GetRegKey;
        /// <summary>
        /// Raw, still encrypted active GUID value; Backup and Switch store it exactly as read, not
        /// its decrypted form.
        /// </summary>
        public string CheckforGUID;
        public string CheckforExistingActivation;


        /// <summary>
        /// Number of stored request values, set each time the Requests subkey is read.
        /// </summary>
        public int tempcount;

        /// <summary>
        /// Both flags start true and are cleared by the constructor when the matching registry
        /// value is missing; the status reads Licensed only if both stay true.
        /// </summary>
        public bool LicReqFoundInReg = true;
        public bool LicActFoundInReg = true;

        public string BackupLicense;
        public string BackupRequest;
        public DeActivateLicense()
        {
            InitializeComponent();
            this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;

            List<Tuple<int, string, string>> licenseRows = new List<Tuple<int, string, string>>();
            List<Tuple<int, string, string>> requestRows = new List<Tuple<int, string, string>>();

            StatusBox.Text = "N/A";
            GeneratedBox.Text = "N/A";
            TypeBox.Text = "N/A";
            VersionBox.Text = "N/A";

            CheckforGUID = string.Empty;


            RegistryKey rk = null;

            // Picks the 64-bit or 32-bit view of HKEY_CURRENT_USER to match the operating system.
            if (Environment.Is64BitOperatingSystem)
            {
                rk = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64);
            }
            else
            {
                rk = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry32);
            }


            // If the tool key or the GUID value is missing, OpenSubKey or GetValue returns null
            // and the next member access throws NullReferenceException, which is treated as "no
            // request generated".
            try
            {
                // rk is replaced by the subkey here, so it is null afterwards when the tool key
                // does not exist.
                rk = rk.OpenSubKey(@"Software\\DorteFen\\MSS60Tool\\", true);
                CheckforGUID = rk.GetValue("GUID").ToString();
                // The decrypted GUID is a '/'-separated record: field 2 is shown as the license
                // type and field 4 as the binary version, so it needs at least five fields.
                string[] decryptedvals = HashingAlg.DecryptRijndael(CheckforGUID, "").Split('/');


                TypeBox.Text = decryptedvals[2];
                VersionBox.Text = decryptedvals[4];
                GeneratedBox.Text = "Yes";
                LicReqFoundInReg = true;
            }
            catch (NullReferenceException)
            {
                StatusBox.Text = "Unlicensed";
                GeneratedBox.Text = "Not generated";
                BackupButton.IsEnabled = false;
                RemoveButton.IsEnabled = false;
                LicReqFoundInReg = false;
            }

            // Reuses rk from the block above; when the tool key was missing, rk is null and this
            // also lands in the catch.
            try
            {
                CheckforLic = rk.GetValue("License").ToString();
                LicActFoundInReg = true;
            }
            catch (NullReferenceException)
            {
                StatusBox.Text = "Unlicensed";
                BackupButton.IsEnabled = false;
                RemoveButton.IsEnabled = false;
                LicActFoundInReg = false;
            }
            // Either value missing leaves the "Unlicensed" text set by the catch blocks.
            if (LicActFoundInReg && LicReqFoundInReg)
            {
                StatusBox.Text = "Licensed";
            }

            //fill license dropdown
            try
            {
                // Probes the Licenses subkey: if it is absent, OpenSubKey returns null and
                // GetValueNames throws, so the catch creates both subkeys and the migration loop
                // is skipped.
                Registry.CurrentUser.OpenSubKey(@"SOFTWARE\\DorteFen\\MSS60Tool\\Licenses").GetValueNames();
                RegistryKey toolKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\\DorteFen\\MSS60Tool\\");
                string[] valueNames = toolKey.GetValueNames();
                foreach (string valueName in valueNames)
                {
                    // Moves stored request values found directly under the tool key into Requests
                    // under the same name, then deletes the original; the active "GUID" value has
                    // no underscore, so it is not moved.
                    if (valueName.Contains("GUID_"))
                    {
                        RegistryKey readKey = null;
                        if (Environment.Is64BitOperatingSystem)
                        {
                            readKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64);

                        }
                        else
                        {
                            readKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry32);
                        }
                        readKey = readKey.OpenSubKey(@"Software\\DorteFen\\MSS60Tool\\");
                        string readvalue = readKey.GetValue(valueName).ToString();

                        RegistryKey myGuidKey = Registry.CurrentUser.CreateSubKey("Software\\\\DorteFen\\\\MSS60Tool\\\\Requests\\\\");
                        myGuidKey.SetValue(valueName, readvalue);
                        RegistryKey oldRegistryKey = Registry.CurrentUser.OpenSubKey(@"Software\\DorteFen\MSS60Tool\\", true);
                        oldRegistryKey.DeleteValue(valueName);
                    }
                    // Same migration for stored License_ values, which go into the Licenses
                    // subkey.
                    if (valueName.Contains("License_"))
                    {
                        RegistryKey readKey = null;
                        if (Environment.Is64BitOperatingSystem)
                        {
                            readKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64);

                        }
                        else
                        {
                            readKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry32);
                        }
                        readKey = readKey.OpenSubKey(@"Software\\DorteFen\MSS60Tool\\");
                        string readvalue = readKey.GetValue(valueName).ToString();

                        RegistryKey myLicKey = Registry.CurrentUser.CreateSubKey("Software\\\\DorteFen\\\\MSS60Tool\\\\Licenses");
                        myLicKey.SetValue(valueName, readvalue);
                        RegistryKey oldRegistryKey = Registry.CurrentUser.OpenSubKey(@"Software\\DorteFen\MSS60Tool\\", true);
                        oldRegistryKey.DeleteValue(valueName);
                    }
                }
            }
            catch
            {
                // Reached when the probe or any migration step fails; creating a subkey that
                // already exists just opens it.
                Registry.CurrentUser.CreateSubKey(@"Software\\DorteFen\MSS60Tool\\Licenses");
                Registry.CurrentUser.CreateSubKey(@"Software\\DorteFen\MSS60Tool\\Requests");
            }


            List<MyComboClass> ActList = new List<MyComboClass>();

            LicenseListCombo.SelectedIndex = 0;

            try
            {
                RegistryKey licensesKey;
                Dictionary<string, object> tempnames;
                using (licensesKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\DorteFen\MSS60Tool\Licenses"))
                {

                    // Strips the 8-character "License_" prefix, so "License_1.2" becomes the key
                    // "1.2". A name shorter than 8 characters, or two names that strip to the same
                    // key, throws before the loop, and the empty catch then leaves the combo
                    // unfilled.
                    tempnames = licensesKey.GetValueNames()
                    .ToDictionary(name => name.Substring(8), licensesKey.GetValue);

                }
                // Each item's MyHex is its row position as text, so the combo's SelectedValue is
                // that index and its display text is the version name.
                int myindex = 0;
                foreach (var tempname in tempnames)
                {
                    licenseRows.Add(new Tuple<int, string, string>(myindex, tempname.Key, tempname.Value.ToString()));
                    ActList.Add(new MyComboClass(tempname.Key, myindex.ToString()));
                    LicenseListCombo.DisplayMemberPath = "MyDesc";
                    LicenseListCombo.SelectedValuePath = "MyHex";
                    LicenseListCombo.ItemsSource = ActList;
                    myindex++;

                }
            }
            catch 
            {

            }

            try
            {
                RegistryKey requestsKey;
                Dictionary<string, object> tempnames;
                using (requestsKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\DorteFen\MSS60Tool\Requests"))
                {

                    // Strips the 5-character "GUID_" prefix, so "GUID_1.2" becomes "1.2" and
                    // request keys line up with license keys.
                    tempnames = requestsKey.GetValueNames()
                    .ToDictionary(name => name.Substring(5), requestsKey.GetValue);

                    tempcount = tempnames.Count();
                }
                int myindex = 0;
                foreach (var tempname in tempnames)
                {
                    requestRows.Add(new Tuple<int, string, string>(myindex, tempname.Key, tempname.Value.ToString()));
                    myindex++;

                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Combo box item: MyDesc is the displayed version name and MyHex the row index as text.
        /// </summary>
        public class MyComboClass
        {
            public string MyDesc { get; set; }
            public string MyHex { get; set; }

            public MyComboClass(string desc, string hex)
            {
                MyDesc = desc;
                MyHex = hex;
            }
        }
        /// <summary>
        /// Copies the active request and license into the stored subkeys, named with the version
        /// shown in VersionBox, and overwrites any stored pair of that version. The active values
        /// stay in place.
        /// </summary>
        private void BackupButton_Click(object sender, RoutedEventArgs e)
        {
            RegistryKey backupLicKey = Registry.CurrentUser.CreateSubKey("Software\\\\DorteFen\\\\MSS60Tool\\\\Licenses");
            RegistryKey backupReqKey = Registry.CurrentUser.CreateSubKey("Software\\\\DorteFen\\\\MSS60Tool\\\\Requests");
            backupReqKey.SetValue("GUID_" + VersionBox.Text, CheckforGUID);
            backupLicKey.SetValue("License_" + VersionBox.Text, CheckforLic);

            backupLicKey.Close();
            backupReqKey.Close();
            MessageBox.Show("Licenses backed up OK!");
        }

        /// <summary>
        /// Deletes GUID before License: if GUID is missing, DeleteValue throws before License is
        /// touched, and the catch reports the failure.
        /// </summary>
        private void RemoveButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                RegistryKey oldRegistryKey = Registry.CurrentUser.OpenSubKey(@"Software\\DorteFen\\MSS60Tool\\", true);
                oldRegistryKey.DeleteValue("GUID");
                oldRegistryKey.DeleteValue("License");
                MessageBox.Show("Licenses deleted OK! The application will now restart!");
                // Windows Forms Application.Restart starts a new instance; Shutdown then closes
                // this WPF one.
                System.Windows.Forms.Application.Restart();
                System.Windows.Application.Current.Shutdown();
            }
            catch
            {
                MessageBox.Show("Unable to remove license, perhaps you've already removed it?!");
            }
        }

        /// <summary>
        /// The selected combo entry's version name is the key that picks which stored request and
        /// license become active.
        /// </summary>
        private void SwitchButton_Click(object sender, RoutedEventArgs e)
        {

            MyComboClass mycurrentselection = (MyComboClass)LicenseListCombo.SelectedItem;

            string myname = mycurrentselection.MyDesc;

            RegistryKey myBaseKey = Registry.CurrentUser.CreateSubKey("Software\\\\DorteFen\\\\MSS60Tool\\");

            RegistryKey myLicKey = Registry.CurrentUser.CreateSubKey("Software\\\\DorteFen\\\\MSS60Tool\\\\Licenses");
            RegistryKey myReqKey = Registry.CurrentUser.CreateSubKey("Software\\\\DorteFen\\\\MSS60Tool\\\\Requests");

            // A non-null CheckforLic means the constructor read an active license, so the pair is
            // parked under the current version suffix. That lets it be switched back later and
            // clears the GUID and License slots for the new pair.
            if (CheckforLic != null)
            {
                myLicKey.SetValue("License_" + VersionBox.Text, CheckforLic);
                myReqKey.SetValue("GUID_" + VersionBox.Text, CheckforGUID);
                myLicKey.Close();
                myReqKey.Close();
                RegistryKey oldRegistryKey = Registry.CurrentUser.OpenSubKey("Software\\\\DorteFen\\\\MSS60Tool\\", true);
                oldRegistryKey.DeleteValue("GUID");
                oldRegistryKey.DeleteValue("License");
                oldRegistryKey.Close();
            }
            RegistryKey myToolKey = Registry.CurrentUser.CreateSubKey("Software\\\\DorteFen\\\\MSS60Tool\\\\");

            // Rows are read again here, after parking, so the pair just parked is among them. For
            // example, selecting the version that was active parks it and then restores it
            // unchanged.
            List<Tuple<int, string, string>> licenseRows = new List<Tuple<int, string, string>>();
            List<Tuple<int, string, string>> requestRows = new List<Tuple<int, string, string>>();

            try
            {
                RegistryKey licensesKey;
                Dictionary<string, object> tempnames;
                using (licensesKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\DorteFen\MSS60Tool\Licenses"))
                {

                    tempnames = licensesKey.GetValueNames()
                    .ToDictionary(name => name.Substring(8), licensesKey.GetValue);

                }
                int myindex = 0;
                foreach (var tempname in tempnames)
                {
                    licenseRows.Add(new Tuple<int, string, string>(myindex, tempname.Key, tempname.Value.ToString()));

                    myindex++;
                }
            }
            catch { }
            try
            {
                RegistryKey requestsKey;
                Dictionary<string, object> tempnames;
                using (requestsKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\DorteFen\MSS60Tool\Requests"))
                {

                    tempnames = requestsKey.GetValueNames()
                    .ToDictionary(name => name.Substring(5), requestsKey.GetValue);

                    tempcount = tempnames.Count();
                }
                int myindex = 0;
                foreach (var tempname in tempnames)
                {
                    requestRows.Add(new Tuple<int, string, string>(myindex, tempname.Key, tempname.Value.ToString()));

                    myindex++;
                }
            }
            catch { }

            // Matches on the stripped name: selecting "1.2" copies Requests\GUID_1.2 into the
            // active GUID and deletes that stored entry, and the loop below does the same for
            // License_1.2.
            foreach (Tuple<int, string, string> items in requestRows)
            {
                if (items.Item2.Equals(myname))
                {
                    myToolKey.SetValue("GUID", items.Item3);
                    Registry.CurrentUser.OpenSubKey(@"SOFTWARE\DorteFen\MSS60Tool\Requests", true).DeleteValue("GUID_" + items.Item2);
                }
            }

            foreach (Tuple<int, string, string> items in licenseRows)
            {
                if (items.Item2.Equals(myname))
                {
                    myToolKey.SetValue("License", items.Item3);
                    Registry.CurrentUser.OpenSubKey(@"SOFTWARE\DorteFen\MSS60Tool\Licenses", true).DeleteValue("License_" + items.Item2);
                    // Only updates the window that is about to close, since the application
                    // restarts right after the message.
                    VersionBox.Text = items.Item2;
                }
            }
            MessageBox.Show("License Switched OK, the application will now restart!");
            System.Windows.Forms.Application.Restart();
            System.Windows.Application.Current.Shutdown();
        }
    }
}
