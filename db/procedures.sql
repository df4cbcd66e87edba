-- Jupiter2003: stored procedures and functions for PostgreSQL 15.
--
-- How the SQL Server stand-in calls a stored procedure (RPC by name, CommandType.StoredProcedure):
-- * Each procedure X is a FUNCTION in schema dbo named as the code names it, unquoted (so
--   spRozliczenie is sprozliczenie). Its arguments are the procedure's input parameters with
--   their T-SQL names without '@', in lower case (@dtOkresOd -> dtokresod), each DEFAULT NULL,
--   so any parameter set works. The stand-in calls it in named notation with the values as
--   untyped literals (or NULL), leaving out the parameters sent as OUTPUT:
--     SELECT * FROM sprozliczenie(id => NULL, idklient => '5', tdane => '<xml/>', ...)
-- * A procedure with OUTPUT parameters returns one row whose columns are those parameters by
--   name in lower case (idout, idkout, idaout): the stand-in answers each OUTPUT parameter with
--   the column of the same lower-cased name, echoed under the exact name the client sent.
--   (A column "return_value", where present, is the return status.)
-- * A procedure called without OUTPUT parameters (spGetSumKsiegowe) returns its rows as the
--   result set the code reads.
-- Functions used in statement text (dbo.WersjaRozliczeniaNew, dbo.CreateAlphanumericSortValue)
-- are ordinary functions in schema dbo.
SET search_path = dbo, public;

-- Rozliczenie: @id NULL wstawia nowe (data utworzenia, cAktywny 't') i zwraca jego id w @idout;
-- inaczej zmienia to rozliczenie, a parametry NULL zostawiają kolumny bez zmian.
CREATE FUNCTION spRozliczenie(id int DEFAULT NULL, idklient int DEFAULT NULL,
    idfirma int DEFAULT NULL, imotorv int DEFAULT NULL, iskryptv int DEFAULT NULL,
    swizzard varchar DEFAULT NULL, irok int DEFAULT NULL, snazwa varchar DEFAULT NULL,
    skomentarz varchar DEFAULT NULL, c_charakter varchar DEFAULT NULL,
    dtokresod timestamp DEFAULT NULL, dtokresdo timestamp DEFAULT NULL, tdane text DEFAULT NULL)
RETURNS TABLE (idout int) LANGUAGE plpgsql AS $$
BEGIN
    IF $1 IS NULL THEN
        INSERT INTO tRozliczenia AS r (idKlient, idFirma, iMotorV, iSkryptV, sWizzard, iRok, sNazwa,
            sKomentarz, cCharakter, dtOkresOd, dtOkresDo, tDane)
        VALUES ($2, $3, $4, $5, $6, $7, $8, $9, $10, $11, $12, $13) RETURNING r.id INTO idout;
    ELSE
        UPDATE tRozliczenia AS r SET idKlient = coalesce($2, r.idKlient),
            idFirma = coalesce($3, r.idFirma), iMotorV = coalesce($4, r.iMotorV),
            iSkryptV = coalesce($5, r.iSkryptV), sWizzard = coalesce($6, r.sWizzard),
            iRok = coalesce($7, r.iRok), sNazwa = coalesce($8, r.sNazwa),
            sKomentarz = coalesce($9, r.sKomentarz), cCharakter = coalesce($10, r.cCharakter),
            dtOkresOd = coalesce($11, r.dtOkresOd), dtOkresDo = coalesce($12, r.dtOkresDo),
            tDane = coalesce($13, r.tDane), dtModyfikacji = now()
        WHERE r.id = $1;
        idout := $1;
    END IF;
    RETURN NEXT;
END $$;
