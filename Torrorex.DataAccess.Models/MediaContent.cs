using System.IO;
using Newtonsoft.Json;
using Torrorex.DataAccess.Models.Enums;
using Torrorex.Shared.Helpers;

namespace Torrorex.DataAccess.Models
{
    /// <summary>
    /// محتوای صوتی و تصویری ماد
    /// </summary>
    public class MediaContent : Content<MediaContent>
    {
        private MediaTypes _mediaType = MediaTypes.NotSet;

        #region SerializeProperty
        /// <summary>
        /// عنوان محتوا
        /// در SplashPage قرار می گیرد.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// مدت زمان
        /// </summary>
        [JsonProperty("Time")]
        public string Duration { get; set; }

        public int RealDuration
        {
            get;
            set;
        }

        /// <summary>
        /// توضیحات
        /// </summary>
        [JsonProperty("Abstract")]
        public string Description { get; set; }
        
        /// <summary>
        /// نام فایل در سرور
        /// </summary>
        [JsonProperty("Path")]
        public string FileName { get; set; }

        public string MadahName { get; set; }

        #endregion

        #region NotSerializeProperty
        /// <summary>
        /// عنوان فرعی محتوا
        /// در SplashPage قرار می گیرد.
        /// </summary>
        [JsonIgnore]
        public string SubTitle => $"{Parent.Name} - {Duration}";

        /// <summary>
        /// نام فایل عکس
        /// </summary>
        public string PhotoName => ParentId.ToString();

        /// <summary>
        /// آدرس هارد ماد 
        /// </summary>
        const string HardselnetoServerUrl = "http://media.contenthost.example";

        /// <summary>
        /// FileName passes through FillUrlSpaces before joining; a null FileName makes this getter
        /// throw.
        /// </summary>
        [JsonIgnore]
        public string Url => $"{HardselnetoServerUrl}/{FileName.FillUrlSpaces()}";

        /// <summary>
        /// Not serialized because it is derived from FileName.
        /// </summary>
        [JsonIgnore]
        public MediaTypes MediaType
        {
            get
            {
                // NotSet marks a value not yet computed; any other value is returned unchanged.
                if (_mediaType != MediaTypes.NotSet) return _mediaType;
                // A null or empty FileName is cached as UnKnown, so a FileName set later does not
                // change MediaType.
                if (string.IsNullOrEmpty(FileName))
                {
                    _mediaType = MediaTypes.UnKnown;
                    return MediaTypes.UnKnown;
                }
                try
                {
                    // Caches the result in _mediaType so the extension is inspected once; only
                    // ".mp3" in any letter case counts as audio, and every other extension, or
                    // none, is treated as video.
                    _mediaType = Path.GetExtension(FileName).ToLower() == ".mp3" ? MediaTypes.Audio : MediaTypes.Video;
                }
                catch
                {
                    // Path.GetExtension throws on characters it rejects in a path, so such file
                    // names are classed as UnKnown instead of failing the getter.
                    _mediaType = MediaTypes.UnKnown;
                }

                return _mediaType;
            }
        }
        #endregion
    }
}
