using System;
using System.IO;
using System.Reflection;
using BRANELOR.Cyrarex.Licensing;
using Xunit;

namespace Cyrarex.Tests
{
    /// <summary>
    /// 011 Licensing: the licence file beside the assembly and the dongle check. Every file written here is refused:
    /// its dog number is not a number, so even on a day its dates would let it through it is InvalidFormat.
    /// </summary>
    public class LicensingTests : IDisposable
    {
        const string DateTail = "5YVO2A61W";   // the code's date format is "M5YVO2A61W": a month of this year

        public LicensingTests()
        {
            File.Delete(LicenceFile.FilePath);
            LicenceFile.Init();
        }

        public void Dispose()
        {
            File.Delete(LicenceFile.FilePath);
            LicenceFile.Init();
        }

        static void WriteLicence(string startMonth, string endMonth, string options = "")
        {
            string[] lines = new string[16];
            for (int i = 0; i < lines.Length; i++)
                lines[i] = "";
            lines[0] = "BL9WBSJWA6";
            lines[1] = startMonth + DateTail;
            lines[2] = endMonth + DateTail;
            lines[5] = "NODOG";
            lines[8] = "Test Company";
            lines[13] = "1 4 2";
            lines[14] = options;
            File.WriteAllLines(LicenceFile.FilePath, lines);
            LicenceFile.Init();
        }

        [Fact]
        public void MissingFileBesideAssembly_IsNotFound_AndOnlyMainModuleAllowed()
        {
            string dir = Path.GetDirectoryName(typeof(LicenceFile).Assembly.Location);
            Assert.Equal(dir + "\\Licence.dog", LicenceFile.FilePath);
            Assert.Equal(LicenceFile.FileStatus.NotFound, LicenceFile.Status);
            Assert.False(LicenceFile.Valid);
            Assert.Equal(string.Empty, LicenceFile.LicenceNumberString);
            Assert.Equal(-1, LicenceFile.LicenceNumber);
            Assert.Equal(string.Empty, LicenceFile.CompanyName);
            Assert.True(LicenceFile.ModuleAllowed(0));
            Assert.False(LicenceFile.ModuleAllowed((int)Licensing.Module.Modes));
        }

        [Fact]
        public void CorruptFile_IsInvalidFormat()
        {
            File.WriteAllLines(LicenceFile.FilePath, new[] { "BL9WBSJWA6", "01" + DateTail, "01" + DateTail });
            LicenceFile.Init();
            Assert.Equal(LicenceFile.FileStatus.InvalidFormat, LicenceFile.Status);     // fewer than 16 lines

            WriteLicence("01", "01");
            string[] lines = File.ReadAllLines(LicenceFile.FilePath);
            lines[0] = "XXXXXXXXXX";
            File.WriteAllLines(LicenceFile.FilePath, lines);
            LicenceFile.Init();
            Assert.Equal(LicenceFile.FileStatus.InvalidFormat, LicenceFile.Status);     // wrong safety line
            Assert.Equal(string.Empty, LicenceFile.CompanyName);

            WriteLicence("01", "2026-01-01");
            Assert.Equal(LicenceFile.FileStatus.InvalidFormat, LicenceFile.Status);     // end date not in the format
        }

        [Fact]
        public void EndDateBeforeToday_IsExpired()
        {
            WriteLicence("01", "01");
            // 1 January is the earliest date the format holds; on that day it is not yet past, and the dog number refuses.
            bool newYearsDay = DateTime.Now.DayOfYear == 1;
            Assert.Equal(newYearsDay ? LicenceFile.FileStatus.InvalidFormat : LicenceFile.FileStatus.Expired, LicenceFile.Status);
            Assert.False(LicenceFile.Valid);
            Assert.Equal(-1, LicenceFile.LicenceNumber);
        }

        [Fact]
        public void StartDateAfterToday_IsNotActiveYet()
        {
            // The format holds a month of this year only: in December no later start can be written (month 13 does not parse).
            int next = DateTime.Now.Month + 1;
            WriteLicence(next.ToString("00"), "12");
            Assert.Equal(next <= 12 ? LicenceFile.FileStatus.NotActiveYet : LicenceFile.FileStatus.InvalidFormat, LicenceFile.Status);
            Assert.False(LicenceFile.Valid);
        }

        [Fact]
        public void OptionsOfRefusedFile_AllowNoModule()
        {
            // Modes, Fatigue, Plasticity, Wind and Wave keywords: read only once the file is valid
            WriteLicence("01", "01", "NF8PN30GLB ZW82M5I1G6H C3BKS7GKH1 KJ78747PR4 PG7E38F3K8");
            Assert.NotEqual(LicenceFile.FileStatus.Valid, LicenceFile.Status);
            foreach (int module in new[] { 1, 3, 5, 9 })
                Assert.False(LicenceFile.ModuleAllowed(module));
            Assert.Empty(LicenceFile.Entitlements);
            Assert.False(LicenceFile.IsWind);
            Assert.False(Licensing.IsLite);
        }

        [Fact]
        public void DongleCheck_RunsThroughStandIns_AndRefuses()
        {
            WriteLicence("01", "01");
            // CheckLicence shows WPF message boxes, which Mono can't load; its two challenge-responses run here and
            // fail on the absent dongle library, which CheckLicence catches and answers with false.
            foreach (string name in new[] { "TestBRANELORAuthenticationSystem", "TestWOOD" })
            {
                MethodInfo check = typeof(Licensing).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static);
                TargetInvocationException e = Assert.Throws<TargetInvocationException>(() => check.Invoke(null, null));
                Assert.IsType<DllNotFoundException>(e.InnerException);
            }
            Assert.Throws<DllNotFoundException>(() => Licensing.IsNetworkLicence);
            Assert.Equal(-1, Licensing.MaxProcsToRunFromLicence());
            Assert.Equal(0, Licensing.GetAffinityMask(2, new OSCPUInfo[2]));
        }
    }
}
