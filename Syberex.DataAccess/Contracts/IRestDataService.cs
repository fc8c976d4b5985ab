/*
 * Declares the remote data contract for paged media contents, their counts, subjects, search and
 * new-content counts. Every call except GetNewContentsCount takes a CancellationToken so that a
 * caller can abandon the request.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Torrorex.DataAccess.Models;
using Torrorex.Shared.Api.Models.Responses;
using Syberex.DataAccess.Models;

namespace Syberex.DataAccess.Contracts
{
    public interface IRestDataService
    {
        /// <summary>
        /// Full namespaces on model types pick between the two imported model namespaces.
        /// </summary>
        Task<IList<Torrorex.DataAccess.Models.MediaContent>> FetchMediaContents(int categoryId, int count, int pageNumber,
            int subjectId, CancellationToken cancellationToken);

        Task<int> GetMediaContentsCountAsync(int categoryId, int subjectId, CancellationToken cancellationToken);

        Task<IEnumerable<Syberex.DataAccess.Models.Subject>> GetSubjectsAsync(int categoryId, CancellationToken cancellationToken);

        /// <summary>
        /// Search adds a requestToken string to the paging and filter ids. It returns a
        /// ContentSearchResult wrapper, not a plain list.
        /// </summary>
        Task<ContentSearchResult<Torrorex.DataAccess.Models.MediaContent>> SearchInContentsAsync(string searchQuery, int madahId, int subjectId, int categoryId,
            int count, int PageNumber, string requestToken, CancellationToken cancellationToken);

        Task<int> GetNewContentsCount(int parentId, System.DateTime fromDateTime);
    }
}
