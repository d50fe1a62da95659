-- Categories, contexts, sources and geographical zones: the tables and procedures called by
-- CategoriesDaoSp, ContextsDaoSp, SourcesDaoSp and GeographicalZonesDaoSp.
-- MariaDB dialect; loaded after 01 into the database Documentale. Re-loadable.
-- The resource qualifications and the user preferences of categories and zones (written by
-- ResourcesDaoSp / UsersDaoSp) are tables of the users area: the SP_AUTHORIZATION_* procedures
-- below only read them. Documenti_X_Contesti is defined in 05_documents.sql.

CREATE OR REPLACE TABLE Categorie (
    Id               BIGINT         NOT NULL AUTO_INCREMENT PRIMARY KEY,
    Denominazione    VARCHAR(200)   NOT NULL,
    Descrizione      TEXT           NULL,
    Codice_Gerarchia VARCHAR(100)   NULL,
    Id_Padre         DECIMAL(18,0)  NULL,
    KEY IX_Categorie_Padre (Id_Padre)
);

CREATE OR REPLACE TABLE Categorie_Gruppi_X_Categorie (
    Id_Gruppo    DECIMAL(18,0) NOT NULL,
    Id_Categoria DECIMAL(18,0) NOT NULL,
    PRIMARY KEY (Id_Gruppo, Id_Categoria)
);

CREATE OR REPLACE TABLE Zone_Geografiche (
    Id            BIGINT         NOT NULL AUTO_INCREMENT PRIMARY KEY,
    Denominazione VARCHAR(200)   NOT NULL,
    Descrizione   TEXT           NULL,
    Id_Tipo       DECIMAL(18,0)  NOT NULL,
    Id_Padre      DECIMAL(18,0)  NULL,
    KEY IX_Zone_Padre (Id_Padre)
);

CREATE OR REPLACE TABLE Fonti (
    Id            BIGINT         NOT NULL AUTO_INCREMENT PRIMARY KEY,
    Denominazione VARCHAR(200)   NOT NULL,
    Descrizione   TEXT           NULL,
    Web_Site_Url  VARCHAR(500)   NULL,
    Id_Tipo       DECIMAL(18,0)  NULL
);

CREATE OR REPLACE TABLE Contesti (
    Id             BIGINT        NOT NULL AUTO_INCREMENT PRIMARY KEY,
    Denominazione  VARCHAR(200)  NOT NULL,
    Website        VARCHAR(500)  NULL,
    Website_Alias  VARCHAR(500)  NULL
);

-- The context a resource publishes to, by kind of relation.
CREATE OR REPLACE TABLE Resources_X_Contesti (
    Resource_Id  DECIMAL(18,0) NOT NULL,
    Id_Contesto  DECIMAL(18,0) NOT NULL,
    Id_Relazione DECIMAL(18,0) NOT NULL,
    PRIMARY KEY (Resource_Id, Id_Relazione, Id_Contesto)
);

DELIMITER //

-- ---------------------------------------------------------------- categories

-- Categories whose name contains denoPart; NULL or empty lists them all.
CREATE OR REPLACE PROCEDURE SP_DOC_Categorie_LIST(IN denoPart VARCHAR(200))
BEGIN
    SELECT CAST(c.Id AS DECIMAL(18,0)) AS Id, c.Denominazione
    FROM Categorie c
    WHERE denoPart IS NULL OR denoPart = '' OR c.Denominazione LIKE CONCAT('%', denoPart, '%')
    ORDER BY c.Denominazione, c.Id;
END //

-- Categories of a group.
CREATE OR REPLACE PROCEDURE SP_DOC_Categorie_Gruppi_X_Categorie_LIST(IN Id_Gruppo DECIMAL(18,0))
BEGIN
    SELECT CAST(c.Id AS DECIMAL(18,0)) AS Id_Categoria, c.Denominazione AS Categoria_Denominazione,
           c.Descrizione AS Categoria_Descrizione, c.Codice_Gerarchia AS Categoria_Codice_Gerarchia,
           c.Id_Padre AS Categoria_Id_Padre
    FROM Categorie_Gruppi_X_Categorie g
    JOIN Categorie c ON c.Id = g.Id_Categoria
    WHERE g.Id_Gruppo = Id_Gruppo
    ORDER BY c.Denominazione, c.Id;
END //

-- Fills the temporary table Tmp_Categorie (Id) with the categories a resource may use on a
-- module: those it is qualified for, or every category when it has no qualification on the
-- module. With a username, only the user's preferred categories among them are kept, when the
-- user has any preference on the resource and module. With withChilds, the descendants of the
-- chosen categories are added.
CREATE OR REPLACE PROCEDURE SP_DOC_Categorie_Allowed_FILL(
    IN pUsername VARCHAR(256), IN pResource DECIMAL(18,0), IN pModule DECIMAL(18,0), IN withChilds BOOLEAN)
BEGIN
    DROP TEMPORARY TABLE IF EXISTS Tmp_Categorie;
    CREATE TEMPORARY TABLE Tmp_Categorie (Id BIGINT NOT NULL PRIMARY KEY);
    IF EXISTS (SELECT 1 FROM Resources_Category_Qualifications q
               WHERE q.Resource_Id = pResource AND q.Module_Id = pModule) THEN
        INSERT IGNORE INTO Tmp_Categorie (Id)
        SELECT c.Id FROM Categorie c
        JOIN Resources_Category_Qualifications q ON q.Category_Id = c.Id
        WHERE q.Resource_Id = pResource AND q.Module_Id = pModule;
    ELSE
        INSERT INTO Tmp_Categorie (Id) SELECT c.Id FROM Categorie c;
    END IF;
    IF pUsername IS NOT NULL AND EXISTS (
            SELECT 1 FROM Users_Category_Preferences p
            WHERE p.Username = pUsername AND p.Resource_Id = pResource AND p.Module_Id = pModule) THEN
        DELETE FROM Tmp_Categorie WHERE Id NOT IN (
            SELECT p.Category_Id FROM Users_Category_Preferences p
            WHERE p.Username = pUsername AND p.Resource_Id = pResource AND p.Module_Id = pModule);
    END IF;
    IF withChilds THEN
        INSERT IGNORE INTO Tmp_Categorie (Id)
        WITH RECURSIVE t AS (
            SELECT c.Id FROM Categorie c WHERE c.Id_Padre IN (SELECT Id FROM Tmp_Categorie)
            UNION
            SELECT c.Id FROM Categorie c JOIN t ON c.Id_Padre = t.Id
        )
        SELECT Id FROM t;
    END IF;
END //

CREATE OR REPLACE PROCEDURE SP_DOC_Categorie_Allowed_SELECT()
BEGIN
    SELECT CAST(c.Id AS DECIMAL(18,0)) AS Id, c.Denominazione, c.Descrizione, c.Codice_Gerarchia, c.Id_Padre
    FROM Categorie c JOIN Tmp_Categorie t ON t.Id = c.Id
    ORDER BY c.Codice_Gerarchia, c.Denominazione, c.Id;
    DROP TEMPORARY TABLE IF EXISTS Tmp_Categorie;
END //

CREATE OR REPLACE PROCEDURE SP_AUTHORIZATION_Categorie_Resources_X_Module_LIST(
    IN Resource_Id DECIMAL(18,0), IN Module_Id DECIMAL(18,0))
BEGIN
    CALL SP_DOC_Categorie_Allowed_FILL(NULL, Resource_Id, Module_Id, FALSE);
    CALL SP_DOC_Categorie_Allowed_SELECT();
END //

CREATE OR REPLACE PROCEDURE SP_AUTHORIZATION_Categorie_Resources_X_Module_WithChilds_LIST(
    IN Resource_Id DECIMAL(18,0), IN Module_Id DECIMAL(18,0))
BEGIN
    CALL SP_DOC_Categorie_Allowed_FILL(NULL, Resource_Id, Module_Id, TRUE);
    CALL SP_DOC_Categorie_Allowed_SELECT();
END //

-- SP_AUTHORIZATION_Categorie_Users_X_Resources_X_Module_ByUsername_LIST (MariaDB names stop at 64 characters: the stand-in must call its first 64)
CREATE OR REPLACE PROCEDURE SP_AUTHORIZATION_Categorie_Users_X_Resources_X_Module_ByUsername(
    IN Username VARCHAR(256), IN Resource_Id DECIMAL(18,0), IN Module_Id DECIMAL(18,0))
BEGIN
    CALL SP_DOC_Categorie_Allowed_FILL(Username, Resource_Id, Module_Id, FALSE);
    CALL SP_DOC_Categorie_Allowed_SELECT();
END //

-- SP_AUTHORIZATION_Categorie_Users_X_Resources_X_Module_WithChildsByUsername_LIST (MariaDB names stop at 64 characters: the stand-in must call its first 64)
CREATE OR REPLACE PROCEDURE SP_AUTHORIZATION_Categorie_Users_X_Resources_X_Module_WithChilds(
    IN Username VARCHAR(256), IN Resource_Id DECIMAL(18,0), IN Module_Id DECIMAL(18,0))
BEGIN
    CALL SP_DOC_Categorie_Allowed_FILL(Username, Resource_Id, Module_Id, TRUE);
    CALL SP_DOC_Categorie_Allowed_SELECT();
END //

-- ---------------------------------------------------------------- contexts

-- Highest importance (as a number) held by a document of the type in the context; one row,
-- with a NULL maximum when there is none.
CREATE OR REPLACE PROCEDURE SP_DOC_Documenti_X_Contesti_max_importance_as_int_VIS(
    IN idDocType DECIMAL(18,0), IN idContesto DECIMAL(18,0))
BEGIN
    SELECT MAX(CAST(dc.Importanza AS SIGNED)) AS MaxImportanza
    FROM Documenti_X_Contesti dc
    WHERE dc.Id_Contesto = idContesto AND dc.Id_Tipologia = idDocType
      AND dc.Importanza IS NOT NULL AND dc.Importanza <> '';
END //

CREATE OR REPLACE PROCEDURE SP_DOC_Documenti_X_Contesti_REG_Importanza(
    IN Id_Documento DECIMAL(18,0), IN Id_Contesto DECIMAL(18,0), IN Importanza VARCHAR(50))
BEGIN
    UPDATE Documenti_X_Contesti dc SET dc.Importanza = Importanza
    WHERE dc.Id_Documento = Id_Documento AND dc.Id_Contesto = Id_Contesto;
END //

-- The document takes Importanza; the document that held it (when given) takes ImportanzaScambio.
CREATE OR REPLACE PROCEDURE SP_DOC_Documenti_X_Contesti_Scambio_Importanza_REG(
    IN Id_Documento DECIMAL(18,0), IN Id_DocumentoScambio DECIMAL(18,0), IN Id_Contesto DECIMAL(18,0),
    IN Importanza VARCHAR(50), IN ImportanzaScambio VARCHAR(50))
BEGIN
    IF Id_DocumentoScambio IS NOT NULL THEN
        UPDATE Documenti_X_Contesti dc SET dc.Importanza = ImportanzaScambio
        WHERE dc.Id_Documento = Id_DocumentoScambio AND dc.Id_Contesto = Id_Contesto;
    END IF;
    UPDATE Documenti_X_Contesti dc SET dc.Importanza = Importanza
    WHERE dc.Id_Documento = Id_Documento AND dc.Id_Contesto = Id_Contesto;
END //

-- The context(s) of a resource for a kind of relation; Id_Contesto NULL means any.
CREATE OR REPLACE PROCEDURE SP_AUTH_Resources_X_Contesti_Dati(
    IN Resource_Id DECIMAL(18,0), IN Id_Relazione DECIMAL(18,0), IN Id_Contesto DECIMAL(18,0))
BEGIN
    SELECT rc.Id_Contesto, rc.Resource_Id, rc.Id_Relazione, c.Denominazione, c.Website, c.Website_Alias
    FROM Resources_X_Contesti rc
    LEFT JOIN Contesti c ON c.Id = rc.Id_Contesto
    WHERE rc.Resource_Id = Resource_Id AND rc.Id_Relazione = Id_Relazione
      AND (Id_Contesto IS NULL OR rc.Id_Contesto = Id_Contesto)
    ORDER BY rc.Id_Contesto;
END //

-- ---------------------------------------------------------------- sources

CREATE OR REPLACE PROCEDURE SP_DOC_Fonti_LIST()
BEGIN
    SELECT CAST(f.Id AS DECIMAL(18,0)) AS Id, f.Denominazione FROM Fonti f ORDER BY f.Denominazione, f.Id;
END //

-- Sources of a type (idGroup), whose name contains filter when it is given.
CREATE OR REPLACE PROCEDURE SP_DOC_Fonti_X_Tipo_LIST(IN idGroup DECIMAL(18,0), IN filter VARCHAR(200))
BEGIN
    SELECT CAST(f.Id AS DECIMAL(18,0)) AS Id, f.Denominazione
    FROM Fonti f
    WHERE f.Id_Tipo = idGroup
      AND (filter IS NULL OR filter = '' OR f.Denominazione LIKE CONCAT('%', filter, '%'))
    ORDER BY f.Denominazione, f.Id;
END //

-- Sources whose name contains Denominazione; NULL lists them all.
CREATE OR REPLACE PROCEDURE SP_DOC_Fonti_X_Denominazione_LIST(IN Denominazione VARCHAR(200))
BEGIN
    SELECT CAST(f.Id AS DECIMAL(18,0)) AS Id, f.Denominazione, f.Descrizione, f.Web_Site_Url
    FROM Fonti f
    WHERE Denominazione IS NULL OR f.Denominazione LIKE CONCAT('%', Denominazione, '%')
    ORDER BY f.Denominazione, f.Id;
END //

-- ---------------------------------------------------------------- geographical zones

CREATE OR REPLACE PROCEDURE SP_DOC_Zone_Geografiche_LIST(IN denoPart VARCHAR(200))
BEGIN
    SELECT CAST(z.Id AS DECIMAL(18,0)) AS Id, z.Denominazione
    FROM Zone_Geografiche z
    WHERE denoPart IS NULL OR denoPart = '' OR z.Denominazione LIKE CONCAT('%', denoPart, '%')
    ORDER BY z.Denominazione, z.Id;
END //

-- Zones whose name contains Denominazione (NULL: any) and whose type is in the comma-separated
-- list Commaseparatedtypeid (NULL: any type).
CREATE OR REPLACE PROCEDURE SP_DOC_Zone_Geografiche_ByType_LIST(
    IN Denominazione VARCHAR(200), IN Commaseparatedtypeid VARCHAR(4000))
BEGIN
    SELECT CAST(z.Id AS DECIMAL(18,0)) AS Id, z.Denominazione, z.Descrizione, z.Id_Tipo
    FROM Zone_Geografiche z
    WHERE (Denominazione IS NULL OR z.Denominazione LIKE CONCAT('%', Denominazione, '%'))
      AND (Commaseparatedtypeid IS NULL
           OR FIND_IN_SET(CAST(z.Id_Tipo AS CHAR), REPLACE(Commaseparatedtypeid, ' ', '')) > 0)
    ORDER BY z.Denominazione, z.Id;
END //

-- Fills Tmp_Zone (Id) with the zones a resource may use on a module, as for categories:
-- its qualified zones, or every zone when it has none on the module; with a username, only the
-- user's preferred zones among them when the user has any preference.
CREATE OR REPLACE PROCEDURE SP_DOC_Zone_Allowed_LIST(
    IN pUsername VARCHAR(256), IN pResource DECIMAL(18,0), IN pModule DECIMAL(18,0))
BEGIN
    DROP TEMPORARY TABLE IF EXISTS Tmp_Zone;
    CREATE TEMPORARY TABLE Tmp_Zone (Id BIGINT NOT NULL PRIMARY KEY);
    IF EXISTS (SELECT 1 FROM Resources_Zone_Qualifications q
               WHERE q.Resource_Id = pResource AND q.Module_Id = pModule) THEN
        INSERT IGNORE INTO Tmp_Zone (Id)
        SELECT z.Id FROM Zone_Geografiche z
        JOIN Resources_Zone_Qualifications q ON q.Zone_Id = z.Id
        WHERE q.Resource_Id = pResource AND q.Module_Id = pModule;
    ELSE
        INSERT INTO Tmp_Zone (Id) SELECT z.Id FROM Zone_Geografiche z;
    END IF;
    IF pUsername IS NOT NULL AND EXISTS (
            SELECT 1 FROM Users_Zone_Preferences p
            WHERE p.Username = pUsername AND p.Resource_Id = pResource AND p.Module_Id = pModule) THEN
        DELETE FROM Tmp_Zone WHERE Id NOT IN (
            SELECT p.Zone_Id FROM Users_Zone_Preferences p
            WHERE p.Username = pUsername AND p.Resource_Id = pResource AND p.Module_Id = pModule);
    END IF;
    SELECT CAST(z.Id AS DECIMAL(18,0)) AS Id, z.Denominazione, z.Descrizione, z.Id_Tipo
    FROM Zone_Geografiche z JOIN Tmp_Zone t ON t.Id = z.Id
    ORDER BY z.Id_Tipo DESC, z.Denominazione, z.Id;
    DROP TEMPORARY TABLE IF EXISTS Tmp_Zone;
END //

CREATE OR REPLACE PROCEDURE SP_AUTHORIZATION_ZoneGeografiche_Resources_X_Module_LIST(
    IN Resource_Id DECIMAL(18,0), IN Module_Id DECIMAL(18,0))
BEGIN
    CALL SP_DOC_Zone_Allowed_LIST(NULL, Resource_Id, Module_Id);
END //

-- SP_AUTHORIZATION_ZoneGeografiche_Users_X_Resources_X_Module_ByUsername_LIST (MariaDB names stop at 64 characters: the stand-in must call its first 64)
CREATE OR REPLACE PROCEDURE SP_AUTHORIZATION_ZoneGeografiche_Users_X_Resources_X_Module_ByUs(
    IN Username VARCHAR(256), IN Resource_Id DECIMAL(18,0), IN Module_Id DECIMAL(18,0))
BEGIN
    CALL SP_DOC_Zone_Allowed_LIST(Username, Resource_Id, Module_Id);
END //

-- The direct children of a zone (its Id_Padre is Zone_Id) of the given type, or of any type.
CREATE OR REPLACE PROCEDURE SP_DOC_Zone_Geografiche_Child_LIST(IN Zone_Id DECIMAL(18,0), IN Tipo DECIMAL(18,0))
BEGIN
    SELECT CAST(z.Id AS DECIMAL(18,0)) AS Id, z.Denominazione, z.Descrizione, z.Id_Tipo
    FROM Zone_Geografiche z
    WHERE z.Id_Padre = Zone_Id AND (Tipo IS NULL OR z.Id_Tipo = Tipo)
    ORDER BY z.Denominazione, z.Id;
END //

-- The provinces (type 3) of a region.
CREATE OR REPLACE PROCEDURE SP_PROFILE_ZoneGeografiche_Region_Child_LIST(IN Zone_Id DECIMAL(18,0))
BEGIN
    CALL SP_DOC_Zone_Geografiche_Child_LIST(Zone_Id, 3);
END //

-- The unions (type 2) of a province.
CREATE OR REPLACE PROCEDURE SP_PROFILE_ZoneGeografiche_Province_Child_LIST(IN Zone_Id DECIMAL(18,0))
BEGIN
    CALL SP_DOC_Zone_Geografiche_Child_LIST(Zone_Id, 2);
END //

-- The municipalities (type 1) of a union.
CREATE OR REPLACE PROCEDURE SP_PROFILE_ZoneGeografiche_Union_Child_LIST(IN Zone_Id DECIMAL(18,0))
BEGIN
    CALL SP_DOC_Zone_Geografiche_Child_LIST(Zone_Id, 1);
END //

-- The elements under an administrative zone.
CREATE OR REPLACE PROCEDURE SP_PROFILE_ZoneGeografiche_Administrative_LIST(IN Zone_Id DECIMAL(18,0))
BEGIN
    CALL SP_DOC_Zone_Geografiche_Child_LIST(Zone_Id, NULL);
END //

-- The elements under a social-cultural zone.
CREATE OR REPLACE PROCEDURE SP_PROFILE_ZoneGeografiche_SocialCultural_LIST(IN Zone_Id DECIMAL(18,0))
BEGIN
    CALL SP_DOC_Zone_Geografiche_Child_LIST(Zone_Id, NULL);
END //

DELIMITER ;
