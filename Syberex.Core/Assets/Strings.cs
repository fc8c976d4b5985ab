namespace Syberex.Core.Assets.Config
{
    /// <summary>
    /// Button texts shared by the app's dialogs.
    /// </summary>
    public static class Strings
    {
        public const string PositiveText = "تایید";
        public const string NegativeText = "انصراف";
    }
}

namespace Syberex.Core.Assets.Resources
{
    /// <summary>
    /// Texts that explain to the user why the app asks for something.
    /// </summary>
    public static class InfoResource
    {
        public const string PermissionTitle = "نیاز به مجوز";
        public const string PermissionMessage = "لطفا جهت دانلود فایل ها مجوز دسترسی به حافظه را به برنامه بدهید.";
    }
}
