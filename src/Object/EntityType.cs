/*
 * Eight entity kinds, which EntityDao writes to the database by name.
 */
namespace PELDEBEX.ServerCluster.Object
{
    public enum EntityType
    {
        Contact,
        Lead,
        Company,
        Project,
        User,
        Team,
        Custom,
        EmailAddress
    }
}
