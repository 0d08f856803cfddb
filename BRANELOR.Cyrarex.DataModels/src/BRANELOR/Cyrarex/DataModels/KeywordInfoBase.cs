/*
 * Abstract base exposing an initialization flag and an integer-returning data submission.
 */
namespace BRANELOR.Cyrarex.DataModels
{
    public abstract class KeywordInfoBase
    {
        public abstract bool IsInitialized { get; }

        public abstract int SubmitData();
    }
}
