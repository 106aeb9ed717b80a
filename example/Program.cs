// The caller's part, as the rest of the cluster plays it: points Access at the SQL Server stand-in on a new
// SQLite file, applies the schema, stores an email and a bulk email and prints what the database gives back.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PELDEBEX.ServerCluster.Database;
using PELDEBEX.ServerCluster.Email;
using PELDEBEX.ServerCluster.Object;
using PELDEBEX.ServerCluster.Relation;
using PELDEBEX.ServerCluster.Stubs;

// Both settings are static on Access and are set before the first Access.NewAccess below, so each
// block opens against this factory and this file.
Access.ProviderFactory = SqlServerStandIn.Instance;
// A fresh Guid in the file name gives each run its own empty database file in the temp folder, so
// the schema is always applied to a new database.
Access.ConnectionString = "Data Source=" + Path.Combine(Path.GetTempPath(), $"peldebex-example-{Guid.NewGuid()}.db");

var userId = Guid.NewGuid();
var contactId = Guid.NewGuid();

using (var access = Access.NewAccess(Access.DefaultTransactionLevel))
{
    // Schema.sql is read from the Database folder beside the built program and run as one command
    // with no parameters, so null is passed.
    access.ExecuteCommand(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Database", "Schema.sql")), null);

    // The email, its relations, its ItemNew entry and its attachment all go through one
    // EmailOps.Insert call on the same access.
    EmailOps.Insert(access, new EmailLong
    {
        Email = new Email { MessageId = "<offer-1@example.com>", SentOn = DateTime.Now, EmailFrom = "anna@example.com", EmailTo = "me@example.com", Subject = "Your offer", BodyPlain = "Yes, please." },
        ItemRelations = new List<ItemRelation> { new ItemRelation { LeftType = EntityType.Contact, LeftId = contactId, RightType = ItemType.Email, Direction = ItemDirection.Receive, Type = "Email", Status = "Active" } },
        ItemNews = new List<ItemNew> { new ItemNew { ItemType = ItemType.Email, UserId = userId, Direction = ItemDirection.Receive, IsKnown = true, Timestamp = DateTime.Now } },
        Attachments = new List<EmailAttachment> { new EmailAttachment { FileName = "order.pdf", ContentId = "order" } },
    });
}

// The read-back uses a second access, opened after the first one has been disposed.
using (var access = Access.NewAccess(Access.DefaultTransactionLevel))
{
    var email = EmailOps.ReadByMessageId(access, "<offer-1@example.com>");
    // Indexing [0] relies on at least one relation and one ItemNew coming back; an empty list
    // would throw ArgumentOutOfRangeException.
    Console.WriteLine($"Email {email.Email.MessageId}: \"{email.Email.Subject}\" from {email.Email.EmailFrom}, linked to {email.ItemRelations[0].LeftType} {email.ItemRelations[0].LeftId}, new for user {email.ItemNews[0].UserId}");
    Console.WriteLine($"  attachments: {string.Join(", ", EmailAttachmentOps.LoadAllByEmailId(access, email.Email.Id).Select(a => a.FileName))}");

    Console.WriteLine("Recent received emails:");
    // userId is the same user as on the ItemNew inserted above.
    foreach (var recent in EmailOps.ReadRecent(access, userId, ItemDirection.Receive, true, 10))
    {
        Console.WriteLine($"  {recent.SentOn:yyyy-MM-dd HH:mm} {recent.Subject} contacts: {recent.Contacts}");
    }
}

// These two are used as instances and take no Access, unlike EmailOps and EmailAttachmentOps.
var bulkEmailOps = new BulkEmailOps();
var bulkEmailSentOps = new BulkEmailSentOps();
// The id returned by Save becomes the BulkEmailId of both recipient rows below.
var bulkEmailId = bulkEmailOps.Save(new BulkEmail { Name = "Winter offer", OwnerId = userId, SubType = "BulkEmail", ApprovalStatus = "Approved", CreatedOn = DateTime.Now, ModifiedOn = DateTime.Now });
bulkEmailSentOps.Save(new BulkEmailSent { BulkEmailId = bulkEmailId, EntityType = EntityType.Contact, EntityId = contactId, ToEmailId = "anna@example.com", IsSent = true, IsReplied = true });
// Only anna's row sets IsReplied; bob's row leaves it at its default of false.
bulkEmailSentOps.Save(new BulkEmailSent { BulkEmailId = bulkEmailId, EntityType = EntityType.Contact, EntityId = Guid.NewGuid(), ToEmailId = "bob@example.com", IsSent = true });

Console.WriteLine($"Bulk email \"{bulkEmailOps.Read(bulkEmailId).Name}\":");
// Each key/value pair of the summary is printed on its own line.
foreach (var figure in bulkEmailOps.GetBulkEmailStatusSummary(bulkEmailId))
{
    Console.WriteLine($"  {figure.Key}: {figure.Value}");
}
