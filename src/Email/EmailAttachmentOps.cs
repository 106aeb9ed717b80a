/*
 * Loads all attachments for one email id through EntityDao<EmailAttachment>.LoadAll, using an
 * access that the caller passes in and that stays open afterwards, so the caller controls its
 * lifetime.
 */
using System;
using System.Collections.Generic;
using Dap = PELDEBEX.ServerCluster.Database;
using Q = PELDEBEX.ServerCluster.Email.Queries.EmailAttachment;

namespace PELDEBEX.ServerCluster.Email
{
    public class EmailAttachmentOps
    {
        public static IList<EmailAttachment> LoadAllByEmailId(Dap.Access access, Guid emailId)
        {
            Dap.Parameters parms = new Dap.Parameters();
            parms.Add(DataFieldName.EmailId, emailId);
            return Dap.EntityDao<EmailAttachment>.LoadAll(access, Q.LoadByEmailId, parms);
        }
    }
}
