/*
 * Holds one stored email: its MessageId, by which an email already stored is found again, the
 * sender and recipient lists, subject, bodies and headers. Direction is marked NotMapped, so it
 * stays out of the column mapping; reads for an entity fill it with Send, Receive or Both.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using PELDEBEX.ServerCluster.Object;

namespace PELDEBEX.ServerCluster.Email
{
    public class Email
    {
        public Guid Id { get; set; }
        public DateTime SentOn { get; set; }
        public string MessageId { get; set; }
        public string ConversationId { get; set; }
        public string EmailFrom { get; set; }
        public string EmailTo { get; set; }
        public string Cc { get; set; }
        public string Bcc { get; set; }
        public string Subject { get; set; }
        public string ContentType { get; set; }
        public string BodyPlain { get; set; }
        public string BodyHtml { get; set; }
        public string Headers { get; set; }
        public bool IsRemoved { get; set; }
        public bool ReIndexRequired { get; set; }

        [NotMapped]
        public ItemDirection Direction { get; set; }
    }
}
