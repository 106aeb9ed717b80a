/*
 * An ObjectSyncExclusion for email, kept per user with an Id and a removed flag.
 */
using System;
using PELDEBEX.ServerCluster.Common;

namespace PELDEBEX.ServerCluster.Email
{
    public class EmailSyncExclusion : ObjectSyncExclusion
    {
        public Guid Id { get; set; }
        public Guid UserId { get; set; }
        public bool IsRemoved { get; set; }
    }
}
