/*
 * Static data-access helpers for emails: each method builds a Parameters set, picks a query text
 * from Queries.Email and hands both to EntityDao or Access. Read and ReadByMessageId assemble an
 * EmailLong from the email row plus its item relations and per-user ItemNew rows, and Read also
 * adds attachments. Insert writes that same aggregate back, saving the email first so its id can
 * be stamped onto every child row. ReadAll and ReadTopLatest share ReadAllPrivate, which chooses a
 * query by entity type and then fills in each email's Direction. No state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Linq;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Database;
using PELDEBEX.ServerCluster.Object;
using PELDEBEX.ServerCluster.Relation;
using PELDEBEX.Utils.Common;

namespace PELDEBEX.ServerCluster.Email
{
    public class EmailOps
    {
        #region Query

        /// <summary>
        /// Runs four separate loads keyed by the same email id. Unlike ReadByMessageId, it also
        /// fills Attachments.
        /// </summary>
        public static EmailLong Read(Access access, Guid emailId)
        {
            return new EmailLong
            {
                Email = EntityDao<Email>.Read(access, emailId),
                ItemRelations = ItemRelationOps.LoadAll(access, ItemType.Email, emailId),
                ItemNews = ReadAllByEmailId(access, emailId),
                Attachments = EmailAttachmentOps.LoadAllByEmailId(access, emailId),
            };
        }

        /// <summary>
        /// The direction is sent as its enum name, and top is passed to the LoadAll overload that
        /// limits the row count.
        /// </summary>
        public static IList<EmailUser> ReadRecent(Access access, Guid userId, ItemDirection itemDirection, bool isKnown, int top)
        {
            var parameters = new Parameters();
            var query = Queries.Email.RecentEmailByItemDirectionUserQuery;
            parameters.Add("p_userId", userId);
            parameters.Add("p_itemDirection", itemDirection.ToString());
            parameters.Add("p_isKnown", isKnown);

            return EntityDao.LoadAll<EmailUser>(access, top, query, parameters, 120);
        }

        public static IList<EmailUser> ReadAll(Access access, Guid userId, DateTime timestamp)
        {
            var parameters = new Parameters();
            parameters.Add("p_userId", userId);
            parameters.Add("p_timestamp", timestamp);

            return EntityDao.LoadAll<EmailUser>(access, Queries.Email.LoadAllEmailByUserQuery, parameters, 120);
        }

        /// <summary>
        /// Passes -1 as top, so ReadAllPrivate takes the unlimited LoadAll branch instead of the
        /// paged one.
        /// </summary>
        public static IList<Email> ReadAll(Access access, Entity entity, Entity parentEntity, EntityLevel level, ItemDirection direction, DateTime startTime, DateTime endTime, Guid userId, bool showOwnedEmailOnly)
        {
            return ReadAllPrivate(access, entity, parentEntity, level, direction, startTime, endTime, userId, showOwnedEmailOnly, -1);
        }

        /// <summary>
        /// Branches are tested in order: Custom entity, then an entity with a Custom parent, then
        /// Team at Self level, then EmailAddress, and otherwise the default. Each chosen template
        /// has one format slot that is filled with extra query fragments. NeedJoinEmailRelation is
        /// appended only when direction is not Both.
        /// </summary>
        private static IList<Email> ReadAllPrivate(Access access, Entity entity, Entity parentEntity, EntityLevel level, ItemDirection direction, DateTime startTime, DateTime endTime, Guid userId, bool showOwnedEmailOnly, int top)
        {
            var parameters = new Parameters();
            // These parameters are added in every branch. The parent parameters are added only in
            // the Custom-parent branch.
            parameters.Add("p_entityType", entity.EntityType.ToString());
            parameters.Add("p_entityId", entity.Id);
            parameters.Add("p_emailDirection", direction.ToString());
            parameters.Add("p_startTime", startTime);
            parameters.Add("p_endTime", endTime);
            parameters.Add("p_userId", userId);

            var linksQuery = string.Empty;

            // link custom.
            string query;
            // The Custom branch never appends NeedJoinEmailRelation and leaves linksQuery empty.
            // That is fine because Custom emails get their Direction without running linksQuery.
            if (entity.EntityType == EntityType.Custom)
            {
                var ownedEmails = showOwnedEmailOnly ? string.Format(Queries.Email.OwnedEmails, Guid.Empty) : string.Empty;
                query = string.Format(Queries.Email.EmailsFromEntityQuery, ownedEmails);
            }
            else if (parentEntity != null && parentEntity.EntityType == EntityType.Custom)
            {
                // Only this branch uses the parent-project templates, for both the email query and
                // the relation query.
                parameters.Add("p_parentType", parentEntity.EntityType.ToString());
                parameters.Add("p_parentId", parentEntity.Id);

                var additionalQuery = direction == ItemDirection.Both ? string.Empty : Queries.Email.NeedJoinEmailRelation;
                additionalQuery += showOwnedEmailOnly ? string.Format(Queries.Email.OwnedEmails, Guid.Empty) : string.Empty;

                query = string.Format(Queries.Email.EmailsFromEntityParentProjectQuery, additionalQuery);

                linksQuery = Queries.Email.ItemRelationsFromEntityParentProjectQuery;
            }
            else if (entity.EntityType == EntityType.Team && level == EntityLevel.Self)
            {
                // Team reaches this branch only at Self level. A Team at any other level falls
                // through to the else branch, which happens to build the same texts.
                var additionalQuery = direction == ItemDirection.Both ? string.Empty : Queries.Email.NeedJoinEmailRelation;
                additionalQuery += showOwnedEmailOnly ? string.Format(Queries.Email.OwnedEmails, Guid.Empty) : string.Empty;
                query = string.Format(Queries.Email.EmailsFromEntityQuery, additionalQuery);
                linksQuery = Queries.Email.ItemRelationsFromEntityQuery;
            }
            else if (entity.EntityType == EntityType.EmailAddress)
            {
                // The EmailAddress branch ignores showOwnedEmailOnly in the email query, and its
                // Direction is later forced to Send.
                var additionalQuery = direction == ItemDirection.Both ? string.Empty : Queries.Email.NeedJoinEmailRelation;
                query = string.Format(Queries.Email.UnknownEmailsOfEmailAddress, additionalQuery);
            }
            else
            {
                var additionalQuery = direction == ItemDirection.Both ? string.Empty : Queries.Email.NeedJoinEmailRelation;
                additionalQuery += showOwnedEmailOnly ? string.Format(Queries.Email.OwnedEmails, Guid.Empty) : string.Empty;
                query = string.Format(Queries.Email.EmailsFromEntityQuery, additionalQuery);
                linksQuery = Queries.Email.ItemRelationsFromEntityQuery;
            }

            if (showOwnedEmailOnly)
            {
                // Wraps whichever links query was chosen. For Custom and EmailAddress it wraps an
                // empty string, but the result is never executed for those types.
                linksQuery = string.Format(Queries.Email.OwnedEmailLinks, linksQuery, Guid.Empty);
            }

            IList<Email> emailList;

            // ReadTopLatest's latestNumber arrives here. A value of 0 or less falls through to the
            // unlimited load.
            if (top > 0)
            {
                access.Query(query, parameters, outOfRangeCacheMinutes: 120);
                // Loads rows from offset 0 up to top; the total count from the out argument is
                // discarded.
                emailList = access.LoadList<Email>(true, 0, top, out _);
            }
            else
            {
                emailList = EntityDao<Email>.LoadAll(access, query, parameters, 120);
            }

            // Direction is not stored with the email row, so it is filled in here. Custom and
            // EmailAddress emails are always marked Send, and a specific requested direction is
            // copied onto every email.
            if (entity.EntityType == EntityType.Custom || entity.EntityType == EntityType.EmailAddress)
            {
                foreach (var email in emailList)
                {
                    email.Direction = ItemDirection.Send;
                }
            }
            else if (direction != ItemDirection.Both)
            {
                foreach (var email in emailList)
                {
                    email.Direction = direction;
                }
            }
            else
            {
                // Only for Both are the relation rows loaded, keyed by RightId. Insert stamps each
                // relation's RightId with the email id, which is why the lookup uses RightId.
                var emailIdDirectionMap = EntityDao<ItemRelation>
                    .LoadAll(access, linksQuery, parameters, 120)
                    .ToLookup(x => x.RightId, x => x.Direction);

                foreach (var email in emailList)
                {
                    var directions = emailIdDirectionMap[email.Id].Distinct().ToList();
                    // Example: relations Send and Send give the distinct list [Send], so the email
                    // is marked Send. Send plus any other direction gives two entries, so it is
                    // marked Both. An email with no relation rows gets an empty sequence from the
                    // lookup, count 0, and is also marked Both.
                    email.Direction = directions.Count == 1 ? directions[0] : ItemDirection.Both;
                }
            }

            return emailList;
        }

        /// <summary>
        /// Runs a team pass and then a user pass over the same rows. Each pass has its own fresh
        /// dictionary, but both share the unreplied set, so the user pass can remove an id the team
        /// pass added if that id appears under a user entity before a reply.
        /// </summary>
        public static ISet<Guid> ReadAllUnreplied(Access access, Guid userId, DateTime sentOnAfter)
        {
            var parameters = new Parameters();
            parameters.Add("p_userId", userId);
            parameters.Add("p_sentOnAfter", sentOnAfter);

            var dbEmails = EntityDao.LoadAll<UnrepliedEmail>(access, Queries.Email.LoadAllUnrepliedEmailByUserQuery, parameters, 120);
            ISet<Guid> unreplied = new HashSet<Guid>();

            // team
            {
                var lastId2Emails = new Dictionary<Guid, IList<Guid>>();
                ReadUnrepliedFromDbEmails(EntityType.Team, dbEmails, lastId2Emails, unreplied);
            }

            // user
            {
                var lastId2Emails = new Dictionary<Guid, IList<Guid>>();
                ReadUnrepliedFromDbEmails(EntityType.User, dbEmails, lastId2Emails, unreplied);
            }

            return unreplied;
        }

        /// <summary>
        /// The result depends on the row order returned by the query. For each entity, a Send row
        /// adds its email id, and any other direction removes every id seen so far for that entity.
        /// Example for one entity: Send A, Send B, reply C, Send D gives {A,B}, then the reply
        /// clears A and B, then D is added, leaving {D}. The per-entity list is never cleared, so a
        /// later reply removes all earlier ids again; removing an absent id does nothing.
        /// </summary>
        private static void ReadUnrepliedFromDbEmails(EntityType entityType, IList<UnrepliedEmail> dbEmails,
            IDictionary<Guid, IList<Guid>> lastId2Emails, ISet<Guid> unreplied)
        {
            foreach (var dbEmail in dbEmails)
            {
                if (dbEmail.EntityType != entityType)
                {
                    continue;
                }

                if (!lastId2Emails.TryGetValue(dbEmail.EntityId, out var emails))
                {
                    emails = new List<Guid>();
                    lastId2Emails.Add(dbEmail.EntityId, emails);
                }

                if (dbEmail.Direction == ItemDirection.Send)
                {
                    unreplied.Add(dbEmail.EmailId);
                }
                else
                {
                    foreach (var email in emails)
                    {
                        unreplied.Remove(email);
                    }
                }

                emails.Add(dbEmail.EmailId);
            }
        }

        public static IList<Email> ReadTopLatest(Access access, Entity entity, Entity parentEntity, EntityLevel level, ItemDirection direction, Guid userId, int latestNumber, bool showOwnedEmailOnly)
        {
            // SqlDateTime.MinValue is the smallest value SQL datetime accepts. DateTime.MinValue
            // falls outside that range.
            DateTime startTime = SqlDateTime.MinValue.Value;
            DateTime endTime = DateTime.MaxValue;

            return ReadAllPrivate(access, entity, parentEntity, level, direction, startTime, endTime, userId, showOwnedEmailOnly, latestNumber);
        }

        /// <summary>
        /// The item type is sent as the enum name of ItemType.Email.
        /// </summary>
        public static IList<ItemNew> ReadAllByEmailId(Access access, Guid emailId)
        {
            var parameters = new Parameters();
            var query = Queries.Email.ReadAllByEmailIdQuery;
            parameters.Add("p_itemId", emailId);
            parameters.Add("p_itemType", ItemType.Email.ToString());

            return EntityDao.LoadAll<ItemNew>(access, query, parameters, 120);
        }

        #endregion Query

        #region Insert

        /// <summary>
        /// An empty id means a new email, and the id returned by the insert is written back. Any
        /// other id updates the existing row. In both cases relations and attachments go through
        /// their insert calls. Each collection must be non-null, because foreach over null throws.
        /// </summary>
        public static Guid Insert(Access access, EmailLong emailLong)
        {
            if (emailLong.Email.Id == Guid.Empty)
            {
                emailLong.Email.Id = EntityDao<Email>.Insert(access, emailLong.Email);
            }
            else
            {
                EntityDao<Email>.Update(access, emailLong.Email);
            }

            foreach (var itemRelation in emailLong.ItemRelations)
            {
                // The email id must be final before the children are written, which is why the
                // email is saved first.
                itemRelation.RightId = emailLong.Email.Id;
            }

            ItemRelationOps.Insert(access, emailLong.ItemRelations);

            foreach (var itemNew in emailLong.ItemNews)
            {
                itemNew.ItemId = emailLong.Email.Id;
                // Looks up an existing ItemNew by type, item, user and direction. ItemType comes
                // from the caller and is not set here.
                var itemNewEntity = ItemNewBase.Load(access, itemNew.ItemType, itemNew.ItemId, itemNew.UserId, itemNew.Direction);
                if (itemNewEntity != null)
                {
                    // IsKnown is only copied while the stored value is false, so it is never
                    // turned back from true to false. IsRead is always overwritten.
                    if (!itemNewEntity.IsKnown)
                    {
                       itemNewEntity.IsKnown = itemNew.IsKnown;
                    }

                    itemNewEntity.IsRead = itemNew.IsRead;

                    EntityDao<ItemNew>.Update(access, itemNewEntity);
                }
                else
                {
                    ItemNewOps.Insert(access, itemNew);
                }
            }

            foreach (var emailAttachment in emailLong.Attachments)
            {
                emailAttachment.EmailId = emailLong.Email.Id;
                EntityDao<EmailAttachment>.Insert(access, emailAttachment);
            }

            return emailLong.Email.Id;
        }

        #endregion Insert

        #region Other

        /// <summary>
        /// The same message id can match several rows, so a list is returned.
        /// </summary>
        public static IList<Email> FindEmailByMessageId(Access access, string messageId)
        {
            var parameters = new Parameters();
            var query = Queries.Email.EmailsFromMessageIdQuery;
            parameters.Add("p_messageId", messageId);
            return EntityDao<Email>.LoadAll(access, query, parameters, 120);
        }

        /// <summary>
        /// Loads the emails whose index field matches the given update method.
        /// </summary>
        /// <param name="access"></param>
        /// <param name="indexUpdate"></param>
        /// <returns></returns>
        public static IList<EmailIndex> GetEmailsForIndex(Access access, DBIndexUpdateMethod indexUpdate)
        {
            // The timing scope is labelled with the update method and ends when the using block
            // exits, after LoadAll returns.
            using (new MeasureExecutionTime($"{indexUpdate}-GetEmailsForIndex"))
            {
                var parameters = new Parameters();
                var query = Queries.Email.EmailIndexItemLoadByIndexUpdateQuery;

                // The index field is matched against the enum name.
                parameters.Add("p_field", indexUpdate.ToString());

                return EntityDao.LoadAll<EmailIndex>(access, query, parameters, 300);
            }
        }

        public static bool IsMessageIdExists(Access access, string messageId)
        {
            // Loads every matching email only to test whether the count is non-zero.
            var emails = FindEmailByMessageId(access, messageId);

            return emails.Count != 0;
        }

        public static EmailLong ReadByMessageId(Access access, string messageId)
        {
            // With several matches, the first row returned is used. Attachments is not filled,
            // unlike Read.
            var emails = FindEmailByMessageId(access, messageId);

            if (emails.Count == 0)
            {
                return null;
            }

            return new EmailLong
            {
                Email = emails[0],
                ItemRelations = ItemRelationOps.LoadAll(access, ItemType.Email, emails[0].Id),
                ItemNews = ReadAllByEmailId(access, emails[0].Id),
            };
        }

        public static Email ReadEmailByBinaryFileId(Access access, Guid binaryFileId)
        {
            var parameters = new Parameters();
            var query = Queries.Email.EmailsFromBinaryFileIdQuery;
            parameters.Add("p_binaryFileId", binaryFileId);

            return EntityDao<Email>.Load(access, query, parameters);
        }

        public static void UpdateIndexField(Access access, Guid id)
        {
            var query = Queries.Email.UpdateIndexField;

            var parameters = new Parameters();
            parameters.Add("p_itemId", id);
            // Marks the item's index field with the DoneAll name.
            parameters.Add("p_field", DBIndexUpdateMethod.DoneAll.ToString());
            access.ExecuteCommand(query, parameters);
        }

        public static Guid GetEmailIdByMessageId(Access access, string messageId)
        {
            var parameters = new Parameters();
            // Reuses the message-id query text but reads the result as a Guid.
            var query = Queries.Email.EmailsFromMessageIdQuery;
            parameters.Add("p_messageId", messageId);

            return EntityDao.Load<Guid>(access, query, parameters);
        }

        public static IList<Guid> GetAllRequireIndexEmailIdsQuery(Access access)
        {
            var query = Queries.Email.GetAllRequireIndexEmailIdsQuery;

            var parameters = new Parameters();
            // Sends both the DoneAll and the Updating names for the query to compare against.
            parameters.Add("p_field", DBIndexUpdateMethod.DoneAll.ToString());
            parameters.Add("p_Index", DBIndexUpdateMethod.Updating.ToString());

            return EntityDao.LoadAll<Guid>(access, query, parameters, 120);
        }

        public static void SetReIndexFlag(Access access, Guid itemId)
        {
            var query = Queries.Email.SetReIndexFlag;

            var parameters = new Parameters();
            parameters.Add("p_itemId", itemId);

            access.ExecuteCommand(query, parameters);
        }

        public static IList<EmailUser> ReadAllUnknownByEmailAddress(Access access, Guid userId, string emailAddress)
        {
            var parameters = new Parameters();
            parameters.Add("p_userId", userId);
            parameters.Add("p_emailAddress", emailAddress);

            // Sends the raw address string together with the user id.
            return EntityDao.LoadAll<EmailUser>(access, Queries.Email.ReadAllUnknownByEmailAddressQuery, parameters, 120);
        }

        public static Guid GetOwnerId(Access access, Guid itemId)
        {
            var query = Queries.Email.GetOwnerIdQuery;

            var parameters = new Parameters();
            parameters.Add("p_itemId", itemId);

            return EntityDao.Load<Guid>(access, query, parameters);
        }

        #endregion Other
    }
}
