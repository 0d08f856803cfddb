// Stand-in for the maker's BRANELORLib dongle cipher (BRANELORLib.Algorithms.EncryptDecrypt), which can't be had.
// Only the two members Licensing.cs calls. It always refuses: it encrypts and decrypts nothing, so the output buffers
// stay as the caller gave them and the dongle challenge-response in Licensing.CheckLicence can never match.
namespace BRANELORLib.Algorithms
{
    public static class EncryptDecrypt
    {
        public static void Encrypt(byte cLo, byte cHi, byte[] bytesIn, byte[] bytesOut, int length, string[] key)
        {
        }

        public static void Decrypt(byte[] bytesIn, byte[] bytesOut, int length, string[] key)
        {
        }
    }
}
