/*
 * Finds the uninstaller of an older pcFACT 2000 installation and runs it, and provides helpers for
 * moving .pcf files and the ExportDir setting. FindUninstall tries two HKLM uninstall keys, then a
 * "pcFact 2000" folder under the application's grandparent directory, then the Program Files
 * folders, and stops at the first hit. A search string that starts with a backslash goes to the
 * registry lookup; any other string is checked as a folder. The constructor runs the uninstaller
 * and waits for it to exit, so construction returns only after the uninstall has finished.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace pcFact.Upgrade
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// A null uninstaller makes Uninstall do nothing, so the form is built without running
        /// anything.
        /// </summary>
        public MainForm(FileInfo uninstall)
        {
            InitializeComponent();

            Uninstall(uninstall);
        }

        /// <summary>
        /// Returns the grandparent of the application's base directory, with a trailing backslash.
        /// Example: "C:\Apps\pcFact\Upgrade\" loses its trailing slash, then "Upgrade", giving
        /// "C:\Apps\pcFact", and the second cut gives "C:\Apps\". With too few separators,
        /// LastIndexOf gives -1 and Substring throws, so the result is "".
        /// </summary>
        public static string GetBaseDirectory()
        {
            string result;
            try
            {
                string source = AppDomain.CurrentDomain.BaseDirectory;
                if (source.EndsWith("\\"))
                {
                    source = source.Substring(0, source.Length - 1);
                }
                int index = source.LastIndexOf("\\");
                result = source.Substring(0, index);
                index = result.LastIndexOf("\\");
                result = result.Substring(0, index + 1);
            }
            catch
            {
                result = "";
            }
            return result;
        }
        /// <summary>
        /// Each attempt runs only if the previous ones returned null. Attempts 3 to 5 can pass ""
        /// or null, which FindUninstall turns into null.
        /// </summary>
        public static FileInfo FindUninstall()
        {
            FileInfo info=null;
            string path;

            // Attempt 1:
            path = @"\SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall\pcFACT 2000";
            info = FindUninstall(path);
            if (info == null)
            {
                // Attempt 2:
                path = @"\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\pcFACT 2000";
                info = FindUninstall(path);
                if (info == null)
                {
                    // Attempt 3:
                    path = GetBaseDirectory();
                    info = FindUninstall(path);
                    if (info == null)
                    {
                        // Attempt 4:
                        path = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
                        info = FindUninstall(path);
                        if (info == null)
                        {
                            // Attempt 5:
                            path = Environment.GetEnvironmentVariable("ProgramFiles(x86)");
                            info = FindUninstall(path);
                        }
                    }
                }
            }
            return info;
        }

        /// <summary>
        /// Maps a path to the per-user VirtualStore location without checking that it exists.
        /// Example: "C:\Program Files\pcFact 2000" has ":\" at index 1, so Substring(2) keeps
        /// "\Program Files\pcFact 2000", giving LocalApplicationData + "\VirtualStore\Program
        /// Files\pcFact 2000".
        /// </summary>
        public static DirectoryInfo FindVirtualDirectory(string originalPath)
        {
            DirectoryInfo result=null;
            string virtualStore=Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            if(!virtualStore.EndsWith("\\"))
            {
                virtualStore += "\\";
            }
            virtualStore += "VirtualStore";
            int i = originalPath.IndexOf(":\\");
            // A path with no drive prefix, or one where ":\" is at index 0, is appended unchanged.
            if(i>0)
            {
                originalPath = originalPath.Substring(i + 1);
            }
            result = new DirectoryInfo(String.Format("{0}{1}", virtualStore, originalPath));
            return result;
        }
        /// <summary>
        /// Only .pcf files directly in source are copied, and the target keeps each file's name.
        /// </summary>
        public static void CopyPCFactFiles(DirectoryInfo source, DirectoryInfo target)
        {
            FileInfo[] factFiles = source.GetFiles("*.pcf", SearchOption.TopDirectoryOnly);
            if (factFiles.Length > 0)
            {
                MessageBox.Show("Old pcFACT files are about to be copied from " + source.FullName, "pcFACT upgrade",
                    MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
            foreach (FileInfo factFile in factFiles)
            {
                try
                {
                    // CopyTo without overwrite throws if the target file already exists. That
                    // failure is reported like any other, and the loop goes on to the next file.
                    factFile.CopyTo(String.Format("{0}\\{1}", target.FullName, factFile.Name));
                }
                catch (Exception)
                {
                    MessageBox.Show(String.Format("Failed to copy file {0}.\r\nCopying will continue.", factFile.FullName), "pcFACT upgrade",
                        MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                }
            }
        }
        /// <summary>
        /// Returns Documents\pcFact and creates the folder if needed. Returns null when the
        /// Personal folder path is empty.
        /// </summary>
        public static DirectoryInfo NewSavePath()
        {
            DirectoryInfo path = null;
            string docs = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            if (!String.IsNullOrEmpty(docs))
            {
                if (!docs.EndsWith("\\"))
                {
                    docs += "\\";
                }
                String fullPath = docs + "pcFact";
                path = new DirectoryInfo(fullPath);
                if (!path.Exists)
                {
                    path.Create();
                    // A fresh DirectoryInfo is built because the old instance keeps the Exists
                    // state it read before Create.
                    path = new DirectoryInfo(fullPath);
                }
            }
            return path;
        }
        /// <summary>
        /// Writes ExportDir only when the settings key already exists, because the key is never
        /// created here. All errors are discarded.
        /// </summary>
        public static void SetSavePath(DirectoryInfo path)
        {
            try
            {
                // OpenRemoteBaseKey with an empty machine name opens the local CurrentUser hive.
                using (Microsoft.Win32.RegistryKey currentUser = Microsoft.Win32.RegistryKey.OpenRemoteBaseKey(Microsoft.Win32.RegistryHive.CurrentUser, ""))
                using (Microsoft.Win32.RegistryKey appKey = currentUser.OpenSubKey(@"Software\Lanvafen\pcFact\Settings", true))
                {
                    if (appKey != null)
                    {
                        appKey.SetValue("ExportDir", path.FullName);
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Returns null when the key is absent, the value is empty, or any error occurs.
        /// </summary>
        public static DirectoryInfo FindOldSavePath()
        {
            DirectoryInfo result = null;
            try
            {
                using (Microsoft.Win32.RegistryKey currentUser = Microsoft.Win32.RegistryKey.OpenRemoteBaseKey(Microsoft.Win32.RegistryHive.CurrentUser, ""))
                using (Microsoft.Win32.RegistryKey appKey = currentUser.OpenSubKey(@"Software\Lanvafen\pcFact\Settings"))
                {
                    if (appKey != null)
                    {
                        // If ExportDir is missing, GetValue returns null and ToString throws, so
                        // the catch returns null.
                        string oldPath = appKey.GetValue("ExportDir").ToString();
                        if (!String.IsNullOrEmpty(oldPath))
                        {
                            result = new DirectoryInfo(oldPath);
                        }
                    }
                }
            }
            catch (Exception)
            {
                result = null;
            }
            return result;
        }
        public static FileInfo FindUninstallReg(string path)
        {
            FileInfo uninst=null;
            string uninstallString="";
            try
            {
                using (Microsoft.Win32.RegistryKey localMachine = Microsoft.Win32.RegistryKey.OpenRemoteBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, ""))
                using (Microsoft.Win32.RegistryKey productKey = localMachine.OpenSubKey(path))
                {
                    if (productKey != null)
                    {
                        uninstallString = productKey.GetValue("UninstallString").ToString();
                        if (!String.IsNullOrEmpty(uninstallString))
                        {
                            string[] parts = uninstallString.Split(' ');
                            if (parts.Length == 2)
                            {
                                uninst = new FileInfo(parts[0]);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                uninst = null;
            }
            return uninst;
        }

        public static FileInfo FindUninstall(string path)
        {
            if (String.IsNullOrEmpty(path))
            {
                return null;
            }
            // The leading backslash marks a registry subkey path. It is removed because OpenSubKey
            // takes a path relative to the hive.
            if (path.StartsWith("\\"))
            {
                return FindUninstallReg(path.Substring(1));
            }
            FileInfo uninst=null;
            if (!path.EndsWith("\\"))
            {
                path += "\\";
            }
            path += "pcFact 2000\\";
            DirectoryInfo dir = new DirectoryInfo(path);
            if (dir.Exists)
            {
                FileInfo test = new FileInfo(path + "unwise.exe");
                if (test.Exists)
                {
                    uninst = test;
                }
            }
            return uninst;
        }

        /// <summary>
        /// Runs the uninstaller with "/A INSTALL.LOG", using its own folder as the working
        /// directory, and blocks until it exits.
        /// </summary>
        public static void Uninstall(FileInfo uninstall)
        {
            if (uninstall != null)
            {
                System.Diagnostics.Process uninstallProc = new System.Diagnostics.Process();
                // Shell execution is needed for the "runas" verb to request elevation.
                uninstallProc.StartInfo.UseShellExecute = true;
                uninstallProc.StartInfo.FileName = uninstall.FullName;
                uninstallProc.StartInfo.Arguments = String.Format(@"/A {0}", "INSTALL.LOG");
                uninstallProc.StartInfo.WorkingDirectory = uninstall.DirectoryName;
                // Major version 6 and above means Windows Vista or later, where UAC applies.
                if(Environment.OSVersion.Version.Major>=6)
                {
                    uninstallProc.StartInfo.Verb = "runas";
                }
                try
                {
                    uninstallProc.Start();
                    uninstallProc.WaitForExit();
                }
                catch (System.ComponentModel.Win32Exception)
                {
                    // The uninstaller could not be started, e.g. the elevation prompt was declined:
                    // the uninstall is skipped.
                }
                uninstallProc.Dispose();
            }
        }
    }
}
