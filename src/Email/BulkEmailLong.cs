/*
 * Adds no members to BulkEmail, so it carries the same columns under another type.
 */
namespace PELDEBEX.ServerCluster.Email
{
    public class BulkEmailLong : BulkEmail
    {
    }
}
