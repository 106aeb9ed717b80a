/*
 * Adds no members to ObjectSyncExclusion; only its type differs.
 */
namespace PELDEBEX.ServerCluster.Common
{
    public class OutlookSyncExclusion : ObjectSyncExclusion
    {
    }
}
