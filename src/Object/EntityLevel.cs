/*
 * An enum with the single value Self, numbered 0.
 */
namespace PELDEBEX.ServerCluster.Object
{
    public enum EntityLevel
    {
        Self
    }
}
