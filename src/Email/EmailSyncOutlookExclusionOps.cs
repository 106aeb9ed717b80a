using System;
using System.Collections.Generic;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Database;

namespace PELDEBEX.ServerCluster.Email
{
    /// <summary>
    /// Loads and manages Outlook sync exclusions.
    /// </summary>
    public class EmailSyncOutlookExclusionOps
    {
        /// <summary>
        /// Loads all sync exclusions of a user.
        /// </summary>
        /// <param name="access">Our access to the database.</param>
        /// <param name="userId">The user whose exclusions to get.</param>
        /// <returns>The sync exclusions.</returns>
        public static IList<OutlookSyncExclusion> LoadAll(Access access, Guid userId)
        {
            Parameters parameters = new Parameters();
            parameters.Add("userid", userId);
            // Rows are read as OutlookSyncExclusion, the type passed back into
            // AddEmailSyncExclusions. Only EntityId and the three Exclude flags are selected, with
            // a 120 second timeout.
            return EntityDao.LoadAll<OutlookSyncExclusion>(access,Queries.EmailSyncOutlookExclusions.LoadAllQuery, parameters, 120);
        }

        /// <summary>
        /// Adds a list of sync exclusions.
        /// </summary>
        /// <param name="access">Our access to the database.</param>
        /// <param name="userId">The user who is adding the list of exclusions.</param>
        /// <param name="exclusions">The list of exclusions to add.</param>
        public static void AddEmailSyncExclusions(Access access, Guid userId, IList<OutlookSyncExclusion> exclusions)
        {
            // Upserts one Outlook exclusion per item, keyed on user and entity. An empty list
            // writes nothing. Items are written one at a time, so a failure partway keeps the
            // earlier ones.
            foreach (OutlookSyncExclusion exclusion in exclusions)
            {
                Parameters parameters = new Parameters();
                parameters.Add("userid", userId);
                parameters.Add("entityid", exclusion.EntityId);
                EmailSyncOutlookExclusion exd = EntityDao.Load<EmailSyncOutlookExclusion>(access, Queries.EmailSyncOutlookExclusions.LoadbyUserIdAndEntityId, parameters, Access.DefaultCommandTimeoutSeconds);

                // An existing live row keeps its Id and gets the new flags. Soft-deleted rows are
                // not found, so a new row is inserted instead.
                if(exd != null)
                {
                    exd.ExcludeAdd = exclusion.ExcludeAdd;
                    exd.ExcludeDelete = exclusion.ExcludeDelete;
                    exd.ExcludeUpdate = exclusion.ExcludeUpdate;
                    EntityDao<EmailSyncOutlookExclusion>.Update(access, exd);
                }
                else
                {
                    // UserId is taken from the argument, not from the item.
                    exd = new EmailSyncOutlookExclusion() {
                        UserId = userId,
                        EntityId = exclusion.EntityId,
                        ExcludeAdd = exclusion.ExcludeAdd,
                        ExcludeDelete = exclusion.ExcludeDelete,
                        ExcludeUpdate = exclusion.ExcludeUpdate };

                    EntityDao<EmailSyncOutlookExclusion>.Insert(access, exd);
                }
            }
        }
    }
}
