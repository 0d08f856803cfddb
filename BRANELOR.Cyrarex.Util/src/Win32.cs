using System.Runtime.InteropServices;

namespace BRANELOR.Cyrarex.Util
{
    /// <summary>
    /// Win32 constants, enums and structures used by the registry, HTTP.SYS and keyboard
    /// interop. RegistryUtil names them as Win32.X; HttpApiWrapper and WPFUtilities import them
    /// with "using static".
    /// </summary>
    public static class Win32
    {
        public const int ERROR_SUCCESS = 0;
        public const int ERROR_FILE_NOT_FOUND = 2;
        public const int RESERVED = 0;

        [System.Flags]
        public enum WIN32_RegistryAccess
        {
            NONE = 0,
            KEY_SET_VALUE = 0x0002,
            KEY_WOW64_64KEY = 0x0100,
            KEY_WOW64_32KEY = 0x0200,
            DELETE = 0x10000,
            KEY_WRITE = 0x20006,
            KEY_READ = 0x20019
        }

        public enum WIN32_RegistryOptions
        {
            NonVolatile = 0
        }

        public enum WIN32_RegistryDispositions
        {
            Unknown = 0
        }

        public enum WIN32_ErrorCodes : uint
        {
            ERROR_SUCCESS = 0,
            ERROR_FILE_NOT_FOUND = 2,
            ERROR_INSUFFICIENT_BUFFER = 122,
            ERROR_ALREADY_EXISTS = 183,
            ERROR_NO_MORE_ITEMS = 259
        }

        public enum WIN32_HTTP_FLAG : uint
        {
            HTTP_INITIALIZE_CONFIG = 0x00000002
        }

        public enum WIN32_HTTP_SERVICE_CONFIG_ID
        {
            HttpServiceConfigUrlAclInfo = 2
        }

        public enum WIN32_HTTP_SERVICE_CONFIG_QUERY_TYPE
        {
            HttpServiceConfigQueryExact = 0,
            HttpServiceConfigQueryNext = 1
        }

        public enum WIN32_MapType : uint
        {
            MAPVK_VK_TO_VSC = 0
        }

        [StructLayout(LayoutKind.Sequential, Pack = 2)]
        public struct WIN32_HTTPAPI_VERSION
        {
            public ushort HttpApiMajorVersion;
            public ushort HttpApiMinorVersion;

            public WIN32_HTTPAPI_VERSION(ushort majorVersion, ushort minorVersion)
            {
                HttpApiMajorVersion = majorVersion;
                HttpApiMinorVersion = minorVersion;
            }
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct HTTP_SERVICE_CONFIG_URLACL_KEY
        {
            [MarshalAs(UnmanagedType.LPWStr)]
            public string UrlPrefix;

            public HTTP_SERVICE_CONFIG_URLACL_KEY(string urlPrefix)
            {
                UrlPrefix = urlPrefix;
            }
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct HTTP_SERVICE_CONFIG_URLACL_PARAM
        {
            [MarshalAs(UnmanagedType.LPWStr)]
            public string StringSecurityDescriptor;

            public HTTP_SERVICE_CONFIG_URLACL_PARAM(string securityDescriptor)
            {
                StringSecurityDescriptor = securityDescriptor;
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct HTTP_SERVICE_CONFIG_URLACL_SET
        {
            public HTTP_SERVICE_CONFIG_URLACL_KEY KeyDesc;
            public HTTP_SERVICE_CONFIG_URLACL_PARAM ParamDesc;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct HTTP_SERVICE_CONFIG_URLACL_QUERY
        {
            public WIN32_HTTP_SERVICE_CONFIG_QUERY_TYPE QueryDesc;
            public HTTP_SERVICE_CONFIG_URLACL_KEY KeyDesc;
            public uint dwToken;
        }
    }
}
