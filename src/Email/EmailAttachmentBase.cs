/*
 * Declares an empty EntityDao subclass bound to EmailAttachment.
 */
using Dap = PELDEBEX.ServerCluster.Database;

namespace PELDEBEX.ServerCluster.Email
{
    public class EmailAttachmentBase : Dap.EntityDao<EmailAttachment>
    {
    }
}
