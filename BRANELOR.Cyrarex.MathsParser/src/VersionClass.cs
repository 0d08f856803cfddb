// <summary>
// Version Information File:
//  This File contains version information for the MathsParser.
// </summary>
//-----------------------------------------------------------------------
internal static class VersionClass
{
    /// <summary>
    /// These are const fields, so their values are copied into every assembly that uses them at
    /// build time, and changing one means rebuilding those users.
    /// </summary>
    public const string Company = "Contoso Engineering Ltd";
    public const string ShortCompany = "Contoso";
    public const string AddressLine1 = "1 Example Street";
    public const string AddressLine2 = "Sample District";
    public const string AddressLine3 = "Exampletown, Exampleland";
    public const string Address = "1 Example Street, Sample District, Exampletown, Exampleland";
    public const string URL = "https://www.contoso.example";
    public const string ProductURL = "http://www.contoso.example/cyrarex";
    public const string Email = "support@contoso.example";
    public const string SupportEmail = "support@contoso.example";
    public const string Phone = "+1 555 0100";
    public const string Fax = "+1 555 0101";
    public const string Product = "Cyrarex";
    public const string Copyright = "Copyright © 2018, Contoso Engineering Ltd";
    public const string Trademark = "Cyrarex ™";
    /// <summary>
    /// The four parts are strings; FullVersion and ShortVersion repeat them already joined with
    /// dots rather than building them, so all must be edited together.
    /// </summary>
    public const string Major = "8";
    public const string Minor = "10";
    public const string Build = "2";
    public const string Revision = "18255";
    public const string Configuration = "";
    /// <summary>
    /// Holds the same text as FullVersion, and the attribute points callers to that member.
    /// </summary>
    [System.Obsolete("Use FullVersion instead")]
    public const string Version = "8.10.2.18255";
    public const string FullVersion = "8.10.2.18255";
    public const string ShortVersion = "8.10.2";

    /// <summary>
    /// The build-kind flags return fixed literals, and nothing here checks them against each other.
    /// </summary>
    public static bool IsReleaseBuild
    {
        get
        {
            return true;
        }
    }

    public static bool IsDevelopmentBuild
    {
        get
        {
            return false;
        }
    }

    public static bool IsUntestedBuild
    {
        get
        {
            return false;
        }
    }

    public static bool IsDemoVersion
    {
        get
        {
            return false;
        }
    }

    public static int AsInt
    {
        get
        {
            int val = 0;
            // Parses a literal made of Major, Minor and Build run together (8, 10 and 2 give
            // 8102), so it does not follow edits to those constants; if parsing failed, val would
            // stay 0.
            int.TryParse("8102", out val);
            return val;
        }
    }
}
