using System.Collections.Generic;
using Peltetix.Cross.Shared.Contracts;

namespace Syberex.Common
{
	/// <summary>
	/// Extends the shared app globals so FileHelper can resolve this interface yet read it as
	/// IPeltetixAppGlobals.
	/// </summary>
	public interface IAppSpecificValues : IPeltetixAppGlobals
	{
	    /// <summary>
	    /// Each app's implementation returns a different root id.
	    /// </summary>
	    int MediaRootCategoryId { get; }
        int AllowedDailyTrialUsageCount { get; }
        string BazaarAppPageUrl { get; }
        string FullVersionSku { get; }
        string GetAboutContent();
        string GetAppPurchasingComments();
	    IEnumerable<int> GetLockedIds();
        string[] GetPkSegments();
    }
}
