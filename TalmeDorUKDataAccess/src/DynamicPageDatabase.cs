/*
 * Caches dynamic pages, keyed by PageKey, in a local table. Reads return the stored row for one
 * key, and saves insert or update a batch of pages inside one transaction, so the batch is written
 * together or not at all.
 */
using System.Threading.Tasks;
using TalmeDor.UK.Models;
using TalmeDor.UK.Utilities;
using static TalmeDor.UK.Utilities.Enums;

namespace TalmeDor.UK.DataAccess
{
    /// <summary>
    /// DynamicPageDatabase
    /// </summary>
    public class DynamicPageDatabase : BaseDatabase
    {
        /// <summary>
        /// Gets the dynamic page data from database
        /// </summary>
        /// <param name="pageKey">The page key.</param>
        /// <returns></returns>
        public async Task<DynamicPageModel> GetDynamicPageDataAsync(string pageKey)
        {
            // Returns the first row with that PageKey, or null when none is stored.
            return await DataBaseConnection.SqlConnection.FindWithQueryAsync<DynamicPageModel>("SELECT * FROM DynamicPageModel WHERE PageKey = ?", pageKey);
        }

        /// <summary>
        /// Save the dynamic page data in database
        /// </summary>
        /// <param name="dynamicPageData">The dynamic page data.</param>
        public async Task SaveDynamicPageDataAsync(DynamicPageDTO dynamicPageData)
        {
            // One timestamp, taken before the transaction, is used as CreatedOn and LastModifiedOn
            // for every page inserted in this batch.
            dynamicPageData.LastModifiedOn = GenericMethods.GetUTCDateTime();
            await DataBaseConnection.SqlConnection.RunInTransactionAsync(transaction =>
            {
                foreach (var dynamicPage in dynamicPageData.DynamicPages)
                {
                    // PageKey decides between insert and update, so saving the same key again
                    // replaces its PageXML rather than adding a second row.
                    if (transaction.FindWithQuery<DynamicPageModel>("SELECT * FROM DynamicPageModel WHERE PageKey = ?", dynamicPage.PageKey) is null)
                    {
                        transaction.Execute("INSERT INTO DynamicPageModel (PageKey, PageXML, CreatedOn, LastModifiedOn) VALUES (?, ?, ?, ?)",
                        dynamicPage.PageKey,
                        dynamicPage.PageXML,
                        dynamicPageData.LastModifiedOn,
                        dynamicPageData.LastModifiedOn);
                    }
                    else
                    {
                        transaction.Execute("UPDATE DynamicPageModel SET PageXML = ?, LastModifiedOn = ? WHERE PageKey = ? ",
                        dynamicPage.PageXML,
                        dynamicPage.LastModifiedOn,
                        dynamicPage.PageKey);
                    }

                }
            });
            // Set only once the transaction has finished; an exception from it leaves the error
            // code unchanged.
            dynamicPageData.ErrorCode = ErrorCodes.NoError;
        }
    }
}
