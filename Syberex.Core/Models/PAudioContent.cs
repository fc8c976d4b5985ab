/*
 * Audio variant of the media content model, adding nothing beyond the base.
 */
namespace Syberex.Core.Models
{
    public class PAudioContent : PMediaContent
    {
        #region Constructors

        public PAudioContent()
        {
        }

        #endregion
    }
}
