using System;
using System.Collections.Generic;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Database;

namespace PELDEBEX.ServerCluster.Email
{
    /// <summary>
    /// Loads and manages email sync exclusions.
    /// </summary>
    public class EmailSyncExclusionOps
    {
        /// <summary>
        /// Loads all sync exclusions of a user.
        /// </summary>
        /// <param name="access">Our access to the database.</param>
        /// <param name="userId">The user whose exclusions to get.</param>
        /// <returns>The sync exclusions.</returns>
        public static IList<ObjectSyncExclusion> LoadAll(Access access, Guid userId)
        {
            // The load query selects only EntityId and the three Exclude flags, so rows come back
            // as the base type without Id or UserId. The timeout is 120 seconds instead of the
            // default.
            Parameters parameters = new Parameters();
            parameters.Add("userid", userId);
            return EntityDao.LoadAll<ObjectSyncExclusion>(access,Queries.EmailSyncExclusions.LoadAllQuery, parameters, 120);
        }

        /// <summary>
        /// Adds a list of sync exclusions.
        /// </summary>
        /// <param name="access">Our access to the database.</param>
        /// <param name="userId">The user who is adding the list of exclusions.</param>
        /// <param name="exclusions">The list of exclusions to add.</param>
        public static void AddEmailSyncExclusions(Access access, Guid userId, IList<ObjectSyncExclusion> exclusions)
        {
            // Upserts one exclusion per input item, keyed on user and entity. An empty list writes
            // nothing. Each item is read and written on its own, so a failure partway leaves the
            // earlier items saved.
            foreach (ObjectSyncExclusion exclusion in exclusions)
            {
                Parameters parameters = new Parameters();
                parameters.Add("userid", userId);
                parameters.Add("entityid", exclusion.EntityId);
                EmailSyncExclusion exd = EntityDao.Load<EmailSyncExclusion>(access, Queries.EmailSyncExclusions.LoadbyUserIdAndEntityId, parameters, Access.DefaultCommandTimeoutSeconds);

                // A live row keeps its Id and only its three flags change. The lookup skips
                // removed rows, so an entity whose only row is soft-deleted gets a new row
                // inserted beside it.
                if(exd != null)
                {
                    exd.ExcludeAdd = exclusion.ExcludeAdd;
                    exd.ExcludeDelete = exclusion.ExcludeDelete;
                    exd.ExcludeUpdate = exclusion.ExcludeUpdate;
                    EntityDao<EmailSyncExclusion>.Update(access, exd);
                }
                else
                {
                    // UserId comes from the caller's argument, not from the input item.
                    exd = new EmailSyncExclusion() {
                        UserId = userId,
                        EntityId = exclusion.EntityId,
                        ExcludeAdd = exclusion.ExcludeAdd,
                        ExcludeDelete = exclusion.ExcludeDelete,
                        ExcludeUpdate = exclusion.ExcludeUpdate };

                    EntityDao<EmailSyncExclusion>.Insert(access, exd);
                }
            }
        }
    }
}
