namespace BRANELOR.Cyrarex.Util.Extensions
{
    // The namespace of Util's extension helpers; files import it (WPFUtilities, IO.CommonOperations).
}
