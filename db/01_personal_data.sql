-- Personal data (Anagrafiche): the records read and written by PersonalDataDaoSp.
-- MariaDB dialect; loaded into the database Documentale by stubs/SqlServer/start.sh.

CREATE TABLE Anagrafiche (
    CF          VARCHAR(16)    NOT NULL PRIMARY KEY,
    Nome        VARCHAR(100)   NULL,
    Cognome     VARCHAR(100)   NULL,
    Foto        TEXT           NULL,
    Resource_Id DECIMAL(18,0)  NULL,
    Username    VARCHAR(100)   NULL,
    KEY IX_Anagrafiche_Username (Username)
);

DELIMITER //

-- One person by fiscal code (no row when it is unknown).
CREATE PROCEDURE SP_AUTHENTICATION_AnagraficheByFiscalCode_VIS(IN CF VARCHAR(16))
BEGIN
    SELECT a.Nome, a.Cognome, a.CF, a.Foto, a.Resource_Id
    FROM Anagrafiche a
    WHERE a.CF = CF;
END //

-- Inserts the person, or updates it when the fiscal code exists; leaves 1 as the rows affected
-- in both cases (the last statement is the INSERT or the UPDATE).
CREATE PROCEDURE SP_AUTHENTICATION_Anagrafiche_REG(
    IN CF VARCHAR(16),
    IN Nome VARCHAR(100),
    IN Cognome VARCHAR(100),
    IN Foto TEXT,
    IN Resource_Id DECIMAL(18,0))
BEGIN
    IF EXISTS (SELECT 1 FROM Anagrafiche a WHERE a.CF = CF) THEN
        -- The stand-in's MariaDB client counts matched rows, so this reports 1 even when
        -- nothing differs.
        UPDATE Anagrafiche a
        SET a.Nome = Nome, a.Cognome = Cognome, a.Foto = Foto, a.Resource_Id = Resource_Id
        WHERE a.CF = CF;
    ELSE
        INSERT INTO Anagrafiche (CF, Nome, Cognome, Foto, Resource_Id)
        VALUES (CF, Nome, Cognome, Foto, Resource_Id);
    END IF;
END //

-- Changes only the photo; the rows affected are 1 when the fiscal code exists, else 0.
CREATE PROCEDURE SP_Anagrafiche_Photo_REG(IN CF VARCHAR(16), IN Foto TEXT)
BEGIN
    UPDATE Anagrafiche a SET a.Foto = Foto WHERE a.CF = CF;
END //

DELIMITER ;
