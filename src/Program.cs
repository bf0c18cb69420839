using System;
using System.IO;
using System.Windows.Forms;

namespace pcFact.Upgrade
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // The old files are moved before the uninstaller runs, as it may remove the old folder.
            DirectoryInfo newPath = MainForm.NewSavePath();
            if (newPath != null)
            {
                DirectoryInfo oldPath = MainForm.FindOldSavePath();
                if (oldPath != null)
                {
                    if (oldPath.Exists)
                    {
                        MainForm.CopyPCFactFiles(oldPath, newPath);
                    }
                    DirectoryInfo virtualPath = MainForm.FindVirtualDirectory(oldPath.FullName);
                    if (virtualPath.Exists)
                    {
                        MainForm.CopyPCFactFiles(virtualPath, newPath);
                    }
                }
                MainForm.SetSavePath(newPath);
            }

            Application.Run(new MainForm(MainForm.FindUninstall()));
        }
    }
}
