/*
 * Loads a licence text file from the directory of the executing assembly, once in the static
 * constructor, and exposes its contents through static read-only properties. The private
 * constructor reads all lines and checks them in order: a fixed header line, two dates, and a
 * digits-only licence number. It then copies the company, processor and option lines, and leaves a
 * FileStatus that the status and text properties consult. Options are found by searching one line
 * for keywords held in a static table, and each option found adds named entitlement strings. Init
 * can be called again to reread the file and replace the single shared instance that all
 * properties read.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.IO;
using System.Reflection;

namespace BRANELOR.Cyrarex.Licensing
{
    #region Types and Enums

    /// <summary>
    /// Options a licence can carry; the keyword table links seven of them to search strings, the
    /// constructor adds Token by a separate text test, and nothing shown here ever adds Demo.
    /// </summary>
    public enum LicenceOption
    {
        Modes,
        Fatigue,
        Plasticity,
        Wind,
        Wave,
        Lite,
        Educational,
        Demo,
        Token
    }

    #endregion // Types and Enums

    /// <summary>
    /// This class abstracts the concrete licence implementation from the application
    /// </summary>
    public class LicenceFile
    {
        #region Properties

        public static bool Valid
        {
            // True only when the constructor reached its final step, since every early return
            // leaves some other status.
            get { return _License._State == FileStatus.Valid; }
        }

        public static string LicenceNumberString
        {
            get 
            { 
                // The number is withheld only for NotFound and InvalidFormat; for NotActiveYet and
                // Expired the constructor returned before assigning it, so the field is still null
                // and null is returned.
                if (_License._State == FileStatus.NotFound ||
                    _License._State == FileStatus.InvalidFormat )
                    return string.Empty;
                else
                    return _License._DogNumber; 
            }
        }

        public static int LicenceNumber
        {
            get
            {
                int number = -1;

                // TryParse fails on empty or null text, so both give -1; for example "00123" gives
                // 123, and a missing file gives -1.
                if (Int32.TryParse(LicenceNumberString, out number))
                    return number;
                else
                    return -1;
            }
        }

        public static string CompanyName
        {
            get 
            { 
                // Same rule as the licence number: empty for NotFound and InvalidFormat, and null
                // for NotActiveYet and Expired, which return before index 8 is copied.
                if (_License._State == FileStatus.NotFound || 
                    _License._State == FileStatus.InvalidFormat )
                    return string.Empty;
                else
                    return _License._CompanyName; 
            }
        }

        public static string CompanyAddress1
        {
            get 
            { 
                if (_License._State == FileStatus.NotFound || 
                    _License._State == FileStatus.InvalidFormat )
                    return string.Empty;
                else
                    return _License._CompanyAddress1; 
            }
        }

        public static string CompanyAddress2
        {
            get 
            { 
                if (_License._State == FileStatus.NotFound || 
                    _License._State == FileStatus.InvalidFormat )
                    return string.Empty;
                else
                    return _License._CompanyAddress2; 
            }
        }

        public static string CompanyAddress3
        {
            get 
            { 
                if (_License._State == FileStatus.NotFound || 
                    _License._State == FileStatus.InvalidFormat )
                    return string.Empty;
                else
                    return _License._CompanyAddress3; 
            }
        }

        public static int MaxProcsLicenced
        {
            get
            {
                // Read without checking the status; it stays 0, its default, unless the
                // constructor reached the processor line.
                return _License._MaxProcs;
            }
        }

        public static ReadOnlyCollection<string> Entitlements
        {
            get
            {
                // Builds a new read-only wrapper over the live list on each call, so callers
                // cannot add entries; a wrapper taken before Init still points at the old
                // instance's list.
                return new ReadOnlyCollection<string>(_License._Entitlements);
            }
        }

        #endregion // Properties

        #region Public Methods

        /// <summary>
        /// Is this a perpetual license, i.e. one that doesn't have expiry dates
        /// </summary>
        public static bool Perpetual
        {
            // Start year 1900 and end year 9999 together mark a licence without dates; month and
            // day are ignored, so any day in those years counts.
            get { return _License._StartDate.Year == 1900 && _License._ExpireDate.Year == 9999; }
        }

        /// <summary>
        /// Is this an Educational license?
        /// </summary>
        public static bool IsEducational
        {
            get { return _License._Options.Contains(LicenceOption.Educational); }
        }

        /// <summary>
        /// Is this a Lite license?
        /// </summary>
        public static bool IsLite
        {
            get { return _License._Options.Contains(LicenceOption.Lite); }
        }

        /// <summary>
        /// Set only by the constructor's test for the words demo and ccplus, never through the
        /// keyword table.
        /// </summary>
        public static bool IsTokenLicense
        {
            get { return _License._Options.Contains(LicenceOption.Token); }
        }
              
        public static bool IsDemo
        {
            get { return _License._Options.Contains(LicenceOption.Demo); }
        }

        public static bool IsWind
        {
            get { return _License._Options.Contains(LicenceOption.Wind); }
        }

        public static bool IsWave
        {
            get { return _License._Options.Contains(LicenceOption.Wave); }
        }
        #endregion // Public Methods

        #region Private Members

        /// <summary>
        /// Mapping of a key word to an option
        /// </summary>
        static Dictionary<LicenceOption, string> _OptionKeywords;

        /// <summary>
        /// Single shared instance read by every static property; Init replaces it.
        /// </summary>
        static LicenceFile _License;
        /// <summary>
        /// Full path built by Init; also shown in the prompt when the file cannot be found.
        /// </summary>
        static string _FilePath;

        #endregion // Private Members

        #region Public Members

        public static string FilePath
        {
            get { return LicenceFile._FilePath; }
        }

        #endregion // Public Members

        #region Public Enums

        public enum FileStatus
        {
            Unknown,        // unknown
            Valid,          // valid dog - can use program
            InvalidFormat,  // invalid dog - cannot use program
            NotFound,       // no dog - cannot use program
            NotActiveYet,   // dog not active yet.
            Expired,        // dog has expired.
        };

        #endregion // Public Enums

        #region Private Members

        public static FileStatus Status 
        { 
            get { return LicenceFile._License._State; } 
        }

        #endregion // Private Members

        #region Construction and Destruction

        /// <summary>
        /// Initialise the mapping between Option and keyword - obfuscated to make it harder to see them
        /// in the DOTNET binary - and load the licence file
        /// </summary>
        static LicenceFile()
        {
            // The table must be filled before Init, because the constructor calls ParseOptions,
            // which reads it.
            _OptionKeywords = new Dictionary<LicenceOption, string>();
            _OptionKeywords.Add(LicenceOption.Modes,        "NF8PN30GLB");
            _OptionKeywords.Add(LicenceOption.Fatigue,      "ZW82M5I1G6H");
            _OptionKeywords.Add(LicenceOption.Educational,  "79J3GH2K2B");
            _OptionKeywords.Add(LicenceOption.Lite,         "TI54LA74I8");
            _OptionKeywords.Add(LicenceOption.Plasticity,   "C3BKS7GKH1");
            _OptionKeywords.Add(LicenceOption.Wind,         "KJ78747PR4");
            _OptionKeywords.Add(LicenceOption.Wave,         "PG7E38F3K8");
            // Runs once, on first use of the class, so the file is already read when any property
            // returns.
            Init();
        }

        /// <summary>
        /// Cannot create one of these from other classes
        /// </summary>
        private LicenceFile(string filePath)
        {
            // Unknown is only a starting value: the steps below always change it to NotFound,
            // InvalidFormat, NotActiveYet, Expired or Valid.
            _State              = FileStatus.Unknown;
            // Both lists are created before any check, so option and entitlement queries still
            // work when the file is missing or rejected.
            _Options            = new List<LicenceOption>();
            _Entitlements       = new List<string>();

            // read the file
            try
            {
                // Reads every line at once; the checks below require at least sixteen lines before
                // indexing, and index 14 is the highest one read.
                _Data = File.ReadAllLines(filePath);
            }
            catch
            {
                // Any read failure, not only a missing file, is recorded as NotFound.
                _State = FileStatus.NotFound;
            }

            // Exit out if we could not read the file successfully
            if ( FileStatus.NotFound == _State )
                return;

            // Assume invalid format
            _State = FileStatus.InvalidFormat;

            // Ensure at least 16 lines
            if ( _Data.GetLength(0) < 16 )
                return;

            // Ensure Line[0] is the safety check line
            if ( _Data[0] != "BL9WBSJWA6" )
                return;

            // Parse the nested start date
            if ( !DateTime.TryParseExact( 
                _Data[1], 
                "M5YVO2A61W", 
                System.Globalization.CultureInfo.InvariantCulture, 
                System.Globalization.DateTimeStyles.None, 
                out _StartDate ) )
                return;

            // Parse the nested end date
            if ( !DateTime.TryParseExact( 
                _Data[2], 
                "M5YVO2A61W", 
                System.Globalization.CultureInfo.InvariantCulture, 
                System.Globalization.DateTimeStyles.None, 
                out _ExpireDate ) )
                return;

            // Check license is timely
            if ( Compare( _StartDate, DateTime.Now ) > 0 )
            {
                // Compare ignores time of day, so a licence starting today is already active; this
                // return comes before the number and company fields are set.
                _State = FileStatus.NotActiveYet;
                return;
            }

            // Check license hasn't expired
            if ( Compare( _ExpireDate, DateTime.Now ) < 0 )
            {
                // An end date equal to today still counts as current, since only a strictly
                // earlier day expires the licence.
                _State = FileStatus.Expired;
                return;
            }

            // Just copy the line - as this is totally obfuscated
            _DogNumber = _Data[5];
            // Counts characters as it goes, so a sixth character fails; for example "12345"
            // passes, while "123456" and "12a" leave the status at InvalidFormat, and an empty
            // line passes because the loop never runs.
            int length = 0;
            foreach ( char ch in _DogNumber )
            {
                ++length;
                if( length > 5 || ch < '0' || ch > '9' )
                    return; 
            }

            _CompanyName        = _Data[8];
            _CompanyAddress1    = _Data[9];
            _CompanyAddress2    = _Data[10];
            _CompanyAddress3    = _Data[11];
            // Returns 1 for any malformed processor line, so a bad line never stops the licence
            // from loading.
            _MaxProcs           = ParseProcLicence(_Data[13]); 
            // Options and entitlements are appended to this instance's lists through the
            // parameters.
            ParseOptions(_Data[14], _Options, _Entitlements);

            // Both words must appear anywhere on the option line, in any case; this runs after
            // ParseOptions, so Token brings no entitlements.
            if (_Data[14].IndexOf("demo", 0, StringComparison.CurrentCultureIgnoreCase) >= 0 &&
                _Data[14].IndexOf("ccplus", 0, StringComparison.CurrentCultureIgnoreCase) >= 0)
            {
                _Options.Add(LicenceOption.Token);
            }

            // Reached only after every check passes.
            _State = FileStatus.Valid;
        }

        #endregion // Construction and Destruction

        #region Public Methods

        /// <summary>
        /// Locate and load the licence file beside the executing assembly
        /// </summary>
        public static void Init()
        {
            // The path is joined with a backslash, so the file is always Licence.dog in the
            // assembly's own directory.
            _FilePath   = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Licence.dog";
            // Rereads the file and swaps the shared instance; properties read afterwards see the
            // new status and fields.
            _License    = new LicenceFile( _FilePath );
        }

        /// <summary>
        /// Is the given module allowed by the licence?
        /// </summary>
        public static bool ModuleAllowed(int ModuleNumber)
        {
            // Returns false rather than throwing when no instance or list is present.
            if (_License == null || _License._Entitlements == null)
                return false;

            bool allowed = false;
            // 0 is always allowed, and 1, 3, 5 and 9 map to Modes, Fatigue, Wind and Wave; any
            // other number stays false, and 0, 1 and 3 match the Module enum values.
            switch (ModuleNumber)
            {
                case 0:
                    allowed = true;
                    break;

                case 1:
                    allowed = _License._Options.Contains(LicenceOption.Modes);
                    break;

                case 3:
                    allowed = _License._Options.Contains(LicenceOption.Fatigue);
                    break;

                case 5:
                    allowed = _License._Options.Contains(LicenceOption.Wind);
                    break;

                case 9:
                    allowed = _License._Options.Contains(LicenceOption.Wave);
                    break;
            }
            return allowed;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Compare 2 dates
        /// </summary>
        private static int Compare( DateTime lhs, DateTime rhs )
        {
            // Compares year, then month, then day, ignoring time; for example 5 March 10:00
            // against 5 March 18:00 gives 0, and 4 March against 5 March gives -1.
            if( lhs.Year < rhs.Year )
                return -1;
            else if( lhs.Year > rhs.Year )
                return 1;

            if( lhs.Month < rhs.Month )
                return -1;
            else if( lhs.Month > rhs.Month )
                return 1;

            if( lhs.Day < rhs.Day )
                return -1;
            else if( lhs.Day > rhs.Day )
                return 1;

            return 0;
        }


        private static void ParseOptions(string OptionString, List<LicenceOption> Options, List<string> Entitlements )
        {
            // Uses plain substring tests, so one line can turn on several options, and their order
            // in the line does not matter.
            foreach ( LicenceOption Option in _OptionKeywords.Keys )
                if ( OptionString.Contains( _OptionKeywords[Option] ) )
                    Options.Add( Option );

            // Three base entitlements come with every licence that lacks the Lite option.
            if (!Options.Contains(LicenceOption.Lite))
            {
                Entitlements.Add("IsBuoyDesigner");
                Entitlements.Add("IsLazyWaveStaticContinuation");
                Entitlements.Add("IsWaveRamping");
            }

            // For example, a line holding the Modes and Wind keywords but not Lite yields the
            // three base entitlements plus IsBuckling and IsWindInHydro.
            if (Options.Contains(LicenceOption.Modes))
            {
                Entitlements.Add("IsBuckling");
            }

            if (Options.Contains(LicenceOption.Fatigue))
            {
                Entitlements.Add("IsFatigue");
                Entitlements.Add("IsDataRecoveryFromH5");
                Entitlements.Add("IsRainFlowFatigue");
            }

            if (Options.Contains(LicenceOption.Plasticity))
            {
                Entitlements.Add("IsRamberg");
            }

            if (Options.Contains(LicenceOption.Wind))
            {
                Entitlements.Add("IsWindInHydro");
            }

            if (Options.Contains(LicenceOption.Wave))
            {
                Entitlements.Add("IsWaveInHydro");
            }
        }

        private int ParseProcLicence(string ProcLicence)
        {
            // Expects exactly three space-separated integers; any other count, a double space or
            // an unparsable part gives 1.
            string[] Comps = ProcLicence.Split(new char[] { ' ' } );

            if ( Comps.Count() != 3 )
                return 1;

            int NumberOfComputers;
            // A computer count of 0 also gives 1; any other count passes the check but does not
            // enter the result.
            if (!Int32.TryParse(Comps[0],out NumberOfComputers)||NumberOfComputers==0)
                return 1;

            int ProcsPerComputer;
            if (!Int32.TryParse(Comps[1],out ProcsPerComputer))
                return 1;

            int HyperThreadingPerComputer;
            if (!Int32.TryParse(Comps[2],out HyperThreadingPerComputer))
                return 1;

            // For example "2 4 2" returns 8 and "0 4 2" returns 1; "1 0 2" returns 0, which
            // MaxProcsToRunFromLicence treats as no limit.
            return ProcsPerComputer*HyperThreadingPerComputer;
        }

        #region data

        /// <summary>
        /// Internal representation of the licence
        /// </summary>
        string[]                _Data;

        /// <summary>
        /// Status of our loaded licence dog
        /// </summary>
        FileStatus              _State;

        /// <summary>
        /// Start date of the licence
        /// </summary>
        DateTime                _StartDate;

        /// <summary>
        /// Expire date of the licence
        /// </summary>
        DateTime                _ExpireDate;

        /// <summary>
        /// Unique Licence number/identifer
        /// </summary>
        string                  _DogNumber;

        /// <summary>
        /// Address of this customer copy of the licence
        /// </summary>
        string                  _CompanyName;
        string                  _CompanyAddress1;
        string                  _CompanyAddress2;
        string                  _CompanyAddress3;

        /// <summary>
        /// Max number of procs based on the VPP
        /// </summary>
        int                     _MaxProcs;

        /// <summary>
        /// Options enabled by the licence
        /// </summary>
        List<LicenceOption>     _Options;

        /// <summary>
        /// Entitlement names built by ParseOptions and exposed read-only through Entitlements.
        /// </summary>
        List<string>            _Entitlements;
        #endregion

        #endregion
    }
}
