/*
 * Declares storage operations for bulk emails: saving returns a Guid, and reads return BulkEmail
 * or BulkEmailLong.
 */
namespace PELDEBEX.ServerCluster.Email;

using System;
using System.Collections.Generic;
using PELDEBEX.ServerCluster.Object;

public interface IBulkEmailOps
{
    Guid Save(BulkEmail bulkEmail);
    IList<BulkEmailLong> LoadAllByUserId(Guid userId);
    IList<BulkEmailLong> LoadAllByCategoryIds(IList<Guid> categoryIds);
    IList<BulkEmail> LoadAll();
    int GetBulkEmailMessageCount(Guid bulkEmailId);
    /// <summary>
    /// Two overloads: one takes no id, the other takes a bulk email id.
    /// </summary>
    IDictionary<string, double> GetBulkEmailStatusSummary();
    IDictionary<string, double> GetBulkEmailStatusSummary(Guid bulkEmailId);
    BulkEmailLong Read(Guid bulkEmailId);
}
