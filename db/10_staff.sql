-- Transparency staff: the members that a record (09_transparency.sql, Adm_Trn_Records) carries,
-- their roles and their remuneration (AdmStfEmployeesDaoSp, AdmStfRoleDaoSp,
-- AdmStfRenumerationDaoSp). Staff attachments are the groups of father_type 2 in
-- 09_transparency.sql. MariaDB dialect; re-loadable into a live database.
-- Parameters share their names with columns, so columns are always qualified by an alias.

CREATE OR REPLACE TABLE Adm_Stf_Members (
    id         BIGINT        NOT NULL AUTO_INCREMENT PRIMARY KEY,
    record     DECIMAL(18,0) NULL,
    type       INT           NULL,
    name       VARCHAR(255)  NULL,
    surname    VARCHAR(255)  NULL,
    fiscalcode VARCHAR(32)   NULL,
    KEY IX_Adm_Stf_Members_Record (record)
);

CREATE OR REPLACE TABLE Adm_Stf_Roles (
    id           BIGINT        NOT NULL AUTO_INCREMENT PRIMARY KEY,
    staff_member DECIMAL(18,0) NULL,
    type         INT           NULL,
    company      VARCHAR(255)  NULL,
    office       VARCHAR(255)  NULL,
    description  VARCHAR(1000) NULL,
    updated      DATETIME      NULL,
    KEY IX_Adm_Stf_Roles_Member (staff_member)
);

CREATE OR REPLACE TABLE Adm_Stf_Renumerations (
    id           BIGINT        NOT NULL AUTO_INCREMENT PRIMARY KEY,
    staff_member DECIMAL(18,0) NULL,
    amount       DECIMAL(18,2) NULL,
    description  VARCHAR(1000) NULL,
    type         INT           NULL,
    year         DATETIME      NULL,
    KEY IX_Adm_Stf_Renumerations_Member (staff_member)
);

DELIMITER //

-- ---------------------------------------------------------------------------------------------
-- Members (AdmStfEmployeesDaoSp)
-- ---------------------------------------------------------------------------------------------

-- One member by id and/or by record; when id_resource is given its record must belong to that
-- resource. No row when neither id nor id_record is given.
CREATE OR REPLACE PROCEDURE SP_Adm_Stf_VIS(IN id DECIMAL(18,0), IN id_record DECIMAL(18,0), IN id_resource DECIMAL(18,0))
BEGIN
    SELECT CAST(m.id AS DECIMAL(18,0)) AS id, m.name, m.surname, m.fiscalcode, m.type, m.record AS idr
    FROM Adm_Stf_Members m
    LEFT JOIN Adm_Trn_Records r ON r.id = m.record
    WHERE (id IS NOT NULL OR id_record IS NOT NULL)
      AND (id IS NULL OR m.id = id)
      AND (id_record IS NULL OR m.record = id_record)
      AND (id_resource IS NULL OR r.resource = id_resource)
    ORDER BY m.id
    LIMIT 1;
END //

-- The record of a member with the member, chosen as in SP_Adm_Stf_VIS.
CREATE OR REPLACE PROCEDURE SP_Adm_Trn_Staff_VIS(IN id DECIMAL(18,0), IN id_record DECIMAL(18,0), IN id_resource DECIMAL(18,0))
BEGIN
    SELECT CAST(r.id AS DECIMAL(18,0)) AS idr, r.author, r.resource, r.type AS typer, r.status,
           r.notes, r.notes_cancellation, r.created, r.modified,
           CAST(m.id AS DECIMAL(18,0)) AS id, m.name, m.surname, m.fiscalcode, m.type
    FROM Adm_Stf_Members m
    JOIN Adm_Trn_Records r ON r.id = m.record
    WHERE (id IS NOT NULL OR id_record IS NOT NULL)
      AND (id IS NULL OR m.id = id)
      AND (id_record IS NULL OR m.record = id_record)
      AND (id_resource IS NULL OR r.resource = id_resource)
    ORDER BY m.id
    LIMIT 1;
END //

CREATE OR REPLACE PROCEDURE SP_Adm_Stf_REG(
    INOUT id DECIMAL(18,0),
    IN record DECIMAL(18,0),
    IN type INT,
    IN name TEXT,
    IN surname TEXT,
    IN fiscalcode TEXT)
BEGIN
    IF id IS NULL THEN
        INSERT INTO Adm_Stf_Members (record, type, name, surname, fiscalcode)
        VALUES (record, type, name, surname, fiscalcode);
        SET id = LAST_INSERT_ID();
    ELSE
        UPDATE Adm_Stf_Members m
        SET m.record = record, m.type = type, m.name = name, m.surname = surname, m.fiscalcode = fiscalcode
        WHERE m.id = id;
    END IF;
END //

-- Deletes the member's roles and remuneration, then the member; as with SQL Server the rows
-- affected count all three (0 when the id is unknown).
CREATE OR REPLACE PROCEDURE SP_Adm_Stf_DEL(IN id DECIMAL(18,0))
BEGIN
    DELETE FROM Adm_Stf_Roles WHERE Adm_Stf_Roles.staff_member = id;
    DELETE FROM Adm_Stf_Renumerations WHERE Adm_Stf_Renumerations.staff_member = id;
    DELETE FROM Adm_Stf_Members WHERE Adm_Stf_Members.id = id;
END //

-- Records with their member: of the author, the resource and the record type given, whose
-- member's name and surname contain those given, with a status in the comma-separated list;
-- each filter applies only when given.
CREATE OR REPLACE PROCEDURE SP_Adm_Trn_Staff_ByCommaSeparatedStatus_LIST(
    IN id_author DECIMAL(18,0),
    IN id_resource DECIMAL(18,0),
    IN type INT,
    IN name TEXT,
    IN surname TEXT,
    IN status TEXT)
BEGIN
    CALL SP_Adm_Trn_Staff_byText_LIST(id_author, id_resource, name, surname, status, CAST(type AS CHAR));
END //

-- As SP_Adm_Trn_Staff_ByCommaSeparatedStatus_LIST, the record type too from a comma-separated list.
CREATE OR REPLACE PROCEDURE SP_Adm_Trn_Staff_byText_LIST(
    IN id_author DECIMAL(18,0),
    IN id_resource DECIMAL(18,0),
    IN name TEXT,
    IN surname TEXT,
    IN status TEXT,
    IN type TEXT)
BEGIN
    SELECT CAST(r.id AS DECIMAL(18,0)) AS idr, r.author, r.resource, r.type AS typer, r.status,
           r.notes, r.notes_cancellation, r.created, r.modified,
           CAST(m.id AS DECIMAL(18,0)) AS id, m.name, m.surname, m.fiscalcode, m.type
    FROM Adm_Stf_Members m
    JOIN Adm_Trn_Records r ON r.id = m.record
    WHERE (id_author IS NULL OR r.author = id_author)
      AND (id_resource IS NULL OR r.resource = id_resource)
      AND (name IS NULL OR m.name LIKE CONCAT('%', name, '%'))
      AND (surname IS NULL OR m.surname LIKE CONCAT('%', surname, '%'))
      AND (status IS NULL OR FIND_IN_SET(r.status, REPLACE(status, ' ', '')) > 0)
      AND (type IS NULL OR FIND_IN_SET(r.type, REPLACE(type, ' ', '')) > 0)
    ORDER BY m.surname, m.name, r.id;
END //

-- ---------------------------------------------------------------------------------------------
-- Roles (AdmStfRoleDaoSp; listed by AdmStfEmployeesDaoSp)
-- ---------------------------------------------------------------------------------------------

CREATE OR REPLACE PROCEDURE SP_Adm_Stf_Role_LIST(IN id_member DECIMAL(18,0))
BEGIN
    SELECT CAST(o.id AS DECIMAL(18,0)) AS id, o.staff_member, o.company, o.office, o.description,
           o.updated, o.type
    FROM Adm_Stf_Roles o
    WHERE o.staff_member = id_member
    ORDER BY o.id;
END //

CREATE OR REPLACE PROCEDURE SP_Adm_Stf_Role_REG(
    INOUT id DECIMAL(18,0),
    IN staff_member DECIMAL(18,0),
    IN type INT,
    IN company TEXT,
    IN office TEXT,
    IN description TEXT,
    IN updated DATETIME)
BEGIN
    IF id IS NULL THEN
        INSERT INTO Adm_Stf_Roles (staff_member, type, company, office, description, updated)
        VALUES (staff_member, type, company, office, description, updated);
        SET id = LAST_INSERT_ID();
    ELSE
        UPDATE Adm_Stf_Roles o
        SET o.staff_member = staff_member, o.type = type, o.company = company, o.office = office,
            o.description = description, o.updated = updated
        WHERE o.id = id;
    END IF;
END //

CREATE OR REPLACE PROCEDURE SP_Adm_Stf_Role_DEL(IN id DECIMAL(18,0))
BEGIN
    DELETE FROM Adm_Stf_Roles WHERE Adm_Stf_Roles.id = id;
END //

-- The role descriptions in use that start with the text typed, each once; filter, when given,
-- narrows them to the roles of that company.
CREATE OR REPLACE PROCEDURE SP_Adm_Stf_Role_Description_LIST(IN description TEXT, IN filter TEXT)
BEGIN
    SELECT DISTINCT o.description
    FROM Adm_Stf_Roles o
    WHERE o.description IS NOT NULL
      AND (description IS NULL OR o.description LIKE CONCAT(description, '%'))
      AND (filter IS NULL OR o.company = filter)
    ORDER BY o.description;
END //

-- The offices in use that start with the text typed, each once; filter, when given, narrows them
-- to the roles of that company.
CREATE OR REPLACE PROCEDURE SP_Adm_Stf_Role_Office_LIST(IN office TEXT, IN filter TEXT)
BEGIN
    SELECT DISTINCT o.office
    FROM Adm_Stf_Roles o
    WHERE o.office IS NOT NULL
      AND (office IS NULL OR o.office LIKE CONCAT(office, '%'))
      AND (filter IS NULL OR o.company = filter)
    ORDER BY o.office;
END //

-- ---------------------------------------------------------------------------------------------
-- Remuneration (AdmStfRenumerationDaoSp; listed by AdmStfEmployeesDaoSp)
-- ---------------------------------------------------------------------------------------------

CREATE OR REPLACE PROCEDURE SP_Adm_Stf_Renumeration_LIST(IN id_member DECIMAL(18,0))
BEGIN
    SELECT CAST(n.id AS DECIMAL(18,0)) AS id, n.staff_member, n.amount, n.description, n.type, n.year
    FROM Adm_Stf_Renumerations n
    WHERE n.staff_member = id_member
    ORDER BY n.year, n.id;
END //

CREATE OR REPLACE PROCEDURE SP_Adm_Stf_Renumeration_REG(
    INOUT id DECIMAL(18,0),
    IN staff_member DECIMAL(18,0),
    IN amount DECIMAL(18,2),
    IN description TEXT,
    IN type INT,
    IN year DATETIME)
BEGIN
    IF id IS NULL THEN
        INSERT INTO Adm_Stf_Renumerations (staff_member, amount, description, type, year)
        VALUES (staff_member, amount, description, type, year);
        SET id = LAST_INSERT_ID();
    ELSE
        UPDATE Adm_Stf_Renumerations n
        SET n.staff_member = staff_member, n.amount = amount, n.description = description,
            n.type = type, n.year = year
        WHERE n.id = id;
    END IF;
END //

CREATE OR REPLACE PROCEDURE SP_Adm_Stf_Renumeration_DEL(IN id DECIMAL(18,0))
BEGIN
    DELETE FROM Adm_Stf_Renumerations WHERE Adm_Stf_Renumerations.id = id;
END //

DELIMITER ;
