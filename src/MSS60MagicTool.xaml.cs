using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Security.Cryptography;
using Microsoft.Win32;
using ComboBoxClass = MSS60_Binary_Modification_Tool.DeActivateLicense.MyComboClass;

namespace MSS60_Binary_Modification_Tool
{
    public partial class MainWindow : Window

    {

        /// <summary>
        /// The bool is used for determining if the binary has been loaded or not
        /// </summary>
        public bool IsFileLoaded = false;

        /// <summary>
        /// Byte variable used for storing the binary file information
        /// </summary>
        public byte[] BinaryFile;

        /// <summary>
        /// The file path of the selected binary file, variable is used for re-saving the file in save file button and saving in the apply changes button
        /// </summary>
        public string FilePath;

        /// <summary>
        /// Variable used for storing the name of the binary file that is loaded into the application and displayed on top of the window
        /// </summary>
        public string FileName;

        /// <summary>
        /// The selected binary file information in hex string format, this is used for editing the hex string then converting back to binary for editing and saving
        /// </summary>
        public string BinaryFileInHex;

        /// <summary>
        /// Bool used for determining if the loaded binary file has a vin number found
        /// </summary>
        public bool VINFound = false;

        /// <summary>
        /// Variable used for storing the VIN number found in the binary, stored either as a encrypted vin, plain vin or the vin cannot be decoded hence why "N/A" is placed here. (This is not 100% accurate 100% of the time)
        /// </summary>
        public string VIN;

        /// <summary>
        /// Variable used for storing the software version/date updated that is found in the loaded binary
        /// </summary>
        public string UIFData;

        /// <summary>
        /// The start and end index positions in the full hex string, we know that the VIN is always located at a certain place in the binary, this is useful for
        /// editing or removing the VIN, this feature is done in the remap and remove licensing functions
        /// </summary>
        public int vinstartindex;
        public int vinendindex;

        /// <summary>
        /// The time when there is a VIN found their if a VIN is located at the end of the UIF data that is stored below depicted by the block id but if no VIN was found then it is located at the end of 0x0B
        /// Again this index is located in the full hex string, same as the VIN, we know these values so therefore we can manipulate them and use them for logging, removing and remapping purposes
        /// </summary>
        public int softwareindex;

        /// <summary>
        /// I have added a check for double checking if the binary has been loaded or if the VIN is blank or has just been missed
        /// if the binary has been remapped then the reading method should be the encrypted read, if it is just a flashed file or in
        /// a boot loader or no vin has been flashed then a file read should be done.
        /// </summary>
        public string ReadType;

        /// <summary>
        /// I have broken the location of the remap positions into 4 variables as they are all in different locations and tables, but we know where they are and this method works, if we dont know where the begining and the end of the file is then we need to break it down to get the location and we will have an offset in the file size for the begining and end of the table in rom but the specific location of the remap value is needed in this instance.
        /// </summary>
        public int locationoffset1;
        public int locationoffset2;
        public int locationoffset3;
        public int locationoffset4;
        
        /// <summary>
        /// The vin start and end values are the values that we want to be looking for in the binary file, this bit deals with editing these for saving to the binary. Vin start is used mainly for determining if the binary is from a BMW e90 / e92 / e93 M3
        /// </summary>
        public string vinstart;
        public string vinend;

        /// <summary>
        /// Software UIF data breakdown, first is the day updated section, then the year updated section, then the month updated section
        /// </summary>
        public string dayupdated;
        public string yearupdated;
        public string monthupdated;

        /// <summary>
        /// Variable used for storing the concatenated updatedate variables depicting the updated date of the software, this is found at the bottom of the binary and is used here for display purposes
        /// </summary>
        public string updateddate;

        /// <summary>
        /// Variable used for storing the software version of the loaded binary, displayed in the gui
        /// </summary>
        public string softwareversion;

        /// <summary>
        /// SAP removal feature logic used to determine if the binary has valid original, SAP, checksums in the binary or if they are not found
        /// </summary>
        public bool SAPDTC2739Valid = false;
        public bool SAPDTC2739ORI = false;

        public bool SAPDTC27AFValid = false;
        public bool SAPDTC27AFORI = false;

        public bool SAPDTC27B0Valid = false;
        public bool SAPDTC27B0ORI = false;

        public bool SAPDTC27B1Valid = false;
        public bool SAPDTC27B1ORI = false;

        public bool SAPDTC27B2Valid = false;
        public bool SAPDTC27B2ORI = false;

        public bool SAPDTC27C5Valid = false;
        public bool SAPDTC27C5ORI = false;

        public int EWSLocation = 0;

        /// <summary>
        /// Primary cat removal feature logic used to determine if the binary has valid original, SAP, checksums in the binary or if they are not found
        /// </summary>

        public bool CATDTC2789Valid = false;
        public bool CATDTC2789ORI = false;

        public bool CATDTC278AValid = false;
        public bool CATDTC278AORI = false;

        /// <summary>
        /// Post Cat O2 feature logic used to determine if the binary has valid original, SAP, checksums in the binary or if they are not found
        /// </summary>
        public bool PostO2DTC272CValid = false;
        public bool PostO2DTC272CORI = false;

        public bool PostO2DTC272DValid = false;
        public bool PostO2DTC272DORI = false;

        /// <summary>
        /// Used for sorting out the licensing
        /// We generate a machine GUID and a corresponding Machine ID
        /// Requests are generated using the Machine ID and they are verified using the machine GUID.
        /// </summary>
        public string MachineGUID;
        public string LicenseTypeAct;
        public string MachineIDAct;
        public string BinaryVINAct;

        public string MachineIDReq;
        public string LicenseTypeReq;
        public string BinaryVINReq;

        public string CheckforOptionYKey;
        public string OptionYKey;
        public string TransactionID;
        public string TransactionIDDecoded;

        public string LicensedVersionOptionX;
        public string LicensedVersionOptionY;
        public string Keyword;

        /// <summary>
        /// Removing the remap corresponds to a remap licensing / tool opening flag
        /// a remap licensed value is set to make updating the code somewhat easier.
        /// The counter variables are used for putting data in an array (we dont use these in the release version).
        /// </summary>
        public bool RemapFlag = false;
        public bool RemapLicensed = false;
        public int Counter = 0;
        public int ArrayCounter = 0;

        /// <summary>
        /// Licensing stuff again, we know if the program has been licensed with this we can
        /// perform a license type check.
        /// For example is Option X or Option Y licensed or if its MultiVersion.
        /// </summary>
        public bool IsProgramLicensed = false;
        public bool IsLicenseTypeMultiVer = false;

        /// <summary>
        /// Servo Comfort mode table data
        /// </summary>
        public string ServoComfortHex0;
        public string ServoComfortHex1;
        public string ServoComfortHex2;
        public string ServoComfortHex3;
        public string ServoComfortHex4;
        public string ServoComfortHex5;
        public string ServoComfortHex6;
        public string ServoComfortHex7;
        public string ServoComfortHex8;
        public string ServoComfortHex9;
        public string ServoComfortHex10;
        public string ServoComfortHex11;
        public string ServoComfortHex12;
        public string ServoComfortHex13;
        public string ServoComfortHex14;
        public string ServoComfortHex15;

        /// <summary>
        /// Servo Sport mode table data
        /// </summary>
        public string ServoSportHex0;
        public string ServoSportHex1;
        public string ServoSportHex2;
        public string ServoSportHex3;
        public string ServoSportHex4;
        public string ServoSportHex5;
        public string ServoSportHex6;
        public string ServoSportHex7;
        public string ServoSportHex8;
        public string ServoSportHex9;
        public string ServoSportHex10;
        public string ServoSportHex11;
        public string ServoSportHex12;
        public string ServoSportHex13;
        public string ServoSportHex14;
        public string ServoSportHex15;

        /// <summary>
        /// VMax 4 cylinders, read and write locations
        /// </summary>
        public int VMAXLocation0 = 0xB0A0;
        public int VMAXLocation1 = 0xB0C2;
        public int VMAXLocation2 = 0xB0E4;
        public int VMAXLocation3 = 0xB106;
        public int VMAXLocation4 = 0xB128;

        /// <summary>
        /// This boolean is used for checking if the temperature value is valid (it stops errors if the applymaps is pressed after the temp values have been generated breaking the binary)
        /// </summary>
        public bool Temp0Valid = true;
        public bool Temp1Valid = true;
        public bool Temp2Valid = true;
        public bool Temp3Valid = true;
        public bool Temp4Valid = true;
        public bool Temp5Valid = true;

        /// <summary>
        /// Forcefully converted helper functions, DO NOT REMOVE OR THE TOOL WILL BE UNUSABLE!!!
        /// </summary>
        private BinaryToHexConvertClass ConvertBinToHex = new BinaryToHexConvertClass();
        private GetFilePathClass GetFilePath = new GetFilePathClass();
        private HexToAsciiClass HexToAscii = new HexToAsciiClass();
        private HexToBinaryConvertClass HexToBin = new HexToBinaryConvertClass();

        /// <summary>
        /// Variable used for storing the version of the tool for ease of updating the program and upgrading the app.
        /// </summary>
        public string ToolVersion = "V1.9.6";

        /// <summary>
        /// Combo box dropdown menu lists, always seperate the RPM combo boxes in the dropdown menu for ease of programming and use the predefined
        /// data in the combo box class for data selection, each entry holds the display value and its hex value (1000 -> 03E8).
        /// This allows us to set the values in the tables to the value and the hex. 
        /// </summary>
        List<ComboBoxClass> InGearRevCombo = new List<ComboBoxClass>();
        List<ComboBoxClass> RPMTempCombo = new List<ComboBoxClass>();
        List<ComboBoxClass> FDCombo = new List<ComboBoxClass>();
        List<ComboBoxClass> ServoCombo = new List<ComboBoxClass>();

        /// <summary>
        /// Disclaimer and Validation Logic instances.
        /// </summary>
        DisclaimerClass Disclaimer = new DisclaimerClass();
        ValidateLicense ValidateTool = new ValidateLicense();

        /// <summary>
        /// Constructor, the start of the program initializing variables for use later on.
        /// </summary>
        public MainWindow()
        {
            // Centres the window before it is shown, so the disclaimer box below opens over the
            // tool rather than at the default position.
            InitializeComponent();
            WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            this.Title = "BMW E90/E92/E93 M3 Binary Modification Tool by DorteFen - " + ToolVersion;
            StatusText.Text = "No binary file loaded....";

            #region Disclaimer generation and Registry Key Generation
            string DisclaimerState = string.Empty;
            
            RegistryKey RegistryAccess = null;
            // The CurrentUser hive is opened with the view matching the operating system bitness,
            // so a 32-bit process on 64-bit Windows reads the same keys a 64-bit process would.
            if (System.Environment.Is64BitOperatingSystem)
            {
                RegistryAccess = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64);
            }
            else
            {
                RegistryAccess = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry32);
            }
            RegistryKey BaseKey = RegistryAccess;

            // Any failure here is swallowed on purpose: a missing key, a missing value or a null
            // returned by OpenSubKey all leave DisclaimerState empty, which makes the disclaimer
            // appear below.
            try
            {
                RegistryAccess = RegistryAccess.OpenSubKey("Software\\\\DorteFen\\\\MSS60Tool", true);
                DisclaimerState = RegistryAccess.GetValue("DisclaimerAccepted").ToString();
            }
            catch (Exception)
            {
            }

            // Both handles are closed once the state is read; RegistryAccess is null when the key
            // does not exist, and still the base key when OpenSubKey threw.
            RegistryAccess?.Close();
            BaseKey.Close();

            // Only the exact string "True" skips the disclaimer, so any other stored value,
            // including a different casing, shows it again.
            if (DisclaimerState != "True")
            {
                MessageBoxResult DisclaimerResult = MessageBox.Show(Disclaimer.DisclaimerText, Disclaimer.CaptionText, MessageBoxButton.YesNo, MessageBoxImage.Exclamation);

                // Closing the message box without answering cannot happen with YesNo buttons, so
                // only Yes and No are handled.
                switch (DisclaimerResult)
                {
                    case MessageBoxResult.Yes:
                        try
                        {
                            // OpenSubKey returns null when the key does not exist yet, which is
                            // the first-run case handled below.
                            RegistryKey Key = Registry.CurrentUser.OpenSubKey("Software\\DorteFen\\MSS60Tool", true);
                            RegistryKey ReqKey;

                            // On first run the main key is created together with the Licenses and
                            // Requests subkeys, so later licence and request code can assume they
                            // exist.
                            if (Key == null)
                            {
                                Key = Registry.CurrentUser.CreateSubKey("Software\\DorteFen\\MSS60Tool");
                                Key.SetValue("DisclaimerAccepted", "True");

                                Registry.CurrentUser.CreateSubKey("Software\\DorteFen\\MSS60Tool\\Licenses").Close();
                                ReqKey = Registry.CurrentUser.CreateSubKey("Software\\DorteFen\\MSS60Tool\\Requests");

                                Key.Close();
                                ReqKey.Close();
                            }
                            else
                            {
                                // The key already exists, so only the disclaimer flag is written
                                // and the Licenses and Requests subkeys are left as they are.
                                Key.SetValue("DisclaimerAccepted", "True");
                                Key.Close();
                            }
                        }
                        catch (Exception)
                        {
                            MessageBox.Show("Unable to write to registry, the application will now shut down!");
                            // Shutdown only queues the application exit, so the rest of this
                            // constructor still runs before the process ends.
                            Application.Current.Shutdown();
                        }

                        break;

                    // Declining the disclaimer ends the application, and the rest of the
                    // constructor still runs before the exit takes effect.
                    case MessageBoxResult.No:
                        Application.Current.Shutdown();
                        break;
                }
            }
            #endregion

            // Both shared properties start as empty strings so code reading them before a binary
            // is loaded gets a string rather than null.
            Application.Current.Properties["GlobalDMEVersion"] = "";
            Application.Current.Properties["GlobalVIN"] = "";

            #region Reset boxes to display N/A on load
            // Every read-out shows "N/A" and every tuning control is disabled until a binary has
            // been loaded and read.
            SoftwareUpdatedBox.Text = "N/A";
            SoftwareVersionBox.Text = "N/A";
            VINBox.Text = "N/A";
            ReadTypeBox.Text = "N/A";
            LicenseStatusBox.Text = "N/A";
            ApplyRemapCBX.IsEnabled = false;
            FDComboBox.IsEnabled = false;
            RPMCombo0.IsEnabled = false;
            RPMCombo1.IsEnabled = false;
            RPMCombo2.IsEnabled = false;
            RPMCombo3.IsEnabled = false;
            RPMCombo4.IsEnabled = false;
            RPMCombo5.IsEnabled = false;
            RPMCombo6.IsEnabled = false;
            RPMCombo7.IsEnabled = false;
            RPMTempCombo0.IsEnabled = false;
            Temp0Box.IsEnabled = false;
            RPMTempCombo1.IsEnabled = false;
            Temp1Box.IsEnabled = false;
            RPMTempCombo2.IsEnabled = false;
            Temp2Box.IsEnabled = false;
            RPMTempCombo3.IsEnabled = false;
            Temp3Box.IsEnabled = false;
            RPMTempCombo4.IsEnabled = false;
            Temp4Box.IsEnabled = false;
            RPMTempCombo5.IsEnabled = false;
            Temp5Box.IsEnabled = false;
            #endregion

            #region Combo Box Data Generation
            // Rev values run from 1000 to 9000 inclusive in steps of 100, giving 81 entries in
            // each list.
            int i = 1000; //Minimum
            int maximum = 9000;
            int stepSize = 100;

            while (i <= maximum)
            {
                // Each entry pairs the decimal text shown to the user with a four-digit upper-case
                // hex string, for example 1000 becomes "03E8" and 9000 becomes "2328". The X4
                // format pads to four digits, so every value up to 9000 fits in two bytes.
                InGearRevCombo.Add(new ComboBoxClass(i.ToString(), i.ToString("X4")));
                // The temperature rev list is a separate list with the same values, so the in-gear
                // and temperature combo boxes never share one list object.
                RPMTempCombo.Add(new ComboBoxClass(i.ToString(), i.ToString("X4")));
                i = i + stepSize;
            }

            #region FDComboBox Data Population
            // DisplayMemberPath and SelectedValuePath name properties of ComboBoxClass, so
            // SelectedValue returns the hex string and not the text shown.
            FDComboBox.DisplayMemberPath = "MyDesc";
            FDComboBox.SelectedValuePath = "MyHex";
            // Each final drive ratio is stored as a fixed four-digit hex word, for example "0C9A"
            // for the stock 3.15 entry, and that string is what SelectedValue returns.
            FDCombo.Add(new ComboBoxClass("3.15 - Stock DCT", "0C9A"));
            FDCombo.Add(new ComboBoxClass("3.45", "0DCB"));
            FDCombo.Add(new ComboBoxClass("3.62", "0E79"));
            FDCombo.Add(new ComboBoxClass("3.67", "0EAC"));
            FDComboBox.ItemsSource = FDCombo;
            // Stays disabled until a binary is loaded, matching the reset section above.
            FDComboBox.IsEnabled = false;
            #endregion

            // All eight in-gear rev boxes share one list, so every box offers the same 1000 to
            // 9000 range and returns its hex string as SelectedValue.
            RPMCombo0.DisplayMemberPath = "MyDesc";
            RPMCombo0.SelectedValuePath = "MyHex";
            RPMCombo0.ItemsSource = InGearRevCombo;
            RPMCombo1.DisplayMemberPath = "MyDesc";
            RPMCombo1.SelectedValuePath = "MyHex";
            RPMCombo1.ItemsSource = InGearRevCombo;
            RPMCombo2.DisplayMemberPath = "MyDesc";
            RPMCombo2.SelectedValuePath = "MyHex";
            RPMCombo2.ItemsSource = InGearRevCombo;
            RPMCombo3.DisplayMemberPath = "MyDesc";
            RPMCombo3.SelectedValuePath = "MyHex";
            RPMCombo3.ItemsSource = InGearRevCombo;
            RPMCombo4.DisplayMemberPath = "MyDesc";
            RPMCombo4.SelectedValuePath = "MyHex";
            RPMCombo4.ItemsSource = InGearRevCombo;
            RPMCombo5.DisplayMemberPath = "MyDesc";
            RPMCombo5.SelectedValuePath = "MyHex";
            RPMCombo5.ItemsSource = InGearRevCombo;
            RPMCombo6.DisplayMemberPath = "MyDesc";
            RPMCombo6.SelectedValuePath = "MyHex";
            RPMCombo6.ItemsSource = InGearRevCombo;
            RPMCombo7.DisplayMemberPath = "MyDesc";
            RPMCombo7.SelectedValuePath = "MyHex";
            RPMCombo7.ItemsSource = InGearRevCombo;

            // All six temperature rev boxes share the temperature list, and each pairs with the
            // matching Temp box disabled above.
            RPMTempCombo0.DisplayMemberPath = "MyDesc";
            RPMTempCombo0.SelectedValuePath = "MyHex";
            RPMTempCombo0.ItemsSource = RPMTempCombo;
            RPMTempCombo1.DisplayMemberPath = "MyDesc";
            RPMTempCombo1.SelectedValuePath = "MyHex";
            RPMTempCombo1.ItemsSource = RPMTempCombo;
            RPMTempCombo2.DisplayMemberPath = "MyDesc";
            RPMTempCombo2.SelectedValuePath = "MyHex";
            RPMTempCombo2.ItemsSource = RPMTempCombo;
            RPMTempCombo3.DisplayMemberPath = "MyDesc";
            RPMTempCombo3.SelectedValuePath = "MyHex";
            RPMTempCombo3.ItemsSource = RPMTempCombo;
            RPMTempCombo4.DisplayMemberPath = "MyDesc";
            RPMTempCombo4.SelectedValuePath = "MyHex";
            RPMTempCombo4.ItemsSource = RPMTempCombo;
            RPMTempCombo5.DisplayMemberPath = "MyDesc";
            RPMTempCombo5.SelectedValuePath = "MyHex";
            RPMTempCombo5.ItemsSource = RPMTempCombo;

            // Every comfort slider starts at 500 until values are read from a loaded binary.
            ComfortSlider0.Value = 500;
            ComfortSlider1.Value = 500;
            ComfortSlider2.Value = 500;
            ComfortSlider3.Value = 500;
            ComfortSlider4.Value = 500;
            ComfortSlider5.Value = 500;
            ComfortSlider6.Value = 500;
            ComfortSlider7.Value = 500;
            ComfortSlider8.Value = 500;
            ComfortSlider9.Value = 500;
            ComfortSlider10.Value = 500;
            ComfortSlider11.Value = 500;
            ComfortSlider12.Value = 500;
            ComfortSlider13.Value = 500;
            ComfortSlider14.Value = 500;
            ComfortSlider15.Value = 500;

            // Every sport slider starts at 500, the same start value as the comfort sliders.
            SportSlider0.Value = 500;
            SportSlider1.Value = 500;
            SportSlider2.Value = 500;
            SportSlider3.Value = 500;
            SportSlider4.Value = 500;
            SportSlider5.Value = 500;
            SportSlider6.Value = 500;
            SportSlider7.Value = 500;
            SportSlider8.Value = 500;
            SportSlider9.Value = 500;
            SportSlider10.Value = 500;
            SportSlider11.Value = 500;
            SportSlider12.Value = 500;
            SportSlider13.Value = 500;
            SportSlider14.Value = 500;
            SportSlider15.Value = 500;
            #endregion
        }

        /// <summary>
        /// Opens the licence maintenance window, where the licence status is shown and licences are backed up, removed and switched.
        /// </summary>
        private void LicenseMaintenanceButton_Click(object sender, RoutedEventArgs e)
        {
            DeActivateLicense LicenseMaintenance = new DeActivateLicense();
            LicenseMaintenance.ShowDialog();
        }
        }
}
