/*
 * Declares an empty EntityDao subclass bound to Email.
 */
using PELDEBEX.ServerCluster.Database;

namespace PELDEBEX.ServerCluster.Email
{
    public class EmailBase : EntityDao<Email>
    {
    }
}
