/*
 * Stores and looks up records of single bulk email sends, and keeps an index-update state for each
 * record. Each instance method opens its own Dap.Access at the ad hoc transaction level and
 * disposes it when it finishes. The static GetAllRequireBulkEmailSentIds instead runs on an access
 * that the caller supplies. Records can be found by id, thread id, message id, bulk email id, or a
 * bulk email and entity pair. The index methods read and write an IndexUpdate value stored as the
 * name of an enum member. GetBulkEmailSentsForIndex filters on a given state, UpdateIndexField
 * writes Done, and SetReIndexFlag runs its query for one id without binding any state value.
 */
using System;
using System.Collections.Generic;
using Dap = PELDEBEX.ServerCluster.Database;
using PELDEBEX.Utils.Common;
using Q = PELDEBEX.ServerCluster.Email.Queries.BulkEmailSents;
using Ob = PELDEBEX.ServerCluster.Object;

namespace PELDEBEX.ServerCluster.Email
{
    public class BulkEmailSentOps : IBulkEmailSentOps
    {
        public Guid Save(BulkEmailSent bulkEmailSent)
        {
            using (Dap.Access access = Dap.Access.NewAccess(Dap.Access.DefaultAdHocTransactionLevel))
            {
                return Dap.EntityDao<BulkEmailSent>.Insert(access, bulkEmailSent);
            }
        }

        public void Update(BulkEmailSent bulkEmailSent)
        {
            using (Dap.Access access = Dap.Access.NewAccess(Dap.Access.DefaultAdHocTransactionLevel))
            {
                Dap.EntityDao<BulkEmailSent>.Update(access, bulkEmailSent);
            }
        }

        public BulkEmailSent Get(Guid bulkEmailSentId)
        {
            using (Dap.Access access = Dap.Access.NewAccess(Dap.Access.DefaultAdHocTransactionLevel))
            {
                return Dap.EntityDao<BulkEmailSent>.Read(access, bulkEmailSentId);
            }
        }

        /// <summary>
        /// Finds one send by thread id, bound as a string. This lookup uses the non-generic Load
        /// helper, while the other single-record lookups use EntityDao&lt;BulkEmailSent&gt;.Load.
        /// </summary>
        public BulkEmailSent Get(string threadId)
        {
            using (Dap.Access access = Dap.Access.NewAccess(Dap.Access.DefaultAdHocTransactionLevel))
            {
                Dap.Parameters parms = new Dap.Parameters();
                string sql = Q.BulkEmailSentFromThreadIdQuery;
                parms.Add(DataFieldName.ThreadId, threadId);
                return Dap.EntityDao.Load<BulkEmailSent>(access, sql, parms);
            }
        }

        public BulkEmailSent Get(Guid bulkEmailId, Ob.EntityType entityType, Guid entityId)
        {
            using (Dap.Access access = Dap.Access.NewAccess(Dap.Access.DefaultAdHocTransactionLevel))
            {
                Dap.Parameters parms = new Dap.Parameters();
                string sql = Q.BulkEmailSentFromBulkEmailAndEntityQuery;
                parms.Add(DataFieldName.BulkEmailId, bulkEmailId);
                // The entity type is bound as the text of its enum member name, not as a number.
                parms.Add(DataFieldName.EntityType, entityType.ToString());
                parms.Add(DataFieldName.EntityId, entityId);
                return Dap.EntityDao<BulkEmailSent>.Load(access, sql, parms);
            }
        }

        public BulkEmailSent GetByMessageId(string messageId)
        {
            using (Dap.Access access = Dap.Access.NewAccess(Dap.Access.DefaultAdHocTransactionLevel))
            {
                Dap.Parameters parms = new Dap.Parameters();
                string sql = Q.BulkEmailSentFromMessageIdQuery;
                parms.Add(DataFieldName.MessageId, messageId);
                return Dap.EntityDao<BulkEmailSent>.Load(access, sql, parms);
            }
        }

        public IEnumerable<BulkEmailSentIndex> GetBulkEmailSentsForIndex(Ob.DBIndexUpdateMethod indexUpdate)
        {
            using (Dap.Access access = Dap.Access.NewAccess(Dap.Access.DefaultAdHocTransactionLevel))
            {
                Dap.Parameters parms = new Dap.Parameters();
                string sql = Q.BulkEmailSentIndexItemFromIndexUpdateQuery;
                parms.Add(DataFieldName.IndexUpdate, indexUpdate.ToString());
                // The timing scope wraps only the load. Its label carries the requested state
                // name, so passing Done produces the label GetBulkEmailSentsForIndex: Done.
                using (new MeasureExecutionTime(string.Format("GetBulkEmailSentsForIndex: {0}", indexUpdate)))
                {
                    return Dap.EntityDao.LoadAll<BulkEmailSentIndex>(access, sql, parms);
                }
            }
        }

        public void UpdateIndexField(Guid id)
        {
            using (Dap.Access access = Dap.Access.NewAccess(Dap.Access.DefaultAdHocTransactionLevel))
            {
                string sql = Q.UpdateIndexField;
                Dap.Parameters parms = new Dap.Parameters();
                parms.Add(DataFieldName.Id, id);
                // Binds the name of the Done member as the new IndexUpdate value alongside the row
                // id; the command runs with the default command timeout.
                parms.Add(DataFieldName.IndexUpdate, Ob.DBIndexUpdateMethod.Done.ToString());
                access.ExecuteCommand(sql, parms, Dap.Access.DefaultCommandTimeoutSeconds);
            }
        }

        public void SetReIndexFlag(Guid id)
        {
            using (Dap.Access access = Dap.Access.NewAccess(Dap.Access.DefaultAdHocTransactionLevel))
            {
                // Only the id is bound here, so whatever value the flag takes comes from the query
                // text itself.
                string sql = Q.SetReIndexFlag;
                Dap.Parameters parms = new Dap.Parameters();
                parms.Add(DataFieldName.Id, id);
                access.ExecuteCommand(sql, parms, Dap.Access.DefaultCommandTimeoutSeconds);
            }
        }

        public IList<BulkEmailSent> LoadAllByBulkEmailId(Guid bulkEmailId)
        {
            using (Dap.Access access = Dap.Access.NewAccess(Dap.Access.DefaultAdHocTransactionLevel))
            {
                Dap.Parameters parms = new Dap.Parameters();
                string sql = Q.BulkEmailSentFromBulkEmailIdQuery;
                parms.Add(DataFieldName.BulkEmailId, bulkEmailId);
                return Dap.EntityDao<BulkEmailSent>.LoadAll(access, sql, parms);
            }
        }

        /// <summary>
        /// Runs on the access the caller passes in and never disposes it, so the caller keeps
        /// ownership of that access and must dispose it.
        /// </summary>
        public static IList<Guid> GetAllRequireBulkEmailSentIds(Dap.Access access)
        {
            string sql = Q.GetAllRequireIndexBulkEmailSentIdsQuery;
            Dap.Parameters parms = new Dap.Parameters();
            // The state names Done and Modify are bound under two separate parameter names, and
            // the matching ids come back as Guids.
            parms.Add(DataFieldName.IndexUpdate1, Ob.DBIndexUpdateMethod.Done.ToString());
            parms.Add(DataFieldName.IndexUpdate2, Ob.DBIndexUpdateMethod.Modify.ToString());
            return Dap.EntityDao.LoadAll<Guid>(access, sql, parms);
        }
    }
}
