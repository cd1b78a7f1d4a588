-- Tags the shop database once: adds the DALREVO_ShopDbTag database property, which
-- GetShopDbIdentsAsync reads back, when the database does not have it yet.
SET NOCOUNT ON;

IF NOT EXISTS (
	SELECT 1
	FROM sys.extended_properties AS ep
	WHERE ep.class_desc = 'DATABASE' AND ep.[name] = N'DALREVO_ShopDbTag'
)
BEGIN
	DECLARE @tag nvarchar(50) = CONVERT( nvarchar(50), NEWID() );

	EXEC sys.sp_addextendedproperty @name = N'DALREVO_ShopDbTag', @value = @tag;
END;
