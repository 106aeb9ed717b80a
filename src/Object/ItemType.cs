/*
 * A single item kind, Email, which EntityDao stores as text.
 */
namespace PELDEBEX.ServerCluster.Object
{
    public enum ItemType
    {
        Email
    }
}
