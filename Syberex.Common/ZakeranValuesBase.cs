/*
 * Fixes the shared values of a third app variant behind IAppSpecificValues, using the same trial
 * count of 7 as one sibling and its own category id. Identity, paths, platform, version and key
 * members stay abstract, so a platform subclass must supply them before FileHelper can build
 * download paths from AppId and AppDownloadsPath.
 */
using Peltetix.Cross.Shared.Contracts;
using Peltetix.Cross.Shared.Enums;

namespace Syberex.Common
{
	public abstract class ZakeranValuesBase : IAppSpecificValues
	{
	    public int MediaRootCategoryId => 2859;
        public int AllowedDailyTrialUsageCount => 7;
        public string ApiUrlBase => "http://api.selneto.example";
        public string AppName => "ذاکران";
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

        public string GetAboutContent()
		{
			return "پرتال فرهنگی اطلاع رسانی راسخون در راستای رسالت فرهنگی خود و با توجه به "+
				   "رهنمودهای امام خامنه\u200Cای مدظله\u200Cالعالی مبنی بر استفاده از فرصت «منبر مداحی "+
				   "»جهت ترویج معارف اسلامی، از ابتدای تأسیس در بخش چند رسانه\u200Cای اقدام "+
				   "به تهیه و انتشار مدایح و مراثی اهل\u200Cبیت علیهم\u200Cالسلام از مداحان برجسته و متعهد "+
				   "کشور در مناسبت\u200Cهای مختلف نموده است.\u2028نرم افزار «ذاکران "+
				   "»حاصل تلاش بی\u200Cوقفه در این راستا از سال 1387 تاکنون می\u200Cباشد که دارای دو دسته\u200Cبندی، "+
				   "یکی بر اساس نام مداحان اهل\u200Cبیت علیهم\u200Cالسلام و دیگری بر اساس مناسبت\u200Cها است. این اثر به جامعه ذاکران "+
				   "محترم اهل\u200Cبیت علیهم\u200Cالسلام جهت بهره\u200Cبرداری تقدیم می\u200Cگردد.";
		}

        public string GetAppPurchasingComments()
        {
            return string.Empty;
        }

        /// <summary>
        /// Builds a new empty list on each call, so no id is locked.
        /// </summary>
        public System.Collections.Generic.IEnumerable<int> GetLockedIds()
        {
            return new System.Collections.Generic.List<int>();
        }

        /// <summary>
        /// Left to each subclass to supply.
        /// </summary>
        public abstract string[] GetPkSegments();
    }
}
