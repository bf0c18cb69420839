/*
 * Checks how MainForm finds and runs an old version's uninstaller. SetUp points this process's
 * ProgramFiles(x86) variable at a random temporary folder, and each test builds a "pcFact 2000"
 * folder there. The tests then check the lookup, that constructing MainForm runs the found file,
 * and that an unstartable file does not stop construction.
 */
using System;
using System.IO;
using NUnit.Framework;

namespace pcFact.Upgrade.Tests
{
    [TestFixture]
    public class UninstallTests
    {
        private string programFiles;
        private string savedVariable;

        [SetUp]
        public void SetUp()
        {
            programFiles = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(programFiles);
            // The previous value is saved so TearDown can restore it. If the variable was unset,
            // restoring null removes it again.
            savedVariable = Environment.GetEnvironmentVariable("ProgramFiles(x86)");
            Environment.SetEnvironmentVariable("ProgramFiles(x86)", programFiles);
        }

        [TearDown]
        public void TearDown()
        {
            Environment.SetEnvironmentVariable("ProgramFiles(x86)", savedVariable);
            Directory.Delete(programFiles, true);
        }

        [Test]
        public void FindUninstallFindsTheUninstallerUnderProgramFilesX86()
        {
            string oldVersion = Path.Combine(programFiles, "pcFact 2000");
            Directory.CreateDirectory(oldVersion);
            string uninstaller = Path.Combine(oldVersion, "unwise.exe");
            File.WriteAllText(uninstaller, "");

            FileInfo found = MainForm.FindUninstall();

            Assert.IsNotNull(found);
            // The match is the uninstaller's full path inside the old version's folder.
            Assert.AreEqual(uninstaller, found.FullName);
        }

        [Test]
        public void TheFormRunsTheUninstallerBeforeItShows()
        {
            string oldVersion = Path.Combine(programFiles, "pcFact 2000");
            Directory.CreateDirectory(oldVersion);
            string standIn = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../stubs/unwise.exe");
            // Files listed in INSTALL.LOG are expected to be gone afterwards, while the unlisted
            // kept.txt must remain.
            File.Copy(standIn, Path.Combine(oldVersion, "unwise.exe"));
            File.WriteAllText(Path.Combine(oldVersion, "INSTALL.LOG"), "old.dll\nold.txt\n");
            File.WriteAllText(Path.Combine(oldVersion, "old.dll"), "");
            File.WriteAllText(Path.Combine(oldVersion, "old.txt"), "");
            File.WriteAllText(Path.Combine(oldVersion, "kept.txt"), "");

            // The asserts run inside the using, before any Show, so the removal must already be
            // done when construction returns.
            using (new MainForm(MainForm.FindUninstall()))
            {
                Assert.IsFalse(File.Exists(Path.Combine(oldVersion, "old.dll")));
                Assert.IsFalse(File.Exists(Path.Combine(oldVersion, "old.txt")));
                Assert.IsTrue(File.Exists(Path.Combine(oldVersion, "kept.txt")));
            }
        }

        [Test]
        public void TheFormOpensWhenTheUninstallerCannotBeStarted()
        {
            string oldVersion = Path.Combine(programFiles, "pcFact 2000");
            Directory.CreateDirectory(oldVersion);
            // A file without its run bit is refused at the start, as a declined elevation prompt is.
            File.WriteAllText(Path.Combine(oldVersion, "unwise.exe"), "");

            Assert.DoesNotThrow(() => new MainForm(MainForm.FindUninstall()).Dispose());
        }

        [Test]
        public void FindUninstallOfAFolderWithoutTheUninstallerOrOfNoPathIsNull()
        {
            // The folder overload returns null both for a folder without unwise.exe and for an
            // empty path.
            Assert.IsNull(MainForm.FindUninstall(programFiles));
            Assert.IsNull(MainForm.FindUninstall(""));
        }
    }
}
