/*
 * Decides at start-up whether the application may run, combining the status from LicenceFile with
 * two native licence and dongle libraries reached through P/Invoke. CheckLicence first inspects
 * the file status, and can prompt the user through Debug to install a replacement file and reload
 * it. It then runs two challenge-response tests against the native libraries before asking them
 * whether the main module is licensed. Other methods read processor topology from native code to
 * turn the licensed processor count into a usable count, query rental days, token costs and cloud
 * status, and refresh a token balance, raising events around the update. Static fields carry
 * results between these calls.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows; 
using Microsoft.Win32; 


namespace BRANELOR.Cyrarex.Licensing
{
    #region Types and Enums

    #region struct _OSCPUInfo
    // Must match the cpu info structure expected by MCSMRALG10
    [StructLayout(LayoutKind.Sequential, Pack=1), Serializable]
    public struct OSCPUInfo
    {
        /// <summary>
        /// With Pack=1, three ints give 12 bytes per entry, and the marshalling loops below step
        /// through unmanaged memory by that size.
        /// </summary>
        public int package;
        public int core;
        public int thread;
    }
    #endregion

    #region enum Tokens
    
    /// <summary>
    /// Values are passed to native code as integers by GetTokenCost, so their numbers carry
    /// meaning.
    /// </summary>
    public enum TokenAnalysisTypes
    { 
        CyrarexStatic                           = 1,
        CyrarexQuasiStatic                      = 2,
        CyrarexTimeDomainRegularWave            = 3,
        CyrarexFrequencyDomain                  = 4,
        CyrarexModal                            = 5,
        CyrarexTimeDomainRandomWave             = 6,
        CyrarexWindAdditionalToken              = 7,
        CyrarexWaveAdditionalToken              = 8,
    };
    #endregion

    #endregion // Types and Enums

    /// <summary>
    /// This class abstracts the DOG implementation from the application
    /// </summary>
    public class Licensing
    {
        #region Constants

        public const int RENTAL_EXPIRED = -9999;

        #endregion // Constants

        #region Public Enums
        /// <summary>
        /// Values are passed straight to native checks and match the numbers ModuleAllowed accepts.
        /// </summary>
        public enum Module
        {
            Main    = 0,
            Modes   = 1,
            Fatigue = 3
        }

        /// <summary>
        /// Only OK is compared by name; other results are read as bit flags in
        /// GetLicenceCheckResult.
        /// </summary>
        public enum ModuleLicensedResult
        {
            OK            = 0x00,
            NotAllowed    = 0x01,
            NoDongle      = 0x02,
            NoNetworkSeat = 0x03
        }

        #endregion // Public Enums

        #region Support DLL
        /// <summary>
        /// Imports use the default marshalling, so strings go as ANSI; a missing library throws at
        /// the first call, which CheckLicence catches.
        /// </summary>
        [DllImport("MCSMRALG10.DLL")]
        private static extern int MCSMRALG1(byte[] pB); 

        [DllImport("MCSMRALG10.DLL")]
        private static extern int MCSMRALG3(Module module, int NumDays);

        // Check a module - the license file will be expected to exist
        [DllImport("MCSMRALG10.DLL")]
        private static extern int MCSMRALG4(string ProgramCode, string ProgShortName, int UserId, Module module); 

        // Check a module - use an allocated buffer to get a full status reading on failure
        [DllImport("MCSMRALG10.DLL")]
        private static extern int MCSMRALG4A(string ProgramCode, string ProgShortName, int UserId, Module module);

        [DllImport("MCSMRALG10.DLL")]
        private extern static int MCSMRALG6();

        [DllImport("MCSMRALG10.DLL")]
        private extern static int MCSMRALG7();

        [DllImport("MCSMRALG10.DLL")]
        private extern static int MCSMRALG8();

        [DllImport("MCSMRALG10.DLL")]
        private extern static int MCSMRALG10();

        [DllImport("MCSMRALG10.DLL")]
        private extern static int MCSMRALGTST1();

        /// <summary>
        /// The bool return uses the default four-byte Windows BOOL marshalling.
        /// </summary>
        [DllImport("MCSMRALG10.DLL")]
        private extern static bool MCSMRALGTST2(IntPtr pCPUinfo, int nsize);

        [DllImport("MCSMRALG10.DLL")]
        private extern static int MCSMRALGTST3(int numAllowed, IntPtr pCPUinfo, int n);

        [DllImport("MCSMRALG10.DLL")]
        private extern static int MCSMRALG20();

        // Get days remaining for module
        [DllImport("MCSMRALG10.DLL")]
        private extern static int MCSMRALG22(int Module);

        /// <summary>
        /// A second native library, used by the second dongle test and the token calls.
        /// </summary>
        [DllImport("MCSMRALT2.DLL")]
        private extern static int MCSMRALT1(byte[] pB);

        [DllImport("MCSMRALT2.DLL")]
        private extern static int MCSMRALT4(string ProgramCode, string ProgShortName, int UserId, Module module);

        [DllImport("MCSMRALT2.DLL")]
        private extern static int MCSMRALT26(int UserId, string licenceFilepath, Module module, Module baseModule);

        // Get the estimated number of tokens needed to run a specific analysis 
        [DllImport("MCSMRALT2.DLL")]
        private extern static int MCSMRALT28(int _analysisType);
       
        #endregion // Support DLL

        #region Public Methods
        /// <summary>
        /// Set to true only by CheckLicence on the 0x80 result flag and never reset in this class.
        /// </summary>
        public static bool IsBRANELORNordaraOnly
        {
            get { return _IsBRANELORNordaraOnly; } 
        }
        private static void SetIsBRANELORNordaraOnly(bool val)
        {
            _IsBRANELORNordaraOnly=val;
        }

        public static bool IsEducational
        {
            get { return LicenceFile.IsEducational; }
        }

        public static bool IsLite
        {
            get { return LicenceFile.IsLite; }
        }

        public static bool IsDemo
        {
            get { return LicenceFile.IsDemo; }
        }

        /// <summary>
        /// Queries the native library on every read instead of caching; only a result of exactly 1
        /// counts as a network licence.
        /// </summary>
        public static bool IsNetworkLicence
        {
           // test if network client is in use
            get { return MCSMRALG6() == 1; }
        }

        public static bool IsTokenLicense
        {
            get { return LicenceFile.IsTokenLicense; }
        }

        /// <summary>
        /// True between the two events raised by UpdateAvailableTokens.
        /// </summary>
        public static bool IsUpdatingTokenLicenseInfo
        {
            get
            {
                return _IsUpdatingTokenLicenseInfo;
            }
        }

        private static void SetIsUpdatingTokenLicenseInfo(bool val)
        {
            _IsUpdatingTokenLicenseInfo = val;
        }

        /// <summary>
        /// Holds the last count stored by UpdateAvailableTokens, and 0 before the first update.
        /// </summary>
        public static int TokensAvailable
        {
            get
            {
                return _TokensAvailable;
            }
        }

        private static void SetTokensAvailable(int val)
        {
            _TokensAvailable = val;
        }

        // Create an event that will be invoked when we are updating the 
        // number of tokens available to the user.        
        public static event EventHandler UpdatingTokenLicenseInfo;

        // Create an event that will be invoked when we are finished updating
        // the number of tokens available to the user.

        public static event EventHandler FinishedUpdatingTokenLicenseInfo;

        #endregion // Public Methods

        #region Private Helper Methods

        /// <summary>
        /// One shared generator supplies the random challenge bytes for both dongle tests.
        /// </summary>
        private static Random _Randomise = new Random();

        private static bool _IsBRANELORNordaraOnly = false;
        private static bool _IsUpdatingTokenLicenseInfo = false;
        private static int _TokensAvailable = 0; 

        // Helper function to assist with the consumption of the BRANELOR Licence Server
        public static bool CheckLicence(bool noUI )
        {
            // Each failing status returns false when noUI is set; otherwise Debug lets the user
            // load a new file, and only a true result falls through to the dongle checks, as Valid
            // does directly.
            switch (LicenceFile.Status)
            {
                case LicenceFile.FileStatus.NotFound:
                    if ( noUI || !Debug() )
                        return false;
                    break;

                case LicenceFile.FileStatus.Expired:
                    if ( noUI || !Debug() )
                        return false;
                    break;

                case LicenceFile.FileStatus.InvalidFormat:
                    if ( noUI || !Debug() )
                        return false;
                    break;

                case LicenceFile.FileStatus.NotActiveYet:
                    if ( noUI || !Debug() )
                    {
                        return false;
                    }
                    break;

                case LicenceFile.FileStatus.Unknown:
                    // Unknown never offers the file dialog: it shows a message unless noUI is set,
                    // and it always fails.
                    if (!noUI)
                    {
                        System.Windows.MessageBox.Show("License File Corrupt or missing\nThis installation of Cyrarex is invalid, please contact BRANELOR if you believe you have received this message in error",
                            "Safety Check", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                    return false; 
            }


            // The try covers all native calls, so a missing library or a failing call ends in the
            // dongle message and false.
            try
            {
                // Check the dongle
                if (!TestBRANELORAuthenticationSystem())
                {
                    if (!noUI)
                        System.Windows.MessageBox.Show("Please verify that the BRANELOR Security Dongle is installed correctly\nIf the system has changed since the last Cyrarex start it is possible that the security\ndongle software remains incompatible until you reboot.", "Safety Check", MessageBoxButton.OK, MessageBoxImage.Exclamation); 
                    return false;
                }
                
                // The second test repeats the challenge against the other native library, and both
                // must pass.
                if (!TestWOOD())
                {
                    if (!noUI)
                        System.Windows.MessageBox.Show("Please verify that the BRANELOR Security Dongle is installed correctly\nIf the system has changed since the last Cyrarex start it is possible that the security\ndongle software remains incompatible until you reboot.", "Safety Check", MessageBoxButton.OK, MessageBoxImage.Exclamation); 
                    return false;
                }


                // Check the licence
                int MainLicenceResult = MCSMRALG4("Safety Check", System.IO.Path.GetDirectoryName(LicenceFile.FilePath), LicenceFile.LicenceNumber, Module.Main);
                // Both 0x400 and 0x800 must be set for this early success; for example 0xC00
                // succeeds here, while 0x400 alone goes on to the second check.
                if ((MainLicenceResult & 0x400) == 0x400 && (MainLicenceResult & 0x800) == 0x800)
                {
                    return true;  // this is a Lite license so simply return true.
                }
                
                // The second check returns a bit mask, and zero falls through to success.
                int LicenceResult = MCSMRALG4A("Safety Check", Path.GetDirectoryName(LicenceFile.FilePath), LicenceFile.LicenceNumber, Module.Main); 
                if (LicenceResult != 0)
                {
                    // 0x80 wins over every other bit and sets the flag that
                    // MaxProcsToRunFromLicence reads to skip the processor limit.
                    if ((LicenceResult & 0x80) == 0x80)
                    {
                        SetIsBRANELORNordaraOnly(true);
                        return true;
                    }
                    else
                    {
                        // Any other mask becomes a message, shown only without noUI; the check
                        // fails either way.
                        string str = GetLicenceCheckResult(LicenceResult, LicenceFile.LicenceNumber, IsNetworkLicence, "Safety Check");
                        if (!noUI)
                            System.Windows.MessageBox.Show(str, "Safety Check", MessageBoxButton.OK, MessageBoxImage.Information); 
                        return false;
                    }
                }
            }
            catch
            {
                if (!noUI)
                    System.Windows.MessageBox.Show("Please verify that the BRANELOR Security Dongle is installed correctly\nIf the system has changed since the last Cyrarex start it is possible that the security\ndongle software remains incompatible until you reboot.", "Safety Check", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Helper function to allow users to more easily identify a correct licence file
        /// </summary>
        private static bool Debug()
        {
            // Returns true only when the status is Valid, either at once or after a chosen file is
            // validated, copied in and reloaded; the recursion repeats the prompt until the status
            // becomes Valid or the user answers No.
            string text;

            switch ( LicenceFile.Status )
            {
                case LicenceFile.FileStatus.Valid:
                    return true;

                case LicenceFile.FileStatus.Expired:
                    text = String.Format(
                        "The License File required to run this application cannot be found.\nThe dates required for it timely use have expired.\nPlease obtain a new Licence File and load it.");
                    break;

                case LicenceFile.FileStatus.InvalidFormat:
                    text = String.Format(
                        "The License File required to run this application contains unrecongnised information.\nPlease obtain a new Licence File and load it.");
                    break;

                case LicenceFile.FileStatus.NotActiveYet:
                    text = String.Format(
                        "The License File required to run this application is not yet active.\nPlease check your system clock is correct an the start date is correct.\nIf not, please obtain a new people File and load it");
                    break;

                default:
                    text = String.Format(
                        "The License File required to run this application cannot be found.\nThe correct name and template of the file is \n\n{0}\n\nPlease put a copy\nin the installation folder", LicenceFile.FilePath);
                    break;
            }

            // Yes is the default button; answering No returns false without touching the file.
            if ( MessageBoxResult.Yes == System.Windows.MessageBox.Show( text, "Safety Check", 
                MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes ) )
            {
                OpenFileDialog dlg             = new OpenFileDialog();
                dlg.Title               = "Open Licence File";
                dlg.FileName            = "Licence";            // Default file name
                dlg.DefaultExt          = "";                   // Default file extension
                dlg.Filter              = "Licence Files|*.dog"; // Filter files by extension
                // Show open file dialog box
                dlg.FilterIndex         = 0;
                dlg.Multiselect         = false;
                dlg.RestoreDirectory    = true;
                // These two flags stop the dialog from returning a missing file or folder.
                dlg.CheckFileExists     = true;
                dlg.CheckPathExists     = true;
                
                // ShowDialog returns a nullable bool, so the comparison treats cancel and null
                // alike.
                if ( true == dlg.ShowDialog(Application.Current.MainWindow) )
                {
                    try
                    {
                        string curDirStr = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                        // The validator executable beside this assembly gets the install directory
                        // and the quoted file path; the code waits for it to exit and treats exit
                        // code 0 as success.
                        Process p = Process.Start(Path.Combine(curDirStr, "PeopleValidationProcessor.exe"), String.Format("{0} \"{1}\"", curDirStr, dlg.FileName));
                        p.WaitForExit();
                        if (p.ExitCode == 0) {
                            // the licence was validated and copied in. Reload the file to be sure
                            LicenceFile.Init();
                            // Rechecks the fresh status, which prompts again if the copied file is
                            // still not Valid.
                            return Debug();
                        }
                    }
                    catch (Exception)
                    {
                    }
                    // if we arrive here, nothing allowed us to successfully copy the licence file. Show error message
                    System.Windows.MessageBox.Show("The file was not found to be a valid Licence file, please contact technical services to obtain a correct Licence");
                }
            }
            // Reached when the user declines or cancels, or after the failure message.
            return false;
        }

        /// <summary>
        /// gets the number of logical processors: n.b. this is not the same as procs visible to OS as it can return 0 if the account doesn't have privileges
        /// </summary>
        public static int GetNumberOfLogicalProcessors()
        {
            // May return 0, and callers treat any value below 1 as a failure.
            return MCSMRALGTST1();
        }
        
        /// <summary>
        /// gets the cpu topology as an array of OSCPUInfo
        /// </summary>
        public static OSCPUInfo[] GetCPUTopology()
        {
            // Stays null when the native count is 0 or the native query reports false.
            OSCPUInfo[] pCPUinfo = null; 
            int struct_size = Marshal.SizeOf(typeof(OSCPUInfo));
            int aCPUnum     = MCSMRALGTST1();

            if ( aCPUnum != 0 )
            {
                // One unmanaged block sized for every entry; for example 12 bytes times 8
                // processors gives 96 bytes.
                System.IntPtr pUnmanBuffer = Marshal.AllocHGlobal(struct_size * aCPUnum);
                try
                {
                    bool bres = MCSMRALGTST2(pUnmanBuffer, aCPUnum);
                    if ( true == bres )
                    {
                        pCPUinfo = new OSCPUInfo[aCPUnum];
                        for ( int i=0; i<aCPUnum; i++ )
                        {
                            System.IntPtr pStruct;

                            // Picks 64- or 32-bit arithmetic to match the process pointer size;
                            // entry i starts at struct_size times i, for example offset 24 for i =
                            // 2.
                            if ( IntPtr.Size == 8 )
                                pStruct = new IntPtr( pUnmanBuffer.ToInt64() + struct_size * i );
                            else 
                                pStruct = new IntPtr( pUnmanBuffer.ToInt32() + struct_size * i );

                            pCPUinfo[i] = (OSCPUInfo)Marshal.PtrToStructure( pStruct, typeof(OSCPUInfo) );
                        }
                    }
                }
                catch (Exception)
                {
                }
                // Freed after the try, so the block is released even when a copy throws.
                Marshal.FreeHGlobal( pUnmanBuffer );
            }
            return pCPUinfo;
        }
        

        /// <summary>
        /// Copies the managed array into one unmanaged block, asks native code for a mask for the
        /// allowed count, then frees the block; a caught exception leaves the result at 0.
        /// </summary>
        public static int GetAffinityMask(int numAllowed, OSCPUInfo[] cpuInfo)
        {
            int affinityMask = 0;
            int length = cpuInfo.Length;

            int struct_size = Marshal.SizeOf(typeof(OSCPUInfo));

            if (numAllowed == 0 || length < 1)      // allow 1 or more cpus if available; another test will occur to allow for a max of 1 cpu if required.
                return 0;

            IntPtr ptr = Marshal.AllocHGlobal(struct_size*(int)length);
            IntPtr dataAddr = ptr;
            for (int i=0; i<(int)length; i++)
            {
                // fDeleteOld is false because the freshly allocated block holds nothing to
                // release.
                Marshal.StructureToPtr(cpuInfo[i],dataAddr,false);
                if ( IntPtr.Size == 8 )
                    dataAddr = new IntPtr( dataAddr.ToInt64() + struct_size );
                else
                    dataAddr = new IntPtr( dataAddr.ToInt32() + struct_size );
            }

            try
            {
                affinityMask = MCSMRALGTST3(numAllowed,ptr,length);
            }
            catch (Exception)
            {
            }

            Marshal.FreeHGlobal( ptr );

            return affinityMask;
        }

        /// <summary>
        /// Returns -1 on any failure; for example a valid licence allowing 8, on 16 logical
        /// processors, with a native mask of 0xFF gives 8.
        /// </summary>
        public static int MaxProcsToRunFromLicence()
        {
            if ( LicenceFile.Status != LicenceFile.FileStatus.Valid )
                return -1;

            int LogicalCPUs = GetNumberOfLogicalProcessors();
            if ( LogicalCPUs < 1 )      //if licence is OK then there should be some cores
                return -1;

            int allowed = LicenceFile.MaxProcsLicenced;
            // A licensed count of 0, or the flag set by CheckLicence, means no limit, so all
            // logical processors are used.
            if ( allowed == 0 || _IsBRANELORNordaraOnly )
                return LogicalCPUs;

            OSCPUInfo[] cpuInfo= GetCPUTopology();
            if ( cpuInfo == null || cpuInfo.Length < 1 )
                return -1;

            int mask = GetAffinityMask(allowed,cpuInfo);
            if ( mask == -1 )                               // -1 indicates a pathological core configuration
                return LogicalCPUs;

            // The number of set bits is the processor count, so a mask of 0x0F gives 4 and a mask
            // of 0 gives 0.
            return BitCount(mask);
        }

        public static bool IsCloudLicence()
        {
            // Any nonzero native result counts as a cloud licence.
            return MCSMRALG20() != 0;

        }

        public static int GetRentalDaysRemaining(int module)
        {
            // The module number and the native result are passed through unchanged.
            return MCSMRALG22(module);
        }

        public static int GetTokenCost(TokenAnalysisTypes analysisType)
        {
            // The enum goes over as its integer value, for example CyrarexModal as 5.
            return MCSMRALT28(Convert.ToInt32(analysisType));
        }

        public static void UpdateAvailableTokens()
        {
            // The flag is raised before the start event and cleared before the finish event, so
            // the handlers of each see the matching state.
            SetIsUpdatingTokenLicenseInfo(true);

            // Raise the event that we are starting to update the Token license information.
            FireEvent(UpdatingTokenLicenseInfo);

            // The native call runs synchronously on the caller's thread, and its result is stored
            // unchanged as the token count.
            SetTokensAvailable(MCSMRALT26(LicenceFile.LicenceNumber, "TokenFree", Module.Main, Module.Main));
            SetIsUpdatingTokenLicenseInfo(false);
            
            // Rasie the event that we are finished updating the Token license information.
            FireEvent(FinishedUpdatingTokenLicenseInfo);
        }

        private static bool TestBRANELORAuthenticationSystem()
        {
            string[] bytesAsStrings = { "<KEY_PART_1>", "<KEY_PART_2>", "<KEY_PART_3>", "<KEY_PART_4>", "<KEY_PART_5>", "<KEY_PART_6>", "<KEY_PART_7>", "<KEY_PART_8>" };

            // Random printable values from 32 to 126, since the upper bound of Next is exclusive;
            // two seed the encryption and two must come back from the native call.
            byte cLo = (byte)_Randomise.Next(32, 127);
            byte cHi = (byte)_Randomise.Next(32, 127);
            byte c3  = (byte)_Randomise.Next(32, 127);
            byte c4  = (byte)_Randomise.Next(32, 127);
            
            byte c5 = (byte)0x31;

            int length = 62;
            byte[] bytesIn  = new byte[length];
            byte[] bytesOut = new byte[length];
            byte[] bytesEnc = new byte[64];

            int index = 0;

            // The plain block is 62 random printable bytes before the marker is written into it.
            for (int i = 0; i < length; ++i)
                bytesIn[i]  = (byte)_Randomise.Next(32, 127);

            // The start index is below 52, so the ten marker bytes end at index 60 at most, inside
            // the 62-byte block.
            index = _Randomise.Next(0, length - 10);      
            bytesIn[index + 0] = (byte)'F';
            bytesIn[index + 1] = (byte)'L';
            bytesIn[index + 2] = (byte)'E';
            bytesIn[index + 3] = (byte)'X';
            bytesIn[index + 4] = (byte)'C';
            bytesIn[index + 5] = (byte)'O';
            bytesIn[index + 6] = (byte)'M';
            bytesIn[index + 7] = c5;
            bytesIn[index + 8] = c3;
            bytesIn[index + 9] = c4;

            // Encrypts the plain block into the 64-byte buffer using the two seed bytes and the
            // key parts.
            BRANELORLib.Algorithms.EncryptDecrypt.Encrypt(cLo, cHi, bytesIn, bytesEnc, 64, bytesAsStrings);
            
            // The native call receives the buffer, and the checks below read what it left there:
            // its first two bytes must equal c3 and c4.
            MCSMRALG1(bytesEnc); 
            
            if (bytesEnc[0] != c3 || bytesEnc[1] != c4)
                return false;

            // Decrypting the returned buffer must restore all 62 original bytes, and any
            // difference fails the test.
            BRANELORLib.Algorithms.EncryptDecrypt.Decrypt(bytesEnc, bytesOut, length, bytesAsStrings);

            for (int i = 0; i < length; ++i)
                if (bytesIn[i] != bytesOut[i])
                    return false;

            return true;
        }

        private static bool TestWOOD()
        {
            // Same handshake as the first test, with its own key parts and marker, sent to the
            // second native library.
            string[] bytesAsStrings = { "<KEY_PART_9>", "<KEY_PART_10>", "<KEY_PART_11>", "<KEY_PART_12>", "<KEY_PART_13>", "<KEY_PART_14>", "<KEY_PART_15>", "<KEY_PART_16>" };

            byte cLo = (byte)_Randomise.Next(32, 127);
            byte cHi = (byte)_Randomise.Next(32, 127);
            byte c3 = (byte)_Randomise.Next(32, 127);
            byte c4 = (byte)_Randomise.Next(32, 127);

            byte c5 = (byte)0x31;

            int length = 62;
            byte[] bytesIn = new byte[length];
            byte[] bytesOut = new byte[length];
            byte[] bytesEnc = new byte[64];

            int index = 0;

            for (int i = 0; i < length; ++i)
                bytesIn[i] = (byte)_Randomise.Next(32, 127);

            index = _Randomise.Next(0, length - 10);
            bytesIn[index + 0] = (byte)'W';
            bytesIn[index + 1] = (byte)'O';
            bytesIn[index + 2] = (byte)'O';
            bytesIn[index + 3] = (byte)'D';
            bytesIn[index + 4] = (byte)'P';
            bytesIn[index + 5] = (byte)'L';
            bytesIn[index + 6] = (byte)'C';
            bytesIn[index + 7] = c5;
            bytesIn[index + 8] = c3;
            bytesIn[index + 9] = c4;

            BRANELORLib.Algorithms.EncryptDecrypt.Encrypt(cLo, cHi, bytesIn, bytesEnc, 64, bytesAsStrings);

            MCSMRALT1(bytesEnc);

            if (bytesEnc[0] != c3 || bytesEnc[1] != c4)
                return false;

            BRANELORLib.Algorithms.EncryptDecrypt.Decrypt(bytesEnc, bytesOut, length, bytesAsStrings);

            for (int i = 0; i < length; ++i)
                if (bytesIn[i] != bytesOut[i])
                    return false;

            return true;
        }

        private static int BitCount(int x)
        {
            int bitCount = 0; 
            // Tests all 32 bits, so a negative mask counts its sign bit too; for example 0x0F
            // gives 4.
            for (int i=0; i<32; i++)
                if ((x & (1<<i)) != 0)
                    bitCount++;
            return bitCount;
        }

        // Convert Licence check result to readable message
        private static string GetLicenceCheckResult(int bitmask, int dogNum, bool isNetwork, string progname)
        {
            // Bits are tested in a fixed order and the first match wins; for example a mask of
            // 0x06 reports the 0x02 message, and 0x220 reports the 0x200 message before 0x20.
            string availString = string.Format("Seat Number {0:d}",dogNum);
            if (bitmask==(int)ModuleLicensedResult.OK)
                return "The system thinks that it is working correctly but there is a mismatch with the licence";
            if ((bitmask & 0x01) == 0x01)
            {
                if (!isNetwork)
                {
                    return "This computer is running as a client. You can not edit an BRANELOR program unless you are the network master. (" + availString + ")";
                }
                else
                {
                    return
                        "Assigned License is Allocated to Another Computer.\nThis computer is running as a network server.\nYou can use another computer to run BRANELOR CyraRex in editing mode.";
                }
            }
            if ((bitmask & 0x02) == 0x02)
            {
                return "No Seat Available At This Time. " + String.Format("Please try again later or contact {0}.", "technical services");
            }
            if ((bitmask & 0x04) == 0x04)
            {
                return "The current licence has expired. Please contact technical services to obtain a new licence";
            }
            if ((bitmask & 0x08) == 0x08)
            {
                return "The dog number " + availString + " is not a valid number";
            }
            if ((bitmask & 0x10) == 0x10)  //module not licensed
            {
                return "No licence is available. Please contact technical services about licences";
            }
            if ((bitmask & 0x200) == 0x200)
            {
                return "The system thinks that it is working correctly but there is a mismatch with the licence";
            }
            if ((bitmask & 0x20) == 0x20)
            {
                return "The licence is not valid on this computer. Please contact technical services";
            }
            if ((bitmask & 0x40) == 0x40)
            {
                return "The licence could not be read. Please contact technical services";
            }
            // 0x100 counts only for network licences; otherwise it falls through to the generic
            // message.
            if (isNetwork && (bitmask & 0x100) == 0x100)
            {
                return "All network licences for " + progname + " are currently in use. Please try again later";
            }

            // An unmatched mask is shown as a decimal number, for example 0x1000 as 4096.
            return String.Format("There is a licensing problem. Error code {0}", bitmask );
        }

        private static void FireEvent(EventHandler z)
        {
            // With no subscribers the event is null and nothing happens; handlers receive a null
            // sender and empty arguments.
            if (z != null)
            {
                z(null, EventArgs.Empty);
            }
        }

        #endregion // Private Helper Methods
    }
}
