/*
 * Checks the save-file helpers of MainForm against a fresh pair of temporary folders and the real
 * user folders. SetUp makes an "old" source and a "new" target under one random root. The copy
 * tests count the forms the copy opens. The path tests compare DirectoryInfo.FullName values, so
 * both sides are normalised alike.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using NUnit.Framework;

namespace pcFact.Upgrade.Tests
{
    [TestFixture]
    public class SavedFilesTests
    {
        private string source;
        private string target;

        [SetUp]
        public void SetUp()
        {
            string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            source = Path.Combine(root, "old");
            target = Path.Combine(root, "new");
            Directory.CreateDirectory(source);
            Directory.CreateDirectory(target);
        }

        [TearDown]
        public void TearDown()
        {
            // Deleting the parent of source removes the root, with both folders and everything the
            // test wrote.
            Directory.Delete(Path.GetDirectoryName(source), true);
        }

        // Copies the old files while a timer closes each message box it shows, and counts them.
        private int CopyAndCountNotices()
        {
            List<Form> closed = new List<Form>();
            // A Windows Forms timer ticks only while this thread pumps messages. Its handler can
            // therefore fire during a modal loop opened by the copy, and not after the copy
            // returns.
            using (Timer timer = new Timer())
            {
                timer.Interval = 100;
                timer.Tick += delegate
                {
                    // The open forms are copied to an array first, because closing a form takes it
                    // out of Application.OpenForms mid-loop.
                    Form[] forms = new Form[Application.OpenForms.Count];
                    ((System.Collections.ICollection)Application.OpenForms).CopyTo(forms, 0);
                    foreach (Form form in forms)
                    {
                        // A form still listed on a later tick is not closed or counted again.
                        if (!closed.Contains(form))
                        {
                            closed.Add(form);
                            form.Close();
                        }
                    }
                };
                timer.Start();
                MainForm.CopyPCFactFiles(new DirectoryInfo(source), new DirectoryInfo(target));
            }
            return closed.Count;
        }

        [Test]
        public void CopyPCFactFilesCopiesTopLevelFactFilesAndReportsOneItCannot()
        {
            File.WriteAllText(Path.Combine(source, "first.pcf"), "old first");
            File.WriteAllText(Path.Combine(source, "second.pcf"), "old second");
            File.WriteAllText(Path.Combine(source, "notes.txt"), "");
            Directory.CreateDirectory(Path.Combine(source, "sub"));
            File.WriteAllText(Path.Combine(source, "sub", "third.pcf"), "");
            // The asserts below expect this existing target file to be kept rather than
            // overwritten.
            File.WriteAllText(Path.Combine(target, "first.pcf"), "already there");

            int notices = CopyAndCountNotices();

            Assert.AreEqual("old second", File.ReadAllText(Path.Combine(target, "second.pcf")));
            Assert.AreEqual("already there", File.ReadAllText(Path.Combine(target, "first.pcf")));
            // Only .pcf files directly in the source are copied. The text file and the file in the
            // sub folder stay behind.
            Assert.IsFalse(File.Exists(Path.Combine(target, "notes.txt")));
            Assert.IsFalse(File.Exists(Path.Combine(target, "third.pcf")));
            Assert.AreEqual(2, notices);
        }

        [Test]
        public void CopyPCFactFilesOfAnEmptyFolderShowsNoNotice()
        {
            Assert.AreEqual(0, CopyAndCountNotices());
            Assert.IsEmpty(Directory.GetFileSystemEntries(target));
        }

        [Test]
        public void FindVirtualDirectoryMapsAPathIntoVirtualStore()
        {
            string virtualStore = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "VirtualStore");

            // A drive-qualified path loses its drive under VirtualStore, and a rooted path without
            // a drive keeps its whole path.
            Assert.AreEqual(new DirectoryInfo(Path.Combine(virtualStore, "Program Files", "X")).FullName,
                MainForm.FindVirtualDirectory(@"C:\Program Files\X").FullName);
            Assert.AreEqual(new DirectoryInfo(Path.Combine(virtualStore, "Data", "Saves")).FullName,
                MainForm.FindVirtualDirectory(@"\Data\Saves").FullName);
        }

        [Test]
        public void NewSavePathIsAnExistingFolderUnderDocuments()
        {
            string expected = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "pcFact");
            bool existed = Directory.Exists(expected);
            try
            {
                DirectoryInfo path = MainForm.NewSavePath();

                Assert.IsTrue(path.Exists);
                Assert.AreEqual(new DirectoryInfo(expected).FullName, path.FullName);
            }
            finally
            {
                // The folder is deleted only if this test made it, so an existing Documents\pcFact
                // is left alone.
                if (!existed && Directory.Exists(expected))
                {
                    Directory.Delete(expected, true);
                }
            }
        }
    }
}
