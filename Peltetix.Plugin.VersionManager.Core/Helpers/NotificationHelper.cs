/*
 * Builds the localized update prompt for the confirm dialog, inserting the installed version name
 * and then the newest version name.
 */
namespace Peltetix.Plugin.VersionManager.Core.Helpers
{
    public static class NotificationHelper
    {
        public static string GetNewUpdateMessage(string oldVersionName, string newVersionName)
        {
            return $"نسخه جدید برنامه عرضه شده است، لطفا برنامه را از نسخه {oldVersionName} به نسخه {newVersionName} ارتقاء دهید.";
        }
    }
}
