/*
 * Checks the bulk email operations against a fresh database per test: saving and loading bulk
 * emails by owner and by tag, counting their sent records, finding sent records by thread, message
 * and entity, and feeding the records flagged for indexing. Save and Sent create rows with
 * defaults, and Execute writes rows of tables that no operation here writes. Each Execute uses its
 * own Access that commits on dispose, so the operations, which take no Access, see those rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PELDEBEX.ServerCluster.Database;
using PELDEBEX.ServerCluster.Object;
using Xunit;

namespace PELDEBEX.ServerCluster.Email.Tests
{
    public class BulkEmailTests : DatabaseTest
    {
        private readonly BulkEmailOps bulkEmailOps = new BulkEmailOps();

        private readonly BulkEmailSentOps bulkEmailSentOps = new BulkEmailSentOps();

        private readonly Guid ownerId = Guid.NewGuid();

        private readonly Guid organizationId = Guid.NewGuid();

        /// <summary>
        /// ApprovalStatus defaults to Approved; the index feed test passes "Pending" to make a
        /// draft that the feed leaves out.
        /// </summary>
        private Guid Save(string name, Guid owner, string approvalStatus = "Approved")
        {
            return bulkEmailOps.Save(new BulkEmail { Name = name, OwnerId = owner, OrganizationId = organizationId, SubType = "BulkEmail", ApprovalStatus = approvalStatus });
        }

        /// <summary>
        /// Each call makes a record for a new random contact, so no two records share an entity; by
        /// default it is marked sent and nothing else.
        /// </summary>
        private Guid Sent(Guid bulkEmailId, bool isSent = true, bool isBounced = false, bool isOptedOut = false, bool isReplied = false)
        {
            return bulkEmailSentOps.Save(new BulkEmailSent { BulkEmailId = bulkEmailId, EntityType = EntityType.Contact, EntityId = Guid.NewGuid(), IsSent = isSent, IsBounced = isBounced, IsOptedOut = isOptedOut, IsReplied = isReplied });
        }

        /// <summary>
        /// Disposing the Access commits the row before this returns, so later calls on their own
        /// connections see it.
        /// </summary>
        private static void Execute(string sql, object values)
        {
            using (var access = Access.NewAccess(Access.DefaultTransactionLevel))
            {
                Execute(access, sql, values);
            }
        }

        [Fact]
        public void SavesAndLoadsBulkEmails()
        {
            var first = Save("first", ownerId);
            var second = Save("second", ownerId);
            var other = Save("other", Guid.NewGuid());
            var tag = Guid.NewGuid();
            var otherTag = Guid.NewGuid();
            // first gets tag, second gets tag and otherTag, other gets an unrelated tag; so both
            // tags find first and second once each, and otherTag finds only second.
            foreach (var (itemId, tagId) in new[] { (first, tag), (second, tag), (second, otherTag), (other, Guid.NewGuid()) })
            {
                Execute("INSERT INTO ItemTag VALUES (@itemId, 'BulkEmail', @tagId)", new { itemId, tagId });
            }

            // LoadAll does not filter by owner, so all three count.
            Assert.Equal(3, bulkEmailOps.LoadAll().Count);
            Assert.Equal(new[] { "first", "second" }, bulkEmailOps.LoadAllByUserId(ownerId).Select(b => b.Name).OrderBy(n => n));
            Assert.Equal(new[] { "first", "second" }, bulkEmailOps.LoadAllByCategoryIds(new List<Guid> { tag, otherTag }).Select(b => b.Name).OrderBy(n => n));
            Assert.Equal(new[] { "second" }, bulkEmailOps.LoadAllByCategoryIds(new List<Guid> { otherTag }).Select(b => b.Name));
            // Read still finds the email once it has a sent record.
            Sent(second);
            Assert.Equal("second", bulkEmailOps.Read(second).Name);
        }

        /// <summary>
        /// Offer's three records: replied and sent, bounced and sent, opted out and not sent; other
        /// has one sent record. So offer sums to TotalSent 2, TotalBounced 1, OptOutCount 1,
        /// Replied 1, TotalCount 3, and with no id other adds one to TotalSent and TotalCount.
        /// </summary>
        [Fact]
        public void CountsTheSentRecordsOfBulkEmails()
        {
            var bulkEmailId = Save("offer", ownerId);
            Sent(bulkEmailId, isReplied: true);
            Sent(bulkEmailId, isBounced: true);
            Sent(bulkEmailId, isSent: false, isOptedOut: true);
            Sent(Save("other", ownerId));

            // The message count includes the record that was not sent.
            Assert.Equal(3, bulkEmailOps.GetBulkEmailMessageCount(bulkEmailId));
            Assert.Equal(new Dictionary<string, double> { ["TotalSent"] = 2, ["TotalBounced"] = 1, ["OptOutCount"] = 1, ["Replied"] = 1, ["TotalCount"] = 3 },
                bulkEmailOps.GetBulkEmailStatusSummary(bulkEmailId));
            Assert.Equal(new Dictionary<string, double> { ["TotalSent"] = 3, ["TotalBounced"] = 1, ["OptOutCount"] = 1, ["Replied"] = 1, ["TotalCount"] = 4 },
                bulkEmailOps.GetBulkEmailStatusSummary());
        }

        [Fact]
        public void SavesUpdatesAndFindsSentRecords()
        {
            var bulkEmailId = Save("offer", ownerId);
            // The stored MessageId keeps its angle brackets.
            var sent = new BulkEmailSent { BulkEmailId = bulkEmailId, EntityType = EntityType.Lead, EntityId = Guid.NewGuid(), MessageId = "<abc@example.com>" };
            var id = bulkEmailSentOps.Save(sent);
            // A record of another bulk email, so the lookups below must pick the right row, not
            // the only one.
            Sent(Save("other", ownerId));

            sent.ThreadId = "thread-1";
            // Update writes the new ThreadId, which the lookup by thread relies on.
            bulkEmailSentOps.Update(sent);

            Assert.Equal(EntityType.Lead, bulkEmailSentOps.Get(id).EntityType);
            Assert.Equal(id, bulkEmailSentOps.Get("thread-1").Id);
            Assert.Equal(id, bulkEmailSentOps.Get(bulkEmailId, EntityType.Lead, sent.EntityId).Id);
            // A value contained in the stored MessageId, without brackets or the domain's end,
            // still finds it.
            Assert.Equal(id, bulkEmailSentOps.GetByMessageId("abc@example").Id);
            Assert.Equal(id, Assert.Single(bulkEmailSentOps.LoadAllByBulkEmailId(bulkEmailId)).Id);
        }

        [Fact]
        public void FeedsTheSentRecordsThatNeedIndexing()
        {
            var bulkEmailId = Save("offer", ownerId);
            // These rows supply the UserName and OrganizationAddress that the feed joins in.
            Execute("INSERT INTO [User] VALUES (@ownerId, 'Owner')", new { ownerId });
            Execute("INSERT INTO OrganizationAddress (OrganizationId, OrganizationAddress) VALUES (@organizationId, 'Main Street 1')", new { organizationId });
            var done = Sent(bulkEmailId);
            var open = Sent(bulkEmailId);
            var notFlagged = Sent(bulkEmailId);
            // A record of a bulk email whose status is Pending.
            var unapproved = Sent(Save("draft", ownerId, "Pending"));
            // Done, open and notFlagged each get a task with the given status; unapproved gets
            // none.
            foreach (var (sentId, status) in new[] { (done, "Done"), (open, "Open"), (notFlagged, "Done") })
            {
                var taskId = Guid.NewGuid();
                Execute("INSERT INTO Task VALUES (@taskId, @status); INSERT INTO BulkEmailTask VALUES (@taskId); UPDATE BulkEmailSent SET TaskId=@taskId WHERE Id=@sentId", new { taskId, status, sentId });
            }

            // notFlagged is left unflagged.
            foreach (var id in new[] { done, open, unapproved })
            {
                bulkEmailSentOps.SetReIndexFlag(id);
            }

            // The feed returns done and open: notFlagged lacks the flag and unapproved belongs to
            // a Pending bulk email, while open is fed even though its task is Open.
            var items = bulkEmailSentOps.GetBulkEmailSentsForIndex(DBIndexUpdateMethod.Modify).OrderBy(i => i.Id).ToList();
            Assert.Equal(new[] { done, open }.OrderBy(id => id), items.Select(i => i.Id));
            Assert.All(items, i => Assert.Equal(("Owner", "Main Street 1", "offer"), (i.UserName, i.OrganizationAddress, i.Name)));
            // This transaction stays open across the UpdateIndexField call below.
            using (var access = Access.NewAccess(Access.DefaultTransactionLevel))
            {
                // Of the flagged records only done has a task marked Done, so it alone is
                // returned.
                Assert.Equal(new[] { done }, BulkEmailSentOps.GetAllRequireBulkEmailSentIds(access));

                // Another connection writes while this one has read, as under READ COMMITTED.
                bulkEmailSentOps.UpdateIndexField(done);
            }

            // After both connections finish, the record reads back with IndexField 0.
            Assert.Equal(0, bulkEmailSentOps.Get(done).IndexField);
        }
    }
}
