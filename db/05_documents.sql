-- Documents, objects, texts, authors, the links of documents to categories, zones, contexts and
-- objects, and the press & co view: the tables and procedures called by DocumentsDaoSp,
-- ObjectsDaoSp and PressAndCoDaoSp. MariaDB dialect; loaded after 04 (categories, zones,
-- sources, contexts) into the database Documentale. Re-loadable.

-- A document with its source (Provenienza): one source per document.
CREATE OR REPLACE TABLE Documenti (
    Id             BIGINT         NOT NULL AUTO_INCREMENT PRIMARY KEY,
    Data_Creazione DATETIME       NOT NULL,
    Data_Modifica  DATETIME       NULL,
    Id_Stato       DECIMAL(18,0)  NULL,
    Id_Tipologia   DECIMAL(18,0)  NULL,
    Id_Resource    DECIMAL(18,0)  NULL,
    Id_Fonte       DECIMAL(18,0)  NULL,
    Autore         VARCHAR(200)   NULL,
    Pagina         INT            NULL,
    Data_Emissione DATETIME       NULL,
    Data_Termine   DATETIME       NULL,
    KEY IX_Documenti_Tipologia (Id_Tipologia)
);

CREATE OR REPLACE TABLE Documenti_X_Autori (
    Id_Documento DECIMAL(18,0) NOT NULL,
    CF_Autore    VARCHAR(16)   NOT NULL,
    PRIMARY KEY (Id_Documento, CF_Autore)
);

-- Publishing of a document in a context; Importanza is the document's slot there.
CREATE OR REPLACE TABLE Documenti_X_Contesti (
    Id_Documento              DECIMAL(18,0) NOT NULL,
    Id_Contesto               DECIMAL(18,0) NOT NULL,
    Id_Tipologia              DECIMAL(18,0) NULL,
    Data_Pubblicazione_Inizio DATETIME      NULL,
    Data_Pubblicazione_Fine   DATETIME      NULL,
    Pubblicato                BOOLEAN       NOT NULL DEFAULT TRUE,
    Importanza                VARCHAR(50)   NULL,
    PRIMARY KEY (Id_Documento, Id_Contesto),
    KEY IX_DC_Contesto (Id_Contesto, Id_Tipologia)
);

CREATE OR REPLACE TABLE Documenti_X_Categorie (
    Id_Documento DECIMAL(18,0) NOT NULL,
    Id_Categoria DECIMAL(18,0) NOT NULL,
    PRIMARY KEY (Id_Documento, Id_Categoria)
);

CREATE OR REPLACE TABLE Documenti_X_Zone_Geografiche (
    Id_Documento DECIMAL(18,0) NOT NULL,
    Id_Zona      DECIMAL(18,0) NOT NULL,
    PRIMARY KEY (Id_Documento, Id_Zona)
);

CREATE OR REPLACE TABLE Objects (
    Id            BIGINT         NOT NULL AUTO_INCREMENT PRIMARY KEY,
    Title         TEXT           NULL,
    Abstract      TEXT           NULL,
    Id_Type       DECIMAL(18,0)  NULL,
    Search_Keys   TEXT           NULL,
    Date_Created  DATETIME       NOT NULL,
    Date_Modified DATETIME       NULL
);

-- An object in a document, with the kind of relation (title, subtitle, body...) and its importance.
CREATE OR REPLACE TABLE Documenti_X_Objects (
    Id_Documento DECIMAL(18,0) NOT NULL,
    Id_Object    DECIMAL(18,0) NOT NULL,
    Id_Relazione DECIMAL(18,0) NULL,
    Importanza   VARCHAR(50)   NULL,
    PRIMARY KEY (Id_Documento, Id_Object),
    KEY IX_DO_Object (Id_Object)
);

CREATE OR REPLACE TABLE Objects_X_Texts (
    Id_Object     DECIMAL(18,0) NOT NULL PRIMARY KEY,
    Text          LONGTEXT      NULL,
    Text_Codified LONGTEXT      NULL,
    Code          VARCHAR(100)  NULL
);

CREATE OR REPLACE TABLE Objects_X_URLs (
    Id_Object            DECIMAL(18,0) NOT NULL PRIMARY KEY,
    Scheme               VARCHAR(50)   NULL,
    Scheme_specific_part VARCHAR(2000) NULL,
    URL                  VARCHAR(2000) NULL
);

CREATE OR REPLACE TABLE Objects_X_Files (
    Id_Object       DECIMAL(18,0) NOT NULL PRIMARY KEY,
    Filename        VARCHAR(500)  NULL,
    Bytes           DECIMAL(18,0) NULL,
    Extension       VARCHAR(20)   NULL,
    Extension_Label VARCHAR(100)  NULL
);

DELIMITER //

-- ---------------------------------------------------------------- documents

-- Inserts the document when Id_Documento is 0 or NULL, else updates it; hands back its id.
CREATE OR REPLACE PROCEDURE SP_DOC_PressAndCo_REG(
    IN Id_Documento DECIMAL(18,0), IN Id_Stato DECIMAL(18,0), IN Id_Resource DECIMAL(18,0),
    IN Id_Tipologia DECIMAL(18,0), IN Id_Fonte DECIMAL(18,0), IN Autore VARCHAR(200),
    IN Pagina DECIMAL(18,0), IN Data_Emissione DATETIME, IN Data_Termine DATETIME)
BEGIN
    DECLARE vId BIGINT DEFAULT Id_Documento;
    IF vId IS NULL OR vId = 0 THEN
        INSERT INTO Documenti (Data_Creazione, Data_Modifica, Id_Stato, Id_Tipologia, Id_Resource,
                               Id_Fonte, Autore, Pagina, Data_Emissione, Data_Termine)
        VALUES (NOW(), NOW(), Id_Stato, Id_Tipologia, Id_Resource,
                Id_Fonte, Autore, Pagina, Data_Emissione, Data_Termine);
        SET vId = LAST_INSERT_ID();
    ELSE
        UPDATE Documenti d
        SET d.Data_Modifica = NOW(), d.Id_Stato = Id_Stato, d.Id_Tipologia = Id_Tipologia,
            d.Id_Resource = Id_Resource, d.Id_Fonte = Id_Fonte, d.Autore = Autore, d.Pagina = Pagina,
            d.Data_Emissione = Data_Emissione, d.Data_Termine = Data_Termine
        WHERE d.Id = vId;
    END IF;
    SELECT CAST(vId AS DECIMAL(18,0)) AS Id;
END //

-- Deletes the document with its links, and the objects that no other document holds.
CREATE OR REPLACE PROCEDURE SP_DOC_PressAndCo_DEL(IN Id_Documento DECIMAL(18,0))
BEGIN
    DROP TEMPORARY TABLE IF EXISTS Tmp_Del_Objects;
    CREATE TEMPORARY TABLE Tmp_Del_Objects (Id DECIMAL(18,0) NOT NULL PRIMARY KEY);
    INSERT INTO Tmp_Del_Objects (Id)
    SELECT o.Id_Object FROM Documenti_X_Objects o
    WHERE o.Id_Documento = Id_Documento
      AND NOT EXISTS (SELECT 1 FROM Documenti_X_Objects x
                      WHERE x.Id_Object = o.Id_Object AND x.Id_Documento <> Id_Documento);
    DELETE FROM Documenti_X_Objects WHERE Documenti_X_Objects.Id_Documento = Id_Documento;
    DELETE FROM Objects_X_Texts WHERE Id_Object IN (SELECT Id FROM Tmp_Del_Objects);
    DELETE FROM Objects_X_URLs WHERE Id_Object IN (SELECT Id FROM Tmp_Del_Objects);
    DELETE FROM Objects_X_Files WHERE Id_Object IN (SELECT Id FROM Tmp_Del_Objects);
    DELETE FROM Objects WHERE Id IN (SELECT Id FROM Tmp_Del_Objects);
    DROP TEMPORARY TABLE IF EXISTS Tmp_Del_Objects;
    DELETE FROM Documenti_X_Autori WHERE Documenti_X_Autori.Id_Documento = Id_Documento;
    DELETE FROM Documenti_X_Contesti WHERE Documenti_X_Contesti.Id_Documento = Id_Documento;
    DELETE FROM Documenti_X_Categorie WHERE Documenti_X_Categorie.Id_Documento = Id_Documento;
    DELETE FROM Documenti_X_Zone_Geografiche WHERE Documenti_X_Zone_Geografiche.Id_Documento = Id_Documento;
    DELETE FROM Documenti WHERE Id = Id_Documento;
END //

CREATE OR REPLACE PROCEDURE SP_DOC_Documenti_VIS(IN Id_Documento DECIMAL(18,0))
BEGIN
    SELECT CAST(d.Id AS DECIMAL(18,0)) AS Id, d.Data_Creazione, d.Data_Modifica, d.Id_Stato,
           d.Id_Tipologia, d.Id_Resource, d.Id_Fonte, d.Autore, d.Pagina, d.Data_Emissione, d.Data_Termine
    FROM Documenti d WHERE d.Id = Id_Documento;
END //

CREATE OR REPLACE PROCEDURE SP_DOC_Documenti_X_Fonti_VIS(IN Id_Documento DECIMAL(18,0))
BEGIN
    SELECT d.Id_Fonte, d.Autore, d.Pagina, d.Data_Emissione, d.Data_Termine
    FROM Documenti d WHERE d.Id = Id_Documento;
END //

-- Writes the source of an existing document; rows affected 1, or 0 when it does not exist.
CREATE OR REPLACE PROCEDURE SP_DOC_Documenti_X_Fonti_REG(
    IN Id_Documento DECIMAL(18,0), IN Id_Fonte DECIMAL(18,0), IN Autore VARCHAR(200),
    IN Pagina DECIMAL(18,0), IN Data_Emissione DATETIME, IN Data_Termine DATETIME)
BEGIN
    UPDATE Documenti d
    SET d.Id_Fonte = Id_Fonte, d.Autore = Autore, d.Pagina = Pagina,
        d.Data_Emissione = Data_Emissione, d.Data_Termine = Data_Termine, d.Data_Modifica = NOW()
    WHERE d.Id = Id_Documento;
END //

-- Adds an author (fiscal code) to a document, once; a NULL code is refused by the table.
CREATE OR REPLACE PROCEDURE SP_DOC_Documenti_X_Autori_REG(IN Id_Documento DECIMAL(18,0), IN CF_Autore VARCHAR(16))
BEGIN
    IF NOT EXISTS (SELECT 1 FROM Documenti_X_Autori a
                   WHERE a.Id_Documento = Id_Documento AND a.CF_Autore = CF_Autore) THEN
        INSERT INTO Documenti_X_Autori (Id_Documento, CF_Autore) VALUES (Id_Documento, CF_Autore);
    END IF;
END //

-- ---------------------------------------------------------------- contexts of a document

-- Publishes the document in the context (or changes its dates and state); Pubblicato arrives
-- as text ("True"/"False", "1"/"0"). The importance already held is kept.
CREATE OR REPLACE PROCEDURE SP_DOC_PressAndCo_X_Contesti_REG(
    IN Id_Documento DECIMAL(18,0), IN Id_Tipologia DECIMAL(18,0), IN Id_Contesto DECIMAL(18,0),
    IN Data_Pubblicazione_Inizio DATETIME, IN Data_Pubblicazione_Fine DATETIME, IN Pubblicato VARCHAR(10))
BEGIN
    DECLARE vPub BOOLEAN DEFAULT (Pubblicato IS NULL OR LOWER(Pubblicato) IN ('true', '1'));
    INSERT INTO Documenti_X_Contesti (Id_Documento, Id_Contesto, Id_Tipologia,
                                      Data_Pubblicazione_Inizio, Data_Pubblicazione_Fine, Pubblicato)
    VALUES (Id_Documento, Id_Contesto, Id_Tipologia, Data_Pubblicazione_Inizio, Data_Pubblicazione_Fine, vPub)
    ON DUPLICATE KEY UPDATE Id_Tipologia = VALUES(Id_Tipologia),
        Data_Pubblicazione_Inizio = VALUES(Data_Pubblicazione_Inizio),
        Data_Pubblicazione_Fine = VALUES(Data_Pubblicazione_Fine), Pubblicato = VALUES(Pubblicato);
END //

CREATE OR REPLACE PROCEDURE SP_DOC_PressAndCo_X_Contesti_LIST(IN Id_Documento DECIMAL(18,0))
BEGIN
    SELECT dc.Id_Contesto, dc.Data_Pubblicazione_Inizio, dc.Data_Pubblicazione_Fine, dc.Importanza, dc.Pubblicato
    FROM Documenti_X_Contesti dc
    WHERE dc.Id_Documento = Id_Documento
    ORDER BY dc.Id_Contesto;
END //

-- ---------------------------------------------------------------- categories and zones of a document

CREATE OR REPLACE PROCEDURE SP_DOC_Documenti_X_Categorie_REG(IN Id_Documento DECIMAL(18,0), IN Id_Categoria DECIMAL(18,0))
BEGIN
    INSERT IGNORE INTO Documenti_X_Categorie (Id_Documento, Id_Categoria) VALUES (Id_Documento, Id_Categoria);
END //

CREATE OR REPLACE PROCEDURE SP_DOC_Documenti_X_Categorie_DEL(IN Id_Documento DECIMAL(18,0), IN Id_Categoria DECIMAL(18,0))
BEGIN
    DELETE FROM Documenti_X_Categorie
    WHERE Documenti_X_Categorie.Id_Documento = Id_Documento AND Documenti_X_Categorie.Id_Categoria = Id_Categoria;
END //

CREATE OR REPLACE PROCEDURE SP_DOC_Documenti_X_Categorie_LIST(IN Id_Documento DECIMAL(18,0))
BEGIN
    SELECT CAST(c.Id AS DECIMAL(18,0)) AS Id_Categoria, c.Denominazione AS Categoria_Denominazione,
           c.Descrizione AS Categoria_Descrizione, c.Codice_Gerarchia AS Categoria_Codice_Gerarchia,
           c.Id_Padre AS Categoria_Id_Padre
    FROM Documenti_X_Categorie dc JOIN Categorie c ON c.Id = dc.Id_Categoria
    WHERE dc.Id_Documento = Id_Documento
    ORDER BY c.Codice_Gerarchia, c.Denominazione, c.Id;
END //

-- Every category of the group, with check 1 for those of the document and 0 for the others.
CREATE OR REPLACE PROCEDURE SP_DOC_Categorie_X_Documento_LIST(IN Id_Documento DECIMAL(18,0), IN Id_Gruppo DECIMAL(18,0))
BEGIN
    SELECT CAST(c.Id AS DECIMAL(18,0)) AS Id, c.Denominazione, c.Descrizione, c.Codice_Gerarchia, c.Id_Padre,
           CASE WHEN EXISTS (SELECT 1 FROM Documenti_X_Categorie dc
                             WHERE dc.Id_Documento = Id_Documento AND dc.Id_Categoria = c.Id)
                THEN 1 ELSE 0 END AS `check`
    FROM Categorie_Gruppi_X_Categorie g JOIN Categorie c ON c.Id = g.Id_Categoria
    WHERE g.Id_Gruppo = Id_Gruppo
    ORDER BY c.Codice_Gerarchia, c.Denominazione, c.Id;
END //

CREATE OR REPLACE PROCEDURE SP_DOC_Documenti_X_Zone_Geografiche_REG(IN Id_Documento DECIMAL(18,0), IN Id_Zona DECIMAL(18,0))
BEGIN
    INSERT IGNORE INTO Documenti_X_Zone_Geografiche (Id_Documento, Id_Zona) VALUES (Id_Documento, Id_Zona);
END //

CREATE OR REPLACE PROCEDURE SP_DOC_Documenti_X_Zone_Geografiche_DEL(IN Id_Documento DECIMAL(18,0), IN Id_Zona DECIMAL(18,0))
BEGIN
    DELETE FROM Documenti_X_Zone_Geografiche
    WHERE Documenti_X_Zone_Geografiche.Id_Documento = Id_Documento AND Documenti_X_Zone_Geografiche.Id_Zona = Id_Zona;
END //

CREATE OR REPLACE PROCEDURE SP_DOC_Documenti_X_Zone_Geografiche_LIST(IN Id_Documento DECIMAL(18,0))
BEGIN
    SELECT CAST(z.Id AS DECIMAL(18,0)) AS Id, z.Denominazione, z.Descrizione, z.Id_Tipo
    FROM Documenti_X_Zone_Geografiche dz JOIN Zone_Geografiche z ON z.Id = dz.Id_Zona
    WHERE dz.Id_Documento = Id_Documento
    ORDER BY z.Denominazione, z.Id;
END //

-- Same list; the caller hands the document id over as text.
CREATE OR REPLACE PROCEDURE SP_DOC_Zone_Geografiche_X_Documenti_LIST(IN Id_Documento VARCHAR(40))
BEGIN
    CALL SP_DOC_Documenti_X_Zone_Geografiche_LIST(CAST(Id_Documento AS DECIMAL(18,0)));
END //

-- ---------------------------------------------------------------- objects

-- Inserts the object when Id_Object is 0 or NULL (else updates it) and links it to the
-- document with its relation and importance; hands back the object's id.
CREATE OR REPLACE PROCEDURE SP_DOC_Documenti_X_Objects_REG(
    IN Id_Object DECIMAL(18,0), IN Id_Documento DECIMAL(18,0), IN Title TEXT, IN Abstract TEXT,
    IN Id_Type DECIMAL(18,0), IN Search_Keys TEXT, IN Id_Relazione DECIMAL(18,0), IN Importanza VARCHAR(50))
BEGIN
    DECLARE vId BIGINT DEFAULT Id_Object;
    IF vId IS NULL OR vId = 0 THEN
        INSERT INTO Objects (Title, Abstract, Id_Type, Search_Keys, Date_Created, Date_Modified)
        VALUES (Title, Abstract, Id_Type, Search_Keys, NOW(), NOW());
        SET vId = LAST_INSERT_ID();
    ELSE
        UPDATE Objects o
        SET o.Title = Title, o.Abstract = Abstract, o.Id_Type = Id_Type, o.Search_Keys = Search_Keys,
            o.Date_Modified = NOW()
        WHERE o.Id = vId;
    END IF;
    INSERT INTO Documenti_X_Objects (Id_Documento, Id_Object, Id_Relazione, Importanza)
    VALUES (Id_Documento, vId, Id_Relazione, Importanza)
    ON DUPLICATE KEY UPDATE Id_Relazione = VALUES(Id_Relazione), Importanza = VALUES(Importanza);
    SELECT CAST(vId AS DECIMAL(18,0)) AS Id;
END //

-- As SP_DOC_Documenti_X_Objects_REG, and writes the object's text.
CREATE OR REPLACE PROCEDURE SP_DOC_Documenti_X_Texts_REG(
    IN Id_Documento DECIMAL(18,0), IN Id_Object DECIMAL(18,0), IN Id_Relazione DECIMAL(18,0),
    IN Importanza VARCHAR(50), IN Title TEXT, IN Abstract TEXT, IN Id_Type DECIMAL(18,0),
    IN Search_Keys TEXT, IN Text LONGTEXT, IN Text_Codified LONGTEXT, IN Text_Code VARCHAR(100))
BEGIN
    DECLARE vId BIGINT DEFAULT Id_Object;
    IF vId IS NULL OR vId = 0 THEN
        INSERT INTO Objects (Title, Abstract, Id_Type, Search_Keys, Date_Created, Date_Modified)
        VALUES (Title, Abstract, Id_Type, Search_Keys, NOW(), NOW());
        SET vId = LAST_INSERT_ID();
    ELSE
        UPDATE Objects o
        SET o.Title = Title, o.Abstract = Abstract, o.Id_Type = Id_Type, o.Search_Keys = Search_Keys,
            o.Date_Modified = NOW()
        WHERE o.Id = vId;
    END IF;
    INSERT INTO Documenti_X_Objects (Id_Documento, Id_Object, Id_Relazione, Importanza)
    VALUES (Id_Documento, vId, Id_Relazione, Importanza)
    ON DUPLICATE KEY UPDATE Id_Relazione = VALUES(Id_Relazione), Importanza = VALUES(Importanza);
    INSERT INTO Objects_X_Texts (Id_Object, Text, Text_Codified, Code)
    VALUES (vId, Text, Text_Codified, Text_Code)
    ON DUPLICATE KEY UPDATE Text = VALUES(Text), Text_Codified = VALUES(Text_Codified), Code = VALUES(Code);
    SELECT CAST(vId AS DECIMAL(18,0)) AS Id;
END //

CREATE OR REPLACE PROCEDURE SP_DOC_Objects_VIS(IN Id_Object DECIMAL(18,0))
BEGIN
    SELECT CAST(o.Id AS DECIMAL(18,0)) AS Id, o.Title, o.Abstract, o.Date_Created, o.Date_Modified,
           o.Search_Keys, o.Id_Type
    FROM Objects o WHERE o.Id = Id_Object;
END //

CREATE OR REPLACE PROCEDURE SP_DOC_Object_X_Text_VIS(IN Id_Object DECIMAL(18,0))
BEGIN
    SELECT t.Text, t.Text_Codified, t.Code FROM Objects_X_Texts t WHERE t.Id_Object = Id_Object;
END //

-- Writes the text of an object (inserts or replaces it).
CREATE OR REPLACE PROCEDURE SP_DOC_Object_X_Text_REG(
    IN Id_Object DECIMAL(18,0), IN Text LONGTEXT, IN Text_Codified LONGTEXT, IN Text_Code VARCHAR(100))
BEGIN
    INSERT INTO Objects_X_Texts (Id_Object, Text, Text_Codified, Code)
    VALUES (Id_Object, Text, Text_Codified, Text_Code)
    ON DUPLICATE KEY UPDATE Text = VALUES(Text), Text_Codified = VALUES(Text_Codified), Code = VALUES(Code);
END //

-- Objects of the document, of one relation or (NULL) of all.
CREATE OR REPLACE PROCEDURE SP_DOC_Documenti_X_Object_LIST(IN Id_Documento DECIMAL(18,0), IN Id_Relazione DECIMAL(18,0))
BEGIN
    SELECT CAST(o.Id AS DECIMAL(18,0)) AS Id, o.Title, o.Abstract, o.Date_Created, o.Date_Modified,
           o.Search_Keys, o.Id_Type, x.Id_Relazione, x.Importanza
    FROM Documenti_X_Objects x JOIN Objects o ON o.Id = x.Id_Object
    WHERE x.Id_Documento = Id_Documento AND (Id_Relazione IS NULL OR x.Id_Relazione = Id_Relazione)
    ORDER BY x.Id_Relazione, o.Id;
END //

-- Objects of the document whose relation is in the comma-separated list Relazioni (NULL: all).
CREATE OR REPLACE PROCEDURE SP_DOC_Documenti_X_Object_By_Relation_LIST(IN Id_Documento DECIMAL(18,0), IN Relazioni VARCHAR(4000))
BEGIN
    SELECT CAST(o.Id AS DECIMAL(18,0)) AS Id, o.Title, o.Abstract, o.Date_Created, o.Date_Modified,
           o.Search_Keys, o.Id_Type, x.Id_Relazione, x.Importanza
    FROM Documenti_X_Objects x JOIN Objects o ON o.Id = x.Id_Object
    WHERE x.Id_Documento = Id_Documento
      AND (Relazioni IS NULL OR FIND_IN_SET(CAST(x.Id_Relazione AS CHAR), REPLACE(Relazioni, ' ', '')) > 0)
    ORDER BY x.Id_Relazione, o.Id;
END //

-- URL objects of the document, of one relation or (NULL) of all.
CREATE OR REPLACE PROCEDURE SP_DOC_Documenti_X_URLs_LIST(IN Id_Documento DECIMAL(18,0), IN Id_Relazione DECIMAL(18,0))
BEGIN
    SELECT CAST(o.Id AS DECIMAL(18,0)) AS Id_Object, o.Title, o.Abstract, o.Date_Created, o.Date_Modified,
           o.Search_Keys, u.Scheme, u.Scheme_specific_part, u.URL, x.Id_Relazione, x.Importanza
    FROM Documenti_X_Objects x JOIN Objects o ON o.Id = x.Id_Object
    JOIN Objects_X_URLs u ON u.Id_Object = o.Id
    WHERE x.Id_Documento = Id_Documento AND (Id_Relazione IS NULL OR x.Id_Relazione = Id_Relazione)
    ORDER BY x.Id_Relazione, o.Id;
END //

-- File objects of the document, of one relation or (NULL) of all.
CREATE OR REPLACE PROCEDURE SP_DOC_Documenti_X_Files_LIST(IN Id_Documento DECIMAL(18,0), IN Id_Relazione DECIMAL(18,0))
BEGIN
    SELECT CAST(o.Id AS DECIMAL(18,0)) AS Id_Object, o.Title, o.Abstract, o.Date_Created, o.Date_Modified,
           o.Search_Keys, f.Filename, f.Bytes, f.Extension, f.Extension_Label, x.Id_Relazione, x.Importanza
    FROM Documenti_X_Objects x JOIN Objects o ON o.Id = x.Id_Object
    JOIN Objects_X_Files f ON f.Id_Object = o.Id
    WHERE x.Id_Documento = Id_Documento AND (Id_Relazione IS NULL OR x.Id_Relazione = Id_Relazione)
    ORDER BY x.Id_Relazione, o.Id;
END //

-- ---------------------------------------------------------------- press & co view

-- One row for the document: its source, its first context and its first object of the
-- relation Id_Relazione (context and object columns NULL when there is none); with withText
-- also the object's text.
CREATE OR REPLACE PROCEDURE SP_DOC_PressAndCo_One_VIS(IN pId DECIMAL(18,0), IN pRel DECIMAL(18,0), IN withText BOOLEAN)
BEGIN
    SELECT CAST(d.Id AS DECIMAL(18,0)) AS Id, d.Data_Creazione, d.Data_Modifica, d.Id_Stato, d.Id_Tipologia,
           d.Id_Resource, d.Id_Fonte, f.Denominazione AS Fonte, d.Autore, d.Pagina, d.Data_Emissione, d.Data_Termine,
           dc.Id_Contesto, dc.Data_Pubblicazione_Inizio, dc.Data_Pubblicazione_Fine, dc.Importanza, dc.Pubblicato,
           CAST(o.Id AS DECIMAL(18,0)) AS Id_Object, o.Title, o.Abstract, o.Date_Created, o.Date_Modified,
           o.Search_Keys, o.Id_Type, x.Id_Relazione, x.Importanza AS Importance,
           IF(withText, t.Text, NULL) AS Text, IF(withText, t.Text_Codified, NULL) AS Text_Codified,
           IF(withText, t.Code, NULL) AS Code
    FROM Documenti d
    LEFT JOIN Fonti f ON f.Id = d.Id_Fonte
    LEFT JOIN Documenti_X_Contesti dc ON dc.Id_Documento = d.Id
         AND dc.Id_Contesto = (SELECT MIN(c2.Id_Contesto) FROM Documenti_X_Contesti c2 WHERE c2.Id_Documento = d.Id)
    LEFT JOIN Documenti_X_Objects x ON x.Id_Documento = d.Id
         AND x.Id_Object = (SELECT MIN(x2.Id_Object) FROM Documenti_X_Objects x2
                            WHERE x2.Id_Documento = d.Id AND x2.Id_Relazione = pRel)
    LEFT JOIN Objects o ON o.Id = x.Id_Object
    LEFT JOIN Objects_X_Texts t ON t.Id_Object = o.Id
    WHERE d.Id = pId;
END //

CREATE OR REPLACE PROCEDURE SP_DOC_PressAndCo_VIS(IN Id_Documento DECIMAL(18,0), IN Id_Relazione DECIMAL(18,0))
BEGIN
    CALL SP_DOC_PressAndCo_One_VIS(Id_Documento, Id_Relazione, FALSE);
END //

CREATE OR REPLACE PROCEDURE SP_DOC_PressAndCo_WithText_VIS(IN Id_Documento DECIMAL(18,0), IN Id_Relazione DECIMAL(18,0))
BEGIN
    CALL SP_DOC_PressAndCo_One_VIS(Id_Documento, Id_Relazione, TRUE);
END //

-- Documents with an object of the relation Id_Relazione, one row each (with its first such
-- object and first context), filtered by type (NULL or 0: any), title part, issue day, end
-- day and source (NULL: any). Newest issue first.
CREATE OR REPLACE PROCEDURE SP_DOC_PressAndCo_LIST(
    IN Id_Tipologia DECIMAL(18,0), IN Id_Relazione DECIMAL(18,0), IN Titolo VARCHAR(4000),
    IN DataEmissione DATETIME, IN DataTermine DATETIME, IN Source DECIMAL(18,0))
BEGIN
    SELECT CAST(d.Id AS DECIMAL(18,0)) AS Id, d.Data_Creazione, d.Data_Modifica, d.Id_Stato, d.Id_Tipologia,
           d.Id_Resource, d.Id_Fonte, f.Denominazione AS Fonte, d.Autore, d.Pagina, d.Data_Emissione, d.Data_Termine,
           dc.Id_Contesto, dc.Data_Pubblicazione_Inizio, dc.Data_Pubblicazione_Fine, dc.Importanza, dc.Pubblicato,
           CAST(o.Id AS DECIMAL(18,0)) AS Id_Object, o.Title, o.Abstract, o.Date_Created, o.Date_Modified,
           o.Search_Keys, o.Id_Type, x.Id_Relazione, x.Importanza AS Importance
    FROM Documenti d
    JOIN Documenti_X_Objects x ON x.Id_Documento = d.Id
         AND x.Id_Object = (SELECT MIN(x2.Id_Object) FROM Documenti_X_Objects x2
                            WHERE x2.Id_Documento = d.Id AND x2.Id_Relazione = Id_Relazione)
    JOIN Objects o ON o.Id = x.Id_Object
    LEFT JOIN Fonti f ON f.Id = d.Id_Fonte
    LEFT JOIN Documenti_X_Contesti dc ON dc.Id_Documento = d.Id
         AND dc.Id_Contesto = (SELECT MIN(c2.Id_Contesto) FROM Documenti_X_Contesti c2 WHERE c2.Id_Documento = d.Id)
    WHERE (Id_Tipologia IS NULL OR Id_Tipologia = 0 OR d.Id_Tipologia = Id_Tipologia)
      AND (Titolo IS NULL OR o.Title LIKE CONCAT('%', Titolo, '%'))
      AND (DataEmissione IS NULL OR DATE(d.Data_Emissione) = DATE(DataEmissione))
      AND (DataTermine IS NULL OR DATE(d.Data_Termine) = DATE(DataTermine))
      AND (Source IS NULL OR d.Id_Fonte = Source)
    ORDER BY d.Data_Emissione DESC, d.Id DESC;
END //

-- The issue dates of the documents of a type (NULL: any) that have one of the zones and one of
-- the categories in the comma-separated lists (NULL: no filter). Newest first.
CREATE OR REPLACE PROCEDURE SP_DOC_PressAndCo_Provenienza_LIST(
    IN Id_Tipologia DECIMAL(18,0), IN ZoneRisorsa VARCHAR(4000), IN CategorieRisorsa VARCHAR(4000))
BEGIN
    SELECT DISTINCT d.Data_Emissione
    FROM Documenti d
    WHERE d.Data_Emissione IS NOT NULL
      AND (Id_Tipologia IS NULL OR d.Id_Tipologia = Id_Tipologia)
      AND (ZoneRisorsa IS NULL OR EXISTS (
            SELECT 1 FROM Documenti_X_Zone_Geografiche dz
            WHERE dz.Id_Documento = d.Id AND FIND_IN_SET(CAST(dz.Id_Zona AS CHAR), REPLACE(ZoneRisorsa, ' ', '')) > 0))
      AND (CategorieRisorsa IS NULL OR EXISTS (
            SELECT 1 FROM Documenti_X_Categorie dk
            WHERE dk.Id_Documento = d.Id AND FIND_IN_SET(CAST(dk.Id_Categoria AS CHAR), REPLACE(CategorieRisorsa, ' ', '')) > 0))
    ORDER BY d.Data_Emissione DESC;
END //

-- Full search. The document's object of relation Id_Relazione gives the title (filters Titolo,
-- Abstract, Text); objects of relation 42 and 41 give the over-title and subtitle. Dates: with
-- an upper bound the range [from, to], else the same day. The resource lists (ZoneRisorsa,
-- CategorieRisorsa) filter: the document must have one of them; the user lists only give the
-- flags Zona_Utente / Categoria_Utente (1 when the document has one of them, else 0).
CREATE OR REPLACE PROCEDURE SP_DOC_PressAndCo_All_Search_LIST(
    IN Id_Documento DECIMAL(18,0), IN Id_Tipologia DECIMAL(18,0), IN Id_Relazione DECIMAL(18,0),
    IN Titolo VARCHAR(4000), IN Abstract VARCHAR(4000), IN Autore VARCHAR(200),
    IN DataEmissione DATETIME, IN DataEmissioneTo DATETIME, IN DataTermine DATETIME, IN DataTermineTo DATETIME,
    IN Source DECIMAL(18,0), IN ZoneRisorsa VARCHAR(4000), IN ZoneUtente VARCHAR(4000),
    IN CategorieRisorsa VARCHAR(4000), IN CategorieUtente VARCHAR(4000),
    IN Sopratitolo VARCHAR(4000), IN Sottotitolo VARCHAR(4000), IN Text VARCHAR(4000))
BEGIN
    SELECT CAST(d.Id AS DECIMAL(18,0)) AS Id, d.Data_Creazione, d.Data_Modifica, d.Id_Stato, d.Id_Tipologia,
           d.Id_Resource, d.Id_Fonte, f.Denominazione AS Fonte, d.Autore, d.Pagina, d.Data_Emissione, d.Data_Termine,
           dc.Id_Contesto, dc.Data_Pubblicazione_Inizio, dc.Data_Pubblicazione_Fine, dc.Importanza, dc.Pubblicato,
           CAST(o.Id AS DECIMAL(18,0)) AS Id_Object, o.Title, o.Abstract, o.Date_Created, o.Date_Modified,
           o.Search_Keys, o.Id_Type,
           CAST(os.Id AS DECIMAL(18,0)) AS Id_Sopratitolo, os.Title AS Sopratitolo,
           CAST(ot.Id AS DECIMAL(18,0)) AS Id_Sottotitolo, ot.Title AS Sottotitolo,
           CASE WHEN ZoneUtente IS NOT NULL AND EXISTS (
                    SELECT 1 FROM Documenti_X_Zone_Geografiche dz WHERE dz.Id_Documento = d.Id
                    AND FIND_IN_SET(CAST(dz.Id_Zona AS CHAR), REPLACE(ZoneUtente, ' ', '')) > 0)
                THEN 1 ELSE 0 END AS Zona_Utente,
           CASE WHEN CategorieUtente IS NOT NULL AND EXISTS (
                    SELECT 1 FROM Documenti_X_Categorie dk WHERE dk.Id_Documento = d.Id
                    AND FIND_IN_SET(CAST(dk.Id_Categoria AS CHAR), REPLACE(CategorieUtente, ' ', '')) > 0)
                THEN 1 ELSE 0 END AS Categoria_Utente
    FROM Documenti d
    JOIN Documenti_X_Objects x ON x.Id_Documento = d.Id
         AND x.Id_Object = (SELECT MIN(x2.Id_Object) FROM Documenti_X_Objects x2
                            WHERE x2.Id_Documento = d.Id AND x2.Id_Relazione = Id_Relazione)
    JOIN Objects o ON o.Id = x.Id_Object
    LEFT JOIN Objects_X_Texts t ON t.Id_Object = o.Id
    LEFT JOIN Objects os ON os.Id = (SELECT MIN(x3.Id_Object) FROM Documenti_X_Objects x3
                                     WHERE x3.Id_Documento = d.Id AND x3.Id_Relazione = 42)
    LEFT JOIN Objects ot ON ot.Id = (SELECT MIN(x4.Id_Object) FROM Documenti_X_Objects x4
                                     WHERE x4.Id_Documento = d.Id AND x4.Id_Relazione = 41)
    LEFT JOIN Fonti f ON f.Id = d.Id_Fonte
    LEFT JOIN Documenti_X_Contesti dc ON dc.Id_Documento = d.Id
         AND dc.Id_Contesto = (SELECT MIN(c2.Id_Contesto) FROM Documenti_X_Contesti c2 WHERE c2.Id_Documento = d.Id)
    WHERE (Id_Documento IS NULL OR d.Id = Id_Documento)
      AND (Id_Tipologia IS NULL OR d.Id_Tipologia = Id_Tipologia)
      AND (Titolo IS NULL OR o.Title LIKE CONCAT('%', Titolo, '%'))
      AND (Abstract IS NULL OR o.Abstract LIKE CONCAT('%', Abstract, '%'))
      AND (Autore IS NULL OR d.Autore LIKE CONCAT('%', Autore, '%'))
      AND (Text IS NULL OR t.Text LIKE CONCAT('%', Text, '%'))
      AND (Sopratitolo IS NULL OR os.Title LIKE CONCAT('%', Sopratitolo, '%'))
      AND (Sottotitolo IS NULL OR ot.Title LIKE CONCAT('%', Sottotitolo, '%'))
      AND (DataEmissione IS NULL OR (DataEmissioneTo IS NULL AND DATE(d.Data_Emissione) = DATE(DataEmissione))
           OR (DataEmissioneTo IS NOT NULL AND DATE(d.Data_Emissione) >= DATE(DataEmissione)))
      AND (DataEmissioneTo IS NULL OR DATE(d.Data_Emissione) <= DATE(DataEmissioneTo))
      AND (DataTermine IS NULL OR (DataTermineTo IS NULL AND DATE(d.Data_Termine) = DATE(DataTermine))
           OR (DataTermineTo IS NOT NULL AND DATE(d.Data_Termine) >= DATE(DataTermine)))
      AND (DataTermineTo IS NULL OR DATE(d.Data_Termine) <= DATE(DataTermineTo))
      AND (Source IS NULL OR d.Id_Fonte = Source)
      AND (ZoneRisorsa IS NULL OR EXISTS (
            SELECT 1 FROM Documenti_X_Zone_Geografiche dz WHERE dz.Id_Documento = d.Id
            AND FIND_IN_SET(CAST(dz.Id_Zona AS CHAR), REPLACE(ZoneRisorsa, ' ', '')) > 0))
      AND (CategorieRisorsa IS NULL OR EXISTS (
            SELECT 1 FROM Documenti_X_Categorie dk WHERE dk.Id_Documento = d.Id
            AND FIND_IN_SET(CAST(dk.Id_Categoria AS CHAR), REPLACE(CategorieRisorsa, ' ', '')) > 0))
    ORDER BY d.Data_Emissione DESC, d.Id DESC;
END //

DELIMITER ;
