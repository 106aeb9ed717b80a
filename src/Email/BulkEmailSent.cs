/*
 * Records one delivery of a bulk email to one entity, found by BulkEmailId with EntityType and
 * EntityId, or by ThreadId or MessageId. The IsSent, IsBounced, IsOptedOut and IsReplied flags are
 * what the status summary counts; ReIndexRequired and IndexField take part in the index feed.
 */
using System;
using PELDEBEX.ServerCluster.Object;

namespace PELDEBEX.ServerCluster.Email
{
    public class BulkEmailSent
    {
        public Guid Id { get; set; }
        public Guid BulkEmailId { get; set; }
        public EntityType EntityType { get; set; }
        public Guid EntityId { get; set; }
        public string ToEmailId { get; set; }
        public string ThreadId { get; set; }
        public string MessageId { get; set; }
        public Guid TaskId { get; set; }
        public bool IsSent { get; set; }
        public bool IsBounced { get; set; }
        public bool IsOptedOut { get; set; }
        public bool IsReplied { get; set; }
        public bool ReIndexRequired { get; set; }
        public int IndexField { get; set; }
    }
}
