/*
 * One ItemRelation row, mapped column per property by EntityDao: an entity on the left, given by
 * type and id, linked to an item on the right. Enums are stored by name.
 */
using System;
using PELDEBEX.ServerCluster.Object;

namespace PELDEBEX.ServerCluster.Relation
{
    public class ItemRelation
    {
        public Guid Id { get; set; }
        public EntityType LeftType { get; set; }
        public Guid LeftId { get; set; }
        public ItemType RightType { get; set; }
        public Guid RightId { get; set; }
        public ItemDirection Direction { get; set; }
        public string Type { get; set; }
        public string Status { get; set; }
        public bool IsRemoved { get; set; }
    }
}
