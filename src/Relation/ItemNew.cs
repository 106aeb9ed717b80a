/*
 * One row of the ItemNew table. EntityDao<ItemNew> maps each property to the column of the same
 * name and stores enum properties by name. An empty Id is filled on insert.
 */
using System;
using PELDEBEX.ServerCluster.Object;

namespace PELDEBEX.ServerCluster.Relation
{
    public class ItemNew
    {
        public Guid Id { get; set; }
        public ItemType ItemType { get; set; }
        public Guid ItemId { get; set; }
        public Guid UserId { get; set; }
        public ItemDirection Direction { get; set; }
        public bool IsKnown { get; set; }
        public bool IsRead { get; set; }
        public bool IsRemoved { get; set; }
        public DateTime Timestamp { get; set; }
        public int IndexField { get; set; }
    }
}
