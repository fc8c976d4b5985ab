/*
 * Fixes the shared values of another app variant behind IAppSpecificValues and leaves identity,
 * device, platform, path, version and key members for platform subclasses to implement. FileHelper
 * reads AppId and AppDownloadsPath through the resolved interface, so the AppId a subclass returns
 * decides the prefix of downloaded file names. The daily trial count here is 5, against 7 in the
 * two sibling base classes.
 */
using Peltetix.Cross.Shared.Contracts;
using Peltetix.Cross.Shared.Enums;

namespace Syberex.Common
{
    public abstract class VaezanValuesBase : IAppSpecificValues
    {
        public int AllowedDailyTrialUsageCount => 5;
        public string ApiUrlBase => "http://api.selneto.example";
        public string AppName => "واعظان";
        public abstract string AppDownloadsPath { get; }
        public abstract int AppId { get; }
        public abstract string BazaarAppPageUrl { get; }
        public abstract string DeviceId { get; }
        public abstract string FullVersionSku { get; }
        public abstract string PackageName { get; }
        public abstract Platforms Platform { get; }
        public abstract string TempDownloadsPath { get; }
        /// <summary>
        /// A fixed value for all subclasses, unlike the abstract members around it.
        /// </summary>
        public int MediaRootCategoryId => 2860;
        public abstract float VersionCode { get; }

        public string GetAboutContent()
        {
            return
"پیرو راهبردهای مقام معظم رهبری در راستای انتقال ارزش های اسلامی متناسب با شیوه های نو و با علم روز؛ موسسه راسخون اقدام به تولید برنامه ای در زمینه بهره برداری بیشتر از سخنرانی های واعظان و روحانیون برجسته در جهت تبلیغ و ارائه محتواهای اسلامی نموده است . ایشان می فرمایند : \"امروز مخالفان از سخت\u200Cافزارها و نرم\u200Cافزارهای مدرن برای تهاجم به اسلام و ايجاد شبهه افكني در ميان جوانان استفاده می\u200Cكنند كه بايد برای مقابله با آن\u200Cها، از شيوه\u200Cها و روش\u200Cهاي متناسب با نيازهاي نسل جوان استفاده كرد.\"\n" +
"برنامه اندروید \"واعظان\" گنجینه و آرشیوی جامع از سخنرانی های مذهبی حاصل سالها تلاش و کوشش در راستای گرد آوری سخنرانی های اساتید و بزرگان دین و فرهنگ است که به لطف خدا به مجموعه ای کم نظیر تبدیل شده است . \n" +
"این مجموعه شامل سخنرانی  بیش از 150  شخصیت ارزنده می باشد که در قالب موضوعات مختلف ارائه شده است . \n" +
"لازم به ذکر است این آرشیو روزانه به روز رسانی و تکمیل میگردد .";
        }

        /// <summary>
        /// Returns an empty string on every call, so this variant offers no purchase text.
        /// </summary>
        public string GetAppPurchasingComments()
        {
            return string.Empty;
        }

        /// <summary>
        /// Builds a new empty list on each call, so nothing is locked and callers may change the
        /// result freely.
        /// </summary>
        public System.Collections.Generic.IEnumerable<int> GetLockedIds()
        {
            return new System.Collections.Generic.List<int>();
        }

        public abstract string[] GetPkSegments();
    }
}
