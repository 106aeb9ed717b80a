/*
 * Pairs an EntityType with a Guid id; it carries no behaviour.
 */
using System;

namespace PELDEBEX.ServerCluster.Object
{
    public class Entity
    {
        public EntityType EntityType { get; set; }
        public Guid Id { get; set; }
    }
}
