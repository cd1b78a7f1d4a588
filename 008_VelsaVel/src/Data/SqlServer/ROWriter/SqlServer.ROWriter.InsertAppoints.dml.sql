-- Inserts one appointment into dbo.Appoint for an existing customer and vehicle, and returns the
-- inserted row. Parameters: @custNo, @vehNo, @date, @time, @hours, @descLines, @subject, @status.
SET NOCOUNT ON;

DECLARE @csGuid uniqueidentifier, @licNo int;

SELECT @csGuid = c.CSGUID, @licNo = c.LICNO
FROM dbo.Customer AS c
WHERE c.CUST_NO = @custNo;

IF @csGuid IS NULL
	THROW 2601001, N'No dbo.Customer row has the given CUST_NO.', 1;

IF NOT EXISTS ( SELECT 1 FROM dbo.Vehicle AS v WHERE v.VEH_NO = @vehNo AND v.CUST_NO = @custNo )
	THROW 2601002, N'No dbo.Vehicle row has the given VEH_NO for the customer.', 1;

INSERT INTO dbo.Appoint ( CUST_NO, VEH_NO, CSGUID, LICNO, row_GUID, [DATE], [TIME], HOURS, DESC_LINES, Subject, [Status] )
OUTPUT
	inserted.CUST_NO                      AS Appoint_CUST_NO,
	inserted.VEH_NO                       AS Appoint_VEH_NO,
	inserted.CSGUID                       AS Appoint_CSGUID,
	inserted.LICNO                        AS Appoint_LICNO,
	inserted.row_GUID                     AS Appoint_row_GUID,
	CONVERT( bigint, inserted.ROVERSION ) AS RowVersion_New_Int64,
	inserted.[DATE]                       AS Appoint_DATE,
	inserted.HOURS                        AS Appoint_HOURS,
	inserted.[TIME]                       AS Appoint_TIME,
	inserted.DESC_LINES                   AS Appoint_DESC_LINES,
	inserted.Subject                      AS Appoint_Subject,
	inserted.[Status]                     AS Appoint_Status
VALUES ( @custNo, @vehNo, @csGuid, @licNo, NEWID(), @date, @time, @hours, @descLines, @subject, @status );
