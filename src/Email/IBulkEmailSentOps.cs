/*
 * Declares storage operations for sent bulk email records: save and update, lookups by id, thread
 * id, message id or bulk email with entity, and index calls.
 */
namespace PELDEBEX.ServerCluster.Email;

using System;
using System.Collections.Generic;
using PELDEBEX.ServerCluster.Object;

public interface IBulkEmailSentOps
{
    Guid Save(BulkEmailSent bulkEmailSent);
    void Update(BulkEmailSent bulkEmailSent);
    BulkEmailSent Get(Guid bulkEmailSentId);
    BulkEmailSent Get(string threadId);
    BulkEmailSent Get(Guid bulkEmailId, EntityType entityType, Guid entityId);
    BulkEmailSent GetByMessageId(string messageId);
    /// <summary>
    /// Takes a DBIndexUpdateMethod and yields BulkEmailSentIndex items rather than full records.
    /// </summary>
    IEnumerable<BulkEmailSentIndex> GetBulkEmailSentsForIndex(DBIndexUpdateMethod indexUpdate);
    void UpdateIndexField(Guid id);
    void SetReIndexFlag(Guid id);
    IList<BulkEmailSent> LoadAllByBulkEmailId(Guid bulkEmailId);
}
