/*
 * Writes a notification as a small INI-style text file into the notifications folder, named with a
 * random number below 10,000,000.
 */
using System;
using System.IO;

using MetroSidebarTile;

namespace MetroSidebarTile
{
    public class Notification
    {
        public static void Show(String notificationText, String title)
        {
            String notif = "[Notification]\n"+"title="+title+"\n" + 
                            "text="+notificationText;

            File.WriteAllText(Helper.AppData_NotificationsFolder + new Random().Next(0, 10000000) + ".notif", notif);
        }
    }
}
