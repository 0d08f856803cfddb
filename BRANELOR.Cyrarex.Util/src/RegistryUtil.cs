/*
 * Wraps the advapi32 registry functions in static helpers that read, write, list, create and
 * delete keys and values under a predefined root, in either the 32-bit or 64-bit registry view.
 * Each public method builds an access mask from ConvertToAccessKey plus a read, write or delete
 * right, opens a handle with RegOpenKeyEx, makes one or two more Win32 calls, and closes the
 * handles it opened in a finally block. Failures come back as sentinel results (false, MinValue,
 * null, or a partial list) and are passed to DebugReport or DebugReportException, which show
 * nothing unless DebugMessageBoxes is set. The typed getters share GetRegValueImpl, which hands
 * them an unmanaged buffer they must free, and the typed setters share SetRegValueImpl, which
 * creates the key on demand. DeleteRegKey recurses through GetRegSubKeyNames so that children are
 * removed before their parent.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Text;
namespace BRANELOR.Cyrarex.Util
{
    #region	 --- class RegistryUtil ---
    /// <summary>
    /// Has no instance state: every member is static, and the only mutable field is the
    /// DebugMessageBoxes switch read by the two report helpers.
    /// </summary>
    public class RegistryUtil
    {
        /// <summary>
        /// This is the registry's limit on value name length in characters. It is used to size the
        /// enumeration buffer once, so no per-key query of the name length is needed.
        /// </summary>
        public const int MAX_REG_VALUE_NAME_LEN = 32767;
        /// <summary>
        /// While false, both report helpers return at once, so callers learn of a failure only
        /// through the return value of the method they called.
        /// </summary>
        private static bool DebugMessageBoxes = false;

        #region --- Internal Win32 Registry Operators ---
        /// <summary>
        /// Like the other advapi32 imports here, it returns the Win32 error code directly as its
        /// int result, so callers compare that value with Win32.ERROR_SUCCESS and not with
        /// Marshal.GetLastWin32Error. Handles are typed UIntPtr to match the uint values of
        /// RegistryRootKeys.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern int RegOpenKeyEx(
            UIntPtr hKey,
            string subKey,
            int ulOptions,
            Win32.WIN32_RegistryAccess samDesired,
            out UIntPtr hkResult);

        /// <summary>
        /// Opens the key if it already exists and creates it otherwise, including any missing keys
        /// along the path. The disposition out parameter tells which case happened, but no caller
        /// in this class reads it.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern int RegCreateKeyEx(
            UIntPtr hKey,
            string lpSubKey,
            int Reserved,
            IntPtr lpClass,
            Win32.WIN32_RegistryOptions dwOptions,
            Win32.WIN32_RegistryAccess samDesired,
            IntPtr lpSecurityAttributes,
            out UIntPtr phkResult,
            out Win32.WIN32_RegistryDispositions lpdwDisposition);

        /// <summary>
        /// Every handle produced by RegOpenKeyEx or RegCreateKeyEx in this class is released
        /// through this call inside a finally block, guarded by a check for a zero handle.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern int RegCloseKey(
            UIntPtr hKey);

        /// <summary>
        /// Deletes only a key that has no subkeys, which is why DeleteRegKey empties the tree
        /// first. The samDesired argument selects which registry view the key is removed from.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern int RegDeleteKeyEx(
            UIntPtr hKey,
            string subKey,
            Win32.WIN32_RegistryAccess samDesired,
            int Reserved);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern int RegDeleteValue(
            UIntPtr hKey,
            string lpValueName);

        /// <summary>
        /// Only the subkey count, the value count and the longest subkey name length are used by
        /// callers. The other outputs exist to satisfy the native signature, and the class,
        /// security and time pointers are passed as null.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern int RegQueryInfoKey(
            UIntPtr hKey,
            IntPtr lpClass,
            ref int lpcbClass,
            IntPtr lpReserved,
            out int lpcSubKeys,
            out int lpcbMaxSubKeyLen,
            out int lpcbMaxClassLen,
            out int lpcValues,
            out int lpcbMaxValueNameLen,
            out int lpcbMaxValueLen,
            IntPtr lpcbSecurityDescriptor,
            IntPtr lpftLastWriteTime);

        /// <summary>
        /// Used in two modes: with a null data pointer and a size of 0 it reports the value's type
        /// and required byte size, and with a buffer it fills that buffer and updates the size.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern int RegQueryValueEx(
            UIntPtr hKey,
            string lpValueName,
            int lpReserved,
            ref RegistryValueKind lpType,
            IntPtr lpData,
            ref int lpcbData);

        /// <summary>
        /// The name length parameter is in/out: it carries the buffer capacity in and the number of
        /// characters written out, so it has to be reset before each call in a loop.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern int RegEnumKeyEx(
            UIntPtr hKey,
            int dwIndex,
            StringBuilder lpName,
            ref int lpcbName,
            IntPtr lpReserved,
            IntPtr lpClass,
            ref int lpcbClass,
            IntPtr lpftLastWriteTime);


        /// <summary>
        /// As with RegEnumKeyEx, the name length is overwritten on return. Passing a null data
        /// pointer makes it return only the name and type of the value at the index.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern int RegEnumValue(
            UIntPtr hKey,
            int dwIndex,
            StringBuilder lpValueName,
            ref int lpcchValueName,
            IntPtr lpReserved,
            ref RegistryValueKind lpType,
            IntPtr lpData,
            ref int lpcbData);


        /// <summary>
        /// cbData is a count of bytes, not characters, so for strings it must include the
        /// terminator written by the marshaling code in SetRegValueImpl.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern int RegSetValueEx(
            UIntPtr hKey,
            string lpValueName,
            IntPtr Reserved,
            RegistryValueKind dwType,
            IntPtr lpData,
            int cbData);

        #endregion
        #region --- Public Methods ---
        /// <summary>
        /// Opens the key read-only in the chosen view and returns whether the open succeeded; the
        /// handle is closed at once in finally. A missing key, denied access and any exception all
        /// give false.
        /// </summary>
        public static bool RegKeyExists(bool is64Bit, RegistryRootKeys root, string keyPath)
        {
            // Starting from zero lets the finally block tell whether a handle was actually
            // obtained before it tries to close it.
            UIntPtr hKey = UIntPtr.Zero;
            try
            {
                // On a 64-bit OS with is64Bit false this combines KEY_WOW64_32KEY with KEY_READ,
                // so the 32-bit (WOW6432Node) view is read even from a 64-bit process.
                Win32.WIN32_RegistryAccess registryWow64Access = ConvertToAccessKey(is64Bit) | Win32.WIN32_RegistryAccess.KEY_READ;
                // The enum is cast to uint and wrapped as a handle value, so HKLM is passed as
                // 0x80000002, the predefined root handle.
                int result = RegOpenKeyEx(new UIntPtr((uint)root), keyPath, 0, registryWow64Access, out hKey);

                // ERROR_FILE_NOT_FOUND is the normal "absent" answer, so only other errors are
                // reported.
                if (Win32.ERROR_SUCCESS == result)
                    return true;
                else if (Win32.ERROR_FILE_NOT_FOUND != result)
                    DebugReport("Opening subkey [{0}][{1}] failed: {2}", root, keyPath, ConvertWin32ErrorNumbertoMessage(result));
            }
            catch (Exception e)
            {
                DebugReportException(e, "RegUtil: KeyExists() failed.");
            }
            finally
            {
                if (UIntPtr.Zero != hKey)
                    RegCloseKey(hKey);
            }
            // Reached on every path that is not a successful open, including after an exception
            // has been reported.
            return false;
        }

        /// <summary>
        /// Succeeds only when both the key opens and the value query returns success. A missing key
        /// and a missing value are both silent false results, while any other error is reported
        /// first.
        /// </summary>
        public static bool RegValueExists(bool is64Bit, RegistryRootKeys root, string keyPath, string valueName)
        {
            UIntPtr hKey = UIntPtr.Zero;
            try
            {
                Win32.WIN32_RegistryAccess registryWow64Access = ConvertToAccessKey(is64Bit) | Win32.WIN32_RegistryAccess.KEY_READ;
                int cbData = 0;
                RegistryValueKind type = RegistryValueKind.Unknown;

                int result = RegOpenKeyEx(new UIntPtr((uint)root), keyPath, 0, registryWow64Access, out hKey);
                if (result == Win32.ERROR_SUCCESS)
                {
                    // A null buffer with size 0 only asks whether the value exists. Success here
                    // means the value is present, whatever its size.
                    result = RegQueryValueEx(hKey, valueName, Win32.RESERVED, ref type, IntPtr.Zero, ref cbData);
                    if (result == Win32.ERROR_SUCCESS)
                        return true;
                    else if (Win32.ERROR_FILE_NOT_FOUND != result)
                        DebugReport("Querying existence of value[{0}] in subkey [{1}][{2}] failed: {3}", valueName, root, keyPath, ConvertWin32ErrorNumbertoMessage(result));
                }
                else if (Win32.ERROR_FILE_NOT_FOUND != result)
                    DebugReport("Opening subkey [{0}][{1}] failed: {2}", root, keyPath, ConvertWin32ErrorNumbertoMessage(result));
            }
            catch (Exception e)
            {
                DebugReportException(e, "RegUtil: ValueExists() failed.");
            }
            finally
            {
                if (UIntPtr.Zero != hKey)
                    RegCloseKey(hKey);
            }
            return false;
        }

        public static bool GetRegValueBool(bool is64Bit, RegistryRootKeys root, string keyPath, string valueName)
        {
            // Only a stored DWORD of exactly 1 counts as true. A missing value, a wrong type, or
            // any other number gives false.
            return (1 == GetRegValueInt(is64Bit, root, keyPath, valueName));
        }

        /// <summary>
        /// Reads four bytes from the buffer only when the stored type is DWord. A QWord or String
        /// value with the same name is not converted and gives the sentinel.
        /// </summary>
        public static int GetRegValueInt(bool is64Bit, RegistryRootKeys root, string keyPath, string valueName)
        {
            IntPtr pData = IntPtr.Zero;
            RegistryValueKind type = RegistryValueKind.Unknown;
            try
            {
                // The returned buffer may be non-zero even when the type check below fails, so the
                // finally block frees whatever came back.
                pData = GetRegValueImpl(is64Bit, root, keyPath, valueName, out type);
                if (RegistryValueKind.DWord == type)
                    return Marshal.ReadInt32(pData);
            }
            catch (Exception e)
            {
                DebugReportException(e, "GetRegValueInt() failed: expecting registry value to be [{0}][{1}].");
            }
            finally
            {
                // Runs after the return inside the try has already read the integer, so the buffer
                // is freed on the success path as well as on every failure path.
                if (IntPtr.Zero != pData)
                    Marshal.FreeHGlobal(pData);
            }
            // int.MinValue marks a missing or non-DWORD value, so it cannot be told apart from a
            // stored int.MinValue.
            return int.MinValue;
        }

        /// <summary>
        /// Same flow as GetRegValueInt but only for QWord. A stored DWord is not widened and yields
        /// long.MinValue.
        /// </summary>
        public static long GetRegValueLong(bool is64Bit, RegistryRootKeys root, string keyPath, string valueName)
        {
            IntPtr pData = IntPtr.Zero;
            RegistryValueKind type = RegistryValueKind.Unknown;
            try
            {
                pData = GetRegValueImpl(is64Bit, root, keyPath, valueName, out type);
                if (RegistryValueKind.QWord == type)
                    return Marshal.ReadInt64(pData);
            }
            catch (Exception e)
            {
                DebugReportException(e, "GetRegValueLong() failed: expecting registry value to be [{0}][{1}].");
            }
            finally
            {
                if (IntPtr.Zero != pData)
                    Marshal.FreeHGlobal(pData);
            }
            // long.MinValue marks a missing or non-QWORD value.
            return long.MinValue;
        }

        /// <summary>
        /// Only RegistryValueKind.String qualifies, so ExpandString and MultiString values with the
        /// same name come back as null.
        /// </summary>
        public static string GetRegValueString(bool is64Bit, RegistryRootKeys root, string keyPath, string valueName)
        {
            IntPtr pData = IntPtr.Zero;
            RegistryValueKind type = RegistryValueKind.Unknown;
            try
            {
                pData = GetRegValueImpl(is64Bit, root, keyPath, valueName, out type);
                if (RegistryValueKind.String == type)
                {
                    // The value is written as ANSI by SetRegValueImpl, so it is read back as ANSI
                    // here. The type must match RegQueryValueEx's declaration for the round trip
                    // to hold.
                    return Marshal.PtrToStringAnsi(pData);
                }
            }
            catch (Exception e)
            {
                DebugReportException(e, "GetRegValueString() failed: expecting registry value to be [{0}][{1}].");
            }
            finally
            {
                if (IntPtr.Zero != pData)
                    Marshal.FreeHGlobal(pData);
            }
            // Null means the value is missing or is not of type String.
            return null;
        }
        /// <summary>
        /// Returns an unmanaged buffer that the caller must free with Marshal.FreeHGlobal, or
        /// IntPtr.Zero when the key or value cannot be read. The first query passes a null buffer
        /// to learn the size and type, and the second fills a buffer of exactly that size.
        /// </summary>
        private static IntPtr GetRegValueImpl(bool is64Bit, RegistryRootKeys root, string keyPath, string valueName, out RegistryValueKind type)
        {
            // Only the key handle is released in this method. Ownership of pData passes to the
            // caller, who frees it in its own finally.
            UIntPtr hKey = UIntPtr.Zero;
            IntPtr pData = IntPtr.Zero;

            // Set before any call so that a failed open leaves the caller seeing Unknown, which
            // matches none of the typed checks.
            type = RegistryValueKind.Unknown;

            // There is no catch here: exceptions from these calls propagate to the catch block of
            // the typed getter that called this method.
            try
            {
                Win32.WIN32_RegistryAccess registryWow64Access = ConvertToAccessKey(is64Bit) | Win32.WIN32_RegistryAccess.KEY_READ;
                int result = RegOpenKeyEx(new UIntPtr((uint)root), keyPath, 0, registryWow64Access, out hKey);
                if (result == Win32.ERROR_SUCCESS)
                {
                    int cbData = 0;
                    // First pass: the null buffer with a size of 0 returns the stored type and the
                    // byte size, for example 4 for a DWORD or 8 for a QWORD.
                    result = RegQueryValueEx(hKey, valueName, Win32.RESERVED, ref type, IntPtr.Zero, ref cbData);
                    if (result == Win32.ERROR_SUCCESS)
                    {
                        // The buffer is sized exactly to the reported byte count, so for a DWORD
                        // it holds the 4 bytes that GetRegValueInt reads.
                        pData = Marshal.AllocHGlobal(cbData);
                        // If the value grows between the two queries, this call fails and pData is
                        // still returned non-zero below, so callers must check the type and always
                        // free the buffer.
                        result = RegQueryValueEx(hKey, valueName, Win32.RESERVED, ref type, pData, ref cbData);
                        if (Win32.ERROR_SUCCESS == result)
                            return pData;
                        // After this report control falls through to the final return, so the
                        // allocated buffer still reaches the caller.
                        DebugReport("Querying value[{0}] in subkey [{1}][{2}] failed: {3}", valueName, root, keyPath, ConvertWin32ErrorNumbertoMessage(result));
                    }
                    else
                        DebugReport("Querying value[{0}] in subkey [{1}][{2}] failed: {3}", valueName, root, keyPath, ConvertWin32ErrorNumbertoMessage(result));
                }
                else
                    DebugReport("Opening subkey [{0}][{1}] failed: {2}", root, keyPath, ConvertWin32ErrorNumbertoMessage(result));
            }
            finally
            {
                if (UIntPtr.Zero != hKey)
                    RegCloseKey(hKey);
            }
            // IntPtr.Zero unless the allocation above was reached.
            return pData;
        }

        /// <summary>
        /// Stored as a DWORD of 1 or 0, which GetRegValueBool reads back as true only for 1.
        /// </summary>
        public static bool SetRegValue(bool is64Bit, RegistryRootKeys root, string keyPath, string valueName, bool value)
        {
            return SetRegValueImpl(is64Bit, root, keyPath, valueName, value ? 1 : 0, RegistryValueKind.DWord);
        }

        /// <summary>
        /// An int is written as a four-byte DWord, the only type GetRegValueInt accepts.
        /// </summary>
        public static bool SetRegValue(bool is64Bit, RegistryRootKeys root, string keyPath, string valueName, int value)
        {
            return SetRegValueImpl(is64Bit, root, keyPath, valueName, value, RegistryValueKind.DWord);
        }

        /// <summary>
        /// A long is written as an eight-byte QWord, the only type GetRegValueLong accepts.
        /// </summary>
        public static bool SetRegValue(bool is64Bit, RegistryRootKeys root, string keyPath, string valueName, long value)
        {
            return SetRegValueImpl(is64Bit, root, keyPath, valueName, value, RegistryValueKind.QWord);
        }

        /// <summary>
        /// Written as a String value from an ANSI buffer, matching how GetRegValueString reads it.
        /// </summary>
        public static bool SetRegValue(bool is64Bit, RegistryRootKeys root, string keyPath, string valueName, string value)
        {
            return SetRegValueImpl(is64Bit, root, keyPath, valueName, value, RegistryValueKind.String);
        }
        /// <summary>
        /// Opens the root with write access, opens or creates the subkey, marshals the boxed value
        /// into an unmanaged buffer sized for its kind, and writes it. The value is unboxed with a
        /// cast that matches type, so the CLR type must agree with it: a boxed int passed with
        /// QWord would throw InvalidCastException, which the catch turns into false.
        /// </summary>
        private static bool SetRegValueImpl(bool is64Bit, RegistryRootKeys root, string keyPath, string valueName, object value, RegistryValueKind type)
        {
            // Two handles are tracked because the subkey is opened relative to an opened root
            // handle, not relative to the predefined root value.
            UIntPtr hKeyRoot = UIntPtr.Zero;
            UIntPtr hKey = UIntPtr.Zero;
            try
            {
                Win32.WIN32_RegistryAccess registryWow64Access = ConvertToAccessKey(is64Bit) | Win32.WIN32_RegistryAccess.KEY_WRITE;

                // Check whether the root key can be opened.
                int result = RegOpenKeyEx(new UIntPtr((uint)root), string.Empty, 0, registryWow64Access, out hKeyRoot);
                if (result == Win32.ERROR_SUCCESS)
                {
                    // Check whether the key exists.
                    result = RegOpenKeyEx(hKeyRoot, keyPath, 0, registryWow64Access, out hKey);
                    // Only a missing key leads to creation. Any other failure to open falls
                    // through to the result check and is reported.
                    if (Win32.ERROR_FILE_NOT_FOUND == result)
                    {
                        // Only a required out parameter; whether the key was new or existing makes
                        // no difference to the write that follows.
                        Win32.WIN32_RegistryDispositions disposition = Win32.WIN32_RegistryDispositions.Unknown;
                        // Creates the key and any missing parent keys, using the same view and
                        // write access as the open attempt.
                        result = RegCreateKeyEx(hKeyRoot, keyPath, 0, IntPtr.Zero, Win32.WIN32_RegistryOptions.NonVolatile, registryWow64Access, IntPtr.Zero, out hKey, out disposition);
                    }

                    // Write the value to the key.
                    if (Win32.ERROR_SUCCESS == result)
                    {
                        // These stay zero for a kind that the switch does not handle, so
                        // RegSetValueEx is then called with a null buffer and a length of 0.
                        int cbData = 0;
                        IntPtr pData = IntPtr.Zero;
                        switch (type)
                        {
                            case RegistryValueKind.String:
                                // The byte count is the length of the ANSI buffer written by
                                // StringToHGlobalAnsi, including its terminator. For example,
                                // "abc" gives 4 bytes.
                                pData = Marshal.StringToHGlobalAnsi((string)value);
                                // Counts the bytes before the zero terminator, which is the ANSI
                                // byte length; under a multi-byte code page it can be larger than
                                // the number of characters in the string.
                                while (0 != Marshal.ReadByte(pData, cbData))
                                    cbData++;
                                cbData++;
                                break;
                            case RegistryValueKind.DWord:
                                // Four bytes for an int; the QWord branch below uses eight for a
                                // long.
                                cbData = Marshal.SizeOf(typeof(int));
                                pData = Marshal.AllocHGlobal(cbData);
                                Marshal.WriteInt32(pData, (int)value);
                                break;
                            case RegistryValueKind.QWord:
                                cbData = Marshal.SizeOf(typeof(long));
                                pData = Marshal.AllocHGlobal(cbData);
                                Marshal.WriteInt64(pData, (long)value);
                                break;
                        }

                        // The buffer is freed straight after the call. This is why it is never
                        // stored past this block.
                        result = RegSetValueEx(hKey, valueName, IntPtr.Zero, type, pData, cbData);
                        if (IntPtr.Zero != pData)
                            Marshal.FreeHGlobal(pData);
                        if (result == Win32.ERROR_SUCCESS)
                            return true;
                        DebugReport("Writing value[{0}] in subkey [{1}][{2}] failed: {3}", valueName, root, keyPath, ConvertWin32ErrorNumbertoMessage(result));
                    }
                    else
                        DebugReport("Creating/Opening subkey [{0}][{1}] failed: {2}", root, keyPath, ConvertWin32ErrorNumbertoMessage(result));
                }
                else
                    DebugReport("Opening root key ofsubkey [{0}] failed: {1}", root, ConvertWin32ErrorNumbertoMessage(result));
            }
            catch (Exception e)
            {
                DebugReportException(e, "Writing registry value failed: registry subkey is[{0}][{1}] , expecting type[{2}]");
            }
            finally
            {
                // Both handles are closed on every path, including early returns. The subkey
                // handle may be zero when the open or create failed.
                if (UIntPtr.Zero != hKeyRoot)
                    RegCloseKey(hKeyRoot);
                if (UIntPtr.Zero != hKey)
                    RegCloseKey(hKey);
            }

            return false;
        }

        /// <summary>
        /// Returns the names of the key's values in enumeration order with duplicates dropped. On
        /// any failure it returns whatever was gathered so far, possibly an empty list; the result
        /// is never null.
        /// </summary>
        public static List<string> GetRegValueNames(bool is64Bit, RegistryRootKeys root, string keyPath)
        {
            UIntPtr hKey = UIntPtr.Zero;
            List<string> lstValues = new List<string>();
            try
            {
                Win32.WIN32_RegistryAccess registryWow64Access = ConvertToAccessKey(is64Bit) | Win32.WIN32_RegistryAccess.KEY_READ;

                int result = RegOpenKeyEx(new UIntPtr((uint)root), keyPath, 0, registryWow64Access, out hKey);
                if (result == Win32.ERROR_SUCCESS)
                {
                    // Only cValues is used from this query; the other outputs are filled in but
                    // not read.
                    int cbClassName = 0, cSubKeys, cbMaxSubKeyLen, cbMaxClassLen, cValues, cbMaxValueNameLen, cbMaxValueLen;
                    result = RegQueryInfoKey(hKey, IntPtr.Zero, ref cbClassName, IntPtr.Zero, out cSubKeys, out cbMaxSubKeyLen, out cbMaxClassLen, out cValues, out cbMaxValueNameLen, out cbMaxValueLen, IntPtr.Zero, IntPtr.Zero);
                    if (result == Win32.ERROR_SUCCESS)
                    {
                        // The value name buffer is sized to the registry maximum and not to
                        // cbMaxValueNameLen, so any name fits.
                        int cbName = MAX_REG_VALUE_NAME_LEN;
                        StringBuilder szName = new StringBuilder(cbName);
                        RegistryValueKind lpType = RegistryValueKind.Unknown;
                        // Stays 0 with the null data pointer on each call. lpType is overwritten
                        // on each call but is never read.
                        int cbData = 0;
                        // The count is fixed when the key is queried, so if values are added or
                        // removed during the loop the indexes can shift relative to it.
                        for (int ix = 0; ix < cValues; ix++)
                        {
                            // The builder is reused across iterations. It is cleared and the
                            // length is reset before each call, because RegEnumValue overwrites
                            // cbName with the length it actually wrote.
                            szName.Remove(0, szName.Length);
                            cbName = MAX_REG_VALUE_NAME_LEN;
                            // A null data pointer asks only for name and type. On a failing index
                            // the error is reported and the loop carries on with the next index.
                            result = RegEnumValue(hKey, ix, szName, ref cbName, IntPtr.Zero, ref lpType, IntPtr.Zero, ref cbData);
                            if (result == Win32.ERROR_SUCCESS)
                            {
                                string subKey = szName.ToString();
                                // Keeps the list free of duplicates, at the cost of a linear
                                // search for each name.
                                if (!lstValues.Contains(subKey))
                                    lstValues.Add(subKey);
                            }
                            else
                                DebugReport("Enumerating value names failed for subkey [{0}][{1}]: {2}", root, keyPath, ConvertWin32ErrorNumbertoMessage(result));
                        }
                    }
                    else
                        DebugReport("Querying value names failed for subkey [{0}][{1}]: {2}", root, keyPath, ConvertWin32ErrorNumbertoMessage(result));
                }
                else
                    DebugReport("Opening subkey [{0}][{1}] failed: {2}", root, keyPath, ConvertWin32ErrorNumbertoMessage(result));
            }
            catch (Exception e)
            {
                DebugReportException(e, "GetRegValueNames() failed: registry subkey is[{0}][{1}]");
            }
            finally
            {
                if (UIntPtr.Zero != hKey)
                    RegCloseKey(hKey);
            }
            return lstValues;
        }

        /// <summary>
        /// When keyPath is null the root key itself is opened, so its immediate subkeys are listed.
        /// </summary>
        public static List<string> GetRegSubKeyNames(bool is64Bit, RegistryRootKeys root, string keyPath = null)
        {
            UIntPtr hKey = UIntPtr.Zero;
            List<string> lstSubKeys = new List<string>();
            try
            {
                Win32.WIN32_RegistryAccess registryWow64Access = ConvertToAccessKey(is64Bit) | Win32.WIN32_RegistryAccess.KEY_READ;

                int result = RegOpenKeyEx(new UIntPtr((uint)root), keyPath, 0, registryWow64Access, out hKey);
                if (result == Win32.ERROR_SUCCESS)
                {
                    // As in GetRegValueNames, only the counts and the longest subkey name length
                    // are used from this query.
                    int cbClassName = 0, cSubKeys, cbMaxSubKeyLen, cbMaxClassLen, cValues, cbMaxValueNameLen, cbMaxValueLen;
                    result = RegQueryInfoKey(hKey, IntPtr.Zero, ref cbClassName, IntPtr.Zero, out cSubKeys, out cbMaxSubKeyLen, out cbMaxClassLen, out cValues, out cbMaxValueNameLen, out cbMaxValueLen, IntPtr.Zero, IntPtr.Zero);
                    if (result == Win32.ERROR_SUCCESS)
                    {
                        //  NOTE: thist is for the sub-key name buffer
                        int cbName = cbMaxSubKeyLen + 1;
                        StringBuilder szName = new StringBuilder(cbName);
                        for (int ix = 0; ix < cSubKeys; ix++)
                        {
                            szName.Remove(0, szName.Length);
                            // Reset because the previous RegEnumKeyEx call overwrote cbName with
                            // the length of the name it wrote.
                            cbName = cbMaxSubKeyLen + 1;
                            // cbClassName, still 0, is reused with a null class buffer, so no
                            // class name is requested.
                            result = RegEnumKeyEx(hKey, ix, szName, ref cbName, IntPtr.Zero, IntPtr.Zero, ref cbClassName, IntPtr.Zero);
                            if (result == Win32.ERROR_SUCCESS)
                            {
                                string subKey = szName.ToString();
                                // Duplicate names are skipped, so the list holds each subkey once,
                                // in enumeration order.
                                if (!lstSubKeys.Contains(subKey))
                                    lstSubKeys.Add(subKey);
                            }
                            else
                                DebugReport("Enumerating sub-keys failed for subkey [{0}][{1}]: {2}", root, keyPath, ConvertWin32ErrorNumbertoMessage(result));
                        }
                    }
                    else
                        DebugReport("Querying the key info failed for subkey [{0}][{1}]: {2}", root, keyPath, ConvertWin32ErrorNumbertoMessage(result));
                }
                else
                    DebugReport("Opening subkey [{0}][{1}] failed: {2}", root, keyPath, ConvertWin32ErrorNumbertoMessage(result));
            }
            catch (Exception e)
            {
                DebugReportException(e, "GetRegSubKeyNames() failed: registry subkey is[{0}][{1}]");
            }
            finally
            {
                if (UIntPtr.Zero != hKey)
                    RegCloseKey(hKey);
            }
            return lstSubKeys;
        }

        /// <summary>
        /// Returns true both when the key is newly made and when it already existed, because
        /// RegCreateKeyEx also opens existing keys. The handle is closed in finally, so only the
        /// key itself remains as the effect.
        /// </summary>
        public static bool CreateRegKey(bool is64Bit, RegistryRootKeys root, string keyPath)
        {
            UIntPtr hKeyRoot = UIntPtr.Zero;
            UIntPtr hKey = UIntPtr.Zero;
            try
            {
                Win32.WIN32_RegistryAccess registryWow64Access = ConvertToAccessKey(is64Bit) | Win32.WIN32_RegistryAccess.KEY_WRITE;

                // Check whether the root key can be opened.
                int result = RegOpenKeyEx(new UIntPtr((uint)root), string.Empty, 0, registryWow64Access, out hKeyRoot);
                if (result == Win32.ERROR_SUCCESS)
                {
                    // The disposition is not read, so callers cannot tell a created key from an
                    // existing one.
                    Win32.WIN32_RegistryDispositions disposition = Win32.WIN32_RegistryDispositions.Unknown;
                    result = RegCreateKeyEx(hKeyRoot, keyPath, 0, IntPtr.Zero, Win32.WIN32_RegistryOptions.NonVolatile, registryWow64Access, IntPtr.Zero, out hKey, out disposition);
                    if (result == Win32.ERROR_SUCCESS)
                        return true;
                    DebugReport("Creating key [{0}][{1}] failed: {2}", root, keyPath, ConvertWin32ErrorNumbertoMessage(result));
                }
                else
                    DebugReport("Opening root key [{0}] failed: {1}", root, ConvertWin32ErrorNumbertoMessage(result));
            }
            catch (Exception e)
            {
                DebugReportException(e, "Creating registry key failed for subkey [{0}][{1}]");
            }
            finally
            {
                if (UIntPtr.Zero != hKeyRoot)
                    RegCloseKey(hKeyRoot);
                if (UIntPtr.Zero != hKey)
                    RegCloseKey(hKey);
            }
            return false;
        }

        /// <summary>
        /// Deletes depth-first: it lists the immediate subkeys, deletes each one recursively with
        /// the path joined by a backslash, and deletes the key itself only if every child
        /// succeeded. For A with child B that has child C, the order is A\B\C, then A\B, then A.
        /// The values of each key go with it.
        /// </summary>
        public static bool DeleteRegKey(bool is64Bit, RegistryRootKeys root, string keyPath)
        {
            // Starts as true so that a key with no subkeys goes straight to deletion. One failed
            // child turns it false and leaves the parent in place.
            bool success = true;

            // Delete sub keys and values.
            foreach (string subKey in GetRegSubKeyNames(is64Bit, root, keyPath))
                success &= DeleteRegKey(is64Bit, root, string.Format(@"{0}\{1}", keyPath, subKey));

            // Delete the subkey.
            if (success)
            {
                // The same mask is later passed to RegDeleteKeyEx, whose WOW64 bits pick the view
                // the key is deleted from.
                Win32.WIN32_RegistryAccess registryWow64Access = ConvertToAccessKey(is64Bit) | Win32.WIN32_RegistryAccess.DELETE | Win32.WIN32_RegistryAccess.KEY_SET_VALUE;
                UIntPtr hKeyRoot = UIntPtr.Zero;
                try
                {
                    // An empty subkey path opens the root key itself, and keyPath is then deleted
                    // relative to that handle.
                    int result = RegOpenKeyEx(new UIntPtr((uint)root), string.Empty, 0, registryWow64Access, out hKeyRoot);
                    if (result == Win32.ERROR_SUCCESS)
                    {
                        result = RegDeleteKeyEx(hKeyRoot, keyPath, registryWow64Access, 0); ;
                        // A key that is already absent counts as deleted, so repeated calls
                        // succeed.
                        if ((Win32.ERROR_SUCCESS == result) || (Win32.ERROR_FILE_NOT_FOUND == result))
                            return true;
                        DebugReport("Deleting the subkey [{0}][{1}] failed: {2}", root, keyPath, ConvertWin32ErrorNumbertoMessage(result));
                        success = false;
                    }
                    else if (Win32.ERROR_FILE_NOT_FOUND == result)
                        return true;
                    else
                    {
                        DebugReport("Opening root key  root [{0}] failed: {1}", root, ConvertWin32ErrorNumbertoMessage(result));
                        success = false;
                    }
                }
                catch (Exception e)
                {
                    DebugReportException(e, "Failed to delete subkey [{0}][{1}]");
                    success = false;
                }
                finally
                {
                    if (UIntPtr.Zero != hKeyRoot)
                        RegCloseKey(hKeyRoot);
                }
            }
            // False when any child deletion, the root open, the delete call or an exception
            // failed; true otherwise.
            return success;
        }

        /// <summary>
        /// Opens the key itself with DELETE and KEY_SET_VALUE in the chosen view, then removes a
        /// single value. The key is kept even if it is left with no values.
        /// </summary>
        public static bool DeleteRegValue(bool is64Bit, RegistryRootKeys root, string keyPath, string valueName)
        {
            Win32.WIN32_RegistryAccess registryWow64Access = ConvertToAccessKey(is64Bit) | Win32.WIN32_RegistryAccess.DELETE | Win32.WIN32_RegistryAccess.KEY_SET_VALUE;
            UIntPtr hKey = UIntPtr.Zero;
            try
            {
                int result = RegOpenKeyEx(new UIntPtr((uint)root), keyPath, 0, registryWow64Access, out hKey);
                if (result == Win32.ERROR_SUCCESS)
                {
                    result = RegDeleteValue(hKey, valueName);
                    // Deleting a value that does not exist, or one in a missing key, is treated as
                    // success.
                    if ((result == Win32.ERROR_SUCCESS) || (result == Win32.ERROR_FILE_NOT_FOUND))
                        return true;
                    DebugReport("Deleting value[{0}] in subkey [{1}][{2}] failed: {3}", valueName, root, keyPath, ConvertWin32ErrorNumbertoMessage(result));
                }
                else if (Win32.ERROR_FILE_NOT_FOUND == result)
                    return true;
                else
                    DebugReport("Opening subkey [{0}][{1}] failed: {2}", root, keyPath, ConvertWin32ErrorNumbertoMessage(result));
            }
            catch (Exception e)
            {
                DebugReportException(e, "RegUtil: DeleteRegValue() failed.");
            }
            finally
            {
                if (UIntPtr.Zero != hKey)
                    RegCloseKey(hKey);
            }
            return false;
        }
        #endregion

        #region --- Helper Functions ---
        /// <summary>
        /// Win32Exception looks up the system text for the code, so for code 5 the result reads
        /// like "Error 5 : Access is denied.", with the wording in the system's UI language.
        /// </summary>
        private static string ConvertWin32ErrorNumbertoMessage(int nError)
        {
            Win32Exception we = new Win32Exception(nError);
            return string.Format("Error {0} : {1}", we.NativeErrorCode, we.Message);
        }

        /// <summary>
        /// The WOW64 view flags are added only on a 64-bit OS. On a 32-bit OS there is a single
        /// view, and is64Bit is ignored.
        /// </summary>
        private static Win32.WIN32_RegistryAccess ConvertToAccessKey(bool is64Bit)
        {
            // Checks the OS and not the process, so a 32-bit process on a 64-bit OS still gets an
            // explicit view flag.
            if (Environment.Is64BitOperatingSystem)
            {
                if (is64Bit)
                    return Win32.WIN32_RegistryAccess.KEY_WOW64_64KEY;
                else
                    return Win32.WIN32_RegistryAccess.KEY_WOW64_32KEY;
            }
            // NONE adds no bits, so OR-ing it with KEY_READ leaves plain KEY_READ in the single
            // view.
            return Win32.WIN32_RegistryAccess.NONE;
        }

        /// <summary>
        /// Reports are shown only when DebugMessageBoxes is set. Any failure to show one is
        /// swallowed, so reporting never throws into the registry code.
        /// </summary>
        public static void DebugReport(string message, params object[] values)
        {
            if (DebugMessageBoxes)
            {
                try
                {
                    // The caller's values are formatted into the message first. A message with
                    // more placeholders than values throws FormatException, which the empty catch
                    // swallows.
                    string notificationMsg = string.Format("{0} {1}", string.Format(message, values), Environment.NewLine);
                    // Depends on a running WPF application with a main window. Without one,
                    // Application.Current is null, and the resulting exception is swallowed by the
                    // catch below.
                    System.Windows.MessageBox.Show(System.Windows.Application.Current.MainWindow, notificationMsg, "Debug Message",
                        System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Builds a report text from the formatted message and each exception in the InnerException
        /// chain. Like DebugReport, it returns at once while DebugMessageBoxes is false and
        /// swallows any exception raised while formatting.
        /// </summary>
        public static void DebugReportException(Exception e, string message, params object[] values)
        {
            if (DebugMessageBoxes)
            {
                try
                {
                    // The message and the chain of inner exceptions are collected here, outermost
                    // first.
                    StringBuilder sb = new StringBuilder(string.Format("{0} \r\n\r\nError Message:\r\n", string.Format(message, values)));
                    while (null != e)
                    {
                        // Each exception adds one line of the form "TypeName: Message", walking
                        // from the outer exception inward until InnerException is null.
                        sb.AppendFormat("{0}: {1}{2}", e.GetType().Name, e.Message, Environment.NewLine);
                        e = e.InnerException;
                    }
                }
                catch (Exception) { }
            }
        }
        #endregion
    }
    #endregion

}//end namespace
