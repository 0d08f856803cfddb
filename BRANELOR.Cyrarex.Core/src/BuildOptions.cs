/*
 * Reports fixed build-flavour flags, of which only the standard one is set, and a build number
 * parsed from a literal string.
 */
namespace BRANELOR.Cyrarex.Core
{
    internal static class BuildOptions
    {
        public static bool IsStandardBuild()
        {
            return true;
        }

        public static bool IsDebugBuild()
        {
            return false;
        }

        public static bool IsBetaBuild()
        {
            return false;
        }

        public static bool IsTrialBuild()
        {
            return false;
        }

        public static int GetBuildNumber()
        {
            int buildNumber = 0;
            // int.TryParse sets buildNumber to 0 when the text is not a valid integer, so a
            // non-numeric literal makes this return 0.
            int.TryParse("BUILD_NUMBER_PLACEHOLDER", out buildNumber);
            return buildNumber;
        }
    }
}
