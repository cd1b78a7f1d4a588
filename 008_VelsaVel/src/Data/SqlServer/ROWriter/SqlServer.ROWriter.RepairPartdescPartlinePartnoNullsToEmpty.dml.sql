-- Maintenance: sets NULL part descriptions, lines and numbers in dbo.Parts to empty text.
SET NOCOUNT ON;

UPDATE dbo.Parts SET PARTDESC = N'' WHERE PARTDESC IS NULL;
UPDATE dbo.Parts SET PARTLINE = N'' WHERE PARTLINE IS NULL;
UPDATE dbo.Parts SET PARTNO   = N'' WHERE PARTNO   IS NULL;
