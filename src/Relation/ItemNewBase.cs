/*
 * Looks up one ItemNew row by item type, item id, user and direction, reusing the inherited
 * EntityDao<ItemNew>.Load. Parameters strips the p_ prefix, so p_itemType fills @itemType. The
 * enums are passed as names to match how Insert stores them.
 */
using System;
using PELDEBEX.ServerCluster.Database;
using PELDEBEX.ServerCluster.Object;

namespace PELDEBEX.ServerCluster.Relation
{
    public class ItemNewBase : EntityDao<ItemNew>
    {
        public const string LoadQuery = @"SELECT * FROM ItemNew
                WHERE ItemType=@itemType AND ItemId=@itemId AND UserId=@userId AND Direction=@direction";

        public static ItemNew Load(Access access, ItemType itemType, Guid itemId, Guid userId, ItemDirection direction)
        {
            var parameters = new Parameters();
            parameters.Add("p_itemType", itemType.ToString());
            parameters.Add("p_itemId", itemId);
            parameters.Add("p_userId", userId);
            parameters.Add("p_direction", direction.ToString());
            return Load(access, LoadQuery, parameters);
        }
    }
}
