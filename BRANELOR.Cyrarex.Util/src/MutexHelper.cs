using System.Threading;

namespace BRANELOR.Cyrarex.Util
{
    /// <summary>
    /// Creation of named mutexes that never fails.
    /// </summary>
    public static class MutexHelper
    {
        /// <summary>
        /// Creates (or opens) the mutex of that name, shared by all sessions when global is set.
        /// Characters a mutex name can't hold are replaced; when the named mutex can't be had, an
        /// unnamed one is returned.
        /// </summary>
        public static Mutex SafeCreateMutex(bool initiallyOwned, string name, bool global)
        {
            if (string.IsNullOrEmpty(name))
                return new Mutex(initiallyOwned);
            string safeName = name.Replace('\\', '_').Replace('/', '_').Replace(':', '_');
            if (global)
                safeName = "Global\\" + safeName;
            try
            {
                return new Mutex(initiallyOwned, safeName);
            }
            catch
            {
                return new Mutex(initiallyOwned);
            }
        }
    }
}
