/*
 * Pairs an entity with one email, its send time and direction, as a plain record with no logic.
 */
using System;
using PELDEBEX.ServerCluster.Object;

namespace PELDEBEX.ServerCluster.Email
{
    public class UnrepliedEmail
    {
        public EntityType EntityType { get; set; }
        public Guid EntityId { get; set; }
        public Guid EmailId { get; set; }
        public DateTime SentOn { get; set; }
        public ItemDirection Direction { get; set; }
    }
}
