/*
 * Initialises a media ContentWrapper with two favorite callbacks that use an IDataService resolved
 * from the Mvx container on every property access. The first callback reports whether a favorite
 * exists for an id, and the second toggles it.
 */
using System.Threading.Tasks;
using Akavache;
using System.Reactive.Linq;
using System;
using Torrorex.DataAccess.Models;
using Syberex.DataAccess;
using Torrorex.Cross.Core.PModels;
using MvvmCross.Platform;
using Syberex.DataAccess.Models;
using Plugin.Permissions.Abstractions;
using Syberex.Core.Enums;

namespace Syberex.Core.Exts
{
    public static class ContentWrapperExts
    {
        static IDataService DataService => Mvx.Resolve<IDataService>();

        public static async Task LoadAsync(this ContentWrapper<MediaContent> mediaContent)
        {
            await mediaContent.InitAsync(async id => await DataService.GetFavorite(id).ConfigureAwait(false) != null, async id =>
            {
                var favorite = await DataService.GetFavorite(id);

                // This is the toggle. An existing favorite is removed and false is returned;
                // otherwise a new one stamped with the local time is inserted and true is
                // returned.
                if (favorite != null)
                {
                    await DataService.RemoveFromFavoritesAsync(favorite);
                    return false;
                }

                await DataService.InsertToFavoritesAsync(new Favorite
                {
                    ContentId = id,
                    InsertionDate = DateTime.Now
                });

                return true;
            });
        }
    }
}
