/*
 * Checks EmailOps against a fresh database per test, every call sharing one Access opened in the
 * constructor and disposed, and so committed, in Dispose. Store inserts an email for a given day
 * with one ItemNew and any relations, each with a fresh MessageId so no insert meets one already
 * stored; Link and New build the relation and per-user rows. The tests trace reads per user, per
 * entity with the direction derived from its links, sent mail still unreplied, and the index feed,
 * plus Insert merging into an email already stored and undoing all of an insert that fails.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using PELDEBEX.ServerCluster.Database;
using PELDEBEX.ServerCluster.Object;
using PELDEBEX.ServerCluster.Relation;
using Xunit;

namespace PELDEBEX.ServerCluster.Email.Tests
{
    public class EmailOpsTests : DatabaseTest
    {
        /// <summary>
        /// One transaction per test, so each call reads what earlier calls wrote though nothing is
        /// committed until Dispose.
        /// </summary>
        private readonly Access access;

        private readonly Guid userId = Guid.NewGuid();

        private readonly Guid contactId = Guid.NewGuid();

        public EmailOpsTests()
        {
            // Runs after the base constructor has set the provider and connection string and
            // created the schema.
            access = Access.NewAccess(Access.DefaultTransactionLevel);
        }

        public override void Dispose()
        {
            // Closing first commits and releases the connection, so no open connection holds the
            // database file when base.Dispose deletes it.
            access.Dispose();
            base.Dispose();
        }

        /// <summary>
        /// A relation from the entity on the left to an email on the right, of type "Email" unless
        /// the test needs a Project or BulkEmail link.
        /// </summary>
        private static ItemRelation Link(EntityType type, Guid id, ItemDirection direction, string relationType = "Email")
        {
            return new ItemRelation { LeftType = type, LeftId = id, RightType = ItemType.Email, Direction = direction, Type = relationType, Status = "Active" };
        }

        /// <summary>
        /// Owner defaults to the test user; IndexField starts at 1 so that the reset to 0 in the
        /// index test shows.
        /// </summary>
        private ItemNew New(ItemDirection direction, bool isKnown, Guid? owner = null)
        {
            return new ItemNew { ItemType = ItemType.Email, UserId = owner ?? userId, Direction = direction, IsKnown = isKnown, IndexField = 1 };
        }

        private Guid Store(DateTime sentOn, ItemNew itemNew, params ItemRelation[] links)
        {
            return EmailOps.Insert(access, new EmailLong
            {
                Email = new Email { MessageId = $"<{Guid.NewGuid()}@example.com>", SentOn = sentOn, EmailFrom = "Anna@Example.com" },
                ItemRelations = links,
                ItemNews = new[] { itemNew },
                Attachments = new EmailAttachment[0],
            });
        }

        /// <summary>
        /// The XML lists hold Guids in upper case, so expected values are built the same way.
        /// </summary>
        private static string Upper(Guid id)
        {
            return id.ToString().ToUpperInvariant();
        }

        /// <summary>
        /// One insert with a relation, ItemNew and attachment, read back as a bundle and through
        /// each lookup; an unknown MessageId gives null.
        /// </summary>
        [Fact]
        public void StoresAnEmailAndReadsItBack()
        {
            var binaryFileId = Guid.NewGuid();
            var emailId = EmailOps.Insert(access, new EmailLong
            {
                Email = new Email { MessageId = "<first@example.com>", SentOn = Day(1), Subject = "Hello" },
                ItemRelations = new[] { Link(EntityType.Contact, contactId, ItemDirection.Receive) },
                ItemNews = new[] { New(ItemDirection.Receive, false) },
                Attachments = new[] { new EmailAttachment { FileName = "a.pdf", BinaryFileId = binaryFileId } },
            });

            var read = EmailOps.Read(access, emailId);
            Assert.Equal("Hello", read.Email.Subject);
            Assert.Equal(contactId, Assert.Single(read.ItemRelations).LeftId);
            Assert.Equal(ItemDirection.Receive, Assert.Single(read.ItemNews).Direction);
            Assert.Equal("a.pdf", Assert.Single(read.Attachments).FileName);
            Assert.Equal(emailId, EmailOps.ReadByMessageId(access, "<first@example.com>").Email.Id);
            Assert.Null(EmailOps.ReadByMessageId(access, "<second@example.com>"));
            Assert.True(EmailOps.IsMessageIdExists(access, "<first@example.com>"));
            Assert.Equal(emailId, EmailOps.GetEmailIdByMessageId(access, "<first@example.com>"));
            // The owner is the user of the email's ItemNew.
            Assert.Equal(userId, EmailOps.GetOwnerId(access, emailId));
            Assert.Equal(emailId, EmailOps.ReadEmailByBinaryFileId(access, binaryFileId).Id);
        }

        /// <summary>
        /// Inserting the same email twice leaves one ItemNew: first known but unread, then unknown
        /// but read; the result is known and read, so in this case a flag once set stays set and a
        /// new one is added.
        /// </summary>
        [Fact]
        public void InsertUpdatesTheUsersItemNewOfAnEmailAlreadyStored()
        {
            var email = new Email { MessageId = "<first@example.com>", SentOn = Day(1) };
            var none = new ItemRelation[0];
            var attachments = new EmailAttachment[0];
            EmailOps.Insert(access, new EmailLong { Email = email, ItemRelations = none, ItemNews = new[] { New(ItemDirection.Receive, true) }, Attachments = attachments });
            var unknownButRead = New(ItemDirection.Receive, false);
            unknownButRead.IsRead = true;
            EmailOps.Insert(access, new EmailLong { Email = email, ItemRelations = none, ItemNews = new[] { unknownButRead }, Attachments = attachments });

            var itemNew = Assert.Single(EmailOps.ReadAllByEmailId(access, email.Id));
            Assert.True(itemNew.IsKnown);
            Assert.True(itemNew.IsRead);
        }

        /// <summary>
        /// Passing the same attachment object twice makes the insert throw a DbException after the
        /// email, relation and ItemNew were written.
        /// </summary>
        [Fact]
        public void AnInsertThatFailsPartWayStoresNothing()
        {
            var attachment = new EmailAttachment { FileName = "a.pdf" };
            Assert.ThrowsAny<DbException>(() =>
            {
                // The failed command marks this Access, so disposing it on the way out rolls back
                // everything the insert wrote.
                using (var failing = Access.NewAccess(Access.DefaultTransactionLevel))
                {
                    EmailOps.Insert(failing, new EmailLong
                    {
                        Email = new Email { MessageId = "<first@example.com>", SentOn = Day(1) },
                        ItemRelations = new[] { Link(EntityType.Contact, contactId, ItemDirection.Receive) },
                        ItemNews = new[] { New(ItemDirection.Receive, true) },
                        Attachments = new[] { attachment, attachment },
                    });
                }
            });

            // The shared connection finds no trace of the message.
            Assert.False(EmailOps.IsMessageIdExists(access, "<first@example.com>"));
        }

        /// <summary>
        /// Emails by day: older receive, newer receive with Contact and Project links, day 3
        /// receive whose only relation is of type BulkEmail, sent, and day 5 receive not known.
        /// </summary>
        [Fact]
        public void ReadsTheUsersEmails()
        {
            var projectId = Guid.NewGuid();
            var opportunityId = Guid.NewGuid();
            var older = Store(Day(1), New(ItemDirection.Receive, true));
            var newer = Store(Day(2), New(ItemDirection.Receive, true), Link(EntityType.Contact, contactId, ItemDirection.Receive), Link(EntityType.Project, projectId, ItemDirection.Receive, "Project"));
            Store(Day(3), New(ItemDirection.Receive, true), Link(EntityType.User, userId, ItemDirection.Receive, "BulkEmail"));
            var sent = Store(Day(4), New(ItemDirection.Send, true));
            var unknown = Store(Day(5), New(ItemDirection.Receive, false));
            var binaryFileId = Guid.NewGuid();
            // The attachment is added after the insert through EntityDao, pointing at a BinaryFile
            // row written here.
            Execute(access, "INSERT INTO BinaryFile VALUES (@binaryFileId, 0)", new { binaryFileId });
            EntityDao<EmailAttachment>.Insert(access, new EmailAttachment { EmailId = newer, BinaryFileId = binaryFileId, FileName = "a.pdf" });
            // The same id is used as both the opportunity and the case linked to newer.
            Execute(access, "INSERT INTO OpportunityToEmail VALUES (@opportunityId, @newer)", new { opportunityId, newer });
            Execute(access, "INSERT INTO CaseToEmail VALUES (@opportunityId, @newer)", new { opportunityId, newer });

            // Only received, known emails, newest first: with a limit of 1 that is newer.
            Assert.Equal(new[] { newer }, EmailOps.ReadRecent(access, userId, ItemDirection.Receive, true, 1).Select(e => e.Id));
            var recent = EmailOps.ReadRecent(access, userId, ItemDirection.Receive, true, 10);
            // The day 3 email differs from the others only by its BulkEmail relation, and it is
            // left out; sent and unknown fail the direction and known filters.
            Assert.Equal(new[] { newer, older }, recent.Select(e => e.Id));
            Assert.Equal("<Attachments><Attachment><FileName>a.pdf</FileName></Attachment></Attachments>", recent[0].Attachments);
            Assert.Equal($"<Mappings><EmailMappings><EntityType>Contact</EntityType><EntityID>{Upper(contactId)}</EntityID></EmailMappings></Mappings>", recent[0].Contacts);
            Assert.Equal($"<ProjectMapping><EmailProjectMappings><EntityId>{Upper(projectId)}</EntityId><EntityType>Project</EntityType></EmailProjectMappings></ProjectMapping>", recent[0].Projects);
            Assert.Contains(Upper(opportunityId), recent[0].Opportunities);
            Assert.Contains(Upper(opportunityId), recent[0].Cases);
            // The contact link feeds the Company list as well as Contacts.
            Assert.Contains(Upper(contactId), recent[0].Company);
            // An email without attachments gives null, not an empty list.
            Assert.Null(recent[1].Attachments);

            // From day 3 on, sent and unknown come back, unknown included though its ItemNew is
            // not known.
            var since = EmailOps.ReadAll(access, userId, Day(3));
            Assert.Equal(2, since.Count);
            Assert.Equal(ItemDirection.Send, since.Single(e => e.Id == sent).ItemNewDirection);
            Assert.Contains(since, e => e.Id == unknown);
            // All emails share the sender, so the address part finds only the one whose ItemNew is
            // not known.
            Assert.Equal(new[] { unknown }, EmailOps.ReadAllUnknownByEmailAddress(access, userId, "anna@example").Select(e => e.Id));
        }

        /// <summary>
        /// Reads within day 1 to day 9 as the test user.
        /// </summary>
        private IList<Email> ReadAll(EntityType type, Guid id, ItemDirection direction, bool ownedOnly = false, Entity parent = null, EntityLevel level = EntityLevel.Self)
        {
            var entity = new Entity { EntityType = type, Id = id };
            return EmailOps.ReadAll(access, entity, parent, level, direction, Day(1), Day(9), userId, ownedOnly);
        }

        private static IList<(Guid, ItemDirection)> Directions(IList<Email> emails)
        {
            return emails.Select(e => (e.Id, e.Direction)).ToList();
        }

        /// <summary>
        /// sent and received have one link each, both has a Send and a Receive link, notOwned
        /// belongs to another user, and latest falls exactly on day 9.
        /// </summary>
        [Fact]
        public void ReadsAnEntitysEmailsWithTheirDirection()
        {
            var sent = Store(Day(1), New(ItemDirection.Send, true), Link(EntityType.Contact, contactId, ItemDirection.Send));
            var received = Store(Day(2), New(ItemDirection.Receive, true), Link(EntityType.Contact, contactId, ItemDirection.Receive));
            var both = Store(Day(3), New(ItemDirection.Send, true), Link(EntityType.Contact, contactId, ItemDirection.Send), Link(EntityType.Contact, contactId, ItemDirection.Receive));
            var notOwned = Store(Day(4), New(ItemDirection.Send, true, Guid.NewGuid()), Link(EntityType.Contact, contactId, ItemDirection.Send));
            var latest = Store(Day(9), New(ItemDirection.Send, true), Link(EntityType.Contact, contactId, ItemDirection.Send));

            // Newest first; latest is left out since the window ends at day 9, and both, with
            // links either way, reports Both.
            Assert.Equal(new[] { (notOwned, ItemDirection.Send), (both, ItemDirection.Both), (received, ItemDirection.Receive), (sent, ItemDirection.Send) },
                Directions(ReadAll(EntityType.Contact, contactId, ItemDirection.Both)));
            // ownedOnly drops notOwned, whose ItemNew belongs to another user.
            Assert.Equal(new[] { (both, ItemDirection.Both), (received, ItemDirection.Receive), (sent, ItemDirection.Send) },
                Directions(ReadAll(EntityType.Contact, contactId, ItemDirection.Both, ownedOnly: true)));
            // Only emails with a Send link come back, both now reported as Send.
            Assert.Equal(new[] { (notOwned, ItemDirection.Send), (both, ItemDirection.Send), (sent, ItemDirection.Send) },
                Directions(ReadAll(EntityType.Contact, contactId, ItemDirection.Send)));
            // notOwned is left out, so the two newest are latest, counted here since no dates are
            // passed, and both.
            Assert.Equal(new[] { latest, both },
                EmailOps.ReadTopLatest(access, new Entity { EntityType = EntityType.Contact, Id = contactId }, null, EntityLevel.Self, ItemDirection.Both, userId, 2, true).Select(e => e.Id));
        }

        /// <summary>
        /// first is received with Contact, Custom and Team links; second is sent with Custom, Team
        /// and EmailAddress links; unknown is received, not known, with an EmailAddress link.
        /// </summary>
        [Fact]
        public void ReadsTheEmailsOfACustomEntityATeamAndAnEmailAddress()
        {
            var customId = Guid.NewGuid();
            var teamId = Guid.NewGuid();
            var addressId = Guid.NewGuid();
            var first = Store(Day(1), New(ItemDirection.Receive, true), Link(EntityType.Contact, contactId, ItemDirection.Receive), Link(EntityType.Custom, customId, ItemDirection.Receive), Link(EntityType.Team, teamId, ItemDirection.Receive));
            var second = Store(Day(2), New(ItemDirection.Send, true), Link(EntityType.Custom, customId, ItemDirection.Send), Link(EntityType.Team, teamId, ItemDirection.Send), Link(EntityType.EmailAddress, addressId, ItemDirection.Send));
            var unknown = Store(Day(3), New(ItemDirection.Receive, false), Link(EntityType.EmailAddress, addressId, ItemDirection.Receive));

            // For the custom entity both emails report Send, though first's links are Receive.
            Assert.Equal(new[] { (second, ItemDirection.Send), (first, ItemDirection.Send) },
                Directions(ReadAll(EntityType.Custom, customId, ItemDirection.Both)));
            // With the custom entity as parent only emails linked to both come back: first, with
            // its contact link's Receive.
            Assert.Equal(new[] { (first, ItemDirection.Receive) },
                Directions(ReadAll(EntityType.Contact, contactId, ItemDirection.Both, parent: new Entity { EntityType = EntityType.Custom, Id = customId })));
            // first's contact link is Receive, so asking for Send finds nothing.
            Assert.Empty(ReadAll(EntityType.Contact, contactId, ItemDirection.Send, parent: new Entity { EntityType = EntityType.Custom, Id = customId }));
            // For a team each email takes the direction of its own link.
            Assert.Equal(new[] { (second, ItemDirection.Send), (first, ItemDirection.Receive) },
                Directions(ReadAll(EntityType.Team, teamId, ItemDirection.Both)));
            // For the email address only the email not known to the user comes back, reported as
            // Send although its link is Receive; second is not returned.
            Assert.Equal(new[] { (unknown, ItemDirection.Send) },
                Directions(ReadAll(EntityType.EmailAddress, addressId, ItemDirection.Both)));
        }

        /// <summary>
        /// replied goes to the team on day 2 and the team writes back on day 3. lastSent goes to
        /// the team on day 4 and toUser to another user on day 5, and neither gets mail back from
        /// its recipient, since the day 6 email comes from a different user.
        /// </summary>
        [Fact]
        public void ASentEmailStaysUnrepliedUntilALaterEmailReachesTheSameTeamOrUser()
        {
            var teamId = Guid.NewGuid();
            var otherUserId = Guid.NewGuid();
            var replied = Store(Day(2), New(ItemDirection.Send, true), Link(EntityType.Team, teamId, ItemDirection.Send));
            Store(Day(3), New(ItemDirection.Receive, true), Link(EntityType.Team, teamId, ItemDirection.Receive));
            var lastSent = Store(Day(4), New(ItemDirection.Send, true), Link(EntityType.Team, teamId, ItemDirection.Send), Link(EntityType.Contact, contactId, ItemDirection.Send));
            var toUser = Store(Day(5), New(ItemDirection.Send, true), Link(EntityType.User, otherUserId, ItemDirection.Send));
            Store(Day(6), New(ItemDirection.Receive, true), Link(EntityType.User, Guid.NewGuid(), ItemDirection.Receive));
            // Sent before the cut-off of day 1 plus one hour, so it is never counted.
            Store(Day(1), New(ItemDirection.Send, true), Link(EntityType.User, otherUserId, ItemDirection.Send));

            var unreplied = EmailOps.ReadAllUnreplied(access, userId, Day(1).AddHours(1));

            // Both sides are sorted since the order of the result is not checked.
            Assert.Equal(new[] { lastSent, toUser }.OrderBy(id => id), unreplied.OrderBy(id => id));
            Assert.DoesNotContain(replied, unreplied);
        }

        [Fact]
        public void FeedsTheEmailsThatNeedIndexing()
        {
            var indexed = Store(Day(1), New(ItemDirection.Receive, true), Link(EntityType.Contact, contactId, ItemDirection.Receive));
            // Never flagged, so the feed leaves it out.
            Store(Day(2), New(ItemDirection.Receive, true));

            EmailOps.SetReIndexFlag(access, indexed);
            Assert.Equal(new[] { indexed }, EmailOps.GetAllRequireIndexEmailIdsQuery(access));
            // The fed item carries the ItemNew's user and the Contacts list from the contact link.
            var item = Assert.Single(EmailOps.GetEmailsForIndex(access, DBIndexUpdateMethod.Modify));
            Assert.Equal(indexed, item.Id);
            Assert.Equal(userId, item.UserId);
            Assert.Contains(Upper(contactId), item.Contacts);
            // Resets the ItemNew's IndexField from the 1 that New gave it to 0.
            EmailOps.UpdateIndexField(access, indexed);
            Assert.Equal(0, Assert.Single(EmailOps.ReadAllByEmailId(access, indexed)).IndexField);
        }
    }
}
