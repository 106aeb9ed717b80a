/*
 * Adds nothing to EmailSyncExclusion; it is the same exclusion under another type.
 */
namespace PELDEBEX.ServerCluster.Email
{
    public class EmailSyncOutlookExclusion : EmailSyncExclusion
    {
    }
}
