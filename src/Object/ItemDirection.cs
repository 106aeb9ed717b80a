/*
 * Send, Receive or Both; the queries here pass it by name.
 */
namespace PELDEBEX.ServerCluster.Object
{
    public enum ItemDirection
    {
        Send,
        Receive,
        Both
    }
}
