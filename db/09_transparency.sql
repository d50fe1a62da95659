-- Transparency ("Amministrazione trasparente"): records, their attachment groups, attachments
-- and files (AdmTrnRecordDaoSp, AdmTrnAttachmentDaoSp), and the publication requirements
-- ("obblighi") with their history and their links to resources (AdmTrnRequirementDaoSp).
-- MariaDB dialect; loaded after 01_personal_data.sql. Re-loadable into a live database.
-- Parameters share their names with columns, so columns are always qualified by an alias.

-- Records. author and resource are the ids of a user and a resource (users area).
CREATE OR REPLACE TABLE Adm_Trn_Records (
    id                 BIGINT        NOT NULL AUTO_INCREMENT PRIMARY KEY,
    author             DECIMAL(18,0) NULL,
    resource           DECIMAL(18,0) NULL,
    type               INT           NULL,
    status             INT           NULL,
    notes              TEXT          NULL,
    notes_cancellation TEXT          NULL,
    created            DATETIME      NULL,
    modified           DATETIME      NULL,
    KEY IX_Adm_Trn_Records_Resource (resource)
);

-- Attachment groups of a father: a record (father_type 1) or a staff member (father_type 2).
CREATE OR REPLACE TABLE Adm_Trn_Attachment_Groups (
    id          BIGINT        NOT NULL AUTO_INCREMENT PRIMARY KEY,
    father      DECIMAL(18,0) NULL,
    father_type INT           NULL,
    type        INT           NULL,
    status      INT           NULL,
    KEY IX_Adm_Trn_Attachment_Groups_Father (father, father_type)
);

CREATE OR REPLACE TABLE Adm_Trn_Attachments (
    id          BIGINT        NOT NULL AUTO_INCREMENT PRIMARY KEY,
    id_group    DECIMAL(18,0) NULL,
    description TEXT          NULL,
    updated     DATETIME      NULL,
    status      INT           NULL,
    KEY IX_Adm_Trn_Attachments_Group (id_group)
);

CREATE OR REPLACE TABLE Adm_Trn_Attachment_Files (
    id         BIGINT        NOT NULL AUTO_INCREMENT PRIMARY KEY,
    attachment DECIMAL(18,0) NULL,
    source     TEXT          NULL,
    status     INT           NULL,
    KEY IX_Adm_Trn_Attachment_Files_Attachment (attachment)
);

-- Requirements, one row per code; every save also stores a copy in the history.
CREATE OR REPLACE TABLE AT_Obblighi (
    Id                         BIGINT       NOT NULL AUTO_INCREMENT PRIMARY KEY,
    Codice                     VARCHAR(100) NOT NULL,
    Disabilitato               BOOLEAN      NULL,
    Denominazione_Pubblica     TEXT         NULL,
    Denominazione_Interna      TEXT         NULL,
    Denominazione_GARVANEX     TEXT         NULL,
    Denominazione_CIVIT        TEXT         NULL,
    Denominazione_Allegato10   TEXT         NULL,
    Note_Configurazione        TEXT         NULL,
    Note_Contenuti             TEXT         NULL,
    Guida                      TEXT         NULL,
    Descrizione_CIVIT          TEXT         NULL,
    Riferimenti_Normativi      TEXT         NULL,
    Riferimenti_Normativi_HTML TEXT         NULL,
    Aggiornamento              TEXT         NULL,
    Ambito_CIVIT               VARCHAR(255) NULL,
    Ambito_GARVANEX            VARCHAR(255) NULL,
    Contenuto_Default          TEXT         NULL,
    UNIQUE KEY UX_AT_Obblighi_Codice (Codice)
);

-- One row per saved version of a requirement; Id is the requirement's id.
CREATE OR REPLACE TABLE AT_Obblighi_Storico (
    Storico_Id                 BIGINT       NOT NULL AUTO_INCREMENT PRIMARY KEY,
    Id                         BIGINT       NULL,
    Codice                     VARCHAR(100) NOT NULL,
    Denominazione_Pubblica     TEXT         NULL,
    Denominazione_Interna      TEXT         NULL,
    Denominazione_GARVANEX     TEXT         NULL,
    Denominazione_CIVIT        TEXT         NULL,
    Denominazione_Allegato10   TEXT         NULL,
    Note_Configurazione        TEXT         NULL,
    Note_Contenuti             TEXT         NULL,
    Guida                      TEXT         NULL,
    Descrizione_CIVIT          TEXT         NULL,
    Riferimenti_Normativi      TEXT         NULL,
    Riferimenti_Normativi_HTML TEXT         NULL,
    Aggiornamento              TEXT         NULL,
    Ambito_CIVIT               VARCHAR(255) NULL,
    Ambito_GARVANEX            VARCHAR(255) NULL,
    Contenuto_Default          TEXT         NULL,
    `Timestamp`                DATETIME     NOT NULL,
    KEY IX_AT_Obblighi_Storico_Codice (Codice)
);

-- A requirement as a resource fulfils it, keyed by resource id and requirement code.
CREATE OR REPLACE TABLE AT_Obblighi_X_Resources (
    Id             BIGINT        NOT NULL AUTO_INCREMENT PRIMARY KEY,
    Resource_Id    DECIMAL(18,0) NULL,
    Obbligo_Codice VARCHAR(100)  NULL,
    Backend_Mode   TEXT          NULL,
    Frontend_Mode  TEXT          NULL,
    KEY IX_AT_Obblighi_X_Resources (Resource_Id, Obbligo_Codice)
);

-- One row per saved version of a link, with the note given at the save; Id is the link's id.
CREATE OR REPLACE TABLE AT_Obblighi_X_Resources_Storico (
    Storico_Id     BIGINT        NOT NULL AUTO_INCREMENT PRIMARY KEY,
    Id             BIGINT        NULL,
    Resource_Id    DECIMAL(18,0) NULL,
    Obbligo_Codice VARCHAR(100)  NULL,
    Backend_Mode   TEXT          NULL,
    Frontend_Mode  TEXT          NULL,
    Note           TEXT          NULL,
    `Timestamp`    DATETIME      NOT NULL,
    KEY IX_AT_Obblighi_X_Resources_Storico (Resource_Id, Obbligo_Codice)
);

DELIMITER //

-- ---------------------------------------------------------------------------------------------
-- Records (AdmTrnRecordDaoSp)
-- ---------------------------------------------------------------------------------------------

-- One record by id; when id_resource is given the record must belong to that resource.
CREATE OR REPLACE PROCEDURE SP_Adm_Trn_Record_VIS(IN id DECIMAL(18,0), IN id_resource DECIMAL(18,0))
BEGIN
    SELECT CAST(r.id AS DECIMAL(18,0)) AS id, r.author, r.resource, r.type, r.status, r.notes,
           r.notes_cancellation, r.created, r.modified
    FROM Adm_Trn_Records r
    WHERE r.id = id AND (id_resource IS NULL OR r.resource = id_resource);
END //

-- Inserts the record (id NULL) or updates it; hands the id back in id.
CREATE OR REPLACE PROCEDURE SP_Adm_Trn_Record_REG(
    INOUT id DECIMAL(18,0),
    IN id_author DECIMAL(18,0),
    IN id_resource DECIMAL(18,0),
    IN type INT,
    IN status INT,
    IN notes TEXT,
    IN notes_cancellation TEXT)
BEGIN
    IF id IS NULL THEN
        INSERT INTO Adm_Trn_Records (author, resource, type, status, notes, notes_cancellation, created, modified)
        VALUES (id_author, id_resource, type, status, notes, notes_cancellation, NOW(), NOW());
        SET id = LAST_INSERT_ID();
    ELSE
        UPDATE Adm_Trn_Records r
        SET r.author = id_author, r.resource = id_resource, r.type = type, r.status = status,
            r.notes = notes, r.notes_cancellation = notes_cancellation, r.modified = NOW()
        WHERE r.id = id;
    END IF;
END //

-- Publishing sets the record's status to the one given.
CREATE OR REPLACE PROCEDURE SP_Adm_Trn_Publish_UPD(IN id DECIMAL(18,0), IN status INT)
BEGIN
    UPDATE Adm_Trn_Records r SET r.status = status, r.modified = NOW() WHERE r.id = id;
END //

-- Cancelling sets the status and the cancellation notes.
CREATE OR REPLACE PROCEDURE SP_Adm_Trn_Cancel_UPD(IN id DECIMAL(18,0), IN status INT, IN notes_cancellation TEXT)
BEGIN
    UPDATE Adm_Trn_Records r
    SET r.status = status, r.notes_cancellation = notes_cancellation, r.modified = NOW()
    WHERE r.id = id;
END //

-- Deletes the record; the rows affected are 1, or 0 when the id is unknown.
CREATE OR REPLACE PROCEDURE SP_Adm_Trn_Record_DEL(IN id DECIMAL(18,0))
BEGIN
    DELETE FROM Adm_Trn_Records WHERE Adm_Trn_Records.id = id;
END //

-- The attachment groups of a record (father_type 1), of one type when att_type is given.
CREATE OR REPLACE PROCEDURE SP_Adm_Trn_Attachment_Group_ByRecordId_LIST(IN id_measure DECIMAL(18,0), IN att_type INT)
BEGIN
    SELECT CAST(g.id AS DECIMAL(18,0)) AS id, g.father, g.father_type, g.type, g.status
    FROM Adm_Trn_Attachment_Groups g
    WHERE g.father = id_measure AND g.father_type = 1 AND (att_type IS NULL OR g.type = att_type)
    ORDER BY g.type, g.id;
END //

-- A row when the file docid hangs from a record of the resource resourceid, through a group of
-- the record itself or of the record's staff member.
CREATE OR REPLACE PROCEDURE SP_Adm_Trn_Document_In_Resource_VIS(IN docid DECIMAL(18,0), IN resourceid DECIMAL(18,0))
BEGIN
    SELECT CAST(f.id AS DECIMAL(18,0)) AS id
    FROM Adm_Trn_Attachment_Files f
    JOIN Adm_Trn_Attachments a ON a.id = f.attachment
    JOIN Adm_Trn_Attachment_Groups g ON g.id = a.id_group
    LEFT JOIN Adm_Stf_Members m ON g.father_type = 2 AND m.id = g.father
    JOIN Adm_Trn_Records r ON r.id = CASE g.father_type WHEN 1 THEN g.father WHEN 2 THEN m.record END
    WHERE f.id = docid AND r.resource = resourceid
    LIMIT 1;
END //

-- ---------------------------------------------------------------------------------------------
-- Attachment groups, attachments and files (AdmTrnAttachmentDaoSp)
-- ---------------------------------------------------------------------------------------------

-- One group by id, of the father id_father when given.
CREATE OR REPLACE PROCEDURE SP_Adm_Trn_Attachment_Group_VIS(IN id_father DECIMAL(18,0), IN id_group DECIMAL(18,0))
BEGIN
    SELECT CAST(g.id AS DECIMAL(18,0)) AS id, g.father, g.father_type, g.type, g.status
    FROM Adm_Trn_Attachment_Groups g
    WHERE g.id = id_group AND (id_father IS NULL OR g.father = id_father);
END //

-- The groups of one father of one father type.
CREATE OR REPLACE PROCEDURE SP_Adm_Trn_Attachment_Group_LIST(IN id_father DECIMAL(18,0), IN type_father INT)
BEGIN
    SELECT CAST(g.id AS DECIMAL(18,0)) AS id, g.father, g.father_type, g.type, g.status
    FROM Adm_Trn_Attachment_Groups g
    WHERE g.father = id_father AND g.father_type = type_father
    ORDER BY g.type, g.id;
END //

CREATE OR REPLACE PROCEDURE SP_Adm_Trn_Attachment_Group_REG(
    INOUT id DECIMAL(18,0),
    IN father DECIMAL(18,0),
    IN father_type INT,
    IN type INT,
    IN status INT)
BEGIN
    IF id IS NULL THEN
        INSERT INTO Adm_Trn_Attachment_Groups (father, father_type, type, status)
        VALUES (father, father_type, type, status);
        SET id = LAST_INSERT_ID();
    ELSE
        UPDATE Adm_Trn_Attachment_Groups g
        SET g.father = father, g.father_type = father_type, g.type = type, g.status = status
        WHERE g.id = id;
    END IF;
END //

-- One attachment by id, of the group id_group when given.
CREATE OR REPLACE PROCEDURE SP_Adm_Trn_Attachment_VIS(IN id_group DECIMAL(18,0), IN id_att DECIMAL(18,0))
BEGIN
    SELECT CAST(a.id AS DECIMAL(18,0)) AS id, a.id_group AS `group`, a.description, a.updated, a.status
    FROM Adm_Trn_Attachments a
    WHERE a.id = id_att AND (id_group IS NULL OR a.id_group = id_group);
END //

CREATE OR REPLACE PROCEDURE SP_Adm_Trn_Attachment_ByGroupId_LIST(IN id_group DECIMAL(18,0))
BEGIN
    SELECT CAST(a.id AS DECIMAL(18,0)) AS id, a.id_group AS `group`, a.description, a.updated, a.status
    FROM Adm_Trn_Attachments a
    WHERE a.id_group = id_group
    ORDER BY a.id;
END //

CREATE OR REPLACE PROCEDURE SP_Adm_Trn_Attachment_REG(
    INOUT id DECIMAL(18,0),
    IN `group` DECIMAL(18,0),
    IN description TEXT,
    IN updated DATETIME,
    IN status INT)
BEGIN
    IF id IS NULL THEN
        INSERT INTO Adm_Trn_Attachments (id_group, description, updated, status)
        VALUES (`group`, description, updated, status);
        SET id = LAST_INSERT_ID();
    ELSE
        UPDATE Adm_Trn_Attachments a
        SET a.id_group = `group`, a.description = description, a.updated = updated, a.status = status
        WHERE a.id = id;
    END IF;
END //

-- Deletes the attachment's files, then the attachment; as with SQL Server the rows affected
-- count both (0 when the id is unknown).
CREATE OR REPLACE PROCEDURE SP_Adm_Trn_Attachment_DEL(IN id DECIMAL(18,0))
BEGIN
    DELETE FROM Adm_Trn_Attachment_Files WHERE Adm_Trn_Attachment_Files.attachment = id;
    DELETE FROM Adm_Trn_Attachments WHERE Adm_Trn_Attachments.id = id;
END //

CREATE OR REPLACE PROCEDURE SP_Adm_Trn_Attachment_File_ByAttId_LIST(IN id_att DECIMAL(18,0))
BEGIN
    SELECT CAST(f.id AS DECIMAL(18,0)) AS id, f.attachment, f.source, f.status
    FROM Adm_Trn_Attachment_Files f
    WHERE f.attachment = id_att
    ORDER BY f.id;
END //

-- One file by id, through its attachment and group. Every other argument, when given, must
-- match: the group's father, id and status, the attachment id and the file status.
CREATE OR REPLACE PROCEDURE SP_Adm_Trn_File_ByParent_VIS(
    IN id_father DECIMAL(18,0),
    IN id_group DECIMAL(18,0),
    IN status_group INT,
    IN id_att DECIMAL(18,0),
    IN id_file DECIMAL(18,0),
    IN status_file INT)
BEGIN
    SELECT CAST(f.id AS DECIMAL(18,0)) AS id, f.attachment, f.source, f.status
    FROM Adm_Trn_Attachment_Files f
    JOIN Adm_Trn_Attachments a ON a.id = f.attachment
    JOIN Adm_Trn_Attachment_Groups g ON g.id = a.id_group
    WHERE f.id = id_file
      AND (id_att IS NULL OR f.attachment = id_att)
      AND (status_file IS NULL OR f.status = status_file)
      AND (id_group IS NULL OR g.id = id_group)
      AND (id_father IS NULL OR g.father = id_father)
      AND (status_group IS NULL OR g.status = status_group);
END //

CREATE OR REPLACE PROCEDURE SP_Adm_Trn_Attachment_File_REG(
    INOUT id DECIMAL(18,0),
    IN attachment DECIMAL(18,0),
    IN source TEXT,
    IN status INT)
BEGIN
    IF id IS NULL THEN
        INSERT INTO Adm_Trn_Attachment_Files (attachment, source, status) VALUES (attachment, source, status);
        SET id = LAST_INSERT_ID();
    ELSE
        UPDATE Adm_Trn_Attachment_Files f
        SET f.attachment = attachment, f.source = source, f.status = status
        WHERE f.id = id;
    END IF;
END //

-- Deletes one file (of the attachment given, when given); the rows affected are 1 or 0.
CREATE OR REPLACE PROCEDURE SP_Adm_Trn_Attachment_File_DEL(IN id DECIMAL(18,0), IN attachment DECIMAL(18,0))
BEGIN
    DELETE FROM Adm_Trn_Attachment_Files
    WHERE Adm_Trn_Attachment_Files.id = id
      AND (attachment IS NULL OR Adm_Trn_Attachment_Files.attachment = attachment);
END //

-- ---------------------------------------------------------------------------------------------
-- Requirements (AdmTrnRequirementDaoSp)
-- ---------------------------------------------------------------------------------------------

-- The areas (Ambito_GARVANEX) in use, each once.
CREATE OR REPLACE PROCEDURE SP_AT_Obblighi_getAmbitoGARVANEX_LIST()
BEGIN
    SELECT DISTINCT o.Ambito_GARVANEX
    FROM AT_Obblighi o
    WHERE o.Ambito_GARVANEX IS NOT NULL
    ORDER BY o.Ambito_GARVANEX;
END //

-- The codes that the resource has no link to yet.
CREATE OR REPLACE PROCEDURE SP_AT_Obblighi_getCodiceNotUsed_LIST(IN resource DECIMAL(18,0))
BEGIN
    SELECT o.Codice
    FROM AT_Obblighi o
    WHERE NOT EXISTS (SELECT 1 FROM AT_Obblighi_X_Resources x
                      WHERE x.Resource_Id = resource AND x.Obbligo_Codice = o.Codice)
    ORDER BY o.Codice;
END //

-- Requirements whose code contains codice, of the area ambitocsc and with the flag disabled,
-- each filter applying only when given.
CREATE OR REPLACE PROCEDURE SP_AT_Obblighi_Find_LIST(IN codice TEXT, IN ambitocsc TEXT, IN disabled BOOLEAN)
BEGIN
    SELECT CAST(o.Id AS DECIMAL(18,0)) AS Id, o.Codice, o.Disabilitato, o.Denominazione_Pubblica,
           o.Denominazione_Interna, o.Denominazione_GARVANEX, o.Denominazione_CIVIT,
           o.Denominazione_Allegato10, o.Note_Configurazione, o.Note_Contenuti, o.Guida,
           o.Descrizione_CIVIT, o.Riferimenti_Normativi, o.Riferimenti_Normativi_HTML,
           o.Aggiornamento, o.Ambito_CIVIT, o.Ambito_GARVANEX, o.Contenuto_Default
    FROM AT_Obblighi o
    WHERE (codice IS NULL OR o.Codice LIKE CONCAT('%', codice, '%'))
      AND (ambitocsc IS NULL OR o.Ambito_GARVANEX = ambitocsc)
      AND (disabled IS NULL OR IFNULL(o.Disabilitato, FALSE) = disabled)
    ORDER BY o.Codice;
END //

-- The saved versions of a requirement, oldest first.
CREATE OR REPLACE PROCEDURE SP_AT_Obblighi_Storico_LIST(IN codice TEXT)
BEGIN
    SELECT CAST(h.Id AS DECIMAL(18,0)) AS Id, h.Codice, h.Denominazione_Pubblica,
           h.Denominazione_Interna, h.Denominazione_GARVANEX, h.Denominazione_CIVIT,
           h.Denominazione_Allegato10, h.Note_Configurazione, h.Note_Contenuti, h.Guida,
           h.Descrizione_CIVIT, h.Riferimenti_Normativi, h.Riferimenti_Normativi_HTML,
           h.Aggiornamento, h.Ambito_CIVIT, h.Ambito_GARVANEX, h.Contenuto_Default, h.`Timestamp`
    FROM AT_Obblighi_Storico h
    WHERE h.Codice = codice
    ORDER BY h.Storico_Id;
END //

-- One requirement by code (no row when the code is unknown).
CREATE OR REPLACE PROCEDURE SP_AT_Obblighi_VIS(IN Codice TEXT)
BEGIN
    SELECT CAST(o.Id AS DECIMAL(18,0)) AS Id, o.Codice, o.Disabilitato, o.Denominazione_Pubblica,
           o.Denominazione_Interna, o.Denominazione_GARVANEX, o.Denominazione_CIVIT,
           o.Denominazione_Allegato10, o.Note_Configurazione, o.Note_Contenuti, o.Guida,
           o.Descrizione_CIVIT, o.Riferimenti_Normativi, o.Riferimenti_Normativi_HTML,
           o.Aggiornamento, o.Ambito_CIVIT, o.Ambito_GARVANEX, o.Contenuto_Default
    FROM AT_Obblighi o
    WHERE o.Codice = Codice;
END //

-- Inserts the requirement (id NULL; a code already in use fails on the unique key) or updates
-- it, then stores the saved version in the history. A NULL flag leaves it as it was (FALSE for
-- a new requirement). Hands the id back in id.
CREATE OR REPLACE PROCEDURE SP_AT_Obblighi_FullWithHistory_REG(
    INOUT id DECIMAL(18,0),
    IN codice TEXT,
    IN disabilitato BOOLEAN,
    IN pubblica TEXT,
    IN interna TEXT,
    IN garvanex TEXT,
    IN civit TEXT,
    IN allegato10 TEXT,
    IN noteconfigurazione TEXT,
    IN notecontenuti TEXT,
    IN guida TEXT,
    IN descrizionecivit TEXT,
    IN riferimentinormativi TEXT,
    IN riferimentinormativihtml TEXT,
    IN aggiornamento TEXT,
    IN ambitocivit TEXT,
    IN ambitocsc TEXT,
    IN contenutodefault TEXT)
BEGIN
    IF id IS NULL THEN
        INSERT INTO AT_Obblighi (Codice, Disabilitato, Denominazione_Pubblica, Denominazione_Interna,
            Denominazione_GARVANEX, Denominazione_CIVIT, Denominazione_Allegato10, Note_Configurazione,
            Note_Contenuti, Guida, Descrizione_CIVIT, Riferimenti_Normativi, Riferimenti_Normativi_HTML,
            Aggiornamento, Ambito_CIVIT, Ambito_GARVANEX, Contenuto_Default)
        VALUES (codice, IFNULL(disabilitato, FALSE), pubblica, interna, garvanex, civit, allegato10,
            noteconfigurazione, notecontenuti, guida, descrizionecivit, riferimentinormativi,
            riferimentinormativihtml, aggiornamento, ambitocivit, ambitocsc, contenutodefault);
        SET id = LAST_INSERT_ID();
    ELSE
        UPDATE AT_Obblighi o
        SET o.Codice = codice, o.Disabilitato = IFNULL(disabilitato, o.Disabilitato),
            o.Denominazione_Pubblica = pubblica, o.Denominazione_Interna = interna,
            o.Denominazione_GARVANEX = garvanex, o.Denominazione_CIVIT = civit,
            o.Denominazione_Allegato10 = allegato10, o.Note_Configurazione = noteconfigurazione,
            o.Note_Contenuti = notecontenuti, o.Guida = guida, o.Descrizione_CIVIT = descrizionecivit,
            o.Riferimenti_Normativi = riferimentinormativi,
            o.Riferimenti_Normativi_HTML = riferimentinormativihtml, o.Aggiornamento = aggiornamento,
            o.Ambito_CIVIT = ambitocivit, o.Ambito_GARVANEX = ambitocsc,
            o.Contenuto_Default = contenutodefault
        WHERE o.Id = id;
    END IF;
    INSERT INTO AT_Obblighi_Storico (Id, Codice, Denominazione_Pubblica, Denominazione_Interna,
        Denominazione_GARVANEX, Denominazione_CIVIT, Denominazione_Allegato10, Note_Configurazione,
        Note_Contenuti, Guida, Descrizione_CIVIT, Riferimenti_Normativi, Riferimenti_Normativi_HTML,
        Aggiornamento, Ambito_CIVIT, Ambito_GARVANEX, Contenuto_Default, `Timestamp`)
    SELECT o.Id, o.Codice, o.Denominazione_Pubblica, o.Denominazione_Interna, o.Denominazione_GARVANEX,
        o.Denominazione_CIVIT, o.Denominazione_Allegato10, o.Note_Configurazione, o.Note_Contenuti,
        o.Guida, o.Descrizione_CIVIT, o.Riferimenti_Normativi, o.Riferimenti_Normativi_HTML,
        o.Aggiornamento, o.Ambito_CIVIT, o.Ambito_GARVANEX, o.Contenuto_Default, NOW()
    FROM AT_Obblighi o
    WHERE o.Id = id;
END //

-- Sets the flag of the requirement found by id, or by code when no id is given.
CREATE OR REPLACE PROCEDURE SP_AT_Obblighi_DisableEnable_UPD(IN id DECIMAL(18,0), IN codice TEXT, IN disabilitato BOOLEAN)
BEGIN
    UPDATE AT_Obblighi o
    SET o.Disabilitato = disabilitato
    WHERE (id IS NOT NULL AND o.Id = id) OR (id IS NULL AND o.Codice = codice);
END //

-- Deletes the requirement of the code and all its history in one statement, so the rows
-- affected count both (0 when the code is unknown).
CREATE OR REPLACE PROCEDURE SP_AT_Obblighi_byCodeWithHistory_DEL(IN codice TEXT)
BEGIN
    DELETE o, h
    FROM AT_Obblighi o
    LEFT JOIN AT_Obblighi_Storico h ON h.Codice = o.Codice
    WHERE o.Codice = codice;
END //

-- Links of a resource and/or of a code, with the requirement's id (Ido) and name.
CREATE OR REPLACE PROCEDURE SP_AT_Obblighi_X_Resources_LIST(IN resource DECIMAL(18,0), IN codice TEXT)
BEGIN
    SELECT CAST(x.Id AS DECIMAL(18,0)) AS Id, x.Resource_Id, x.Obbligo_Codice, x.Backend_Mode,
           x.Frontend_Mode, CAST(o.Id AS DECIMAL(18,0)) AS Ido, o.Denominazione_GARVANEX
    FROM AT_Obblighi_X_Resources x
    LEFT JOIN AT_Obblighi o ON o.Codice = x.Obbligo_Codice
    WHERE (resource IS NULL OR x.Resource_Id = resource)
      AND (codice IS NULL OR x.Obbligo_Codice = codice)
    ORDER BY x.Resource_Id, x.Obbligo_Codice;
END //

-- The saved versions of the links of a resource and/or of a code, oldest first.
CREATE OR REPLACE PROCEDURE SP_AT_Obblighi_X_Resources_Storico_LIST(IN resource DECIMAL(18,0), IN codice TEXT)
BEGIN
    SELECT CAST(h.Id AS DECIMAL(18,0)) AS Id, h.Resource_Id, h.Obbligo_Codice, h.Backend_Mode,
           h.Frontend_Mode, h.Note, h.`Timestamp`, CAST(o.Id AS DECIMAL(18,0)) AS Ido,
           o.Denominazione_GARVANEX
    FROM AT_Obblighi_X_Resources_Storico h
    LEFT JOIN AT_Obblighi o ON o.Codice = h.Obbligo_Codice
    WHERE (resource IS NULL OR h.Resource_Id = resource)
      AND (codice IS NULL OR h.Obbligo_Codice = codice)
    ORDER BY h.Storico_Id;
END //

-- The link of one resource to one code (no row when there is none).
CREATE OR REPLACE PROCEDURE SP_AT_Obblighi_X_Resources_VIS(IN resource DECIMAL(18,0), IN codice TEXT)
BEGIN
    SELECT CAST(x.Id AS DECIMAL(18,0)) AS Id, x.Resource_Id, x.Obbligo_Codice, x.Backend_Mode, x.Frontend_Mode
    FROM AT_Obblighi_X_Resources x
    WHERE x.Resource_Id = resource AND x.Obbligo_Codice = codice
    ORDER BY x.Id
    LIMIT 1;
END //

-- Saves the link of a resource to a code: the one of id, else the one of resource and code,
-- else a new one; then stores the saved version with the note. Hands the id back in id.
CREATE OR REPLACE PROCEDURE SP_AT_Obblighi_X_Resources_REG(
    INOUT id DECIMAL(18,0),
    IN resource DECIMAL(18,0),
    IN codice TEXT,
    IN backend TEXT,
    IN frontend TEXT,
    IN note TEXT)
BEGIN
    IF id IS NULL THEN
        SELECT x.Id INTO id FROM AT_Obblighi_X_Resources x
        WHERE x.Resource_Id = resource AND x.Obbligo_Codice = codice
        ORDER BY x.Id LIMIT 1;
    END IF;
    IF id IS NULL THEN
        INSERT INTO AT_Obblighi_X_Resources (Resource_Id, Obbligo_Codice, Backend_Mode, Frontend_Mode)
        VALUES (resource, codice, backend, frontend);
        SET id = LAST_INSERT_ID();
    ELSE
        UPDATE AT_Obblighi_X_Resources x
        SET x.Resource_Id = resource, x.Obbligo_Codice = codice, x.Backend_Mode = backend,
            x.Frontend_Mode = frontend
        WHERE x.Id = id;
    END IF;
    INSERT INTO AT_Obblighi_X_Resources_Storico (Id, Resource_Id, Obbligo_Codice, Backend_Mode, Frontend_Mode, Note, `Timestamp`)
    SELECT x.Id, x.Resource_Id, x.Obbligo_Codice, x.Backend_Mode, x.Frontend_Mode, note, NOW()
    FROM AT_Obblighi_X_Resources x
    WHERE x.Id = id;
END //

DELIMITER ;
