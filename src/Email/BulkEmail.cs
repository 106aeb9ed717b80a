/*
 * Holds one bulk email as a plain record with no logic, whose settable properties can take rows
 * mapped by column name. The tests save one with Name, OwnerId, OrganizationId, SubType and
 * ApprovalStatus, load it back by owner or by ItemTag category, and expect one whose
 * ApprovalStatus is "Pending" to be left out of the index feed. The nullable properties take rows
 * whose columns are empty.
 */
using System;

namespace PELDEBEX.ServerCluster.Email
{
    public class BulkEmail
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public Guid OwnerId { get; set; }
        public Guid OrganizationId { get; set; }
        public string SubType { get; set; }
        public string ApprovalStatus { get; set; }
        public bool IsApproved { get; set; }
        public string BodyHtml { get; set; }
        public string Attachments { get; set; }
        public string Contacts { get; set; }
        public string Mappings { get; set; }
        public Guid? MetadataDefinitionSetId { get; set; }
        public int MetadataSetGroupingFlags { get; set; }
        public string MetadataValue { get; set; }
        public Guid? SourceBulkEmailId { get; set; }
        public Guid? OriginalDataId { get; set; }
        public Guid? SyncId { get; set; }
        public DateTime? SyncedOn { get; set; }
        public Guid? RevisionIdOnPublish { get; set; }
        public Guid? RevisionId { get; set; }
        public DateTime? Time { get; set; }
        public Guid CreatedBy { get; set; }
        public DateTime CreatedOn { get; set; }
        public Guid ModifiedBy { get; set; }
        public DateTime ModifiedOn { get; set; }
        public bool IsRemoved { get; set; }
    }
}
