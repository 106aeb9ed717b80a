namespace PELDEBEX.ServerCluster.Email
{
    /// <summary>
    /// The names of the parameters of the bulk email queries, each the placeholder that its query reads.
    /// </summary>
    public class DataFieldName
    {
        /// <summary>
        /// Binds as itemId, not id.
        /// </summary>
        public const string Id = "itemId";
        /// <summary>
        /// Named UserId but binds as ownerId.
        /// </summary>
        public const string UserId = "ownerId";
        public const string EmailId = "emailId";
        public const string BulkEmailId = "bulkEmailId";
        public const string EntityType = "entityType";
        public const string EntityId = "entityId";
        public const string ThreadId = "threadId";
        public const string MessageId = "messageId";
        public const string IndexUpdate = "indexUpdate";
        public const string IndexUpdate1 = "indexUpdate1";
        public const string IndexUpdate2 = "indexUpdate2";
    }
}
