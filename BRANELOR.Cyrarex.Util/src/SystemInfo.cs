/*
 * Collects descriptive strings about the host machine for display or reporting: the operating
 * system caption, edition type, architecture, cultures and locales, processors, memory, video
 * adapters and host name. It also checks for an installed application that it finds through the
 * registry App Paths entries. Most readers run a WMI query, flatten the properties of the first
 * returned object, or of each one, into a name-to-value dictionary, and pick fields from it. When
 * the query or a cast fails, they fall back to a placeholder such as "-" or "Windows". Numeric
 * codes from WMI go through private switch tables that turn them into labels, and the host name
 * and the two install flags are cached in static fields after they are first computed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace BRANELOR.Cyrarex.Util
{
    /// <summary>
    /// All members are static, so the class holds no per-instance state and every caller shares the
    /// same caches.
    /// </summary>
    public class SystemInfo
    {
        #region Win32 API

        /// <summary>
        /// These native calls are used only by GetCurrentInputLocale, to find the keyboard layout
        /// of the thread that owns the foreground window.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll")]
        private static extern uint GetWindowThreadProcessId(IntPtr hWnd, IntPtr ProcId);

        [DllImport("user32.dll")]
        private static extern IntPtr GetKeyboardLayout(uint idThread);

        #endregion

        /// <summary>
        /// Holds the cached result of GetLocalHostName; null means it has not been resolved yet,
        /// and once it is set, even to the fallback name, it is never recomputed.
        /// </summary>
        private static string LocalHostName;
        /// <summary>
        /// These are lazy caches for IsExcelInstalled and IsExcel64Installed; each stays null until
        /// its property is first read.
        /// </summary>
        private static bool? excelIsInstalled;
        private static bool? isExcel64Installed;
        /// <summary>
        /// Executable base names probed in this order; each is looked up as "&lt;name&gt;.exe"
        /// under the App Paths registry key, and the first one that resolves to an existing file
        /// wins.
        /// </summary>
        private static readonly string[] ExcelAppNames = { @"excel", @"excelviewer", @"winword", @"powerpnt", @"outlook", @"onenote" };

        /// <summary>
        /// Builds the result by appending the OS architecture and the service-pack text to the WMI
        /// Caption when each is present; for example, Caption "A" with OSArchitecture "64-bit" and
        /// no CSDVersion gives "A 64-bit".
        /// </summary>
        public static string GetWindowsVersion()
        {
            try
            {
                // First() throws when the query returns nothing; any failure here is swallowed and
                // ends in the generic fallback below.
                var properties = new ManagementObjectSearcher(@"SELECT * FROM Win32_OperatingSystem").Get().OfType<ManagementObject>().First().Properties.OfType<PropertyData>().ToDictionary(a => a.Name, a => a.Value);
                var caption = properties.ContainsKey("Caption")? properties["Caption"] as string : null;
                var servisePack = properties.ContainsKey("CSDVersion") ? properties["CSDVersion"] as string : null;
                var windowsArchitecture = properties.ContainsKey("OSArchitecture") ? properties["OSArchitecture"] as string : null;
                // An empty or missing Caption also falls through to the fallback, because
                // architecture and service pack are never returned on their own.
                if (string.IsNullOrEmpty(caption) == false)
                {
                    StringBuilder miscInfo = new StringBuilder(caption);
                    if (string.IsNullOrEmpty(windowsArchitecture) == false)
                    {
                        miscInfo.AppendFormat(" {0}", windowsArchitecture);
                    }
                    if (string.IsNullOrEmpty(servisePack) == false)
                    {
                        miscInfo.AppendFormat(" {0}", servisePack);
                    }
                    return miscInfo.ToString();
                }
            }
            catch
            {
            }
            return "Windows";
        }

        /// <summary>
        /// Returns true only for ProductType 2 or 3; a missing property counts as 0, which means
        /// not a server.
        /// </summary>
        public static bool IsWindowsServer()
        {
            try
            {
                var properties = new ManagementObjectSearcher(@"SELECT * FROM Win32_OperatingSystem").Get().OfType<ManagementObject>().First().Properties.OfType<PropertyData>().ToDictionary(a => a.Name, a => a.Value);
                // The unboxing cast needs the value to be boxed as uint; any other type, or a null
                // value, throws and is caught, which gives false.
                uint productType = properties.ContainsKey("ProductType") ? (uint)properties["ProductType"] : 0; //1: Workstation, 2: Domain Controller, 3: Server
                return 2 == productType || 3 == productType;
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Uses the major version reported to the process, and any value below 6 counts as old.
        /// </summary>
        public static bool IsWindowsXPOrOlder()
        {
            return Environment.OSVersion.Version.Major < 6;
        }

        /// <summary>
        /// Reads the AddressWidth of the first processor object: 64 gives "64-bit", and every other
        /// value, including the 0 used when the property is absent, gives "32-bit".
        /// </summary>
        public static string GetWindowsArchitecture()
        {
            try
            {
                var properties = new ManagementObjectSearcher("SELECT * FROM Win32_Processor").Get().OfType<ManagementObject>().First().Properties.OfType<PropertyData>().ToDictionary(a => a.Name, a => a.Value);
                ushort bitness = properties.ContainsKey("AddressWidth") ? (ushort)properties["AddressWidth"] : (ushort)0;
                switch (bitness)
                {
                    case 64: return "64-bit";
                    default: return "32-bit";
                }
            }
            catch
            {
                // A failed query returns the word "Windows" rather than a bitness string.
                return "Windows";
            }
        }

        /// <summary>
        /// Reads the calling thread's culture, so the result depends on which thread makes the
        /// call.
        /// </summary>
        public static string GetCurrentCulture()
        {
            return System.Threading.Thread.CurrentThread.CurrentCulture.EnglishName;
        }

        public static string GetCurrentUICulture()
        {
            return System.Threading.Thread.CurrentThread.CurrentUICulture.EnglishName;
        }

        /// <summary>
        /// Passes the numeric OSLanguage value straight to WinLocaleLanguage; an unlisted code
        /// gives "-", and so does any query or cast failure.
        /// </summary>
        public static string GetWindowsLocalization()
        {
            try
            {
                var properties = new ManagementObjectSearcher(@"SELECT * FROM Win32_OperatingSystem").Get().OfType<ManagementObject>().First().Properties.OfType<PropertyData>().ToDictionary(a => a.Name, a => a.Value);
                return properties.ContainsKey("OSLanguage") ? WinLocaleLanguage((uint)properties["OSLanguage"]) : "-";
            }
            catch
            {
                return "-";
            }
        }

        /// <summary>
        /// The Locale property arrives as hexadecimal text, so it is parsed with HexNumber before
        /// the table lookup; for example, "0409" becomes 1033, which maps to "English - United
        /// States". A parse failure, a non-string value or a failed query returns "-".
        /// </summary>
        public static string GetSystemLocale()
        {
            try
            {
                var properties = new ManagementObjectSearcher(@"SELECT * FROM Win32_OperatingSystem").Get().OfType<ManagementObject>().First().Properties.OfType<PropertyData>().ToDictionary(a => a.Name, a => a.Value);
                return properties.ContainsKey("Locale") ? WinLocaleLanguage(uint.Parse((string)properties["Locale"], NumberStyles.HexNumber)) : "-";
            }
            catch
            {
                return "-";
            }
        }

        public static string GetSystemLocaleCodePage()
        {
            try
            {
                // Reports both the web name and the body name of the process's default encoding in
                // one formatted line.
                return string.Format("IE '{0}', NS4 '{1}'", Encoding.Default.WebName, Encoding.Default.BodyName);
            }
            catch
            {
                return "-";
            }
        }

        /// <summary>
        /// Finds the foreground window, then its owning thread, then that thread's keyboard layout
        /// handle, and turns the layout's language part into an English culture name; any
        /// exception, such as an unknown culture id, gives "-".
        /// </summary>
        public static string GetCurrentInputLocale()
        {
            try
            {
                // Passing IntPtr.Zero means the process id is not returned; only the thread id is
                // used.
                IntPtr layout = GetKeyboardLayout(GetWindowThreadProcessId(GetForegroundWindow(), IntPtr.Zero));
                // Keeps the low 16 bits, which CultureInfo takes as the culture id; for example, a
                // handle of 0x04090409 becomes 0x0409, which is 1033.
                layout = new IntPtr(layout.ToInt64() & 0xffff);
                return new CultureInfo(layout.ToInt32()).EnglishName;
            }
            catch
            {
                return "-";
            }
        }

        /// <summary>
        /// Maps each processor's ProcessorId to its Name, reading both from the properties of every
        /// Win32_Processor object; a missing Name or a non-string value gives a null entry value.
        /// </summary>
        public static Dictionary<string, string> GetCPUNames()
        {
            try
            {
                // ToDictionary throws on a null or repeated ProcessorId, and the catch below turns
                // that into the single placeholder pair.
                return new ManagementObjectSearcher(@"SELECT * FROM Win32_Processor").Get().OfType<ManagementObject>().ToDictionary(a => a.Properties.OfType<PropertyData>().Where(b => b.Name == "ProcessorId").Select(d => d.Value as string).FirstOrDefault(), a => a.Properties.OfType<PropertyData>().Where(b => b.Name == "Name").Select(d => d.Value as string).FirstOrDefault());
            }
            catch
            {
                return new Dictionary<string, string>() { { "-", "-" } };
            }
        }

        /// <summary>
        /// Adds up the Capacity of every memory module in whole megabytes and reports the total in
        /// gigabytes with two decimals.
        /// </summary>
        public static string GetSystemRAMSize()
        {
            float systemRamSizeMB = 0;
            try
            {
                foreach (var memory in new ManagementObjectSearcher(@"SELECT * FROM Win32_PhysicalMemory").Get().OfType<ManagementObject>())
                {
                    var props = memory.Properties.OfType<PropertyData>().ToDictionary(a => a.Name, a => a.Value);
                    // Each capacity is reduced with integer division before it is added, so the
                    // leftover part of a megabyte is dropped for each module; two modules of
                    // 8589934592 bytes add 8192 each, and the total of 16384 prints as "16.00 GB".
                    systemRamSizeMB += (props.ContainsKey("Capacity") ? (ulong)props["Capacity"] : 0) / 1024 / 1024;
                }
            }
            catch
            {
            }
            // If a module fails partway through, the sum gathered so far is still reported; with
            // no modules at all the result is "0.00 GB".
            return string.Format("{0:F2} GB", systemRamSizeMB / 1024F); ;
        }

        /// <summary>
        /// Returns one detail dictionary per video controller, each with the same seven keys;
        /// numeric codes are turned into labels through GetAvailabilityAndStatus and GetStatusInfo.
        /// </summary>
        public static Dictionary<string, Dictionary<string, string>> GetGFXDetails()
        {
            float adapterRamSizeMB = 0;
            Dictionary<string, Dictionary<string, string>> ret = new Dictionary<string, Dictionary<string, string>>();
            try
            {
                foreach (var memory in new ManagementObjectSearcher(@"SELECT * FROM Win32_VideoController").Get().OfType<ManagementObject>())
                {
                    var props = memory.Properties.OfType<PropertyData>().ToDictionary(a => a.Name, a => a.Value);
                    Dictionary<string, string> gfxDetails = new Dictionary<string, string>();
                    {
                        gfxDetails["Name"] = props.ContainsKey("Name") ? (string)props["Name"] : string.Empty;
                        // AdapterRAM must be boxed as uint; integer division truncates it to whole
                        // megabytes before the float is formatted, so 1610612736 bytes show as
                        // "1536.00 MB".
                        adapterRamSizeMB = (props.ContainsKey("AdapterRAM") ? (uint)props["AdapterRAM"] : 0) / 1024 / 1024;
                        gfxDetails["AdapterRAM"] = string.Format("{0:F2} MB", adapterRamSizeMB);
                        // A missing Availability or StatusInfo is treated as code 2, which neither
                        // label table lists, so it shows as "-".
                        gfxDetails["AvailabilityAndStatus"] = GetAvailabilityAndStatus(props.ContainsKey("Availability") ? Convert.ToUInt16(props["Availability"]) : (ushort)2);
                        gfxDetails["StatusInfo"] = GetStatusInfo(props.ContainsKey("StatusInfo") ? Convert.ToUInt16(props["StatusInfo"]) : (ushort)2);
                        gfxDetails["VideoProcessor"] = props.ContainsKey("VideoProcessor") ? Convert.ToString(props["VideoProcessor"]) : string.Empty;
                        gfxDetails["VideoArchitecture"] = props.ContainsKey("VideoArchitecture") ? Convert.ToString(props["VideoArchitecture"]) : string.Empty;
                        gfxDetails["VideoMemoryType"] = props.ContainsKey("VideoMemoryType") ? Convert.ToString(props["VideoMemoryType"]) : string.Empty;

                        // The outer key is the ProcessorId property, or an empty string when it is
                        // absent; a later adapter with the same key replaces the earlier entry.
                        ret[props.ContainsKey("ProcessorId") ? (string)props["ProcessorId"] : string.Empty] = gfxDetails;
                    }
                }
            }
            catch
            {
                // On any failure, entries already added are kept and a "-" entry is added whose
                // seven fields are all "-", so even the fallback entry carries the full key set.
                Dictionary<string, string> gfxDetails = new Dictionary<string, string>();
                gfxDetails["Name"] = gfxDetails["AdapterRAM"] = gfxDetails["AvailabilityAndStatus"] = gfxDetails["StatusInfo"] = gfxDetails["VideoProcessor"] = gfxDetails["VideoArchitecture"] = gfxDetails["VideoMemoryType"] = "-";
                ret["-"] = gfxDetails;
            }
            return ret;
        }

        /******https://msdn.microsoft.com/en-us/library/windows/desktop/aa394512(v=vs.85).aspx*/
        private static string GetStatusInfo(ushort value)
        {
            // Turns a status code into a label; any code not listed, including the 2 that the
            // caller uses as its default, returns "-".
            switch (value)
            {
                case 1: return "Other";
	            case 3: return "Enabled";
                case 4: return "Disabled";
                case 5: return "Not Applicable";
                case 6: return "Enabled but Offline";
                case 7: return "No SuchDevice";
                case 8: return "No Such Driver";
                case 9: return "Power Management Supported";
                case 10: return "Power Management Enabled";
                case 11: return "Power Management Disabled";
                case 12: return "Degraded (WBEM_E_CRITICAL_OPERATION)";
                case 160: return "(WBEM_E_CALL_CANCELLED)";
                default: return "-";
            }
        }

        /*****https://msdn.microsoft.com/en-us/library/windows/desktop/aa394512(v=vs.85).aspx*******/
        private static string GetAvailabilityAndStatus(ushort value)
        {
            // Turns an availability code into a label; any code not listed, including the default
            // 2, returns "-".
            switch (value)
            {
                case 1: return "Other";
	            case 3: return "Running or Full Power";
                case 4: return "Warning";
                case 5: return "In Test";
                case 6: return "Not Applicable";
                case 7: return "Power Off";
                case 8: return "Off Line";
                case 9: return "Off Duty";
                case 10: return "Degraded";
                case 11: return "Not Installed";
                case 12: return "Install Error";
                case 13: return "Power Save - Unknown";
                default: return "-";
            }
        }

        #region LocaleType

        /// <summary>
        /// Lookup shared by GetWindowsLocalization and GetSystemLocale that turns a decimal
        /// language or locale id into a readable name; ids not in the table return "-".
        /// </summary>
        private static string WinLocaleLanguage(uint lcid) //http://msdn.microsoft.com/en-us/library/windows/desktop/dd318693(v=vs.85).aspx
        {
            switch (lcid)
            {
                case 1	: return "Neutral";
                case 4	: return "Chinese (Simplified)";
                case 9	: return "English";
                case 1025	: return "Arabic - Saudi Arabia";
                case 1026	: return "Bulgarian - Bulgaria";
                case 1027	: return "Catalan - Spain";
                case 1028	: return "Chinese - Taiwan";
                case 1029	: return "Czech - Czech Republic";
                case 1030	: return "Danish - Denmark";
                case 1031	: return "German - Germany";
                case 1032	: return "Greek - Greece";
                case 1033	: return "English - United States";
                case 1034	: return "Spanish - Traditional Sort";
                case 1035	: return "Finnish - Finland";
                case 1036	: return "French - France";
                case 1037	: return "Hebrew - Israel";
                case 1038	: return "Hungarian - Hungary";
                case 1039	: return "Icelandic - Iceland";
                case 1040	: return "Italian - Italy";
                case 1041	: return "Japanese - Japan";
                case 1042	: return "Korean - Korea";
                case 1043	: return "Dutch - Netherlands";
                case 1044	: return "Norwegian (Bokmål) - Norway";
                case 1045	: return "Polish - Poland";
                case 1046	: return "Portuguese - Brazil";
                case 1047	: return "Rhaeto-Romanic - Switzerland";
                case 1048	: return "Romanian - Romania";
                case 1049	: return "Russian - Russia";
                case 1050	: return "Croatian - Croatia";
                case 1051	: return "Slovak - Slovakia";
                case 1052	: return "Albanian - Albania";
                case 1053	: return "Swedish - Sweden";
                case 1054	: return "Thai - Thailand";
                case 1055	: return "Turkish - Turkey";
                case 1056	: return "Urdu - Islamic Republic of Pakistan";
                case 1057	: return "Indonesian - Indonesia";
                case 1058	: return "Ukrainian - Ukraine";
                case 1059	: return "Belarusian - Belarus";
                case 1060	: return "Slovenian - Slovenia";
                case 1061	: return "Estonian - Estonia";
                case 1062	: return "Latvian - Latvia";
                case 1063	: return "Lithuanian - Lithuania";
                case 1065	: return "Persian - Iran";
                case 1066	: return "Vietnamese - Vietnam";
                case 1069	: return "Basque - Spain";
                case 1070	: return "Serbian - Latin, Serbia and Montenegro (Former)";
                case 1071	: return "Macedonian - Former Yugoslav Republic of Macedonia";
                case 1072	: return "Sesotho sa Leboa - South Africa";
                case 1073	: return "Setswana - South Africa";
                case 1074	: return "Xhosa - South Africa";
                case 1076	: return "Zulu - South Africa";
                case 1077	: return "Afrikaans - South Africa";
                case 1078	: return "Georgian - Georgia";
                case 1080	: return "Faroese - Faroe Islands";
                case 1081	: return "Hindi - India";
                case 1082	: return "Maltese - Malta";
                case 1084	: return "Scottish Gaelic - United Kingdom";
                case 1085	: return "ryd - Russia";
                case 1086	: return "Malay - Malaysia";
                case 2049	: return "Arabic - Iraq";
                case 2052	: return "Chinese - People's Republic of China";
                case 2055	: return "German - Switzerland";
                case 2057	: return "English - United Kingdom";
                case 2058	: return "Spanish - Mexico";
                case 2060	: return "French - Belgium";
                case 2064	: return "Italian - Switzerland";
                case 2067	: return "Dutch - Belgium";
                case 2068	: return "Norwegian (Nynorsk) - Norway";
                case 2070	: return "Portuguese - Portugal";
                case 2072	: return "Romanian - Moldova";
                case 2073	: return "Russian - Moldova";
                case 2074	: return "Serbian – Latin, Serbia";
                case 2077	: return "Swedish – Finland";
                case 3073	: return "Arabic - Egypt";
                case 3076	: return "Chinese - Hong Kong SAR";
                case 3079	: return "German - Austria";
                case 3081	: return "English - Australia";
                case 3082	: return "Spanish - Spanish Sort";
                case 3084	: return "French - Canada";
                case 3098	: return "Serbian – Cyrillic, Serbia";
                case 4097	: return "Arabic - Libya";
                case 4100	: return "Chinese - Singapore";
                case 4103	: return "German - Luxembourg";
                case 4105	: return "English - Canada";
                case 4106	: return "Spanish - Guatemala";
                case 4108	: return "French - Switzerland";
                case 5121	: return "Arabic - Algeria";
                case 5127	: return "German - Liechtenstein";
                case 5129	: return "English - New Zealand";
                case 5130	: return "Spanish - Costa Rica";
                case 5132	: return "French - Luxembourg";
                case 6145	: return "Arabic - Morocco";
                case 6153	: return "English - Ireland";
                case 6154	: return "Spanish - Panama";
                case 7169	: return "Arabic - Tunisia";
                case 7177	: return "English - South Africa";
                case 7178	: return "Spanish - Dominican Republic";
                case 8193	: return "Arabic - Oman";
                case 8201	: return "English - Jamaica";
                case 8202	: return "Spanish - Venezuela";
                case 9217	: return "Arabic - Yemen";
                case 9226	: return "Spanish - Colombia";
                case 10241	: return "Arabic - Syria";
                case 10249	: return "English - Belize";
                case 10250	: return "Spanish - Peru";
                case 11265	: return "Arabic - Jordan";
                case 11273	: return "English - Trinidad and Tobago";
                case 11274	: return "Spanish - Argentina";
                case 12289	: return "Arabic - Lebanon";
                case 12298	: return "Spanish - Ecuador";
                case 13313	: return "Arabic - Kuwait";
                case 13322	: return "Spanish - Chile";
                case 14337	: return "Arabic - U.A.E.";
                case 14346	: return "Spanish - Uruguay";
                case 15361	: return "Arabic - Bahrain";
                case 15370	: return "Spanish - Paraguay";
                case 16385	: return "Arabic - Qatar";
                case 16394	: return "Spanish - Bolivia";
                case 17418	: return "Spanish - El Salvador";
                case 18442	: return "Spanish - Honduras";
                case 19466	: return "Spanish - Nicaragua";
                case 20490	: return "Spanish - Puerto Rico";
                default : return "-";
            }
        }

        #endregion

        #region Excel Install Checker

        /// <summary>
        /// Resolves the machine's host name through DNS to the name of its full host entry and
        /// caches it; a resolution failure caches a fixed fallback name instead, so later calls
        /// never retry.
        /// </summary>
        public static string GetLocalHostName()
        {
            if (LocalHostName == null)
            {
                try
                {
                    LocalHostName = Dns.GetHostEntry(Dns.GetHostName()).HostName;
                }
                catch
                {
                    LocalHostName = "localhost.localdomain";
                }
            }
            return LocalHostName;
        }

        /// <summary>
        /// True when any probed name resolves under the default lookup, or failing that, under the
        /// lookup with useWow6432Node set; the answer is computed on first read and kept for the
        /// life of the process.
        /// </summary>
        public static bool IsExcelInstalled
        {
            get
            {
                if(excelIsInstalled.HasValue == false)
                {
                    // FirstOrDefault stops at the first name that resolves, so the names after a
                    // match are not probed.
                    excelIsInstalled = ExcelAppNames.FirstOrDefault(a => IsExcelInstalledByAppPath(a)) != null || ExcelAppNames.FirstOrDefault(a => IsExcelInstalledByAppPath(a, true)) != null;
                }
                return excelIsInstalled.Value;
            }
        }

        /// <summary>
        /// Checks only the lookup with useWow6432Node set and caches its outcome separately from
        /// IsExcelInstalled.
        /// </summary>
        public static bool IsExcel64Installed
        {
            get
            {
                if (isExcel64Installed.HasValue == false)
                {
                    isExcel64Installed = ExcelAppNames.FirstOrDefault(a => IsExcelInstalledByAppPath(a, true)) != null;
                }
                return isExcel64Installed.Value;
            }
        }

        /// <summary>
        /// Returns the file path built for the first matching name, trying the default lookup
        /// before the useWow6432Node lookup, or null when neither finds an existing file; nothing
        /// here is cached, so each call reads the registry again.
        /// </summary>
        public static string GetExcelInstallationPath()
        {
            var key = ExcelAppNames.FirstOrDefault(a => IsExcelInstalledByAppPath(a));
            if (key != null)
            {
                return GetExcelInstallationFolderByAppPath(key);
            }
            key = ExcelAppNames.FirstOrDefault(a => IsExcelInstalledByAppPath(a, true));
            if (key != null)
            {
                return GetExcelInstallationFolderByAppPath(key, true);
            }
            return null;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// A null path from the lookup makes File.Exists return false, so a missing registry value
        /// counts as not installed.
        /// </summary>
        private static bool IsExcelInstalledByAppPath(string exeName, bool useWow6432Node = false)
        {
            return File.Exists(GetExcelInstallationFolderByAppPath(exeName, useWow6432Node));
        }

        /// <summary>
        /// Reads the Path value of the "&lt;appName&gt;.exe" App Paths key under HKLM through
        /// RegistryUtil, passing the view flag on, and appends the fixed file name EXCEL.exe to it;
        /// returns null when that value does not exist.
        /// </summary>
        private static string GetExcelInstallationFolderByAppPath(string appName, bool useWow6432Node = false)
        {
            var regPath = string.Format(@"Software\Microsoft\Windows\CurrentVersion\App Paths\{0}.exe", appName);
            if (RegistryUtil.RegValueExists(useWow6432Node, RegistryRootKeys.HKLM, regPath, "Path"))
            {
                return Path.Combine(RegistryUtil.GetRegValueString(useWow6432Node, RegistryRootKeys.HKLM, regPath, "Path"), "EXCEL.exe");
            }
            return null;
        }

        #endregion Private Methods
    }
}
