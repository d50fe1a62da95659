-- Administrative measures (provvedimenti) with their attachment groups, attachments and files,
-- and the measure preferences with owners (responsabilita') and types: the procedures called by
-- AdmMsrDaoSp and AdmMsrPreferencesDaoSp.
-- MariaDB dialect; loaded after 01_personal_data.sql; re-loadable into a live database.
--
-- Conventions: keys are BIGINT AUTO_INCREMENT and are returned as DECIMAL(18,0); the C# sends
-- 0 / NotSet enum values and empty ids as NULL, so a NULL filter means "no filter"; a NULL
-- secondary key of a _VIS procedure is not checked; the key of a _ByXxxId_LIST must match.
-- Rows affected: MariaDB sums the counts of a procedure's statements (as SQL Server sums their
-- DONEINPROC counts), so a delete that takes children along counts them too.

CREATE OR REPLACE TABLE Adm_Msr (
    id                 BIGINT         NOT NULL AUTO_INCREMENT PRIMARY KEY,
    author             DECIMAL(18,0)  NULL,
    resource           DECIMAL(18,0)  NULL,
    owner              DECIMAL(18,0)  NULL,
    type               DECIMAL(18,0)  NULL,
    model              INT            NULL,
    area               INT            NULL,
    status             INT            NULL,
    reference          VARCHAR(1000)  NULL,
    object             TEXT           NULL,
    responsible        VARCHAR(1000)  NULL,
    notes              TEXT           NULL,
    notes_cancellation TEXT           NULL,
    outgoings          DECIMAL(18,0)  NULL,
    created            DATETIME       NULL,
    modified           DATETIME       NULL,
    emission           DATETIME       NULL,
    KEY IX_Adm_Msr_resource (resource)
);

CREATE OR REPLACE TABLE Adm_Msr_Attachment_Group (
    id       BIGINT         NOT NULL AUTO_INCREMENT PRIMARY KEY,
    measure  DECIMAL(18,0)  NULL,
    type     INT            NULL,
    status   INT            NULL,
    KEY IX_Adm_Msr_Attachment_Group_measure (measure)
);

CREATE OR REPLACE TABLE Adm_Msr_Attachment (
    id          BIGINT         NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `group`     DECIMAL(18,0)  NULL,
    description TEXT           NULL,
    status      INT            NULL,
    KEY IX_Adm_Msr_Attachment_group (`group`)
);

CREATE OR REPLACE TABLE Adm_Msr_Attachment_File (
    id         BIGINT         NOT NULL AUTO_INCREMENT PRIMARY KEY,
    attachment DECIMAL(18,0)  NULL,
    source     TEXT           NULL,
    status     INT            NULL,
    KEY IX_Adm_Msr_Attachment_File_attachment (attachment)
);

-- Owners (responsibilities over measures) of a resource, and the measure types of each owner.
CREATE OR REPLACE TABLE Adm_Msr_Owner (
    id         BIGINT         NOT NULL AUTO_INCREMENT PRIMARY KEY,
    resource   DECIMAL(18,0)  NULL,
    name       VARCHAR(1000)  NULL,
    notes      TEXT           NULL,
    type       INT            NULL,
    valid_from DATETIME       NULL,
    valid_to   DATETIME       NULL,
    KEY IX_Adm_Msr_Owner_resource (resource)
);

CREATE OR REPLACE TABLE Adm_Msr_Type (
    id         BIGINT         NOT NULL AUTO_INCREMENT PRIMARY KEY,
    owner      DECIMAL(18,0)  NULL,
    name       VARCHAR(1000)  NULL,
    notes      TEXT           NULL,
    valid_from DATETIME       NULL,
    valid_to   DATETIME       NULL,
    KEY IX_Adm_Msr_Type_owner (owner)
);

-- Preferences of a resource for one measure model, and the default visibility of each
-- attachment group type under that preference.
CREATE OR REPLACE TABLE Adm_Msr_Preferences (
    id                      BIGINT         NOT NULL AUTO_INCREMENT PRIMARY KEY,
    resource                DECIMAL(18,0)  NULL,
    measure_model           INT            NULL,
    window_publication_from DATETIME       NULL,
    window_publication_to   DATETIME       NULL,
    KEY IX_Adm_Msr_Preferences_resource (resource)
);

CREATE OR REPLACE TABLE Adm_Msr_Preferences_Att_Grp (
    id                    BIGINT         NOT NULL AUTO_INCREMENT PRIMARY KEY,
    preference            DECIMAL(18,0)  NULL,
    default_visibility    INT            NULL,
    attachment_group_type INT            NULL,
    KEY IX_Adm_Msr_Preferences_Att_Grp_preference (preference)
);

-- Which attachment group types (AttachmentType: 1 Summary, 2 DocumentsReference) each measure
-- model (MeasureModels: 1 PoliticalUnit, 2 AdministrativeLeadersAndHeadsOfService) carries.
CREATE OR REPLACE TABLE Adm_Msr_Preferences_Att_Grp_To_Msr_Mdl (
    id                    BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    measure_model         INT    NOT NULL,
    attachment_group_type INT    NOT NULL
);

INSERT INTO Adm_Msr_Preferences_Att_Grp_To_Msr_Mdl (id, measure_model, attachment_group_type)
VALUES (1, 1, 1), (2, 1, 2), (3, 2, 1), (4, 2, 2);

-- Every column CompileMeasureFromReader reads, plus the owner and type names.
CREATE OR REPLACE VIEW V_Adm_Msr AS
SELECT CAST(m.id AS DECIMAL(18,0)) AS id, m.author, m.resource, m.owner, m.type, m.model,
       m.area, m.status, m.reference, m.object, m.responsible, m.notes, m.notes_cancellation,
       m.outgoings, m.created, m.modified, m.emission,
       o.name AS owner_name, t.name AS type_name
FROM Adm_Msr m
LEFT JOIN Adm_Msr_Owner o ON o.id = m.owner
LEFT JOIN Adm_Msr_Type t ON t.id = m.type;

DELIMITER //

-- ---------------------------------------------------------------------------------------------
-- Measures
-- ---------------------------------------------------------------------------------------------

-- One measure of the resource (the resource is not checked when NULL).
CREATE OR REPLACE PROCEDURE SP_Adm_Msr_VIS(IN id DECIMAL(18,0), IN id_resource DECIMAL(18,0))
BEGIN
    SELECT v.* FROM V_Adm_Msr v
    WHERE v.id = id AND (id_resource IS NULL OR v.resource = id_resource);
END //

-- Measures matching every filter given; texts match when contained, emission by day.
CREATE OR REPLACE PROCEDURE SP_Adm_Msr_LIST(
    IN id_author DECIMAL(18,0), IN id_resource DECIMAL(18,0), IN id_owner DECIMAL(18,0),
    IN id_type DECIMAL(18,0), IN reference VARCHAR(1000), IN object TEXT,
    IN responsible VARCHAR(1000), IN outgoings DECIMAL(18,0), IN model INT, IN status INT,
    IN emission DATETIME)
BEGIN
    CALL SP_Adm_Msr_ByCommaSeparatedStatus_LIST(id_author, id_resource, id_owner, id_type, model,
        reference, object, responsible, outgoings, CAST(status AS CHAR), emission);
END //

-- As SP_Adm_Msr_LIST, with status a comma-separated list of status numbers ("1,2,5").
CREATE OR REPLACE PROCEDURE SP_Adm_Msr_ByCommaSeparatedStatus_LIST(
    IN id_author DECIMAL(18,0), IN id_resource DECIMAL(18,0), IN id_owner DECIMAL(18,0),
    IN id_type DECIMAL(18,0), IN model INT, IN reference VARCHAR(1000), IN object TEXT,
    IN responsible VARCHAR(1000), IN outgoings DECIMAL(18,0), IN status VARCHAR(1000),
    IN emission DATETIME)
BEGIN
    CALL SP_Adm_Msr_byText_LIST(id_author, id_resource, id_owner, model, NULL, reference, object,
        responsible, outgoings, status, CAST(id_type AS CHAR), emission);
END //

-- Text search with area, comma-separated status and type lists; owner and type names included.
CREATE OR REPLACE PROCEDURE SP_Adm_Msr_byText_LIST(
    IN id_author DECIMAL(18,0), IN id_resource DECIMAL(18,0), IN id_owner DECIMAL(18,0),
    IN model INT, IN area INT, IN reference VARCHAR(1000), IN object TEXT,
    IN responsible VARCHAR(1000), IN outgoings DECIMAL(18,0), IN status VARCHAR(1000),
    IN type VARCHAR(1000), IN emission DATETIME)
BEGIN
    SELECT v.* FROM V_Adm_Msr v
    WHERE (id_author IS NULL OR v.author = id_author)
      AND (id_resource IS NULL OR v.resource = id_resource)
      AND (id_owner IS NULL OR v.owner = id_owner)
      AND (model IS NULL OR v.model = model)
      AND (area IS NULL OR v.area = area)
      AND (reference IS NULL OR v.reference LIKE CONCAT('%', reference, '%'))
      AND (object IS NULL OR v.object LIKE CONCAT('%', object, '%'))
      AND (responsible IS NULL OR v.responsible LIKE CONCAT('%', responsible, '%'))
      AND (outgoings IS NULL OR v.outgoings = outgoings)
      AND (status IS NULL OR status = '' OR FIND_IN_SET(v.status, REPLACE(status, ' ', '')) > 0)
      AND (type IS NULL OR type = '' OR FIND_IN_SET(v.type, REPLACE(type, ' ', '')) > 0)
      AND (emission IS NULL OR DATE(v.emission) = DATE(emission))
    ORDER BY v.emission DESC, v.id DESC;
END //

-- As SP_Adm_Msr_byText_LIST, with the emission inside the publication window (either end open).
CREATE OR REPLACE PROCEDURE SP_Adm_Msr_withWindow_LIST(
    IN id_author DECIMAL(18,0), IN id_resource DECIMAL(18,0), IN id_owner DECIMAL(18,0),
    IN model INT, IN area INT, IN reference VARCHAR(1000), IN object TEXT,
    IN responsible VARCHAR(1000), IN outgoings DECIMAL(18,0), IN status VARCHAR(1000),
    IN type VARCHAR(1000), IN pub_window_from DATETIME, IN pub_window_to DATETIME)
BEGIN
    SELECT v.* FROM V_Adm_Msr v
    WHERE (id_author IS NULL OR v.author = id_author)
      AND (id_resource IS NULL OR v.resource = id_resource)
      AND (id_owner IS NULL OR v.owner = id_owner)
      AND (model IS NULL OR v.model = model)
      AND (area IS NULL OR v.area = area)
      AND (reference IS NULL OR v.reference LIKE CONCAT('%', reference, '%'))
      AND (object IS NULL OR v.object LIKE CONCAT('%', object, '%'))
      AND (responsible IS NULL OR v.responsible LIKE CONCAT('%', responsible, '%'))
      AND (outgoings IS NULL OR v.outgoings = outgoings)
      AND (status IS NULL OR status = '' OR FIND_IN_SET(v.status, REPLACE(status, ' ', '')) > 0)
      AND (type IS NULL OR type = '' OR FIND_IN_SET(v.type, REPLACE(type, ' ', '')) > 0)
      AND (pub_window_from IS NULL OR v.emission >= pub_window_from)
      AND (pub_window_to IS NULL OR v.emission <= pub_window_to)
    ORDER BY v.emission DESC, v.id DESC;
END //

-- Distinct responsible names for autocompletion: names containing the typed text and, when a
-- filter is given, containing the filter text as well.
CREATE OR REPLACE PROCEDURE SP_Adm_Msr_Responsible_LIST(
    IN responsible VARCHAR(1000), IN filter VARCHAR(1000))
BEGIN
    SELECT DISTINCT m.responsible FROM Adm_Msr m
    WHERE m.responsible IS NOT NULL
      AND (responsible IS NULL OR m.responsible LIKE CONCAT('%', responsible, '%'))
      AND (filter IS NULL OR m.responsible LIKE CONCAT('%', filter, '%'))
    ORDER BY m.responsible;
END //

-- Inserts the measure (id NULL) or updates it; hands back its id.
CREATE OR REPLACE PROCEDURE SP_Adm_Msr_REG(
    INOUT id DECIMAL(18,0), IN id_author DECIMAL(18,0), IN id_resource DECIMAL(18,0),
    IN id_owner DECIMAL(18,0), IN id_type DECIMAL(18,0), IN model INT, IN area INT,
    IN status INT, IN reference VARCHAR(1000), IN object TEXT, IN responsible VARCHAR(1000),
    IN notes TEXT, IN notes_cancellation TEXT, IN outgoings DECIMAL(18,0), IN emission DATETIME)
BEGIN
    IF id IS NULL THEN
        INSERT INTO Adm_Msr (author, resource, owner, type, model, area, status, reference,
            object, responsible, notes, notes_cancellation, outgoings, created, modified, emission)
        VALUES (id_author, id_resource, id_owner, id_type, model, area, status, reference,
            object, responsible, notes, notes_cancellation, outgoings, NOW(), NOW(), emission);
        SET id = LAST_INSERT_ID();
    ELSE
        UPDATE Adm_Msr m
        SET m.author = id_author, m.resource = id_resource, m.owner = id_owner, m.type = id_type,
            m.model = model, m.area = area, m.status = status, m.reference = reference,
            m.object = object, m.responsible = responsible, m.notes = notes,
            m.notes_cancellation = notes_cancellation, m.outgoings = outgoings,
            m.emission = emission, m.modified = NOW()
        WHERE m.id = id;
    END IF;
END //

-- Writes the (published) status given by the caller.
CREATE OR REPLACE PROCEDURE SP_Adm_Msr_Publish_UPD(IN id DECIMAL(18,0), IN status INT)
BEGIN
    UPDATE Adm_Msr m SET m.status = status, m.modified = NOW() WHERE m.id = id;
END //

-- Writes the (cancelled) status and the cancellation notes given by the caller.
CREATE OR REPLACE PROCEDURE SP_Adm_Msr_Cancel_UPD(
    IN id DECIMAL(18,0), IN status INT, IN notes_cancellation TEXT)
BEGIN
    UPDATE Adm_Msr m
    SET m.status = status, m.notes_cancellation = notes_cancellation, m.modified = NOW()
    WHERE m.id = id;
END //

-- Deletes the measure with its groups, attachments and files; every row deleted is counted.
CREATE OR REPLACE PROCEDURE SP_Adm_Msr_DEL(IN id DECIMAL(18,0))
BEGIN
    DELETE f FROM Adm_Msr_Attachment_File f
        JOIN Adm_Msr_Attachment a ON a.id = f.attachment
        JOIN Adm_Msr_Attachment_Group g ON g.id = a.`group`
        WHERE g.measure = id;
    DELETE a FROM Adm_Msr_Attachment a
        JOIN Adm_Msr_Attachment_Group g ON g.id = a.`group`
        WHERE g.measure = id;
    DELETE FROM Adm_Msr_Attachment_Group WHERE measure = id;
    DELETE FROM Adm_Msr WHERE Adm_Msr.id = id;
END //

-- Whether the document (a file of a measure's attachment) belongs to a measure of the resource:
-- one row when it does, none otherwise.
CREATE OR REPLACE PROCEDURE SP_Adm_Msr_Document_In_Resource_VIS(
    IN docid DECIMAL(18,0), IN resourceid DECIMAL(18,0))
BEGIN
    SELECT CAST(f.id AS DECIMAL(18,0)) AS id
    FROM Adm_Msr_Attachment_File f
    JOIN Adm_Msr_Attachment a ON a.id = f.attachment
    JOIN Adm_Msr_Attachment_Group g ON g.id = a.`group`
    JOIN Adm_Msr m ON m.id = g.measure
    WHERE f.id = docid AND m.resource = resourceid;
END //

-- ---------------------------------------------------------------------------------------------
-- Attachment groups, attachments, files
-- ---------------------------------------------------------------------------------------------

-- The groups of a measure, of one type when att_type is given.
CREATE OR REPLACE PROCEDURE SP_Adm_Msr_Attachment_Group_ByMeasureId_LIST(
    IN id_measure DECIMAL(18,0), IN att_type INT)
BEGIN
    SELECT CAST(g.id AS DECIMAL(18,0)) AS id, g.measure, g.type, g.status
    FROM Adm_Msr_Attachment_Group g
    WHERE g.measure = id_measure AND (att_type IS NULL OR g.type = att_type)
    ORDER BY g.id;
END //

-- One group, found only under the given measure and while the measure has the given status.
CREATE OR REPLACE PROCEDURE SP_Adm_Msr_Attachment_Group_VIS(
    IN id_measure DECIMAL(18,0), IN status_measure INT, IN id_group DECIMAL(18,0))
BEGIN
    SELECT CAST(g.id AS DECIMAL(18,0)) AS id, g.measure, g.type, g.status
    FROM Adm_Msr_Attachment_Group g
    JOIN Adm_Msr m ON m.id = g.measure
    WHERE g.id = id_group
      AND (id_measure IS NULL OR g.measure = id_measure)
      AND (status_measure IS NULL OR m.status = status_measure);
END //

-- Inserts the group (id NULL) or updates it; hands back its id.
CREATE OR REPLACE PROCEDURE SP_Adm_Msr_Attachment_Group_REG(
    INOUT id DECIMAL(18,0), IN measure DECIMAL(18,0), IN type INT, IN status INT)
BEGIN
    IF id IS NULL THEN
        INSERT INTO Adm_Msr_Attachment_Group (measure, type, status) VALUES (measure, type, status);
        SET id = LAST_INSERT_ID();
    ELSE
        UPDATE Adm_Msr_Attachment_Group g
        SET g.measure = measure, g.type = type, g.status = status
        WHERE g.id = id;
    END IF;
END //

-- The attachments of a group.
CREATE OR REPLACE PROCEDURE SP_Adm_Msr_Attachment_ByGroupId_LIST(IN id_group DECIMAL(18,0))
BEGIN
    SELECT CAST(a.id AS DECIMAL(18,0)) AS id, a.`group`, a.description, a.status
    FROM Adm_Msr_Attachment a
    WHERE a.`group` = id_group
    ORDER BY a.id;
END //

-- One attachment, under the given group when one is given.
CREATE OR REPLACE PROCEDURE SP_Adm_Msr_Attachment_VIS(
    IN id_group DECIMAL(18,0), IN id_att DECIMAL(18,0))
BEGIN
    SELECT CAST(a.id AS DECIMAL(18,0)) AS id, a.`group`, a.description, a.status
    FROM Adm_Msr_Attachment a
    WHERE a.id = id_att AND (id_group IS NULL OR a.`group` = id_group);
END //

-- Inserts the attachment (id NULL) or updates it; hands back its id.
CREATE OR REPLACE PROCEDURE SP_Adm_Msr_Attachment_REG(
    INOUT id DECIMAL(18,0), IN `group` DECIMAL(18,0), IN description TEXT, IN status INT)
BEGIN
    IF id IS NULL THEN
        INSERT INTO Adm_Msr_Attachment (`group`, description, status)
        VALUES (`group`, description, status);
        SET id = LAST_INSERT_ID();
    ELSE
        UPDATE Adm_Msr_Attachment a
        SET a.`group` = `group`, a.description = description, a.status = status
        WHERE a.id = id;
    END IF;
END //

-- Deletes the attachment with its files; every row deleted is counted.
CREATE OR REPLACE PROCEDURE SP_Adm_Msr_Attachment_DEL(IN id DECIMAL(18,0))
BEGIN
    DELETE FROM Adm_Msr_Attachment_File WHERE attachment = id;
    DELETE FROM Adm_Msr_Attachment WHERE Adm_Msr_Attachment.id = id;
END //

-- The files of an attachment.
CREATE OR REPLACE PROCEDURE SP_Adm_Msr_Attachment_File_ByAttId_LIST(IN id_att DECIMAL(18,0))
BEGIN
    SELECT CAST(f.id AS DECIMAL(18,0)) AS id, f.attachment, f.source, f.status
    FROM Adm_Msr_Attachment_File f
    WHERE f.attachment = id_att
    ORDER BY f.id;
END //

-- One file through its attachment, group and measure; each id and status given must match.
CREATE OR REPLACE PROCEDURE SP_Adm_Msr_File_ByParent_VIS(
    IN id_measure DECIMAL(18,0), IN id_group DECIMAL(18,0), IN id_att DECIMAL(18,0),
    IN id_file DECIMAL(18,0), IN status_file INT, IN status_att INT, IN status_group INT,
    IN status_measure INT)
BEGIN
    SELECT CAST(f.id AS DECIMAL(18,0)) AS id, f.attachment, f.source, f.status
    FROM Adm_Msr_Attachment_File f
    JOIN Adm_Msr_Attachment a ON a.id = f.attachment
    JOIN Adm_Msr_Attachment_Group g ON g.id = a.`group`
    JOIN Adm_Msr m ON m.id = g.measure
    WHERE f.id = id_file
      AND (id_att IS NULL OR a.id = id_att)
      AND (id_group IS NULL OR g.id = id_group)
      AND (id_measure IS NULL OR m.id = id_measure)
      AND (status_file IS NULL OR f.status = status_file)
      AND (status_att IS NULL OR a.status = status_att)
      AND (status_group IS NULL OR g.status = status_group)
      AND (status_measure IS NULL OR m.status = status_measure);
END //

-- Inserts the file (id NULL) or updates it; hands back its id.
CREATE OR REPLACE PROCEDURE SP_Adm_Msr_Attachment_File_REG(
    INOUT id DECIMAL(18,0), IN attachment DECIMAL(18,0), IN source TEXT, IN status INT)
BEGIN
    IF id IS NULL THEN
        INSERT INTO Adm_Msr_Attachment_File (attachment, source, status)
        VALUES (attachment, source, status);
        SET id = LAST_INSERT_ID();
    ELSE
        UPDATE Adm_Msr_Attachment_File f
        SET f.attachment = attachment, f.source = source, f.status = status
        WHERE f.id = id;
    END IF;
END //

-- Deletes the file, only under the given attachment.
CREATE OR REPLACE PROCEDURE SP_Adm_Msr_Attachment_File_DEL(
    IN id DECIMAL(18,0), IN attachment DECIMAL(18,0))
BEGIN
    DELETE FROM Adm_Msr_Attachment_File
    WHERE Adm_Msr_Attachment_File.id = id AND Adm_Msr_Attachment_File.attachment = attachment;
END //

-- ---------------------------------------------------------------------------------------------
-- Owners and types
-- ---------------------------------------------------------------------------------------------

CREATE OR REPLACE PROCEDURE SP_Adm_Msr_Owner_VIS(IN id DECIMAL(18,0))
BEGIN
    SELECT CAST(o.id AS DECIMAL(18,0)) AS id, o.resource, o.name, o.notes, o.type,
           o.valid_from, o.valid_to
    FROM Adm_Msr_Owner o WHERE o.id = id;
END //

-- Owners matching the filters given; the name matches when contained.
CREATE OR REPLACE PROCEDURE SP_Adm_Msr_Owner_LIST(
    IN resource DECIMAL(18,0), IN type INT, IN name VARCHAR(1000))
BEGIN
    SELECT CAST(o.id AS DECIMAL(18,0)) AS id, o.resource, o.name, o.notes, o.type,
           o.valid_from, o.valid_to
    FROM Adm_Msr_Owner o
    WHERE (resource IS NULL OR o.resource = resource)
      AND (type IS NULL OR o.type = type)
      AND (name IS NULL OR o.name LIKE CONCAT('%', name, '%'))
    ORDER BY o.name, o.id;
END //

-- The owners of a resource, of one model when type is given, valid on valid_from when given.
CREATE OR REPLACE PROCEDURE SP_Adm_Msr_Owner_ByResourceId_LIST(
    IN resource DECIMAL(18,0), IN type INT, IN valid_from DATETIME)
BEGIN
    SELECT CAST(o.id AS DECIMAL(18,0)) AS id, o.resource, o.name, o.notes, o.type,
           o.valid_from, o.valid_to
    FROM Adm_Msr_Owner o
    WHERE o.resource = resource
      AND (type IS NULL OR o.type = type)
      AND (valid_from IS NULL OR ((o.valid_from IS NULL OR o.valid_from <= valid_from)
                                  AND (o.valid_to IS NULL OR o.valid_to >= valid_from)))
    ORDER BY o.name, o.id;
END //

-- Inserts the owner (id NULL) or updates it; hands back its id.
CREATE OR REPLACE PROCEDURE SP_Adm_Msr_Owner_REG(
    INOUT id DECIMAL(18,0), IN resource DECIMAL(18,0), IN name VARCHAR(1000), IN notes TEXT,
    IN type INT, IN `start` DATETIME, IN `end` DATETIME)
BEGIN
    IF id IS NULL THEN
        INSERT INTO Adm_Msr_Owner (resource, name, notes, type, valid_from, valid_to)
        VALUES (resource, name, notes, type, `start`, `end`);
        SET id = LAST_INSERT_ID();
    ELSE
        UPDATE Adm_Msr_Owner o
        SET o.resource = resource, o.name = name, o.notes = notes, o.type = type,
            o.valid_from = `start`, o.valid_to = `end`
        WHERE o.id = id;
    END IF;
END //

-- Deletes the owner with its types; every row deleted is counted.
CREATE OR REPLACE PROCEDURE SP_Adm_Msr_Owner_DEL(IN id DECIMAL(18,0))
BEGIN
    DELETE FROM Adm_Msr_Type WHERE owner = id;
    DELETE FROM Adm_Msr_Owner WHERE Adm_Msr_Owner.id = id;
END //

CREATE OR REPLACE PROCEDURE SP_Adm_Msr_Type_VIS(IN id DECIMAL(18,0))
BEGIN
    SELECT CAST(t.id AS DECIMAL(18,0)) AS id, t.owner, t.name, t.notes, t.valid_from, t.valid_to
    FROM Adm_Msr_Type t WHERE t.id = id;
END //

-- The types of an owner, valid on valid_from when given.
CREATE OR REPLACE PROCEDURE SP_Adm_Msr_Type_ByOwnerId_LIST(
    IN owner DECIMAL(18,0), IN valid_from DATETIME)
BEGIN
    SELECT CAST(t.id AS DECIMAL(18,0)) AS id, t.owner, t.name, t.notes, t.valid_from, t.valid_to
    FROM Adm_Msr_Type t
    WHERE t.owner = owner
      AND (valid_from IS NULL OR ((t.valid_from IS NULL OR t.valid_from <= valid_from)
                                  AND (t.valid_to IS NULL OR t.valid_to >= valid_from)))
    ORDER BY t.name, t.id;
END //

-- Inserts the type (id NULL) or updates it; hands back its id.
CREATE OR REPLACE PROCEDURE SP_Adm_Msr_Type_REG(
    INOUT id DECIMAL(18,0), IN owner DECIMAL(18,0), IN name VARCHAR(1000), IN notes TEXT,
    IN `start` DATETIME, IN `end` DATETIME)
BEGIN
    IF id IS NULL THEN
        INSERT INTO Adm_Msr_Type (owner, name, notes, valid_from, valid_to)
        VALUES (owner, name, notes, `start`, `end`);
        SET id = LAST_INSERT_ID();
    ELSE
        UPDATE Adm_Msr_Type t
        SET t.owner = owner, t.name = name, t.notes = notes, t.valid_from = `start`,
            t.valid_to = `end`
        WHERE t.id = id;
    END IF;
END //

CREATE OR REPLACE PROCEDURE SP_Adm_Msr_Type_DEL(IN id DECIMAL(18,0))
BEGIN
    DELETE FROM Adm_Msr_Type WHERE Adm_Msr_Type.id = id;
END //

-- ---------------------------------------------------------------------------------------------
-- Preferences
-- ---------------------------------------------------------------------------------------------

-- The preference of a resource for a model (a NotSet model may arrive as 0 or NULL).
CREATE OR REPLACE PROCEDURE SP_Adm_Msr_Preferences_VIS(IN model INT, IN resource DECIMAL(18,0))
BEGIN
    SELECT CAST(p.id AS DECIMAL(18,0)) AS id, p.resource, p.measure_model,
           p.window_publication_from, p.window_publication_to
    FROM Adm_Msr_Preferences p
    WHERE p.resource <=> resource AND IFNULL(p.measure_model, 0) = IFNULL(model, 0)
    ORDER BY p.id
    LIMIT 1;
END //

-- isset = 1 when the resource has a preference for the model, else 0.
CREATE OR REPLACE PROCEDURE SP_Adm_Msr_Preferences_ISSET(
    IN resource DECIMAL(18,0), IN model INT, OUT isset INT)
BEGIN
    SET isset = IF(EXISTS (SELECT 1 FROM Adm_Msr_Preferences p
                           WHERE p.resource <=> resource
                             AND IFNULL(p.measure_model, 0) = IFNULL(model, 0)), 1, 0);
END //

-- Sets the defaults: the preference of the resource for the model (no publication window) and,
-- for each attachment group type of the model, a group preference visible by default
-- (AttachmentStatus.Published = 3). Rows already there are kept.
CREATE OR REPLACE PROCEDURE SP_Adm_Msr_Preferences_SETUP(IN resource DECIMAL(18,0), IN model INT)
BEGIN
    DECLARE pref BIGINT DEFAULT NULL;
    SET pref = (SELECT p.id FROM Adm_Msr_Preferences p
                WHERE p.resource <=> resource AND IFNULL(p.measure_model, 0) = IFNULL(model, 0)
                ORDER BY p.id LIMIT 1);
    IF pref IS NULL THEN
        INSERT INTO Adm_Msr_Preferences (resource, measure_model) VALUES (resource, model);
        SET pref = LAST_INSERT_ID();
    END IF;
    INSERT INTO Adm_Msr_Preferences_Att_Grp (preference, default_visibility, attachment_group_type)
    SELECT pref, 3, mt.attachment_group_type
    FROM Adm_Msr_Preferences_Att_Grp_To_Msr_Mdl mt
    WHERE mt.measure_model = model
      AND NOT EXISTS (SELECT 1 FROM Adm_Msr_Preferences_Att_Grp gp
                      WHERE gp.preference = pref
                        AND gp.attachment_group_type = mt.attachment_group_type)
    ORDER BY mt.id;
END //

-- Inserts the preference (id NULL) or updates it; hands back its id.
CREATE OR REPLACE PROCEDURE SP_Adm_Msr_Preferences_REG(
    INOUT id DECIMAL(18,0), IN resource DECIMAL(18,0), IN model INT,
    IN window_publication_from DATETIME, IN window_publication_to DATETIME)
BEGIN
    IF id IS NULL THEN
        INSERT INTO Adm_Msr_Preferences (resource, measure_model, window_publication_from,
            window_publication_to)
        VALUES (resource, model, window_publication_from, window_publication_to);
        SET id = LAST_INSERT_ID();
    ELSE
        UPDATE Adm_Msr_Preferences p
        SET p.resource = resource, p.measure_model = model,
            p.window_publication_from = window_publication_from,
            p.window_publication_to = window_publication_to
        WHERE p.id = id;
    END IF;
END //

-- The group preferences of a preference.
CREATE OR REPLACE PROCEDURE SP_Adm_Msr_Preferences_Att_Grp_LIST(IN preference DECIMAL(18,0))
BEGIN
    SELECT CAST(gp.id AS DECIMAL(18,0)) AS id, gp.preference, gp.default_visibility,
           gp.attachment_group_type
    FROM Adm_Msr_Preferences_Att_Grp gp
    WHERE gp.preference = preference
    ORDER BY gp.attachment_group_type, gp.id;
END //

-- Inserts the group preference (id NULL) or updates it; hands back its id.
CREATE OR REPLACE PROCEDURE SP_Adm_Msr_Preferences_Att_Grp_REG(
    INOUT id DECIMAL(18,0), IN preference DECIMAL(18,0), IN visibility INT,
    IN attachment_group_type INT)
BEGIN
    IF id IS NULL THEN
        INSERT INTO Adm_Msr_Preferences_Att_Grp (preference, default_visibility,
            attachment_group_type)
        VALUES (preference, visibility, attachment_group_type);
        SET id = LAST_INSERT_ID();
    ELSE
        UPDATE Adm_Msr_Preferences_Att_Grp gp
        SET gp.preference = preference, gp.default_visibility = visibility,
            gp.attachment_group_type = attachment_group_type
        WHERE gp.id = id;
    END IF;
END //

-- The attachment group types of a model (all models when none is given).
CREATE OR REPLACE PROCEDURE SP_Adm_Msr_Preferences_Att_Grp_To_Msr_Mdl_LIST(IN model INT)
BEGIN
    SELECT CAST(mt.id AS DECIMAL(18,0)) AS id, mt.measure_model, mt.attachment_group_type
    FROM Adm_Msr_Preferences_Att_Grp_To_Msr_Mdl mt
    WHERE model IS NULL OR mt.measure_model = model
    ORDER BY mt.measure_model, mt.attachment_group_type;
END //

DELIMITER ;
