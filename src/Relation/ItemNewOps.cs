/*
 * Inserts one ItemNew through EntityDao and returns its id, which is newly made when Id was empty.
 */
using System;
using PELDEBEX.ServerCluster.Database;

namespace PELDEBEX.ServerCluster.Relation
{
    public class ItemNewOps
    {
        public static Guid Insert(Access access, ItemNew itemNew)
        {
            return EntityDao<ItemNew>.Insert(access, itemNew);
        }
    }
}
