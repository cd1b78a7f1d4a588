-- Adds one labor line from dbo.Labor_Op to an open repair order in dbo.RO, and returns the inserted
-- dbo.Labor row. Parameters: @roCSGUID, @licNo, @roNo, @laborCat, @laborOp, @text, @declined,
-- @undeclined, @priceDollars, @timeHours. The error numbers are the ones LaborItemInsertError names.
SET NOCOUNT ON;

DECLARE @recStatus int;

SELECT @recStatus = r.REC_status
FROM dbo.RO AS r
WHERE r.CSGUID = @roCSGUID AND r.LICNO = @licNo AND r.RO_NO = @roNo;

IF @@ROWCOUNT = 0
	THROW 2601001, N'No dbo.RO row has the given CSGUID, LICNO and RO_NO.', 1;

IF @recStatus IS NULL
	THROW 2601007, N'The dbo.RO row has no REC_status.', 1;

IF @recStatus = 0
	THROW 2601002, N'The dbo.RO row is closed.', 1;

IF @declined = 1 AND @undeclined = 1
	THROW 2601003, N'A labor line cannot be both declined and undeclined.', 1;

DECLARE @descLines nvarchar(max), @rate money, @charge money;

SELECT @descLines = lo.DESC_LINES, @rate = lo.RATE, @charge = lo.CHARGE
FROM dbo.Labor_Op AS lo
WHERE lo.CATAGORY = @laborCat AND lo.LABOR_OP = @laborOp AND lo.LICNO = @licNo;

IF @@ROWCOUNT = 0
	THROW 2601004, N'No dbo.Labor_Op row has the given CATAGORY and LABOR_OP.', 1;

DECLARE @itemNo nvarchar(10) = (
	SELECT CONVERT( nvarchar(10), COUNT(*) + 1 )
	FROM dbo.Labor AS l
	WHERE l.CSGUID = @roCSGUID AND l.LICNO = @licNo
);

INSERT INTO dbo.Labor ( ROWID, CREATED, row_GUID, CSGUID, LICNO, RO_NO, ITEM_NO, CATAGORY, LABOR_OP, DESC_LINES, RATE, CHARGE, HOURS, DECLINED )
OUTPUT
	inserted.ROWID,
	inserted.CREATED,
	inserted.row_GUID,
	inserted.CSGUID,
	inserted.LICNO,
	CONVERT( bigint, inserted.ROVERSION ) AS ROVERSION_Int64,
	inserted.LaborID,
	inserted.ITEM_NO,
	inserted.DESC_LINES
VALUES (
	NEWID(), GETDATE(), NEWID(), @roCSGUID, @licNo, @roNo, @itemNo, @laborCat, @laborOp,
	COALESCE( @text, @descLines, N'' ), @rate, COALESCE( @priceDollars, @charge ), @timeHours,
	CASE WHEN @declined = 1 THEN 1 ELSE 0 END
);
