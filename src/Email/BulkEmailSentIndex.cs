/*
 * Widens BulkEmail with what the index feed joins onto each sent record: the recipient's ThreadId,
 * Email and MessageId, the owner's UserName, and the organization's names, addresses, web
 * addresses and tax numbers. In the tests GetBulkEmailSentsForIndex returns these with Id set to
 * the sent record's Id, Name to the bulk email's, UserName from the User table and
 * OrganizationAddress from the OrganizationAddress table.
 */
namespace PELDEBEX.ServerCluster.Email
{
    public class BulkEmailSentIndex : BulkEmail
    {
        public string ThreadId { get; set; }
        public string Email { get; set; }
        public string MessageId { get; set; }
        public string UserName { get; set; }
        public string OrganizationName { get; set; }
        public string OrganizationAddress { get; set; }
        public string OrganizationAddress2 { get; set; }
        public string OrganizationAddress3 { get; set; }
        public string OrganizationAddress4 { get; set; }
        public string CompanyUrl { get; set; }
        public string CompanyUrl2 { get; set; }
        public string RegistrationNumber { get; set; }
        public string RegisteredOffice { get; set; }
        public string ValueAddedTaxNumber { get; set; }
        public string ServiceTaxNumber { get; set; }
        public string GoodsAndServicesTaxNumber { get; set; }
        public string IndustryTaxNumber { get; set; }
        public string CategoryIds { get; set; }
        public string OrganizationName1 { get; set; }
        public string OwnerId1 { get; set; }
        public string BodyText { get; set; }
    }
}
