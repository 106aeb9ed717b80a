/*
 * Links one email to one binary file by EmailId and BinaryFileId, with the file's name and content
 * id.
 */
using System;

namespace PELDEBEX.ServerCluster.Email
{
    public class EmailAttachment
    {
        public Guid Id { get; set; }
        public Guid EmailId { get; set; }
        public Guid BinaryFileId { get; set; }
        public string FileName { get; set; }
        public string ContentId { get; set; }
        public bool IsRemoved { get; set; }
    }
}
