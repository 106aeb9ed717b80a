/*
 * Bundles an email with its relations, per-user ItemNew rows and attachments, so EmailOps.Insert
 * stores them together and Read returns them.
 */
using System.Collections.Generic;
using PELDEBEX.ServerCluster.Relation;

namespace PELDEBEX.ServerCluster.Email
{
    public class EmailLong
    {
        public Email Email { get; set; }
        public IList<ItemRelation> ItemRelations { get; set; }
        public IList<ItemNew> ItemNews { get; set; }
        public IList<EmailAttachment> Attachments { get; set; }
    }
}
