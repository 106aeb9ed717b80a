/*
 * Extends Email with what the index reads attach to each message: owner, item type, known and read
 * state, and text lists of attachments, contacts, company, opportunities, cases and projects,
 * which the tests show as XML.
 */
using System;
using PELDEBEX.ServerCluster.Object;

namespace PELDEBEX.ServerCluster.Email
{
    public class EmailIndex : Email
    {
        public string Attachments { get; set; }
        public Guid UserId { get; set; }
        public ItemType ItemType { get; set; }
        public bool IsKnown { get; set; }
        public DateTime Timestamp { get; set; }
        public bool IsRead { get; set; }
        public string Contacts { get; set; }
        public string Company { get; set; }
        public string Opportunities { get; set; }
        public string Cases { get; set; }
        public string Projects { get; set; }
    }
}
