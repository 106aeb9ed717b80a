/*
 * Declares an empty EntityDao subclass bound to BulkEmailSent.
 */
using PELDEBEX.ServerCluster.Database;

namespace PELDEBEX.ServerCluster.Email
{
    public class BulkEmailSentBase : EntityDao<BulkEmailSent>
    {
    }
}
