namespace PELDEBEX.ServerCluster.Email
{
    /// <summary>
    /// The conditions on BulkEmailSent that the bulk email figures count.
    /// </summary>
    public class FieldName
    {
        /// <summary>
        /// Each value is a WHERE condition on BulkEmailSent, spliced into the {0} of the bulk email
        /// count queries.
        /// </summary>
        public const string EmailSent = "IsSent = 1";
        public const string EmailBounced = "IsBounced = 1";
        public const string EmailOptOut = "IsOptedOut = 1";
        public const string EmailReplied = "IsReplied = 1";
    }
}
