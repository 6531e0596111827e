/*
 * Builds and reads Base64 pagination tokens for paged responses, and turns a keyset cursor id into
 * a SQL condition. The response constructors compute page metadata and call the helper to encode
 * the next or previous page number as a state object. That state is stamped with a UTC time and a
 * SHA-256 checksum over its fields plus a shared key, serialized to JSON and Base64-encoded. The
 * enhanced token adds sort, group and extra parameters, and its parser verifies the checksum and
 * rejects tokens older than 24 hours. Keyset tokens carry the last row id instead, which
 * BuildCursorPaginationCondition turns into a WHERE or AND clause.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using Newtonsoft.Json;

namespace Brimelio.Manager.Common.Models
{
    /// <summary>
    /// Pagination state
    /// </summary>
    public class PaginationState
    {
        public int Page { get; set; }
        public int Size { get; set; }
        public string Search { get; set; } = string.Empty;
        /// <summary>
        /// Set to UTC when the token is made; the checksum formats it only to whole seconds, so
        /// sub-second parts never affect the hash.
        /// </summary>
        public DateTime Timestamp { get; set; }
        /// <summary>
        /// Holds the Base64 SHA-256 of the other fields; it is assigned after them because the hash
        /// reads them, and it is never part of its own input.
        /// </summary>
        public string Checksum { get; set; } = string.Empty;
    }

    /// <summary>
    /// Enhanced pagination state with sorting, group and additional parameters
    /// </summary>
    public class EnhancedPaginationState
    {
        public int Page { get; set; }
        public int Size { get; set; }
        public string Search { get; set; } = string.Empty;
        public string SortBy { get; set; } = string.Empty;
        /// <summary>
        /// Token generation also substitutes ASC when a null direction is passed.
        /// </summary>
        public string SortDirection { get; set; } = "ASC";
        public int GroupId { get; set; }
        public DateTime Timestamp { get; set; }
        public string Checksum { get; set; } = string.Empty;
        /// <summary>
        /// Entries are hashed in key order, so insertion order does not change the checksum; each
        /// value enters the hash as its ToString text.
        /// </summary>
        public Dictionary<string, object> AdditionalParams { get; set; } = new Dictionary<string, object>();
    }

        /// <summary>
    /// Enhanced paginated response with pagination metadata and navigation links
    /// </summary>
    public class EnhancedPaginatedResponse<T>
    {
        /// <summary>
        /// The actual data items
        /// </summary>
        public List<T> Data { get; set; } = new List<T>();
        
        /// <summary>
        /// Pagination metadata
        /// </summary>
        public PaginationMetadata Pagination { get; set; } = new PaginationMetadata();
        
        /// <summary>
        /// Next page link (null if no next page)
        /// </summary>
        public string NextPageLink { get; set; }
        
        /// <summary>
        /// Previous page link (null if no previous page)
        /// </summary>
        public string PreviousPageLink { get; set; }
        
        public EnhancedPaginatedResponse()
        {
        }
        
        /// <summary>
        /// Page numbers are 1-based. hasNextPage and hasPreviousPage come from the caller rather
        /// than from the counts, and pageSize must be positive or the TotalPages division is not
        /// finite.
        /// </summary>
        public EnhancedPaginatedResponse(List<T> items, int totalCount, int pageSize, int currentPage, string searchStr = null, bool hasNextPage = false, bool hasPreviousPage = false)
        {
            // TotalPages rounds up: 250 items at 100 per page gives Math.Ceiling(2.5) = 3.
            Data = items;
            
            // Set pagination metadata
            Pagination = new PaginationMetadata
            {
                TotalCount = totalCount,
                PageSize = pageSize,
                CurrentPage = currentPage,
                TotalPages = (int)Math.Ceiling(totalCount / (double)pageSize),
                HasNextPage = hasNextPage,
                HasPreviousPage = hasPreviousPage
            };
            
            // Generate navigation links
            if (hasNextPage)
            {
                // Even when hasNextPage is true, the helper returns null if the next page would
                // start at or beyond totalCount, so this link can still end up null.
                NextPageLink = CursorPaginationHelper.GenerateNextPageLink(
                    currentPage + 1, pageSize, searchStr, totalCount, (currentPage - 1) * pageSize);
            }
            
            if (hasPreviousPage && currentPage > 1)
            {
                // Reuses the same token builder with the page number one lower; for currentPage 3
                // and size 100 it encodes Page 2, and the check (2 - 1) * 100 < totalCount passes
                // for any total above 100.
                PreviousPageLink = CursorPaginationHelper.GenerateNextPageLink(
                    currentPage - 1, pageSize, searchStr, totalCount, (currentPage - 2) * pageSize);
            }
        }
    }
    
    /// <summary>
    /// Pagination metadata
    /// </summary>
    public class PaginationMetadata
    {
        public int TotalCount { get; set; }
        public int PageSize { get; set; }
        public int CurrentPage { get; set; }
        public int TotalPages { get; set; }
        public bool HasNextPage { get; set; }
        public bool HasPreviousPage { get; set; }
        public int StartIndex { get; set; }
        public int EndIndex { get; set; }
    }

    /// <summary>
    /// Legacy paginated response class for backward compatibility
    /// </summary>
    public class CursorPaginatedResponseLegacy<T>
    {
        /// <summary>
        /// The actual data items
        /// </summary>
        public List<T> Data { get; set; } = new List<T>();
        
        /// <summary>
        /// Total count of items
        /// </summary>
        public int TotalCount { get; set; }
        
        /// <summary>
        /// Next page link for cursor-based pagination
        /// </summary>
        public string NextPageLink { get; set; }
        
        public CursorPaginatedResponseLegacy()
        {
        }
        
        /// <summary>
        /// Always attempts a next link with no hasNextPage flag, so the helper's bounds check alone
        /// decides whether NextPageLink is null.
        /// </summary>
        public CursorPaginatedResponseLegacy(List<T> items, int totalCount, int pageSize, int currentPage, string searchStr = null)
        {
            Data = items;
            TotalCount = totalCount;
            NextPageLink = CursorPaginationHelper.GenerateNextPageLink(
                currentPage + 1, pageSize, searchStr, totalCount, (currentPage - 1) * pageSize);
        }
    }

    /// <summary>
    /// Cursor pagination request parameters
    /// </summary>
    public class CursorPaginationRequest
    {
        /// <summary>
        /// Base64 encoded next page token from previous response
        /// </summary>
        public string NextPageLink { get; set; }
        
        /// <summary>
        /// Optional page number for direct page access
        /// </summary>
        public int? Page { get; set; }
        
        /// <summary>
        /// Page size (default: 100)
        /// </summary>
        public int PageSize { get; set; } = 100;
        
        /// <summary>
        /// Search string for filtering
        /// </summary>
        public string SearchStr { get; set; }
    }

    /// <summary>
    /// Helper class for cursor-based pagination
    /// </summary>
    public static class CursorPaginationHelper
    {
        /// <summary>
        /// Appended to every checksum input before hashing, so changing it makes previously issued
        /// enhanced tokens fail verification.
        /// </summary>
        private const string SECRET_KEY = "PAGINATION_SECRET_PLACEHOLDER";
        
        /// <summary>
        /// Generate next page link with encoded pagination state (legacy OFFSET-based)
        /// </summary>
        /// <param name="nextPage">Next page number</param>
        /// <param name="pageSize">Page size</param>
        /// <param name="searchStr">Search string</param>
        /// <param name="totalCount">Total count</param>
        /// <param name="currentOffset">Current offset</param>
        /// <returns>Base64 encoded pagination token</returns>
        public static string GenerateNextPageLink(int nextPage, int pageSize, string searchStr, int totalCount, int currentOffset)
        {
            // Page p starts at offset (p - 1) * pageSize: with 250 items and size 100, page 4
            // starts at 300 >= 250 and gets null, while page 3 starts at 200 and gets a token.
            if ((nextPage - 1) * pageSize >= totalCount)
            {
                return null; // No next page
            }

            var state = new PaginationState
            {
                Page = nextPage,
                Size = pageSize,
                Search = searchStr ?? string.Empty,
                Timestamp = DateTime.UtcNow
            };
            
            // Must run after every other field is set, since the hash reads them all.
            state.Checksum = GenerateChecksum(state);

            var stateJson = JsonConvert.SerializeObject(state);
            // The token is the JSON text in Base64, so it is encoded, not encrypted, and it
            // carries its own checksum.
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(stateJson));
        }

        /// <summary>
        /// Generate enhanced pagination token
        /// </summary>
        /// <param name="page">Current page number</param>
        /// <param name="pageSize">Page size</param>
        /// <param name="searchStr">Search string</param>
        /// <param name="sortBy">Sort field</param>
        /// <param name="sortDirection">Sort direction</param>
        /// <param name="groupId">Group ID for context</param>
        /// <param name="additionalParams">Additional parameters</param>
        /// <returns>Base64 encoded pagination token</returns>
        public static string GenerateEnhancedPaginationToken(int page, int pageSize, string searchStr, string sortBy, string sortDirection, int groupId, Dictionary<string, object> additionalParams = null)
        {
            // Null arguments become the same defaults the state class declares, so the checksum
            // input never contains a null string or dictionary.
            var state = new EnhancedPaginationState
            {
                Page = page,
                Size = pageSize,
                Search = searchStr ?? string.Empty,
                SortBy = sortBy ?? string.Empty,
                SortDirection = sortDirection ?? "ASC",
                GroupId = groupId,
                Timestamp = DateTime.UtcNow,
                AdditionalParams = additionalParams ?? new Dictionary<string, object>()
            };
            
            state.Checksum = GenerateEnhancedChecksum(state);

            var stateJson = JsonConvert.SerializeObject(state);
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(stateJson));
        }

        /// <summary>
        /// Parse enhanced pagination token
        /// </summary>
        /// <param name="token">Base64 encoded token</param>
        /// <returns>Enhanced pagination state, null if invalid</returns>
        public static EnhancedPaginationState ParseEnhancedPaginationToken(string token)
        {
            if (string.IsNullOrEmpty(token))
            {
                return null;
            }

            // Bad Base64, malformed JSON or a type mismatch all throw, and the catch below turns
            // every such failure into null, so callers see only a verified state or null.
            try
            {
                var decodedBytes = Convert.FromBase64String(token);
                var decodedJson = Encoding.UTF8.GetString(decodedBytes);
                var state = JsonConvert.DeserializeObject<EnhancedPaginationState>(decodedJson);

                // A token whose JSON is the literal null deserializes to null.
                if (state == null)
                {
                    return null;
                }

                // Validate checksum
                if (!VerifyEnhancedChecksum(state))
                {
                    return null;
                }

                // Check if token is expired (24 hours)
                if (DateTime.UtcNow.Subtract(state.Timestamp).TotalHours > 24)
                {
                    return null;
                }

                // Reached only when the recomputed checksum matches and the token is at most 24
                // hours old; a timestamp in the future gives a negative age and passes.
                return state;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Generate cursor-based next page token for keyset pagination
        /// </summary>
        /// <param name="lastId">Last thin client ID</param>
        /// <param name="pageSize">Page size</param>
        /// <param name="searchStr">Search string</param>
        /// <returns>Base64 encoded cursor token</returns>
        public static string GenerateCursorBasedNextPageLink(string lastId, int pageSize, string searchStr = null)
        {
            // An empty or null lastId means the page just served was the last one, so no token is
            // made.
            if (string.IsNullOrEmpty(lastId))
            {
                return null; // No next page
            }

            // ParseCursorBasedNextPageLink and its callers read these keys back by name: LastId,
            // PageSize, Search and Timestamp.
            var tokenData = new Dictionary<string, object>
            {
                { "LastId", lastId },
                { "PageSize", pageSize },
                { "Search", searchStr ?? string.Empty },
                { "Timestamp", DateTime.UtcNow }
            };

            var tokenJson = JsonConvert.SerializeObject(tokenData);
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(tokenJson));
        }

        /// <summary>
        /// Parse cursor-based next page token
        /// </summary>
        /// <param name="nextPageLink">Base64 encoded token</param>
        /// <returns>Cursor data, null if invalid</returns>
        public static Dictionary<string, object> ParseCursorBasedNextPageLink(string nextPageLink)
        {
            if (string.IsNullOrEmpty(nextPageLink))
            {
                return null;
            }

            try
            {
                var decodedBytes = Convert.FromBase64String(nextPageLink);
                var decodedJson = Encoding.UTF8.GetString(decodedBytes);
                // Values come back as the JSON reader's own types, not the originals: Newtonsoft
                // yields long for integers and, by default, DateTime for ISO date strings.
                var cursorData = JsonConvert.DeserializeObject<Dictionary<string, object>>(decodedJson);

                // LastId is the only key that must be present.
                if (cursorData == null || !cursorData.ContainsKey("LastId"))
                {
                    return null;
                }

                // Check if token is expired (24 hours)
                if (cursorData.ContainsKey("Timestamp") && 
                    DateTime.TryParse(cursorData["Timestamp"].ToString(), out DateTime timestamp))
                {
                    // A missing or unparsable Timestamp skips this age check, and the token is
                    // returned as is.
                    if (DateTime.UtcNow.Subtract(timestamp).TotalHours > 24)
                    {
                        return null;
                    }
                }

                return cursorData;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Generate checksum for pagination state validation
        /// </summary>
        private static string GenerateChecksum(PaginationState state)
        {
            // Joins the fields with colons in a fixed order, with the timestamp to whole seconds,
            // then the key; any change to this order or format changes every checksum.
            var checkString = $"{state.Page}:{state.Size}:{state.Search}:{state.Timestamp:yyyy-MM-ddTHH:mm:ssZ}:{SECRET_KEY}";
            
            using (var sha256 = SHA256.Create())
            {
                var hashBytes = sha256.ComputeHash(Encoding.UTF8.GetBytes(checkString));
                return Convert.ToBase64String(hashBytes);
            }
        }

        /// <summary>
        /// Generate checksum for enhanced pagination state validation
        /// </summary>
        private static string GenerateEnhancedChecksum(EnhancedPaginationState state)
        {
            // Sort AdditionalParams by key to ensure consistent checksum generation
            var sortedParams = string.Join("|", state.AdditionalParams
                .OrderBy(kvp => kvp.Key)
                .Select(kvp => $"{kvp.Key}:{kvp.Value}"));
            
            // Uses the same scheme as the basic checksum with sort, group and sorted extras added;
            // changing field order or format here invalidates every outstanding enhanced token.
            var checkString = $"{state.Page}:{state.Size}:{state.Search}:{state.SortBy}:{state.SortDirection}:{state.GroupId}:{state.Timestamp:yyyy-MM-ddTHH:mm:ssZ}:{sortedParams}:{SECRET_KEY}";
            
            using (var sha256 = SHA256.Create())
            {
                var hashBytes = sha256.ComputeHash(Encoding.UTF8.GetBytes(checkString));
                return Convert.ToBase64String(hashBytes);
            }
        }

        /// <summary>
        /// Verify checksum for enhanced pagination state
        /// </summary>
        private static bool VerifyEnhancedChecksum(EnhancedPaginationState state)
        {
            // Recomputes the hash from the decoded fields, ignoring the stored Checksum. Any
            // edited field, including the Timestamp used for expiry, therefore produces a
            // different value.
            var expectedChecksum = GenerateEnhancedChecksum(state);
            
            // Compares ordinally because both sides are Base64 text produced the same way.
            return string.Equals(state.Checksum, expectedChecksum, StringComparison.Ordinal);
        }

        /// <summary>
        /// Build SQL WHERE condition for cursor-based pagination
        /// </summary>
        /// <param name="lastId">Last thin client ID from previous page</param>
        /// <param name="isMainGroup">Whether this is for main group (affects WHERE clause structure)</param>
        /// <param name="tableAlias">Table alias (default: tc)</param>
        /// <returns>SQL WHERE condition for cursor pagination</returns>
        public static string BuildCursorPaginationCondition(string lastId, bool isMainGroup = false, string tableAlias = "tc")
        {
            // No cursor means the first page, so no condition is added.
            if (string.IsNullOrEmpty(lastId))
            {
                return string.Empty;
            }

            // Doubles backslashes and single quotes so the id stays inside the quoted SQL literals
            // below.
            var safeLastId = lastId.Replace("\\", "\\\\").Replace("'", "''");

            // Selects rows that come after the cursor in an order of alive descending, then id
            // ascending: lower alive, or equal alive with a greater id. The query must sort the
            // same way, or pages skip or repeat rows. If no row has the cursor id, the subqueries
            // yield NULL and no row matches.
            if (isMainGroup)
            {
                // For main group, the cursor condition is the first WHERE clause
                return $@"
WHERE ({tableAlias}.`alive` < (SELECT tc2.`alive` FROM thin_clients AS tc2 WHERE tc2.`id` = '{safeLastId}') 
       OR ({tableAlias}.`alive` = (SELECT tc2.`alive` FROM thin_clients AS tc2 WHERE tc2.`id` = '{safeLastId}') 
           AND {tableAlias}.`id` > '{safeLastId}'))";
            }
            else
            {
                // For non-main groups, the cursor condition is an additional AND condition
                return $@"
AND ({tableAlias}.`alive` < (SELECT tc2.`alive` FROM thin_clients AS tc2 WHERE tc2.`id` = '{safeLastId}') 
     OR ({tableAlias}.`alive` = (SELECT tc2.`alive` FROM thin_clients AS tc2 WHERE tc2.`id` = '{safeLastId}') 
         AND {tableAlias}.`id` > '{safeLastId}'))";
            }
        }
    }
} 
