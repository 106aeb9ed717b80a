/*
 * Reads and writes ItemRelation rows through EntityDao<ItemRelation>. LoadAll returns the
 * relations whose right side is the given item and skips rows flagged IsRemoved. Insert writes a
 * list one row at a time on the caller's Access.
 */
using System;
using System.Collections.Generic;
using PELDEBEX.ServerCluster.Database;
using PELDEBEX.ServerCluster.Object;

namespace PELDEBEX.ServerCluster.Relation
{
    public class ItemRelationOps
    {
        public const string LoadAllByItemQuery = "SELECT * FROM ItemRelation WHERE RightType=@rightType AND RightId=@rightId AND IsRemoved=0";

        public static IList<ItemRelation> LoadAll(Access access, ItemType itemType, Guid rightId)
        {
            var parameters = new Parameters();
            parameters.Add("p_rightType", itemType.ToString());
            parameters.Add("p_rightId", rightId);
            return EntityDao<ItemRelation>.LoadAll(access, LoadAllByItemQuery, parameters);
        }

        public static void Insert(Access access, IList<ItemRelation> itemRelations)
        {
            // Each relation with an empty Id gets a new Guid, written back into the object passed
            // in.
            foreach (var itemRelation in itemRelations)
            {
                EntityDao<ItemRelation>.Insert(access, itemRelation);
            }
        }
    }
}
