using System;
using System.IO;
using BRANELOR.Cyrarex.Licensing;

namespace Cyrarex.Example
{
    /// <summary>licence &lt;file&gt; &lt;module&gt;: reads a licence file as the program does and prints its answer.</summary>
    internal static class LicensingCommands
    {
        public static int Licence(string[] args)
        {
            if (args.Length < 3)
            {
                Console.WriteLine("usage: Cyrarex.Example licence <file> <module number>");
                return 1;
            }
            int module = int.Parse(args[2]);

            // LicenceFile reads only Licence.dog beside its assembly: copy the file there for the read, then put back
            // whatever stood there before.
            string target = LicenceFile.FilePath;
            byte[] previous = File.Exists(target) ? File.ReadAllBytes(target) : null;
            try
            {
                if (File.Exists(args[1]))
                    File.Copy(args[1], target, true);
                else
                    File.Delete(target);
                LicenceFile.Init();

                Console.WriteLine("status: " + LicenceFile.Status);
                Console.WriteLine("licence number: " + LicenceFile.LicenceNumber);
                Console.WriteLine("company: " + LicenceFile.CompanyName);
                Console.WriteLine("entitlements: " + string.Join(", ", LicenceFile.Entitlements));
                Console.WriteLine("module " + module + " allowed: " + LicenceFile.ModuleAllowed(module));
                return LicenceFile.Valid ? 0 : 2;
            }
            finally
            {
                if (previous != null)
                    File.WriteAllBytes(target, previous);
                else
                    File.Delete(target);
            }
        }
    }
}
