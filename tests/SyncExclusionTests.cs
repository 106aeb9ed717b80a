/*
 * Checks that adding sync exclusions inserts rows for new entities, replaces the flags of an
 * entity the user already has, and keeps rows separate per user. One generic helper holds the
 * scenario, and each test passes in the add and load methods of one exclusion kind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Database;
using Xunit;

namespace PELDEBEX.ServerCluster.Email.Tests
{
    public class SyncExclusionTests : DatabaseTest
    {
        // Adds two, adds the first again with other flags, and another user's row for it: the user has two rows.
        private static void AddsOrUpdates<T>(Action<Access, Guid, IList<T>> add, Func<Access, Guid, IList<T>> loadAll) where T : ObjectSyncExclusion, new()
        {
            var userId = Guid.NewGuid();
            var first = Guid.NewGuid();
            var second = Guid.NewGuid();
            // Every add and the load use this one access, so the asserts rely on the load seeing
            // rows written earlier through it.
            using (var access = Access.NewAccess(Access.DefaultTransactionLevel))
            {
                add(access, userId, new[] { new T { EntityId = first, ExcludeAdd = true }, new T { EntityId = second, ExcludeAdd = true } });
                add(access, userId, new[] { new T { EntityId = first, ExcludeDelete = true } });
                add(access, Guid.NewGuid(), new[] { new T { EntityId = first, ExcludeAdd = true } });

                var exclusions = loadAll(access, userId);
                // Two, not four, means the re-add for the first entity did not make a duplicate
                // row and the other user's row is not loaded.
                Assert.Equal(2, exclusions.Count);
                var updated = exclusions.Single(e => e.EntityId == first);
                // Expects replacement, not merging: the first call's ExcludeAdd ends up false and
                // only ExcludeDelete is true.
                Assert.Equal((false, false, true), (updated.ExcludeAdd, updated.ExcludeUpdate, updated.ExcludeDelete));
                Assert.True(exclusions.Single(e => e.EntityId == second).ExcludeAdd);
            }
        }

        [Fact]
        public void AddsOrUpdatesEmailSyncExclusions()
        {
            AddsOrUpdates<ObjectSyncExclusion>(EmailSyncExclusionOps.AddEmailSyncExclusions, EmailSyncExclusionOps.LoadAll);
        }

        [Fact]
        public void AddsOrUpdatesOutlookSyncExclusions()
        {
            // The Outlook run reuses the same scenario, so its add and load must keep the same
            // rules.
            AddsOrUpdates<OutlookSyncExclusion>(EmailSyncOutlookExclusionOps.AddEmailSyncExclusions, EmailSyncOutlookExclusionOps.LoadAll);
        }
    }
}
