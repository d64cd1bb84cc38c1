/*
 * Finds the user's roaming AppData folder from Explorer's per-user shell-folder registry value and
 * builds a MetroSidebar folder under it, with subfolders for private tile settings and
 * notifications. Each accessor creates any missing directory before returning, so callers can
 * write to the path at once.
 */
using System;
using System.IO;
using Microsoft.Win32;

namespace MetroSidebarTile
{
    class Helper
    {
        public static string AppData_PrivateTileSettingsFolder
        {
            get
            {
                String folder = AppDataFolder() + "PrivateTileSettings\\";
                if (!Directory.Exists(folder)) Directory.CreateDirectory(folder);
                return folder;
            }
        }

        public static string AppData_NotificationsFolder 
        {
            get
            {
                String folder = AppDataFolder() + "Notifications\\";
                if (!Directory.Exists(folder)) Directory.CreateDirectory(folder);
                return folder;
            }
        }

        public static string AppDataFolder()
        {
            String appDataFolder;
            // CreateSubKey opens the key, or creates it if it is absent. The paths returned here
            // all end in a backslash, so callers append file names without a separator.
            RegistryKey folderRegistry = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders");
            appDataFolder = folderRegistry.GetValue("AppData").ToString() + "\\MetroSidebar\\";
            folderRegistry.Close();
            if (!Directory.Exists(appDataFolder)) Directory.CreateDirectory(appDataFolder);
            return appDataFolder;
        }
    }
}
