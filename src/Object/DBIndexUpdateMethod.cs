/*
 * Four enum values, Modify through DoneAll, numbered 0 to 3.
 */
namespace PELDEBEX.ServerCluster.Object
{
    public enum DBIndexUpdateMethod
    {
        Modify,
        Updating,
        Done,
        DoneAll
    }
}
