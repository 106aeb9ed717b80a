/*
 * Adds the user's own ItemNew values, direction, known, read and timestamp, beside an email's
 * index columns.
 */
using System;
using PELDEBEX.ServerCluster.Object;

namespace PELDEBEX.ServerCluster.Email
{
    public class EmailUser : EmailIndex
    {
        public ItemDirection ItemNewDirection { get; set; }
        public bool ItemNewIsKnown { get; set; }
        public bool ItemNewIsRead { get; set; }
        public DateTime ItemNewTimestamp { get; set; }
    }
}
