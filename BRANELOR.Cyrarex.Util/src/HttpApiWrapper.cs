/*
 * Manages HTTP.sys URL reservations (URL ACL entries) through P/Invoke into httpapi.dll: it adds
 * or replaces them, reads one, lists those matching a pattern and removes them. Every operation
 * opens its own configuration session with HttpInitialize and closes it with HttpTerminate in a
 * finally block, so no session state is kept between calls. Before each native call, managed
 * structs are copied into CoTaskMem blocks with StructureToPtr. Query results are read back with
 * PtrToStructure after a first call sizes the output buffer. Errors go to the optional
 * IDebugReporter, and callers see only a bool, a string or a set.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text;
using System.Text.RegularExpressions;

using static BRANELOR.Cyrarex.Util.Win32;

namespace BRANELOR.Cyrarex.Util
{
    public class HttpApiWrapper
    {

        #region Win32 API

        /// <summary>
        /// Must run before the other httpapi calls here; HTTP_INITIALIZE_CONFIG opens the
        /// configuration API, and every caller passes version 1.0.
        /// </summary>
        [DllImport("httpapi.dll", EntryPoint = "HttpInitialize",
           SetLastError = true)]
        static extern WIN32_ErrorCodes HttpInitialize(
          [In] WIN32_HTTPAPI_VERSION Version,
          [In] WIN32_HTTP_FLAG Flags,
          [In] IntPtr pReserved);

        /// <summary>
        /// With HttpServiceConfigUrlAclInfo, pConfigInformation is a marshalled
        /// HTTP_SERVICE_CONFIG_URLACL_SET and the length passed is its SizeOf.
        /// </summary>
        [DllImport("httpapi.dll", EntryPoint = "HttpSetServiceConfiguration",
           SetLastError = true)]
        static extern WIN32_ErrorCodes HttpSetServiceConfiguration(
          [In] IntPtr ServiceIntPtr,
          [In] WIN32_HTTP_SERVICE_CONFIG_ID ConfigId,
          [In] IntPtr pConfigInformation,
          [In] int ConfigInformationLength,
          [In, Out] IntPtr pOverlapped);

        [DllImport("httpapi.dll", EntryPoint = "HttpDeleteServiceConfiguration",
           SetLastError = true)]
        static extern WIN32_ErrorCodes HttpDeleteServiceConfiguration(
          [In] IntPtr ServiceIntPtr,
          [In] WIN32_HTTP_SERVICE_CONFIG_ID ConfigId,
          [In] IntPtr pConfigInformation,
          [In] int ConfigInformationLength,
          [In, Out] IntPtr pOverlapped);

        /// <summary>
        /// When OutputConfigInfoLength is too small this returns ERROR_INSUFFICIENT_BUFFER and sets
        /// pReturnLength to the size needed; both query methods below use that to size a second
        /// call.
        /// </summary>
        [DllImport("httpapi.dll", EntryPoint = "HttpQueryServiceConfiguration",
           SetLastError = true)]
        static extern WIN32_ErrorCodes HttpQueryServiceConfiguration(
          [In] IntPtr serviceIntPtr,
          [In] WIN32_HTTP_SERVICE_CONFIG_ID ConfigId,
          [In] IntPtr pInputConfigInfo,
          [In] int InputConfigInfoLength,
          [Out] IntPtr pOutputConfigInfo,
          [In] int OutputConfigInfoLength,
          [Optional] [Out] out int pReturnLength,
          [In, Out] IntPtr pOverlapped);

        /// <summary>
        /// Closes the session opened by HttpInitialize and takes the same HTTP_INITIALIZE_CONFIG
        /// flag.
        /// </summary>
        [DllImport("httpapi.dll", EntryPoint = "HttpTerminate",
           SetLastError = true)]
        static extern WIN32_ErrorCodes HttpTerminate(WIN32_HTTP_FLAG Flags, IntPtr pReserved);

        #endregion

        /// <summary>
        /// Adds URL reservation entry for specified user
        /// </summary>
        /// <param name="networkURL">Ex. http://+:80/MyUri</param>
        /// <param name="user">Username without domain part</param>
        /// <param name="domain">Domain name</param>
        /// <param name="errorReporter">Reports error if not null</param>
        /// <returns>Is succeeded (false in case of exception)</returns>
        public static bool AddURLReservationForUser(string networkURL, string user, string domain, IDebugReporter errorReporter = null)
        {
            // GetUserSID runs before any session opens, so an account that cannot be resolved
            // throws from here.
            return AddURLReservation(networkURL, GetUserSID(user, domain), errorReporter);
        }

        /// <summary>
        /// Adds URL reservation entry for everyone (requires elevated admin privileges)
        /// </summary>
        /// <param name="networkURL">Ex. http://+:80/MyUri</param>
        /// <param name="errorReporter">Reports error if not null</param>
        /// <returns>Is succeeded (false in case of exception)</returns>
        public static bool AddURLReservationFoEveryone(string networkURL, IDebugReporter errorReporter = null)
        {
            // The ACL string comes from HiddenStrings.Lookup and is passed unchanged as the security descriptor.
            return AddURLReservation(networkURL, HiddenStrings.Lookup(1661406222), errorReporter);
        }

        /// <summary>
        /// Checks if URL reservation exists and gets its details
        /// </summary>
        /// <param name="networkURL">Ex. http://+:80/MyUri</param>
        /// <param name="errorReporter">Reports error if not null</param>
        /// <returns>User/Group SID allowed to use URL or null</returns>
        public static string GetURLReservationDetails(string networkURL, IDebugReporter errorReporter = null)
        {
            // Stays null when the reservation is absent or a step fails; only a successful second
            // query sets it.
            string result = null;

            try
            {

                WIN32_ErrorCodes HttpAPIResult;
                HttpAPIResult = HttpInitialize(new WIN32_HTTPAPI_VERSION(1, 0), WIN32_HTTP_FLAG.HTTP_INITIALIZE_CONFIG, IntPtr.Zero);

                // Any code other than success ends the method with null.
                if (HttpAPIResult != WIN32_ErrorCodes.ERROR_SUCCESS)
                {
                    if (errorReporter != null)
                    {
                        errorReporter.DebugReport(HiddenStrings.Lookup(1661406245), HttpAPIResult);
                    }

                    return null;
                }

                // call HttpQueryServiceConfiguration to determine how much memory is needed.
                HTTP_SERVICE_CONFIG_URLACL_QUERY sHSCUQuery;
                sHSCUQuery = new HTTP_SERVICE_CONFIG_URLACL_QUERY();
                // An exact query looks up only the entry whose key equals networkURL, so the text
                // must match the stored prefix.
                sHSCUQuery.QueryDesc = WIN32_HTTP_SERVICE_CONFIG_QUERY_TYPE.HttpServiceConfigQueryExact;
                sHSCUQuery.KeyDesc = new HTTP_SERVICE_CONFIG_URLACL_KEY(networkURL);
                sHSCUQuery.dwToken = 0;

                // allocate and copy query block to pointer
                IntPtr pSQuery = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(System.Runtime.InteropServices.Marshal.SizeOf(typeof(HTTP_SERVICE_CONFIG_URLACL_QUERY)));
                // The native call reads this unmanaged copy, so the struct must be fully set
                // before it is copied.
                System.Runtime.InteropServices.Marshal.StructureToPtr(sHSCUQuery, pSQuery, false);

                // call once to get the lenth required
                HTTP_SERVICE_CONFIG_URLACL_SET detailsRecord = new HTTP_SERVICE_CONFIG_URLACL_SET();
                // A zero-byte block passed with length 0 makes the first call fail with
                // ERROR_INSUFFICIENT_BUFFER and write the needed size into detailsRecordLen.
                System.IntPtr pDetailsRecord = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(0);
                Int32 detailsRecordLen = 0;
                HttpAPIResult = HttpQueryServiceConfiguration(IntPtr.Zero,
                  WIN32_HTTP_SERVICE_CONFIG_ID.HttpServiceConfigUrlAclInfo,
                  pSQuery,
                  System.Runtime.InteropServices.Marshal.SizeOf(sHSCUQuery),
                  pDetailsRecord,
                  detailsRecordLen,
                  out detailsRecordLen,
                  IntPtr.Zero);

                if (WIN32_ErrorCodes.ERROR_INSUFFICIENT_BUFFER == HttpAPIResult)
                {
                    // not really a problem (it shouldn't be at least), we just needed 
                    // to query for length
                    System.Runtime.InteropServices.Marshal.FreeCoTaskMem(pDetailsRecord);
                    // Example: if the first call reports 180 bytes, a 180-byte block is allocated
                    // and the retry passes 180 as its length.
                    pDetailsRecord = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(Convert.ToInt32(detailsRecordLen));

                    // make the call again now that we have the right length
                    HttpAPIResult = HttpQueryServiceConfiguration(IntPtr.Zero,
                      WIN32_HTTP_SERVICE_CONFIG_ID.HttpServiceConfigUrlAclInfo,
                      pSQuery,
                      System.Runtime.InteropServices.Marshal.SizeOf(sHSCUQuery),
                      pDetailsRecord,
                      detailsRecordLen,
                      out detailsRecordLen,
                      IntPtr.Zero);

                    if (WIN32_ErrorCodes.ERROR_SUCCESS == HttpAPIResult)
                    {
                        detailsRecord = (HTTP_SERVICE_CONFIG_URLACL_SET)System.Runtime.InteropServices.Marshal.PtrToStructure(pDetailsRecord, typeof(HTTP_SERVICE_CONFIG_URLACL_SET));
                        // The returned text joins the URL prefix and its security descriptor
                        // string through a looked-up format.
                        result = string.Format(HiddenStrings.Lookup(1661406306), detailsRecord.KeyDesc.UrlPrefix, detailsRecord.ParamDesc.StringSecurityDescriptor);
                    }
                }
                else if (WIN32_ErrorCodes.ERROR_FILE_NOT_FOUND == HttpAPIResult)
                {
                    // ERROR_FILE_NOT_FOUND means no reservation exists for this URL; it is turned
                    // into success so nothing is reported, and null is returned.
                    HttpAPIResult = WIN32_ErrorCodes.ERROR_SUCCESS;
                }

                // Any other ending code is reported here, including a retry that still fails or a
                // first call that failed for another reason.
                if (HttpAPIResult != WIN32_ErrorCodes.ERROR_SUCCESS && errorReporter != null)
                {
                    errorReporter.DebugReport(HiddenStrings.Lookup(1661406354), HttpAPIResult);
                }

                System.Runtime.InteropServices.Marshal.FreeCoTaskMem(pSQuery);
                System.Runtime.InteropServices.Marshal.FreeCoTaskMem(pDetailsRecord);
                
            }
            catch (Exception ex)
            {
                if (errorReporter != null)
                {
                    // The exception is reported and swallowed, and result is returned as it stood.
                    errorReporter.ExceptionReport(HiddenStrings.Lookup(1661406432), ex);
                }
            }
            finally
            {
                // Runs on every exit as the pair of the HttpInitialize call above; its result is
                // ignored.
                WIN32_ErrorCodes HTTPAPIresult = HttpTerminate(WIN32_HTTP_FLAG.HTTP_INITIALIZE_CONFIG, IntPtr.Zero);
            }

            return result;
        }

        /// <summary>
        /// Get list of reserved URLs matching specified list
        /// </summary>
        /// <param name="searchPattern">Wildcard pattern - ex. http://+:80/*, */MyUrl </param>
        /// <param name="errorReporter">Reports error if not null</param>
        /// <returns>List of URLs matching pattern</returns>
        public static HashSet<string> GetReservedURLs(string searchPattern, IDebugReporter errorReporter = null)
        {
            // Repeated prefixes collapse in the HashSet. The set is returned even on failure and
            // then holds whatever was collected.
            HashSet<string> results = new HashSet<string>();
            // Stays null for a null or whitespace pattern, so the loop then adds nothing and the
            // set comes back empty.
            Regex matchRegex = null;

            if (!string.IsNullOrWhiteSpace(searchPattern))
            {
                // The builder starts from a looked-up regex prefix that the search expression is
                // appended to.
                StringBuilder filterExpression = new StringBuilder(HiddenStrings.Lookup(1661408890));

                // A pattern with no wildcard is wrapped in the HiddenStrings.Lookup affix on both sides before
                // being turned into a regex.
                if (!StringExtender.Contains(searchPattern, new char[] { '*', '?' }))
                {
                    searchPattern = HiddenStrings.Lookup(1661406984) + searchPattern + HiddenStrings.Lookup(1661406984);
                }

                // The builder starts from the HiddenStrings.Lookup prefix, so an alternation bar is added only
                // when that prefix is longer than one character.
                if (filterExpression.Length > 1)
                {
                    filterExpression.Append('|');
                }

                // Regex.Escape makes every character of the pattern literal; two Replace calls
                // then swap escaped sequences for looked-up text before the result is appended.
                filterExpression.Append(Regex.Escape(searchPattern).Replace(HiddenStrings.Lookup(1661406992), HiddenStrings.Lookup(1661407003)).Replace(HiddenStrings.Lookup(1661407010), HiddenStrings.Lookup(1661403193)));
                // '$' anchors the match at the end of the URL prefix, so the pattern has to
                // account for the prefix's final characters.
                filterExpression.Append('$');

                matchRegex = new Regex(filterExpression.ToString(), RegexOptions.IgnoreCase | RegexOptions.Compiled);
            }

            try
            {
                WIN32_ErrorCodes HttpAPIResult;
                HttpAPIResult = HttpInitialize(new WIN32_HTTPAPI_VERSION(1, 0), WIN32_HTTP_FLAG.HTTP_INITIALIZE_CONFIG, IntPtr.Zero);

                if (HttpAPIResult != WIN32_ErrorCodes.ERROR_SUCCESS)
                {
                    if (errorReporter != null)
                    {
                        errorReporter.DebugReport(HiddenStrings.Lookup(1661406245), HttpAPIResult);
                    }

                    return results;
                }

                // call HttpQueryServiceConfiguration to determine how much memory is needed.
                HTTP_SERVICE_CONFIG_URLACL_QUERY sHSCUQuery;
                sHSCUQuery = new HTTP_SERVICE_CONFIG_URLACL_QUERY();
                // A Next query treats dwToken as an index: token 0 returns the first reservation,
                // 1 the second, and so on until the store runs out.
                sHSCUQuery.QueryDesc = WIN32_HTTP_SERVICE_CONFIG_QUERY_TYPE.HttpServiceConfigQueryNext;
                // An empty key is enough because enumeration goes by token, not by URL.
                sHSCUQuery.KeyDesc = new HTTP_SERVICE_CONFIG_URLACL_KEY();
                sHSCUQuery.dwToken = 0;

                // allocate and copy query block to pointer
                IntPtr pSQuery = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(System.Runtime.InteropServices.Marshal.SizeOf(typeof(HTTP_SERVICE_CONFIG_URLACL_QUERY)));
                System.Runtime.InteropServices.Marshal.StructureToPtr(sHSCUQuery, pSQuery, false);

                // call once to get the lenth required
                HTTP_SERVICE_CONFIG_URLACL_SET detailsRecord = new HTTP_SERVICE_CONFIG_URLACL_SET();
                // Starts at zero bytes so that the first pass only learns the size required.
                System.IntPtr pDetailsRecord = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(0);
                Int32 detailsRecordLen = 0;

                // Each pass queries the entry at the current token. A too-small buffer is regrown
                // and the same token retried, success advances the token, and any other code ends
                // the loop.
                while (true)
                {
                    HttpAPIResult = HttpQueryServiceConfiguration(IntPtr.Zero,
                      WIN32_HTTP_SERVICE_CONFIG_ID.HttpServiceConfigUrlAclInfo,
                      pSQuery,
                      System.Runtime.InteropServices.Marshal.SizeOf(sHSCUQuery),
                      pDetailsRecord,
                      detailsRecordLen,
                      out detailsRecordLen,
                      IntPtr.Zero);

                    if (WIN32_ErrorCodes.ERROR_INSUFFICIENT_BUFFER == HttpAPIResult)
                    {
                        // not really a problem (it shouldn't be at least), we just needed 
                        // to query for length
                        System.Runtime.InteropServices.Marshal.FreeCoTaskMem(pDetailsRecord);
                        // The buffer keeps this size for later tokens, so it grows again only when
                        // a larger entry appears. Example: entries needing 150 then 120 bytes
                        // cause one regrowth; 120 then 150 cause two.
                        pDetailsRecord = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(Convert.ToInt32(detailsRecordLen));

                        // make the call again now that we have the right length
                        continue;
                    }

                    if (WIN32_ErrorCodes.ERROR_SUCCESS != HttpAPIResult)
                    {
                        // This is the loop's only exit, and HttpAPIResult keeps the ending code
                        // for the check below.
                        break;
                    }

                    detailsRecord = (HTTP_SERVICE_CONFIG_URLACL_SET)System.Runtime.InteropServices.Marshal.PtrToStructure(pDetailsRecord, typeof(HTTP_SERVICE_CONFIG_URLACL_SET));

                    // Only the URL prefix is matched; the security descriptor is not examined.
                    if (matchRegex != null && matchRegex.IsMatch(detailsRecord.KeyDesc.UrlPrefix))
                    {
                        results.Add(detailsRecord.KeyDesc.UrlPrefix);
                    }

                    sHSCUQuery.dwToken++;

                    // The new token exists only in the managed struct until it is copied into
                    // pSQuery, which is what the native call reads. Without this copy the same
                    // entry would come back on every pass.
                    System.Runtime.InteropServices.Marshal.StructureToPtr(sHSCUQuery, pSQuery, false);
                }

                // Running out of entries is the normal end of enumeration, so both of these codes
                // are treated as success and not reported.
                if (WIN32_ErrorCodes.ERROR_NO_MORE_ITEMS == HttpAPIResult
                 || WIN32_ErrorCodes.ERROR_FILE_NOT_FOUND == HttpAPIResult)
                {
                    HttpAPIResult = WIN32_ErrorCodes.ERROR_SUCCESS;
                }

                if (HttpAPIResult != WIN32_ErrorCodes.ERROR_SUCCESS && errorReporter != null)
                {
                    errorReporter.DebugReport(HiddenStrings.Lookup(1661406354), HttpAPIResult);
                }

                System.Runtime.InteropServices.Marshal.FreeCoTaskMem(pSQuery);
                System.Runtime.InteropServices.Marshal.FreeCoTaskMem(pDetailsRecord);
            }
            catch (Exception ex)
            {
                if (errorReporter != null)
                {
                    // The exception is reported and swallowed, and the set is returned with the
                    // entries collected so far.
                    errorReporter.DebugReport(HiddenStrings.Lookup(1661407021), ex);
                }
            }
            finally
            {
                // The inner try keeps a failure while closing the session from replacing the
                // returned set with an exception.
                try
                {
                    WIN32_ErrorCodes HTTPAPIresult = HttpTerminate(WIN32_HTTP_FLAG.HTTP_INITIALIZE_CONFIG, IntPtr.Zero);
                }
                catch
                {
                }
            }

            return results;
        }

        /// <summary>
        /// Removes URL reservation for everyone
        /// </summary>
        /// <param name="networkURL">Ex. http://+:80/MyUrl</param>
        /// <param name="errorReporter">Reports error if not null</param>
        /// <returns>Is succeeded (false in case of exception)</returns>
        public static bool RemoveURLReservation(string networkURL, IDebugReporter errorReporter = null)
        {
            // Null user and domain leave ParamDesc at its default, so the delete block carries
            // only the URL key.
            return RemoveURLReservation(networkURL, null, null, errorReporter);
        }

        /// <summary>
        /// Removes URL reservation for specified user
        /// </summary>
        /// <param name="networkURL">Ex. http://+:80/MyUrl</param>
        /// <param name="user">Username without domain part</param>       
        /// <param name="domain">Domain name</param>       
        /// <param name="errorReporter">Reports error if not null</param>
        /// <returns>Is succeeded (false in case of exception)</returns>
        public static bool RemoveURLReservation(string networkURL, string user, string domain, IDebugReporter errorReporter = null)
        {
            WIN32_ErrorCodes HttpAPIResult = WIN32_ErrorCodes.ERROR_SUCCESS;

            try
            {
                HttpAPIResult = HttpInitialize(new WIN32_HTTPAPI_VERSION(1, 0), WIN32_HTTP_FLAG.HTTP_INITIALIZE_CONFIG, IntPtr.Zero);

                if (HttpAPIResult != WIN32_ErrorCodes.ERROR_SUCCESS)
                {
                    if (errorReporter != null)
                    {
                        errorReporter.DebugReport(HiddenStrings.Lookup(1661406245), HttpAPIResult);
                    }

                    return false;
                }

                HTTP_SERVICE_CONFIG_URLACL_SET detailsRecord = new HTTP_SERVICE_CONFIG_URLACL_SET();
                detailsRecord.KeyDesc = new HTTP_SERVICE_CONFIG_URLACL_KEY(networkURL);

                // A descriptor is set only when both names are given; if either is null, the param
                // stays default as in the overload above.
                if ((user != null) && (domain != null))
                {
                    // Account resolution happens inside the try, so an unknown user is passed to
                    // ExceptionReport and the method returns false.
                    detailsRecord.ParamDesc = new HTTP_SERVICE_CONFIG_URLACL_PARAM(GetUserSID(user, domain));
                }

                // allocate and copy query block to pointer
                IntPtr pSQuery = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(System.Runtime.InteropServices.Marshal.SizeOf(typeof(HTTP_SERVICE_CONFIG_URLACL_SET)));
                System.Runtime.InteropServices.Marshal.StructureToPtr(detailsRecord, pSQuery, false);

                HttpAPIResult = HttpDeleteServiceConfiguration(IntPtr.Zero,
                      WIN32_HTTP_SERVICE_CONFIG_ID.HttpServiceConfigUrlAclInfo,
                      pSQuery,
                      Marshal.SizeOf(detailsRecord),
                      IntPtr.Zero);

                if (HttpAPIResult != WIN32_ErrorCodes.ERROR_SUCCESS && errorReporter != null)
                {
                    errorReporter.DebugReport(HiddenStrings.Lookup(1661407050), HttpAPIResult);
                }

                System.Runtime.InteropServices.Marshal.FreeCoTaskMem(pSQuery);
                
            }
            catch (Exception ex)
            {
                if (errorReporter != null)
                {
                    errorReporter.ExceptionReport(HiddenStrings.Lookup(1661407131), ex);
                }

                // Returns false here because HttpAPIResult may still hold success from
                // HttpInitialize.
                return false;
            }
            finally
            {
                WIN32_ErrorCodes HTTPAPIresult = HttpTerminate(WIN32_HTTP_FLAG.HTTP_INITIALIZE_CONFIG, IntPtr.Zero);
            }

            // True only when the delete call itself returned success.
            return HttpAPIResult == WIN32_ErrorCodes.ERROR_SUCCESS;
        }

        #region Utility methods

        /// <summary>
        /// Get SID of specified user
        /// </summary>
        /// <param name="user">User without domain name</param>
        /// <param name="domain">Domain name</param>
        /// <returns>SID as string</returns>
        private static string GetUserSID(string user, string domain)
        {
            // NTAccount.Translate resolves domain and user to a SID string of the S-1-5-... form,
            // and throws IdentityNotMappedException when the account cannot be found.
            string Result = new NTAccount(domain, user).Translate(typeof(SecurityIdentifier)).ToString();

            // The SID string is wrapped by the HiddenStrings.Lookup format to build the descriptor that
            // AddURLReservation stores.
            return string.Format(HiddenStrings.Lookup(1661407167), Result);
        }

        /// <summary>
        /// Writes one URL ACL record that pairs networkURL with the descriptor string in user,
        /// which comes from GetUserSID or from the looked-up descriptor for everyone. If a record
        /// already exists for the URL, it is deleted and written again, so the new descriptor
        /// replaces the old one. The result is true only when the last native call succeeded.
        /// </summary>
        private static bool AddURLReservation(string networkURL, string user, IDebugReporter errorReporter)
        {
            WIN32_ErrorCodes HttpAPIResult = WIN32_ErrorCodes.ERROR_SUCCESS;

            try
            {
                #region Call HTTPAPI Service  

                HttpAPIResult = HttpInitialize(new WIN32_HTTPAPI_VERSION(1, 0), WIN32_HTTP_FLAG.HTTP_INITIALIZE_CONFIG, IntPtr.Zero);

                if (HttpAPIResult != WIN32_ErrorCodes.ERROR_SUCCESS)
                {
                    if (errorReporter != null)
                    {
                        errorReporter.DebugReport(HiddenStrings.Lookup(1661406245), HttpAPIResult);
                    }

                    return false;
                }

                HTTP_SERVICE_CONFIG_URLACL_SET detailsRecord = new HTTP_SERVICE_CONFIG_URLACL_SET();
                detailsRecord.KeyDesc = new HTTP_SERVICE_CONFIG_URLACL_KEY(networkURL);
                // user holds a complete descriptor string, not an account name, and is stored as
                // given.
                detailsRecord.ParamDesc = new HTTP_SERVICE_CONFIG_URLACL_PARAM(user);

                // allocate and copy query block to pointer
                IntPtr pInParam = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(System.Runtime.InteropServices.Marshal.SizeOf(typeof(HTTP_SERVICE_CONFIG_URLACL_SET)));
                System.Runtime.InteropServices.Marshal.StructureToPtr(detailsRecord, pInParam, false);

                HttpAPIResult = HttpSetServiceConfiguration(IntPtr.Zero,
                  WIN32_HTTP_SERVICE_CONFIG_ID.HttpServiceConfigUrlAclInfo,
                  pInParam,
                  System.Runtime.InteropServices.Marshal.SizeOf(detailsRecord),
                  IntPtr.Zero);

                // The same pInParam block serves both the delete and the second set, since both
                // take the same record layout.
                if (HttpAPIResult == WIN32_ErrorCodes.ERROR_ALREADY_EXISTS)
                {
                    HttpAPIResult = HttpDeleteServiceConfiguration(IntPtr.Zero,
                      WIN32_HTTP_SERVICE_CONFIG_ID.HttpServiceConfigUrlAclInfo,
                      pInParam,
                      Marshal.SizeOf(detailsRecord),
                      IntPtr.Zero);

                    if (HttpAPIResult == WIN32_ErrorCodes.ERROR_SUCCESS)
                    {
                        // After the old record is removed, the same block is written again; a
                        // failure here leaves the URL with no reservation and returns false.
                        HttpAPIResult = HttpSetServiceConfiguration(IntPtr.Zero,
                          WIN32_HTTP_SERVICE_CONFIG_ID.HttpServiceConfigUrlAclInfo,
                          pInParam,
                          System.Runtime.InteropServices.Marshal.SizeOf(detailsRecord),
                          IntPtr.Zero);

                        if (HttpAPIResult != WIN32_ErrorCodes.ERROR_SUCCESS)
                        {
                            if (errorReporter != null)
                            {
                                errorReporter.DebugReport(HiddenStrings.Lookup(1661407189), HttpAPIResult);
                            }
                        }
                    }
                    else if (errorReporter != null)
                    {
                        // A failed delete is reported with the same message that
                        // RemoveURLReservation uses, and the method returns false.
                        errorReporter.DebugReport(HiddenStrings.Lookup(1661407050), HttpAPIResult);
                    }
                }
                else if (HttpAPIResult != WIN32_ErrorCodes.ERROR_SUCCESS)
                {
                    if (errorReporter != null)
                    {
                        errorReporter.DebugReport(HiddenStrings.Lookup(1661407189), HttpAPIResult);
                    }
                }

                System.Runtime.InteropServices.Marshal.FreeCoTaskMem(pInParam);
                
                #endregion
            }
            finally
            {
                // Closes the session on every exit, including the early return after a failed
                // HttpInitialize.
                WIN32_ErrorCodes HTTPAPIresult = HttpTerminate(WIN32_HTTP_FLAG.HTTP_INITIALIZE_CONFIG, IntPtr.Zero);
            }

            return HttpAPIResult == WIN32_ErrorCodes.ERROR_SUCCESS;
        }

        #endregion
    }
}
