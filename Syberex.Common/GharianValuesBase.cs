/*
 * Supplies the fixed values of one app variant through IAppSpecificValues and leaves device,
 * platform, path, version and key members abstract for platform subclasses. FileHelper resolves
 * IAppSpecificValues and reads AppId and AppDownloadsPath from it, so a subclass returning AppId 3
 * switches download names to the Syberex_ prefix.
 */
using Peltetix.Cross.Shared.Contracts;

using Platforms = Peltetix.Cross.Shared.Enums.Platforms;

namespace Syberex.Common
{
	public abstract class GharianValuesBase : IAppSpecificValues
	{
	    /// <summary>
	    /// Fixed for every subclass; the sibling base classes use 2860 and 2859.
	    /// </summary>
	    public int MediaRootCategoryId => 2864;

        public int AllowedDailyTrialUsageCount => 7;
        public string ApiUrlBase => "http://api.selneto.example";
	    public string AppName => "قاریان";

        public abstract string AppDownloadsPath { get; }
        public abstract int AppId { get; }

        public abstract string BazaarAppPageUrl { get; }
        public abstract string DatabasesPathBase { get; }
        public abstract string DeviceId { get; }
        public abstract string FullVersionSku { get; }
        public abstract string PackageName { get; }
        public abstract Platforms Platform { get; }
        public abstract string TempDownloadsPath { get; }
        public abstract float VersionCode { get; }

        /// <summary>
        /// Returns HTML rather than plain text: two p elements joined by a newline and tab
        /// characters.
        /// </summary>
        public string GetAboutContent()
		{
			return
"<p>پرتال فرهنگی اطلاع رسانی راسخون در راستای رسالت فرهنگی و با توجه به سفارشات مقام معظم رهبری حضرت امام خامنه ای مدظله العالی مبنی بر انس با قرآن از طریق تلاوت های برجسته قاریان و عمومیت بخشیدن انس و تلاوت قرآن در بین مردم ، اقدام به تهیه و انتشار تلاوت های برجسته قاریان معاصر نموده است . ایشان در جایی فرمودند : 'تلاوت اگر زیبا باشد در اعماق وجود انسان بیشتر نفوذ می کند ' این مجموعه شامل برترین و زیبا ترین تلاوت ها و در دوبخش ؛ ستارگان تلاوت ایرانی و شاهکارهای تلاوت مصری می باشد . </p>\n" +
"\t\t\t<p>نرم افزار 'قاریان' حاصل تلاش بی وقفه در این راستا از سال 1387 تا کنون است  که در بردارنده ؛ تلاوت های مجلسی ، ترتیل ، تحقیق ، تحدیر و.... قاریان می باشد . تلاوت های بیش از 110 قاری ممتاز در این نرم افزار جمع آوری گردیده است که به جامعه قرآنی و مسلمانان جهان تقدیم می گردد . </p>";
		}

        public string GetAppPurchasingComments()
        {
            return string.Empty;
        }

        /// <summary>
        /// Builds a new empty list on each call, so no id is locked and a caller that changes the
        /// result affects no later call.
        /// </summary>
        public System.Collections.Generic.IEnumerable<int> GetLockedIds()
        {
            return new System.Collections.Generic.List<int>();
        }

        /// <summary>
        /// Each subclass supplies the segments; this base holds no key data.
        /// </summary>
        public abstract string[] GetPkSegments();
    }
}
