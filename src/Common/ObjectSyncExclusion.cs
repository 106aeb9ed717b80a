/*
 * Pairs one entity Guid with three separate flags for excluding add, update and delete.
 */
using System;

namespace PELDEBEX.ServerCluster.Common
{
    public class ObjectSyncExclusion
    {
        public Guid EntityId { get; set; }
        public bool ExcludeAdd { get; set; }
        public bool ExcludeUpdate { get; set; }
        public bool ExcludeDelete { get; set; }
    }
}
