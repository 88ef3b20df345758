using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using SelroVo;
using SelroVo.Helper;
using SelroVo.Registry;
using Xunit;
using HelperZipFile = SelroVo.Helper.ZipFile;

namespace Zennelia.Tests.SelroVoBase
{
    public class HelperTests
    {
        [Fact]
        public void AdminLanguageComesFromLanguageAdminElseFromLanguageShell()
        {
            // SetUILanguage changes this thread's culture; the finally restores it and clears the
            // default for new threads.
            CultureInfo uiCulture = Thread.CurrentThread.CurrentUICulture;
            using (new RegistrySnapshot(RegistryHive.CurrentUser, Constants.KeyZenneliaSettings, "LanguageAdmin", "LanguageShell"))
            {
                try
                {
                    // 1031 is German, 1036 French; LanguageAdmin wins while it exists.
                    Functions.SetZenneliaCuSettings("LanguageShell", 1031);
                    Functions.SetZenneliaCuSettings("LanguageAdmin", 1036);
                    Assert.True(Localization.IsFrenchAdminUI());
                    Assert.False(Localization.IsGermanAdminUI());

                    // Without LanguageAdmin, LanguageShell decides.
                    Functions.DeleteEntryCU(Constants.KeyZenneliaSettings, "LanguageAdmin");
                    Assert.True(Localization.IsGermanAdminUI());
                    Localization.SetUILanguage();
                    Assert.Equal(1031, Thread.CurrentThread.CurrentUICulture.LCID);
                }
                finally
                {
                    Thread.CurrentThread.CurrentUICulture = uiCulture;
                    CultureInfo.DefaultThreadCurrentUICulture = null;
                }
            }
        }

        [Fact]
        public void ZipIsUnpackedInTheBackgroundWithProgressUpTo100()
        {
            string folder = NewFolder();
            try
            {
                string zip = MakeZip(folder, "new");
                // The "sub\b.txt" entry is listed with the platform separator; the "sub/" folder
                // entry is not listed.
                Assert.Equal(new[] { "a.txt", Path.Combine("sub", "b.txt") }, new HelperZipFile(zip).GetFiles().OrderBy(f => f));

                // Set from the progress event; read only after Unzip has waited for completion.
                int lastPercent = 0;
                HelperZipFile unzip = new HelperZipFile(zip);
                unzip.OnUnpackProgress += (s, e) => lastPercent = e.Percent;
                UnpackCompletedEventargs completed = Unzip(unzip, Path.Combine(folder, "out"));

                Assert.True(completed.Successful, completed.Message);
                Assert.Equal(100, lastPercent);
                // The backslash entry ends up in a sub folder.
                Assert.Equal("new", File.ReadAllText(Path.Combine(folder, "out", "sub", "b.txt")));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ExistingFilesAreReplacedOnlyWhenUnpackingToTheRelease()
        {
            string folder = NewFolder();
            try
            {
                string zip = MakeZip(folder, "new");
                string target = Path.Combine(folder, "out");
                Directory.CreateDirectory(target);
                File.WriteAllText(Path.Combine(target, "a.txt"), "old");

                // With false an existing file is kept, with true it is replaced.
                Assert.True(Unzip(new HelperZipFile(zip, false), target).Successful);
                Assert.Equal("old", File.ReadAllText(Path.Combine(target, "a.txt")));

                Assert.True(Unzip(new HelperZipFile(zip, true), target).Successful);
                Assert.Equal("new", File.ReadAllText(Path.Combine(target, "a.txt")));

                // A missing archive reports failure through the completed event.
                Assert.False(Unzip(new HelperZipFile(Path.Combine(folder, "missing.zip")), target).Successful);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void StoredHashMatchesOnlyTheUnchangedFile()
        {
            string folder = NewFolder();
            try
            {
                string file = Path.Combine(folder, "patch.zip");
                File.WriteAllText(file, "abc");
                // The MD5 of "abc" as lower-case hex; without a hash file the check is false.
                Assert.Equal("900150983cd24fb0d6963f7d28e17f72", HashCheck.GetMd5FromFile(file));
                Assert.False(HashCheck.CheckHashForExistingFile(file));

                // as md5sum writes it: hash, blanks, file name
                File.WriteAllText(HashCheck.GetHashFileForCheck(file), "900150983CD24FB0D6963F7D28E17F72  patch.zip\n");
                // The stored hash is upper case, so the comparison ignores case.
                Assert.True(HashCheck.CheckHashForExistingFile(file));

                File.WriteAllText(file, "abd");
                Assert.False(HashCheck.CheckHashForExistingFile(file));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void WebAddressPartsAreJoinedWithSingleSlashes()
        {
            // Slashes at the joins collapse to one.
            Assert.Equal("http://127.0.0.1/Release/R-2024-1/patch.zip",
                         SelroVo.Helper.Common.WebAddressCombine("http://127.0.0.1/Release/", "/R-2024-1/", "patch.zip"));
        }

        [Fact]
        public void OnlyADriveRootCountsAsRootFolder()
        {
            string root = Path.GetPathRoot(Path.GetTempPath());
            Assert.True(SelroVo.Helper.Common.IsRootFolder(root));
            Assert.False(SelroVo.Helper.Common.IsRootFolder(Path.GetTempPath()));
            // An empty path is not a root.
            Assert.False(SelroVo.Helper.Common.IsRootFolder(string.Empty));
        }

        [Fact]
        public void ReleasesFrom2025_1OnAreLicensedOnline()
        {
            // From R-2025-1 on; null gives false.
            Assert.False(SelroVo.Helper.Common.CompatibleWith10Duke("R-2024-2"));
            Assert.True(SelroVo.Helper.Common.CompatibleWith10Duke("R-2025-1"));
            Assert.True(SelroVo.Helper.Common.CompatibleWith10Duke("R-2026-1"));
            Assert.False(SelroVo.Helper.Common.CompatibleWith10Duke(null));
        }

        [Fact]
        public void HtmlPageStylesTheFontClassesItUses()
        {
            // An empty class falls back to the page's f10, an empty color adds no style attribute.
            Html html = new Html("000000", "f10", "FFFFFF");
            html.InsertText("<b>Patch 1</b>", "f12", "");
            html.InsertText("Text", "", "FF0000");
            html.InsertLine();

            string page = html.HtmlString;
            Assert.Contains(".f10{font-size:10pt}", page);
            Assert.Contains(".f12{font-size:12pt}", page);
            Assert.Contains("<span class=\"f12\"><b>Patch 1</b></span>", page);
            Assert.Contains("<span class=\"f10\" style=\"color:#FF0000\">Text</span><hr/>", page);
        }

        [Fact]
        public void RowsSortByTheColumnsTextInTheGivenOrder()
        {
            using (DataGridView grid = new DataGridView())
            {
                grid.Columns.Add("name", "Name");
                foreach (string text in new[] { "b", "C", "a" })
                {
                    grid.Rows.Add(text);
                }

                // Descending and ignoring case: "C", "b", "a"; an ordinal sort would give "b",
                // "a", "C".
                grid.Sort(new GridFunctions.MyRowComparer(SortOrder.Descending, 0));
                // The grid's empty new row is skipped.
                Assert.Equal(new object[] { "C", "b", "a" }, grid.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).Select(r => r.Cells[0].Value));
            }
        }

        internal static string NewFolder()
        {
            // Unique per call; callers delete it.
            string folder = Path.Combine(Path.GetTempPath(), "SelroVoBase" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// a.txt, a folder entry and sub\b.txt written with '\' as Windows tools do.
        /// </summary>
        private static string MakeZip(string folder, string content)
        {
            string zip = Path.Combine(folder, "release.zip");
            using (ZipArchive archive = new ZipArchive(File.Create(zip), ZipArchiveMode.Create))
            {
                // A zero-byte folder entry, and a name with '\' that must still unpack into "sub".
                foreach (string name in new[] { "a.txt", "sub/", @"sub\b.txt" })
                {
                    using (Stream stream = archive.CreateEntry(name).Open())
                    {
                        byte[] data = name.EndsWith("/") ? new byte[0] : Encoding.UTF8.GetBytes(content);
                        stream.Write(data, 0, data.Length);
                    }
                }
            }

            return zip;
        }

        private static UnpackCompletedEventargs Unzip(HelperZipFile zip, string target)
        {
            UnpackCompletedEventargs result = null;
            // Completion arrives on another thread; the handler is attached before UnzipAsync so
            // it cannot be missed, and the wait is capped at 10 s.
            using (ManualResetEvent done = new ManualResetEvent(false))
            {
                zip.OnUnpackCompleted += (s, e) =>
                {
                    result = e;
                    done.Set();
                };
                zip.UnzipAsync(target);
                Assert.True(done.WaitOne(10000));
            }

            return result;
        }
    }
}
