// Stand-in for the host of installer custom actions: Windows Installer running them from the MSI,
// or .NET's InstallUtil. Mono's installutil (6.8) cannot host them: it takes no /Key=Value
// parameters and never hands the installers an InstallContext, so their Context is null.
// This host does what InstallUtil does and no more: it creates each [RunInstaller(true)] Installer
// of the assembly, gives it an InstallContext holding the /Key=Value parameters, and runs
//   (default)    Install, then Commit; Rollback if Install throws
//   /u           Uninstall
//   /rollback    Rollback
// Usage: mono InstallUtilHost.exe [/u | /rollback] [/Key=Value ...] Assembly.dll
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.Linq;
using System.Reflection;

static class InstallUtilHost
{
    static int Main(string[] args)
    {
        string[] switches = { "u", "uninstall", "rollback" };
        string assemblyPath = args.LastOrDefault(a => !a.Contains("=") && !switches.Contains(a.TrimStart('/', '-').ToLowerInvariant()));
        if (assemblyPath == null)
        {
            Console.Error.WriteLine("Usage: InstallUtilHost [/u | /rollback] [/Key=Value ...] Assembly.dll");
            return 2;
        }
        var given = args.Where(a => a != assemblyPath && !a.Contains("=")).Select(a => a.TrimStart('/', '-').ToLowerInvariant()).ToList();
        bool uninstall = given.Contains("u") || given.Contains("uninstall");
        bool rollback = given.Contains("rollback");

        // /Key=Value as InstallUtil passes it: the key without its '/', the value as given
        // (Mono's InstallContext(logFile, commandLine) would keep the '/' and lower-case the value).
        var context = new InstallContext();
        foreach (string parameter in args.Where(a => a != assemblyPath && a.Contains("=")))
        {
            int equals = parameter.IndexOf('=');
            context.Parameters[parameter.Substring(0, equals).TrimStart('/', '-')] = parameter.Substring(equals + 1);
        }

        var installers = Assembly.LoadFrom(assemblyPath).GetTypes()
            .Where(t => typeof(Installer).IsAssignableFrom(t) && !t.IsAbstract)
            .Where(t => t.GetCustomAttributes(typeof(RunInstallerAttribute), false).Cast<RunInstallerAttribute>().Any(r => r.RunInstaller))
            .Select(t => (Installer)Activator.CreateInstance(t)).ToList();

        int exitCode = 0;
        foreach (Installer installer in installers)
        {
            installer.Context = context;
            var state = new Hashtable();
            string phase = uninstall ? "Uninstall" : rollback ? "Rollback" : "Install";
            try
            {
                if (uninstall)
                    installer.Uninstall(state);
                else if (rollback)
                    installer.Rollback(state);
                else
                {
                    installer.Install(state);
                    phase = "Commit";
                    installer.Commit(state);
                }
                Console.WriteLine("{0}: {1} done", installer.GetType().FullName, phase);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("{0}: {1} failed: {2}", installer.GetType().FullName, phase, ex);
                exitCode = 1;
                if (phase == "Install")
                {
                    installer.Rollback(state);
                    Console.WriteLine("{0}: Rollback done", installer.GetType().FullName);
                }
            }
        }
        return exitCode;
    }
}
