-- Updates one repair order in dbo.RO when its row version still matches @rowVersion, and returns the
-- row as it is now with the old status and row version; no row when it has changed meanwhile.
-- Parameters: @csGuid, @licNo, @rowVersion, @status, @milage, @mileageIn, @writer (NULL keeps the
-- current value).
SET NOCOUNT ON;

UPDATE r
SET
	r.[STATUS]  = COALESCE( @status   , r.[STATUS]  ),
	r.MILAGE    = COALESCE( @milage   , r.MILAGE    ),
	r.MileageIn = COALESCE( @mileageIn, r.MileageIn ),
	r.WRITER    = COALESCE( @writer   , r.WRITER    )
OUTPUT
	deleted.[STATUS]                      AS Status_Old,
	@rowVersion                           AS RowVersion_Dto,
	CONVERT( bigint, deleted.ROVERSION )  AS RowVersion_Old_Int64,
	inserted.CSGUID                       AS RO_CSGUID,
	inserted.LICNO                        AS RO_LICNO,
	inserted.row_GUID                     AS RO_row_GUID,
	CONVERT( bigint, inserted.ROVERSION ) AS RO_RowVersion_Int64,
	inserted.RECOMENDS                    AS RO_RECOMENDS,
	inserted.COMMENTS                     AS RO_COMMENTS,
	inserted.CONCERNS                     AS RO_CONCERNS,
	inserted.FTNotes                      AS RO_FTNotes,
	inserted.RO_NO                        AS RO_RO_NO,
	inserted.CUST_NO                      AS RO_CUST_NO,
	inserted.VEH_NO                       AS RO_VEH_NO,
	inserted.WRITER                       AS RO_WRITER,
	inserted.PRIMARYTECH                  AS RO_PRIMARYTECH,
	inserted.[STATUS]                     AS RO_STATUS,
	inserted.REC_status                   AS RO_REC_status,
	inserted.MILAGE                       AS RO_MILAGE,
	inserted.MileageIn                    AS RO_MileageIn
FROM
	dbo.RO AS r
WHERE
	r.CSGUID = @csGuid
	AND r.LICNO = @licNo
	AND CONVERT( bigint, r.ROVERSION ) = @rowVersion;
