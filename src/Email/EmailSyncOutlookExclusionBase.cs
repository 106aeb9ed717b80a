using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Database;

namespace PELDEBEX.ServerCluster.Email
{
    /// <summary>
    /// Represents email sync exclusions.
    /// </summary>
    public class EmailSyncOutlookExclusionBase : EntityDao<EmailSyncOutlookExclusion>
    {
    }
}
