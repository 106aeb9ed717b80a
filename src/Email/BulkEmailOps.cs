/*
 * Reads and writes bulk email records through the Dap data layer. The class has no fields, so
 * nothing is shared between calls. Each method opens its own Dap.Access at the default transaction
 * level inside a using block, which disposes it when the method returns or throws. Lookups bind
 * their arguments as named parameters to query text from the Q constants, while Save and LoadAll
 * use the generic EntityDao<BulkEmail> helpers. Both status summaries run five count queries on
 * one access and collect the results in a dictionary under fixed keys.
 */
using System;
using System.Collections.Generic;
using Dap = PELDEBEX.ServerCluster.Database;
using Q = PELDEBEX.ServerCluster.Email.Queries.BulkEmails;

namespace PELDEBEX.ServerCluster.Email
{
    public class BulkEmailOps : IBulkEmailOps
    {
        /// <summary>
        /// Inserts the entity and returns the Guid that Insert hands back; the access is disposed
        /// as soon as Insert returns.
        /// </summary>
        public Guid Save(BulkEmail bulkEmail)
        {
            using (Dap.Access access = Dap.Access.NewAccess(Dap.Access.DefaultTransactionLevel))
            {
                return Dap.EntityDao<BulkEmail>.Insert(access, bulkEmail);
            }
        }

        /// <summary>
        /// Loads the long form of every bulk email the query matches for one user id, which is
        /// bound under the UserId field name.
        /// </summary>
        public IList<BulkEmailLong> LoadAllByUserId(Guid userId)
        {
            using (Dap.Access access = Dap.Access.NewAccess(Dap.Access.DefaultTransactionLevel))
            {
                Dap.Parameters parms = new Dap.Parameters();
                string sql = Q.BulkEmailsByUserIdQuery;
                parms.Add(DataFieldName.UserId, userId);
                return Dap.EntityDao.LoadAll<BulkEmailLong>(access, sql, parms);
            }
        }

        public IList<BulkEmailLong> LoadAllByCategoryIds(IList<Guid> categoryIds)
        {
            using (Dap.Access access = Dap.Access.NewAccess(Dap.Access.DefaultTransactionLevel))
            {
                // LoadAllByIds receives the id list itself rather than a Parameters object, so how
                // an empty list is treated is decided inside that helper.
                return Dap.EntityDao.LoadAllByIds<BulkEmailLong>(access, Q.BulkEmailLongFromCategoryIdsQuery, categoryIds);
            }
        }

        /// <summary>
        /// Loads every BulkEmail row through the generic helper, with no filter.
        /// </summary>
        public IList<BulkEmail> LoadAll()
        {
            using (Dap.Access access = Dap.Access.NewAccess(Dap.Access.DefaultTransactionLevel))
            {
                return Dap.EntityDao<BulkEmail>.LoadAll(access);
            }
        }

        /// <summary>
        /// Returns the single integer that the message-count query yields for one bulk email id.
        /// </summary>
        public int GetBulkEmailMessageCount(Guid bulkEmailId)
        {
            using (Dap.Access access = Dap.Access.NewAccess(Dap.Access.DefaultTransactionLevel))
            {
                Dap.Parameters parms = new Dap.Parameters();
                string sql = Q.GetBulkEmailMessageCount;
                parms.Add(DataFieldName.BulkEmailId, bulkEmailId);
                return Dap.EntityDao.Load<int>(access, sql, parms);
            }
        }

        public IDictionary<string, double> GetBulkEmailStatusSummary()
        {
            using (Dap.Access access = Dap.Access.NewAccess(Dap.Access.DefaultTransactionLevel))
            {
                Dictionary<string, double> result = new Dictionary<string, double>();
                // Each status query is built by formatting a FieldName value into the {0} slot of
                // the shared count template and then run on the same access, so the summary costs
                // five separate round trips.
                string sqlEmailSent = string.Format(Q.GetBulkEmailStatusCount, FieldName.EmailSent);
                int emailCount = Dap.EntityDao.Load<int>(access, sqlEmailSent);
                string sqlEmailBounced = string.Format(Q.GetBulkEmailStatusCount, FieldName.EmailBounced);
                int bouncedCount = Dap.EntityDao.Load<int>(access, sqlEmailBounced);
                string sqlEmailOptOut = string.Format(Q.GetBulkEmailStatusCount, FieldName.EmailOptOut);
                int optOutCount = Dap.EntityDao.Load<int>(access, sqlEmailOptOut);
                string sqlEmailReplied = string.Format(Q.GetBulkEmailStatusCount, FieldName.EmailReplied);
                int repliedCount = Dap.EntityDao.Load<int>(access, sqlEmailReplied);
                // The literal 1 = 1 stands in for a field name here; as a condition it is always
                // true, so this count is not narrowed by any status field.
                string sqlEmailTotal = string.Format(Q.GetBulkEmailStatusCount, "1 = 1");
                int totalCount = Dap.EntityDao.Load<int>(access, sqlEmailTotal);
                // The int counts widen to double as they are added, and the five keys are
                // distinct, so Add cannot throw. For counts of 40, 3, 1, 2 and 50, TotalSent maps
                // to 40.0 and TotalCount maps to 50.0.
                result.Add("TotalSent", emailCount);
                result.Add("TotalBounced", bouncedCount);
                result.Add("OptOutCount", optOutCount);
                result.Add("Replied", repliedCount);
                result.Add("TotalCount", totalCount);
                return result;
            }
        }

        /// <summary>
        /// Produces the same five counts as the parameterless overload but from the per-id
        /// template. One Parameters object holding the bulk email id is built once and passed to
        /// all five loads.
        /// </summary>
        public IDictionary<string, double> GetBulkEmailStatusSummary(Guid bulkEmailId)
        {
            using (Dap.Access access = Dap.Access.NewAccess(Dap.Access.DefaultTransactionLevel))
            {
                Dap.Parameters parms = new Dap.Parameters();
                parms.Add(DataFieldName.BulkEmailId, bulkEmailId);

                Dictionary<string, double> result = new Dictionary<string, double>();
                string sqlEmailSent = string.Format(Q.GetBulkEmailStatusCountId, FieldName.EmailSent);
                int emailCount = Dap.EntityDao.Load<int>(access, sqlEmailSent, parms);
                string sqlEmailBounced = string.Format(Q.GetBulkEmailStatusCountId, FieldName.EmailBounced);
                int bouncedCount = Dap.EntityDao.Load<int>(access, sqlEmailBounced, parms);
                string sqlEmailOptOut = string.Format(Q.GetBulkEmailStatusCountId, FieldName.EmailOptOut);
                int optOutCount = Dap.EntityDao.Load<int>(access, sqlEmailOptOut, parms);
                string sqlEmailReplied = string.Format(Q.GetBulkEmailStatusCountId, FieldName.EmailReplied);
                int repliedCount = Dap.EntityDao.Load<int>(access, sqlEmailReplied, parms);
                string sqlEmailTotal = string.Format(Q.GetBulkEmailStatusCountId, "1 = 1");
                int totalCount = Dap.EntityDao.Load<int>(access, sqlEmailTotal, parms);
                result.Add("TotalSent", emailCount);
                result.Add("TotalBounced", bouncedCount);
                result.Add("OptOutCount", optOutCount);
                result.Add("Replied", repliedCount);
                result.Add("TotalCount", totalCount);
                return result;
            }
        }

        /// <summary>
        /// Loads one long-form record by bulk email id through the non-generic Load helper.
        /// </summary>
        public BulkEmailLong Read(Guid bulkEmailId)
        {
            using (Dap.Access access = Dap.Access.NewAccess(Dap.Access.DefaultTransactionLevel))
            {
                Dap.Parameters parms = new Dap.Parameters();
                string sql = Q.BulkEmailLongFromBulkEmailId;
                parms.Add(DataFieldName.BulkEmailId, bulkEmailId);
                return Dap.EntityDao.Load<BulkEmailLong>(access, sql, parms);
            }
        }
    }
}
