/*
 * Checks rules that the shared libraries apply without a server. These cover stripping a performer
 * prefix from titles, a media item's URL and type, the markup text builder, the downloaded file
 * path, the prompt response's Input, and ContentWrapper's favourite state. The wrapper tests pass
 * lambdas for the lookup and the toggle and count calls and events. They show that InitAsync runs
 * once, that the toggle command is disabled while loading, and what a failed toggle or a failed
 * lookup leaves behind.
 */
using System.ComponentModel;
using System.Threading.Tasks;
using Peltetix.Cross.Core.Helpers;
using Peltetix.Plugins.Dialogs.Core.Responses;
using Syberex.Common;
using Torrorex.Cross.Core.PModels;
using Torrorex.DataAccess.Models;
using Torrorex.DataAccess.Models.Enums;
using Torrorex.Shared.Helpers;
using Xunit;

namespace Zakeran.Tests
{
    public class SharedRulesTests
    {
        [Fact]
        public void MadahiTitleLosesThePerformerPrefixOnlyWhenTheLastNameMatchesAfterNormalising()
        {
            // Arabic yeh in the title, Persian yeh in the name: they still match.
            Assert.Equal("شب اول-محرم", "حاج علي - شب اول - محرم".StripMadahiTitle("حاج علی"));
            // When the part before the first dash matches, it is dropped and the remaining " - "
            // separators become "-", as the line above shows. Here that part differs, so the title
            // comes back unchanged.
            Assert.Equal("رضا - شب اول", "رضا - شب اول".StripMadahiTitle("حاج علی"));
            Assert.Equal("بدون خط تیره", "بدون خط تیره".StripMadahiTitle("علی"));
            // A blank name strips nothing.
            Assert.Equal("a - b", "a - b".StripMadahiTitle(" "));
            Assert.Equal("یک", "يك".ApplyPersianYeKe());
        }

        [Fact]
        public void MediaContentUrlAndTypeComeFromItsFileName()
        {
            var audio = new MediaContent { FileName = "madahi/شب اول.MP3" };
            // The space is percent-encoded in the URL while the Persian letters are kept, and an
            // upper-case extension still gives Audio.
            Assert.Equal("http://media.contenthost.example/madahi/شب%20اول.MP3", audio.Url);
            Assert.Equal(MediaTypes.Audio, audio.MediaType);
            Assert.Equal(MediaTypes.Video, new MediaContent { FileName = "clip.mp4" }.MediaType);
            var unnamed = new MediaContent();
            Assert.Equal(MediaTypes.UnKnown, unnamed.MediaType);
            unnamed.FileName = "late.mp3";
            // MediaType is expected to stay UnKnown when FileName is only set after construction.
            Assert.Equal(MediaTypes.UnKnown, unnamed.MediaType);
        }

        [Fact]
        public void HyperTextBuilderColoursAndWrapsLines()
        {
            var builder = new HyperTextBuilder()
                .Append("a", HyperTextBuilder.Colors.Red, false)
                .Append("b", HyperTextBuilder.Colors.Default, true)
                .AppendLine("c", HyperTextBuilder.Colors.green2);
            // Append with true wraps its text in <br>…</br>, Default colour adds no font tag, and
            // AppendLine wraps its text the same way.
            Assert.Equal("<font color=red>a</font><br>b</br><br><font color=green2>c</font></br>", builder.ToString());
            builder.AppendLine();
            Assert.Equal("<font color=red>a</font><br>b</br><br><font color=green2>c</font></br><br></br>", builder.ToString());
            builder.Clear();
            Assert.Equal("<br>x</br>", builder.AppendLine("x").ToString());
        }

        [Fact]
        public void DownloadedFileNameDependsOnTheRegisteredApp()
        {
            var values = TestIoC.Reset(appId: 3);
            // App id 3 prefixes the file name with Syberex and app id 2 with selneto. Both use the
            // .Mp3 extension and the downloads folder of the values just registered.
            Assert.Equal(System.IO.Path.Combine(values.AppDownloadsPath, "Syberex_42.Mp3"), FileHelper.GetLocalFileFullPath("42"));
            values = TestIoC.Reset(appId: 2);
            Assert.Equal(System.IO.Path.Combine(values.AppDownloadsPath, "selneto_42.Mp3"), FileHelper.GetLocalFileFullPath("42"));
            Assert.Equal(7, values.AllowedDailyTrialUsageCount);
            Assert.Equal(2859, values.MediaRootCategoryId);
        }

        [Fact]
        public void PromptResponseInputDependsOnTheTypeItIsReadThrough()
        {
            var response = new PeltetixDialogPromptResponse { Input = "0912" };
            Assert.Equal("0912", response.Input);
            // Input is declared again on the prompt response type, so a value set through it is
            // not seen through the base type, whose Input stays null.
            Assert.Null(((PeltetixDialogResponse)response).Input);
        }

        [Fact]
        public async Task ContentWrapperLoadsItsFavouriteStateOnceAndTogglesIt()
        {
            var wrapper = new ContentWrapper<MediaContent>(new MediaContent { Id = 5 });
            var lookups = 0;
            var stored = false;
            var changes = 0;
            wrapper.PropertyChanged += (s, e) => changes++;
            // The lookup counts its calls and returns the stored flag; the toggle flips the flag
            // and returns the new value.
            var first = wrapper.InitAsync(id => { lookups++; return Task.FromResult(stored); },
                id => Task.FromResult(stored = !stored));
            // This call comes before the first one has finished, so it gets the same task back and
            // its lambdas are never used.
            var second = wrapper.InitAsync(id => Task.FromResult(true), id => Task.FromResult(true));
            await first;
            Assert.Same(first, second);
            Assert.Equal(1, lookups);
            Assert.False(wrapper.IsFavorite);

            wrapper.ToggleFavoriteStateCommand.Execute(null);
            Assert.True(wrapper.IsFavorite);
            Assert.True(stored);
            // Two change notifications are expected across the load and the toggle together.
            Assert.Equal(2, changes);
        }

        [Fact]
        public async Task ContentWrapperTellsItsViewsWhenItCanToggleAgainAndSurvivesAFailedToggle()
        {
            var wrapper = new ContentWrapper<MediaContent>(new MediaContent { Id = 6 });
            var lookup = new TaskCompletionSource<bool>();
            var raised = 0;
            wrapper.ToggleFavoriteStateCommand.CanExecuteChanged += (s, e) => raised++;
            var init = wrapper.InitAsync(id => lookup.Task, id => Task.FromException<bool>(new System.Net.Http.HttpRequestException()));
            // While the lookup is still pending, the toggle command cannot execute.
            Assert.False(wrapper.ToggleFavoriteStateCommand.CanExecute(null));
            lookup.SetResult(true);
            await init;
            // CanExecuteChanged is raised once, when loading ends.
            Assert.Equal(1, raised);

            // The toggle fails with HttpRequestException. IsFavorite keeps the looked-up true, the
            // command is enabled again, and CanExecuteChanged fires a second time.
            wrapper.ToggleFavoriteStateCommand.Execute(null);
            Assert.True(wrapper.IsFavorite);
            Assert.True(wrapper.ToggleFavoriteStateCommand.CanExecute(null));
            Assert.Equal(2, raised);
        }

        [Fact]
        public async Task ContentWrapperFaultsWhenTheFavouriteLookupFails()
        {
            var wrapper = new ContentWrapper<MediaContent>(new MediaContent { Id = 1 });
            var init = wrapper.InitAsync(id => Task.FromException<bool>(new System.InvalidOperationException()), id => Task.FromResult(true));
            // The lookup's exception surfaces through the init task. IsFavorite stays null and the
            // command is still enabled.
            await Assert.ThrowsAnyAsync<System.Exception>(() => init);
            Assert.Null(wrapper.IsFavorite);
            Assert.True(wrapper.ToggleFavoriteStateCommand.CanExecute(null));
        }
    }
}
