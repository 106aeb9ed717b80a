/*
 * Holds the SQL text for the email data layer as string fields, grouped in nested classes: emails
 * with their per-user ItemNew rows, attachments, Outlook headers, sync exclusions, bulk emails and
 * sent bulk messages. Values use named parameters such as @userId, which the caller binds. Several
 * strings have a {0} slot that the caller fills with String.Format before running them.
 * NeedJoinEmailRelation, OwnedEmails and OwnedEmailLinks are fragments shaped to drop into those
 * slots. Many queries skip rows whose IsRemoved flag is set instead of expecting them to be gone.
 */
namespace PELDEBEX.ServerCluster.Email
{
    /// <summary>
    /// The nested classes hold nothing but query strings, so callers reach a query as
    /// Queries.Email.Name, Queries.BulkEmails.Name and so on.
    /// </summary>
    public class Queries
    {
        public class Email
        {
			public const string ReadAllUnknownByEmailAddressQuery = @"
                SELECT  E.*, Direction ItemNewDirection, IsKnown ItemNewIsKnown,
                        IsRead ItemNewIsRead,
                        I.Timestamp ItemNewTimestamp
                FROM    Email E, ItemNew I
                WHERE   UserId=@userId AND ItemType='Email' AND I.IsKnown = 0 AND I.IsRemoved = 0 AND ItemId=E.Id
                        AND (E.EmailFrom like '%' + @emailAddress + '%' OR E.EmailTo like '%' + @emailAddress + '%')
            ";

			public const string LoadAllEmailByUserQuery = @"
               SELECT  E.*, Direction ItemNewDirection, IsKnown ItemNewIsKnown,
                        IsRead ItemNewIsRead, I.Timestamp ItemNewTimestamp
               FROM ItemNew I
               Left Join Email E
               On E.Id = I.ItemId
               WHERE UserId=@userId AND ItemType='Email' AND
                     E.SentOn>@timestamp AND I.IsRemoved=0
            ";

			/// <summary>
			/// Lists each relation that ties a known, not removed email of the user to an entity,
			/// sorted by LeftType, LeftId, then SentOn. Each entity's emails therefore come back
			/// together in send order. The WHERE tests on E and R drop rows where either join found
			/// nothing.
			/// </summary>
			public const string LoadAllUnrepliedEmailByUserQuery = @"
                Select  R.LeftType EntityType, R.LeftId EntityId, E.Id EmailId, E.SentOn, R.Direction From ItemNew I
                Left Join Email E
                On I.ItemId = E.Id
                Left Join ItemRelation R
                On R.RightId = E.Id
                where I.UserId=@userId And I.ItemType='Email' And I.IsKnown=1 And I.IsRemoved=0
                    And E.SentOn>@sentOnAfter And E.IsRemoved=0
                    And R.IsRemoved=0 order by LeftType, LeftId, SentOn
                ";

			public static readonly string ReadAllByEmailIdQuery =
                "SELECT * FROM ItemNew WHERE ItemId=@itemId AND ItemType=@itemType";

			/// <summary>
			/// {0} sits right after the entity match, so a fragment such as NeedJoinEmailRelation
			/// or OwnedEmailLinks can add more conditions on IR or E. The time window is half-open:
			/// with endTime equal to startTime plus one day, an email sent exactly at endTime
			/// belongs to the next window.
			/// </summary>
			public const string EmailsFromEntityQuery = @"
                SELECT DISTINCT E.*
                FROM ItemRelation IR
                Left Join Email E
                ON E.Id=IR.RightId
                WHERE IR.LeftType=@entityType AND IR.LeftId=@entityId{0}
                      AND IR.IsRemoved=0 AND IR.RightType = 'Email'
                      AND E.SentOn >= @startTime AND E.SentOn < @endTime
                ORDER BY E.SentOn DESC
            ";

			/// <summary>
			/// Uses the same filters as EmailsFromEntityQuery but returns the relation rows
			/// themselves, has no {0} slot and no ordering.
			/// </summary>
			public const string ItemRelationsFromEntityQuery = @"
                SELECT DISTINCT IR.*
                FROM ItemRelation IR
                LEFT JOIN Email E
                ON E.Id=IR.RightId
                WHERE IR.LeftType=@entityType AND IR.LeftId=@entityId
                      AND IR.IsRemoved=0 AND IR.RightType = 'Email'
                      AND E.SentOn >= @startTime AND E.SentOn < @endTime
            ";
            
            public const string EmailsFromCompanyDeepQuery = @"
                Select DISTINCT E.* From ItemRelation IR
                Left Join  Email E
                ON E.Id = IR.RightId
                Left Join
                (
                    Select ER.RightType EntityType,ER.RightId EntityId From EntityRelation ER
                    Left Join Contact C
                    ON ER.RightId = C.Id
                    Where ER.Type='Business' And ER.LeftType='Company' And ER.LeftId=@entityId And ER.RightType='Contact' 
                    And ER.IsRemoved=0 And C.IsRemoved=0 And C.OwnerId=@userId
                    UNION
                    Select ER.RightType EntityType,ER.RightId EntityId From EntityRelation ER
                    Left Join SharedEntity SE
                    ON ER.RightId = SE.EntityId
                    Where ER.Type='Business' And ER.LeftType='Company' And ER.LeftId=@entityId And ER.RightType='Contact' 
                    And ER.IsRemoved=0 And SE.EntityType='Contact' And SE.IsRemoved=0 And SE.UserId=@userId
                    UNION
                    Select 'Company' EntityType, @entityId EntityId
                ) Entity
                ON IR.Leftid = Entity.EntityId
                Where IR.IsRemoved = 0 AND IR.LeftType= Entity.EntityType And IR.RightType='Email'{0}
                      AND E.SentOn >= @startTime AND E.SentOn < @endTime
                ORDER BY E.SentOn DESC
            ";

			/// <summary>
			/// Has the same entity set and filters as EmailsFromCompanyDeepQuery but returns the
			/// ItemRelation rows, with no {0} slot and no ordering.
			/// </summary>
			public const string ItemRelationsFromCompanyDeepQuery = @"
                Select DISTINCT IR.* From ItemRelation IR
                Left Join  Email E
                ON E.Id = IR.RightId
                Left Join
                (
                    Select ER.RightType EntityType,ER.RightId EntityId From EntityRelation ER
                    Left Join Contact C
                    ON ER.RightId = C.Id
                    Where ER.Type='Business' And ER.LeftType='Company' And ER.LeftId=@entityId And ER.RightType='Contact' 
                    And ER.IsRemoved=0 And C.IsRemoved=0 And C.OwnerId=@userId
                    UNION
                    Select ER.RightType EntityType,ER.RightId EntityId From EntityRelation ER
                    Left Join SharedEntity SE
                    ON ER.RightId = SE.EntityId
                    Where ER.Type='Business' And ER.LeftType='Company' And ER.LeftId=@entityId And ER.RightType='Contact' 
                    And ER.IsRemoved=0 And SE.EntityType='Contact' And SE.IsRemoved=0 And SE.UserId=@userId
                    UNION
                    Select 'Company' EntityType, @entityId EntityId
                ) Entity
                ON IR.Leftid = Entity.EntityId
                Where IR.IsRemoved = 0 AND IR.LeftType= Entity.EntityType And IR.RightType='Email'
                      AND E.SentOn >= @startTime AND E.SentOn < @endTime
            ";

            /// <summary>
            /// Finds emails through OpportunityToEmail rather than through ItemRelation. The IR
            /// join exists so that {0} fragments written against IR, such as the direction filter,
            /// still apply. It also means only emails with a not removed relation are kept.
            /// </summary>
            public const string EmailsFromOpportunityQuery = @"
                Select DISTINCT E.*
                from OpportunityToEmail OE 
                Left Join Email E ON OE.EmailId = E.Id
                Left Join ItemRelation IR ON E.Id = IR.RightId
                where OE.OpportunityId = @entityId
                and IR.IsRemoved = 0
                {0}
                AND E.SentOn >= @startTime AND E.SentOn < @endTime
                ORDER BY E.SentOn DESC
            ";

			public const string EmailsFromEntityParentProjectQuery = @"SELECT DISTINCT E.*
                FROM ItemRelation IRP
                LEFT JOIN Email E
                ON E.Id=IRP.RightId
                LEFT JOIN ItemRelation IR
                ON E.Id=IR.RightId
                WHERE IRP.LeftType=@parentType AND IRP.LeftId=@parentId
                      AND IRP.IsRemoved=0 AND IRP.RightType = 'Email'
                      AND IR.LeftType=@entityType AND IR.LeftId=@entityId
                      AND IR.IsRemoved=0 AND IR.RightType = 'Email'{0}
                      AND E.SentOn >= @startTime AND E.SentOn < @endTime
                ORDER BY E.SentOn DESC
            ";

            /// <summary>
            /// Returns the entity-side relation rows for the same parent-and-entity intersection,
            /// with no {0} slot and no ordering.
            /// </summary>
            public const string ItemRelationsFromEntityParentProjectQuery = @"SELECT DISTINCT IR.*
                FROM ItemRelation IRP
                LEFT JOIN Email E
                ON E.Id=IRP.RightId
                LEFT JOIN ItemRelation IR
                ON E.Id=IR.RightId
                WHERE IRP.LeftType=@parentType AND IRP.LeftId=@parentId
                      AND IRP.IsRemoved=0 AND IRP.RightType = 'Email'
                      AND IR.LeftType=@entityType AND IR.LeftId=@entityId
                      AND IR.IsRemoved=0 AND IR.RightType = 'Email'
                      AND E.SentOn >= @startTime AND E.SentOn < @endTime
            ";

            /// <summary>
            /// Uses the same parent-and-entity intersection written with comma joins. It has no
            /// time window, so every matching email comes back, newest first.
            /// </summary>
            public const string LatestEmailsFromEntityParentProjectQuery = @"
                SELECT	DISTINCT E.*
                FROM		Email E, ItemRelation A, ItemRelation B
                WHERE	A.LeftType=@parentType AND A.LeftId=@parentId AND 
                            A.IsRemoved=0 AND A.RightType = 'Email' AND 
                            B.LeftType=@entityType AND B.LeftId=@entityId AND 
                            B.IsRemoved=0 AND B.RightType = 'Email' AND
                            E.Id=A.RightId AND E.Id=B.RightId 
                ORDER BY	E.SentOn DESC
            ";

            /// <summary>
            /// Repeats LatestEmailsFromEntityParentProjectQuery with the half-open SentOn window
            /// added and no {0} slot for a direction fragment.
            /// </summary>
            public const string EmailsFromEntityParentWithoutDirectionQuery = @"
                SELECT	DISTINCT E.*
                FROM		Email E, ItemRelation A, ItemRelation B
                WHERE	A.LeftType=@parentType AND A.LeftId=@parentId AND 
                            A.IsRemoved=0 AND A.RightType = 'Email' AND 
                            B.LeftType=@entityType AND B.LeftId=@entityId AND 
                            B.IsRemoved=0 AND B.RightType = 'Email' AND
                            E.Id=A.RightId AND E.Id=B.RightId AND 
                            E.SentOn >= @startTime AND E.SentOn < @endTime
                ORDER BY	E.SentOn DESC
            ";

			/// <summary>
			/// There is no IsRemoved filter, so removed emails and several rows sharing one
			/// MessageId can all come back.
			/// </summary>
			public static readonly string EmailsFromMessageIdQuery =
				"SELECT Email.* FROM Email WHERE Email.MessageId=@messageId";

			public static readonly string EmailIdsFromMessageIdQuery =
				"SELECT Id FROM Email WHERE Email.MessageId=@messageId";

			/// <summary>
			/// The inner join yields one row per matching attachment. Both the email and the
			/// attachment must be not removed.
			/// </summary>
			public static readonly string EmailsFromBinaryFileIdQuery =
				@"SELECT Email.* FROM Email
                    INNER JOIN EmailAttachment on Email.Id=EmailAttachment.EmailId
                    WHERE EmailAttachment.BinaryFileId=@binaryFileId  AND Email.IsRemoved=0  AND EmailAttachment.IsRemoved = 0 ";

			/// <summary>
			/// Builds one index row per email flagged with ReIndexRequired=1, joined with its
			/// ItemNew rows. Each FOR XML PATH subquery turns related rows into a single XML string
			/// column (attachments, contact or lead links, company links, opportunities, cases,
			/// projects). That column is NULL when there are no related rows, so readers must
			/// accept a missing fragment.
			/// </summary>
			public static readonly string EmailIndexItemLoadByIndexUpdateQuery =
                @"SELECT E.Id, E.SentOn, E.MessageId, E.ConversationId, E.EmailFrom, E.EmailTo, E.Cc, E.Bcc, E.Subject,
                        E.ContentType, E.BodyPlain, E.BodyHtml, E.Headers, Attachments = (
                        SELECT a.FileName as FileName, a.ContentId as ContentId
                        FROM EmailAttachment a
                        WHERE a.IsRemoved = 0 AND E.Id = a.EmailId FOR XML PATH ('Attachment'), root ('Attachments')),

                        I.UserId, I.ItemType, I.Direction, I.IsKnown, I.Timestamp, I.IsRead,
                        Contacts = (
                        SELECT c.LeftType as EntityType, c.LeftId as EntityID
                        FROM ItemRelation c WHERE c.RightID = E.Id AND c.RightType = 'Email' AND c.IsRemoved = 0
                        AND (c.LeftType = 'contact' OR c.LeftType = 'Lead') FOR XML PATH ('EmailMappings'), root ('Mappings')),
                        
                        Company = (
                        Select ComEntity.EntityType,ComEntity.ID EntityId From
                        (Select COM.LeftType EntityType,COM.LeftId ID,COM.RightType ChildType,COM.RightId ChildId from ItemRelation COM 
                        Where COM.Type='Email' And COM.RightType='Email' And COM.Status='Active' And COM.IsRemoved=0
                        Union Select Con.RightType EntityType,Con.RightId ID,Con.Lefttype,Con.LeftId from ItemRelation Con 
                        Where Con.Type='Business' And Con.LeftType='Company' And Con.RightType='Contact' And Con.Status='Active' And Con.IsRemoved=0 ) ComEntity
                        Left join ItemRelation Com 
                        On ComEntity.ChildId=Com.RightId Where ComEntity.ChildType='Email' And E.Id=Com.RightId 
                        for xml path('EmailCompanyRelation'),root('CompanyRelation')),
                        
                        Opportunities = ( SELECT OTE.OpportunityId as EntityID, 'Opportunity' as EntityType
                        FROM OpportunityToEmail OTE WHERE OTE.EmailID = E.Id
                        FOR XML PATH ('EmailOpportunityMappings'), root ('OpportunityMappings')),
                        
                        Cases = (
                        Select CaTe.CaseId  as EntityID, 'Case' as EntityType
                        From CaseToEmail CaTe WHERE CaTe.EmailId = E.Id
                        FOR XML PATH ('EmailCasesMappings'), root ('CasesMappings')),
                        
                        Projects = (
                        Select ItR.LeftID as EntityId, ItR.LeftType as EntityType
                        From ItemRelation ItR
                        WHERE ItR.IsRemoved = 0 AND ItR.LeftType = 'Project' AND ItR.RightID = E.Id 
                        FOR XML PATH ('EmailProjectMappings'), root ('ProjectMapping'))
                        FROM Email E INNER Join ItemNew I ON E.Id = I.ItemId
						WHERE ReIndexRequired = 1";
            
            /// <summary>
            /// Clears IndexField on the ItemNew rows of one email. It does not touch the
            /// ReIndexRequired flag on Email.
            /// </summary>
            public static string UpdateIndexField = "UPDATE ItemNew SET IndexField=0 WHERE ItemType='Email' AND ItemId=@itemId";
            
            /// <summary>
            /// Sets the flag that EmailIndexItemLoadByIndexUpdateQuery and
            /// GetAllRequireIndexEmailIdsQuery select on.
            /// </summary>
            public static string SetReIndexFlag = "UPDATE Email SET ReIndexRequired=1 WHERE Id=@itemId";
            
            public static string GetAllRequireIndexEmailIdsQuery =
                @"Select Id from Email Where ReIndexRequired = 1";

            public static string EmailByItemDirectionUserQuery = 
                @"SELECT * FROM (
	                SELECT 
                        E.Id, 
                        E.SentOn,
                        E.MessageId,
                        E.ConversationId, 
                        E.EmailFrom, 
                        E.EmailTo, 
                        E.Cc,
                        E.Bcc, 
                        E.Subject, 
                        E.ContentType, 
                        E.BodyPlain, 
                        E.BodyHtml, 
                        E.Headers, 
                        Attachments = (SELECT a.FileName as FileName, a.ContentId as ContentId
                            FROM EmailAttachment a WHERE a.IsRemoved = 0 AND E.Id = a.EmailId 
                            FOR XML PATH ('Attachment'), root ('Attachments')), 
                        I.UserId, 
                        I.ItemType, 
                        I.Direction, 
                        I.IsKnown, 
                        I.Timestamp, 
                        I.IsRead,
                        Contacts = (SELECT c.LeftType as EntityType, c.LeftId as EntityID
                            FROM ItemRelation c WHERE c.RightID = E.Id AND c.RightType = 'Email' AND c.IsRemoved = 0
                            AND (c.LeftType = 'contact' OR c.LeftType = 'Lead') FOR XML PATH ('EmailMappings'), root ('Mappings')),
                        
                        Company = (Select ComEntity.EntityType,ComEntity.ID EntityId From
                        (Select COM.LeftType EntityType,COM.LeftId ID,COM.RightType ChildType,COM.RightId ChildId 
                        from ItemRelation COM 
                        Where COM.Type='Email' And COM.RightType='Email' And COM.Status='Active' And COM.IsRemoved=0
                        Union Select Con.RightType EntityType,Con.RightId ID,Con.Lefttype,Con.LeftId from ItemRelation Con 
                        Where Con.Type='Business' And Con.LeftType='Company' And Con.RightType='Contact' And Con.Status='Active' And Con.IsRemoved=0 ) ComEntity
                        Left join ItemRelation Com 
                        On ComEntity.ChildId=Com.RightId 
                        Where ComEntity.ChildType='Email' And E.Id=Com.RightId 
                        for xml path('EmailCompanyRelation'),root('CompanyRelation')),
                        
                        Opportunities = (SELECT OTE.OpportunityId as EntityID, 'Opportunity' as EntityType
                        FROM OpportunityToEmail OTE WHERE OTE.EmailID = E.Id
                        FOR XML PATH ('EmailOpportunityMappings'), root ('OpportunityMappings')),
                        
                        Cases = (Select CaTe.CaseId  as EntityID, 'Case' as EntityType
                        From CaseToEmail CaTe WHERE CaTe.EmailId = E.Id
                        FOR XML PATH ('EmailCasesMappings'), root ('CasesMappings')),
                        
                        Projects = (Select ItR.LeftID as EntityId, ItR.LeftType as EntityType
                        From ItemRelation ItR
                        WHERE ItR.IsRemoved = 0 AND ItR.LeftType = 'Project' AND ItR.RightID = E.Id 
                        FOR XML PATH ('EmailProjectMappings'), root ('ProjectMapping'))
                    FROM Email E INNER Join ItemNew I ON E.Id = I.ItemId 
                    WHERE {0}) AS Emails
                    ORDER BY Emails.SentOn DESC 
                    OFFSET @Skip ROWS FETCH NEXT @Take ROWS ONLY";

            /// <summary>
            /// Looks up the user of the email's ItemNew row. One row comes back for each ItemNew
            /// entry of that email.
            /// </summary>
            public static string GetOwnerIdQuery = "Select UserId from ItemNew Where ItemType = 'Email' AND ItemId=@itemId";
            
            /// <summary>
            /// Top {0} is filled in by String.Format, so the row count is part of the SQL text, not
            /// a bound parameter. Attachments are listed only when their BinaryFile exists and is
            /// not deleted. The NOT IN subquery leaves out emails that a User is linked to by an
            /// active BulkEmail relation, so bulk sends do not appear among the recent emails.
            /// </summary>
            public static string RecentEmailByItemDirectionUserQuery =
                @"Select Top {0} * FROM (
	            	    SELECT 
	                        E.Id, 
	                        E.SentOn,
	                        E.MessageId,
	                        E.ConversationId, 
	                        E.EmailFrom, 
	                        E.EmailTo, 
	                        E.Cc,
	                        E.Bcc, 
	                        E.Subject, 
	                        E.ContentType, 
	                        E.BodyPlain, 
	                        E.BodyHtml, 
	                        E.Headers, 
	                        Attachments = (SELECT a.FileName as FileName, a.ContentId as ContentId
	                            From EmailAttachment a
	                            Left Join BinaryFile B
	                            on a.BinaryFileId = b.Id
	                            WHERE a.IsRemoved = 0 AND B.Deleted = 0
                                AND E.Id = a.EmailId FOR XML PATH ('Attachment'), root ('Attachments')), 
	                        I.UserId, 
	                        I.ItemType, 
	                        I.Direction, 
	                        I.IsKnown, 
	                        I.Timestamp, 
	                        I.IsRead,
	                        Contacts = (SELECT c.LeftType as EntityType, c.LeftId as EntityID
	                            FROM ItemRelation c WHERE c.RightID = E.Id AND c.RightType = 'Email' AND c.IsRemoved = 0
	                            AND (c.LeftType = 'contact' OR c.LeftType = 'Lead') FOR XML PATH ('EmailMappings'), root ('Mappings')),
	                        Opportunities = (SELECT OTE.OpportunityId as EntityID, 'Opportunity' as EntityType
	                        FROM OpportunityToEmail OTE WHERE OTE.EmailID = E.Id
	                        FOR XML PATH ('EmailOpportunityMappings'), root ('OpportunityMappings')),
	                       
	                        Cases = (Select CaTe.CaseId  as EntityID, 'Case' as EntityType
	                        From CaseToEmail CaTe WHERE CaTe.EmailId = E.Id
	                        FOR XML PATH ('EmailCasesMappings'), root ('CasesMappings')),
	                        
	                        Projects = (Select ItR.LeftID as EntityId, ItR.LeftType as EntityType
	                        From ItemRelation ItR
	                        WHERE ItR.IsRemoved = 0 AND ItR.LeftType = 'Project' AND ItR.RightID = E.Id 
	                        FOR XML PATH ('EmailProjectMappings'), root ('ProjectMapping')),
	                        Company = (Select ComEntity.EntityType,ComEntity.ID EntityId From
                        (Select COM.LeftType EntityType,COM.LeftId ID,COM.RightType ChildType,COM.RightId ChildId 
                        from ItemRelation COM 
                        Where COM.Type='Email' And COM.RightType='Email' And COM.Status='Active' And COM.IsRemoved=0
                        Union Select Con.RightType EntityType,Con.RightId ID,Con.Lefttype,Con.LeftId from ItemRelation Con 
                        Where Con.Type='Business' And Con.LeftType='Company' And Con.RightType='Contact' And Con.Status='Active' And Con.IsRemoved=0 ) ComEntity
                        Left join ItemRelation Com 
                        On ComEntity.ChildId=Com.RightId 
                        Where ComEntity.ChildType='Email' And E.Id=Com.RightId 
                        for xml path('EmailCompanyRelation'),root('CompanyRelation'))
	                    FROM Email E INNER Join ItemNew I ON E.Id = I.ItemId 
	                    WHERE UserId = @userId AND ItemType = 'Email' AND I.Direction = @itemDirection AND I.IsKnown = @isKnown
	                    AND E.Id NOT IN (  SELECT B.EmailId EMAILID FROM (SELECT A.EmailId, RANK() OVER (ORDER BY A.SentOn ASC) AS RANK
                        FROM (
                        SELECT DISTINCT Eml.Id EmailId, Eml.SentOn FROM
                        ItemRelation IR
                        Left Join Email Eml
                        On Eml.Id = IR.RightId
                        WHERE IR.RightType ='Email' And IR.LeftType = 'User' 
                        And IR.Type='BulkEmail' AND Ir.IsRemoved=0 AND Eml.IsRemoved=0) as A) As B) ) AS Emails
	                    ORDER BY Emails.SentOn DESC";

            public const string NeedJoinEmailRelation = " AND IR.Direction=@emailDirection";

            public const string OwnedEmails = @"
                      AND E.Id IN (SELECT ItemId FROM ItemNew WHERE UserId=@userId AND ItemType='Email' AND IsRemoved=0)";

            /// <summary>
            /// Keeps a {0} at its front so that a fragment can be formatted in first.
            /// String.Format(OwnedEmailLinks, NeedJoinEmailRelation) gives the direction filter
            /// followed by the ownership filter, and that result then fills the {0} of an email
            /// query.
            /// </summary>
            public const string OwnedEmailLinks = "{0}" + OwnedEmails;

            /// <summary>
            /// Built once when the type initializes. The Replace puts the unknown-email ownership
            /// filter after the {0} slot but keeps {0} in place, so callers can still format a
            /// further fragment in before running the query.
            /// </summary>
            public static readonly string UnknownEmailsOfEmailAddress = EmailsFromEntityQuery.Replace("{0}", @"{0}
                      AND E.Id IN (SELECT ItemId FROM ItemNew WHERE UserId=@userId AND ItemType='Email' AND IsKnown=0 AND IsRemoved=0)");
		}

        public class EmailAttachment
        {
			/// <summary>
			/// Only attachments that are not removed are returned for the email.
			/// </summary>
			public const string LoadByEmailId = @"SELECT * FROM EmailAttachment WHERE EmailId=@emailId AND IsRemoved=0";
		}

        public class EmailHeader
        {
			/// <summary>
			/// A header is matched by user together with the Outlook entry id and store id, so the
			/// same entry id in another store gives a different row.
			/// </summary>
			public const string LoadByEntryIdQuery = @"SELECT * FROM EmailHeader WHERE UserId = @userId AND OutlookEntryId=@outlookEntryId
                    AND OutlookStoreId=@outlookStoreId AND IsRemoved=0";

            public const string LoadAllByUserIdQuery = @"SELECT * FROM EmailHeader WHERE UserId = @userId AND IsRemoved=0";

			/// <summary>
			/// The first branch produces rows for the user's emails that have no EmailHeader row of
			/// any user. It fills the Outlook columns with NULL, LastSync with a constant,
			/// IsDeleted 0 and Type 1. The second branch returns the user's not removed headers,
			/// with MessageId and SentOn taken from the email. UNION removes duplicate rows across
			/// the two branches.
			/// </summary>
			public const string LoadAllQuery = @"SELECT NULL OutlookEntryId, NULL OutlookFolderId, NULL OutlookStoreId, '1753-1-1 00:00:00' LastSync, 
                '1753-1-1 00:00:00' LastSyncExternal, 0 IsDeleted, 1 Type,
                Email.Id, MessageId, SentOn ModifiedOn 
                FROM Email
                Inner Join ItemNew
                ON Email.Id = ItemNew.ItemId
                WHERE ItemType = 'Email' AND ItemNew.IsRemoved=0
                    AND UserId=@userId AND ItemId NOT IN
                    (
                        SELECT EmailId FROM EmailHeader
                    )
                UNION
                SELECT eh.OutlookEntryId, eh.OutlookFolderId, eh.OutlookStoreId, eh.LastSync, 
                    eh.LastSyncExternal, eh.IsDeleted, eh.Type, eh.EmailId Id, e.MessageId, 
                    e.SentOn ModifiedOn 
                FROM EmailHeader eh
                LEFT JOIN Email e ON eh.EmailId = e.Id WHERE UserId = @userId AND eh.IsRemoved=0";

			/// <summary>
			/// Same header lookup keyed by the email id instead of the Outlook ids.
			/// </summary>
			public const string LoadByEmailIdQuery = @"SELECT * FROM EmailHeader WHERE UserId=@userId AND EmailId=@emailId AND IsRemoved=0";

			/// <summary>
			/// Unlike LoadByEntryIdQuery, this lookup ignores the store id, so it can return
			/// headers from several stores.
			/// </summary>
			public const string LoadByOutlookEntryIdQuery = @"SELECT * FROM EmailHeader WHERE UserId = @userId AND OutlookEntryId = @outlookEntryId AND IsRemoved=0";
		}
        
        public class EmailSyncExclusions
        {
			/// <summary>
			/// Returns only the entity id and the three exclude flags of each not removed exclusion
			/// the user has.
			/// </summary>
			public const string LoadAllQuery = @"
                Select EntityId,ExcludeAdd,ExcludeUpdate,ExcludeDelete From EmailSyncExclusion where UserId=@userId And IsRemoved=0
                ";

			public const string LoadbyUserIdAndEntityId = @"Select * From EmailSyncExclusion where UserId=@userId and EntityId=@entityId And IsRemoved=0";
		}

        public class EmailSyncOutlookExclusions
        {
			/// <summary>
			/// Same shape as EmailSyncExclusions.LoadAllQuery, but read from the Outlook exclusion
			/// table.
			/// </summary>
			public const string LoadAllQuery = @"
                Select EntityId,ExcludeAdd,ExcludeUpdate,ExcludeDelete From EmailSyncOutlookExclusion where UserId=@userId And IsRemoved=0
                ";

			public const string LoadbyUserIdAndEntityId = @"Select * From EmailSyncOutlookExclusion where UserId=@userId and EntityId=@entityId And IsRemoved=0";
		}

        public class BulkEmails
        {
			/// <summary>
			/// The derived table only filters by owner, and the outer query sorts by Id.
			/// </summary>
			public static string BulkEmailsByUserIdQuery =
                @"SELECT * FROM (SELECT * FROM BulkEmail WHERE OwnerId = @ownerId 
                ) as B ORDER BY B.Id";

			/// <summary>
			/// {0} receives a comma-separated list of tag ids written into the SQL text. The IT1
			/// join ignores ItemType, so the second IN condition requires the matched tag to also
			/// be tagged on this item as a BulkEmail. DISTINCT returns each bulk email once even
			/// when several tags match.
			/// </summary>
			public static string BulkEmailLongFromCategoryIdsQuery =
                @"SELECT DISTINCT BE1.*

						FROM BulkEmail as BE1
                        LEFT JOIN ItemTag as IT1 ON BE1.id = IT1.ItemId

                        WHERE  IT1.TagId in ({0})
                        AND IT1.TagId in ( select TagId from ItemTag IT2 where IT2.ItemID = BE1.Id and IT2.ItemType = 'BulkEmail')
                    ";

			/// <summary>
			/// Only BE columns are selected, so the left joins only change the row count: one row
			/// per BulkEmailSent of the bulk email, or a single row when it has none.
			/// </summary>
			public static string BulkEmailLongFromBulkEmailId =
                @"SELECT BE.*, BE.id Id
						FROM BulkEmail as BE
                        LEFT JOIN BulkEmailSent as BES ON BE.Id = BES.BulkEmailId 
                        LEFT JOIN BulkEmailTask BT ON BES.TaskId = BT.TaskId
                        WHERE be.Id=@bulkEmailId";

			public static string GetBulkEmailMessageCount =
                  @"SELECT COUNT(*) FROM BulkEmailSent WHERE BulkEmailId= @bulkEmailId";
			
            /// <summary>
            /// {0} is the caller's whole condition on BulkEmailSent, for example a status test.
            /// </summary>
            public const string GetBulkEmailStatusCount = "SELECT COUNT(*) FROM BulkEmailSent WHERE {0}";

			public const string GetBulkEmailStatusCountId = "SELECT COUNT(*) FROM BulkEmailSent WHERE {0} AND BulkEmailId = @bulkEmailid";
		}

        public class BulkEmailSents
        {
			public static string BulkEmailSentFromBulkEmailAndEntityQuery =
				@"SELECT * FROM BulkEmailSent WHERE BulkEmailId=@bulkEmailId AND EntityId=@entityId";

			public static string BulkEmailSentFromThreadIdQuery =
				@"SELECT * FROM BulkEmailSent WHERE ThreadId=@threadId";

			public static string BulkEmailSentFromMessageIdQuery =
				@"SELECT * FROM BulkEmailSent WHERE MessageId LIKE '%'+@messageId+'%'";

			/// <summary>
			/// Builds index rows for sent bulk messages flagged for reindexing, joined with their
			/// approved BulkEmail of SubType BulkEmail. The owner's name comes from User, and the
			/// address and tax columns come from OrganizationAddress. Several columns are returned
			/// as empty strings. DISTINCT collapses repeated rows that the left joins produce.
			/// </summary>
			public static string BulkEmailSentIndexItemFromIndexUpdateQuery =
                @"SELECT DISTINCT BES.Id, BES.ThreadId, BES.ToEmailId Email, BES.MessageId, U.Name as UserName, OrganizationName, OrganizationAddress, OrganizationAddress2,
                    OrganizationAddress3, OrganizationAddress4, CompanyUrl, CompanyUrl2, RegistrationNumber, 
					RegisteredOffice, ValueAddedTaxNumber, ServiceTaxNumber, GoodsAndServicesTaxNumber, IndustryTaxNumber, '' CategoryIds,

                    BEC.Attachments, BEC.Contacts, BEC.CreatedBy, BEC.CreatedOn, BEC.Mappings, BEC.MetadataDefinitionSetId,
                    BEC.MetadataSetGroupingFlags,BEC.MetadataValue, BEC.ModifiedBy, BEC.ModifiedOn, 
					BEC.Name, BEC.OrganizationId, '' OrganizationName1, BEC.OwnerId, 
					'' OwnerId1, BEC.SourceBulkEmailId, BEC.IsApproved, BEC.IsRemoved, 
					BEC.OriginalDataId, BEC.ApprovalStatus, BEC.SyncId, BEC.SyncedOn, BEC.RevisionIdOnPublish,
                    BEC.RevisionId, BEC.BodyHtml, BEC.SubType, BEC.Time, '' BodyText

                    FROM [dbo].[BulkEmailSent] as BES
                    INNER JOIN [dbo].[BulkEmail] as BEC ON BES.BulkEmailId = BEC.Id
                    LEFT JOIN [User] U on U.Id = BEC.OwnerId
                    LEFT JOIN OrganizationAddress OA on OA.OrganizationId = BEC.OrganizationId
                    WHERE ReIndexRequired = 1 AND BEC.ApprovalStatus = 'Approved' AND BEC.SubType = 'BulkEmail'";

            /// <summary>
            /// Clears IndexField on one sent row. ReIndexRequired is changed only by SetReIndexFlag
            /// below.
            /// </summary>
            public static string UpdateIndexField = "UPDATE BulkEmailSent SET IndexField=0 WHERE Id=@itemId";
            
            public static string SetReIndexFlag = "UPDATE BulkEmailSent SET ReIndexRequired=1 WHERE Id=@itemId";

			public static string BulkEmailSentFromBulkEmailIdQuery =
				@"SELECT * FROM BulkEmailSent WHERE BulkEmailId=@bulkEmailId";
			
            /// <summary>
            /// The test on T1.Status drops sent rows that have no task, so only rows whose task is
            /// Done and that are flagged for reindexing are listed.
            /// </summary>
            public static string GetAllRequireIndexBulkEmailSentIdsQuery =
                @"Select BS.Id from BulkEmailSent BS
                Left Join BulkEmailTask T
                On BS.TaskId = T.TaskId
                Left Join Task T1
                On T.TaskId = T1.Id
                Where T1.Status = 'Done' and ReIndexRequired = 1";
		}
	}
}
