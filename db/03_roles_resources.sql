-- Roles, permissions, resources, modules, resources' extra data and the zone and category
-- qualifications of a resource's module: the tables and procedures called by RolesDaoSp and
-- ResourcesDaoSp. MariaDB dialect; re-loadable into a live database. Users and V_Users are in
-- db/02_users.sql.
--
-- A permission is one row of Permissions: a user (Username) or a role alone (Username NULL), with
-- a role, on a resource and a module. The modules of a role are its rows without a user. A module
-- of a resource is active when its link (Resources_X_Modules) has Status 4 (ActiveInFullMode) or
-- 5 (ActiveInDemoMode); Module_Active 1 lists only those, NULL (how the C# sends false) lists all.

CREATE OR REPLACE TABLE Roles (
    Id          BIGINT        NOT NULL AUTO_INCREMENT PRIMARY KEY,
    Name        VARCHAR(100)  NOT NULL,
    Description VARCHAR(255)  NULL,
    UNIQUE KEY UX_Roles_Name (Name)
);

CREATE OR REPLACE TABLE Permissions (
    Id          BIGINT        NOT NULL AUTO_INCREMENT PRIMARY KEY,
    Username    VARCHAR(100)  NULL,
    Role_Id     DECIMAL(18,0) NULL,
    Resource_Id DECIMAL(18,0) NULL,
    Module_Id   DECIMAL(18,0) NULL,
    KEY IX_Permissions_Username (Username),
    KEY IX_Permissions_Role (Role_Id),
    KEY IX_Permissions_Resource (Resource_Id)
);

CREATE OR REPLACE TABLE Resources (
    Id          BIGINT        NOT NULL AUTO_INCREMENT PRIMARY KEY,
    Name        VARCHAR(255)  NULL,
    Description TEXT          NULL,
    `Order`     VARCHAR(50)   NULL,
    Photo       TEXT          NULL,
    Id_Parent   DECIMAL(18,0) NULL
);

-- The module catalogue is fixed: the values of the Module enums in the C#.
CREATE OR REPLACE TABLE Modules (
    Id           BIGINT        NOT NULL PRIMARY KEY,
    Denominazione VARCHAR(100) NOT NULL,
    Descrizione  VARCHAR(255)  NULL
);

INSERT INTO Modules (Id, Denominazione, Descrizione) VALUES
    (10,  'Amministrazione', 'Risorse e utenti'),
    (100, 'PressAndCo', 'Press & Co'),
    (101, 'RassegnaStampaLocale', 'Rassegna stampa locale'),
    (102, 'RassegnaStampaTecnicaPAL', 'Rassegna stampa tecnica PAL'),
    (103, 'Redazionali', 'Redazionali'),
    (104, 'Formazione', 'Formazione'),
    (105, 'Finanziamenti', 'Finanziamenti'),
    (106, 'SegnalazioniNormative', 'Segnalazioni normative'),
    (107, 'RiferimentiNormativi', 'Riferimenti normativi'),
    (201, 'ComuniWeb', 'Comuni web'),
    (202, 'ScuoleWeb', 'Scuole web'),
    (301, 'Circolari', 'Circolari'),
    (302, 'Albo', 'Albo'),
    (303, 'Bandi', 'Bandi'),
    (304, 'Procedimenti', 'Procedimenti'),
    (305, 'OperazioneTrasparenza', 'Operazione trasparenza'),
    (306, 'AmministrazioneAperta', 'Amministrazione aperta'),
    (401, 'Turismo', 'Turismo'),
    (501, 'WebMail', 'Web mail'),
    (601, 'IPSOA', 'IPSOA'),
    (602, 'Telemaco', 'Telemaco');

-- A module in a resource, with its status and validity dates.
CREATE OR REPLACE TABLE Resources_X_Modules (
    Id               BIGINT        NOT NULL AUTO_INCREMENT PRIMARY KEY,
    Resource_Id      DECIMAL(18,0) NOT NULL,
    Module_Id        DECIMAL(18,0) NOT NULL,
    Status           INT           NULL,
    Date_Activation  DATETIME      NULL,
    Date_Termination DATETIME      NULL,
    UNIQUE KEY UX_Resources_X_Modules (Resource_Id, Module_Id)
);

CREATE OR REPLACE TABLE resources_extra_data (
    id            BIGINT        NOT NULL AUTO_INCREMENT PRIMARY KEY,
    resource      DECIMAL(18,0) NOT NULL,
    official_name VARCHAR(255)  NULL,
    fiscal_code   VARCHAR(16)   NULL,
    UNIQUE KEY UX_resources_extra_data (resource)
);

CREATE OR REPLACE TABLE Resources_Zone_Qualifications (
    Resource_Id DECIMAL(18,0) NOT NULL,
    Module_Id   DECIMAL(18,0) NOT NULL,
    Zone_Id     DECIMAL(18,0) NOT NULL,
    PRIMARY KEY (Resource_Id, Module_Id, Zone_Id)
);

CREATE OR REPLACE TABLE Resources_Category_Qualifications (
    Resource_Id DECIMAL(18,0) NOT NULL,
    Module_Id   DECIMAL(18,0) NOT NULL,
    Category_Id DECIMAL(18,0) NOT NULL,
    PRIMARY KEY (Resource_Id, Module_Id, Category_Id)
);

-- A permission with the status and dates of its module in its resource.
CREATE OR REPLACE VIEW V_Permissions AS
SELECT p.Id, p.Username, p.Role_Id, p.Resource_Id, p.Module_Id, rm.Status, rm.Date_Activation,
       rm.Date_Termination
FROM Permissions p
LEFT JOIN Resources_X_Modules rm ON rm.Resource_Id = p.Resource_Id AND rm.Module_Id = p.Module_Id;

DELIMITER //

-- ---------------------------------------------------------------------------------------------
-- Roles
-- ---------------------------------------------------------------------------------------------

-- Inserts the role when Id is NULL (Id comes back with the new key), else updates it.
CREATE OR REPLACE PROCEDURE SP_AUTHORIZATION_Roles_REG(
    INOUT Id DECIMAL(18,0), IN Name VARCHAR(100), IN Description VARCHAR(255))
BEGIN
    IF Id IS NULL THEN
        INSERT INTO Roles (Name, Description) VALUES (Name, Description);
        SET Id = LAST_INSERT_ID();
    ELSE
        UPDATE Roles r SET r.Name = Name, r.Description = Description WHERE r.Id = Id;
    END IF;
END //

-- Deleting a role deletes its permissions too; rows affected count both.
CREATE OR REPLACE PROCEDURE SP_AUTHORIZATION_Roles_DEL(IN Role_Id DECIMAL(18,0))
BEGIN
    DELETE FROM Permissions WHERE Permissions.Role_Id = Role_Id;
    DELETE FROM Roles WHERE Roles.Id = Role_Id;
END //

CREATE OR REPLACE PROCEDURE SP_AUTHORIZATION_RolesByRolename_DEL(IN Rolename VARCHAR(100))
BEGIN
    DELETE FROM Permissions WHERE Permissions.Role_Id IN (SELECT r.Id FROM Roles r WHERE r.Name = Rolename);
    DELETE FROM Roles WHERE Roles.Name = Rolename;
END //

-- The role of that name, or all roles for NULL.
CREATE OR REPLACE PROCEDURE SP_AUTHORIZATION_Roles_LIST(IN Rolename VARCHAR(100))
BEGIN
    SELECT CAST(r.Id AS DECIMAL(18,0)) AS Id, r.Name, r.Description
    FROM Roles r
    WHERE Rolename IS NULL OR r.Name = Rolename
    ORDER BY r.Name;
END //

-- The roles of the permissions that match (NULL filters are ignored); module_return_all 1 leaves
-- the module filter out.
CREATE OR REPLACE PROCEDURE SP_roles_by_permission_LIST(
    IN username VARCHAR(100), IN resource_id DECIMAL(18,0), IN role_id DECIMAL(18,0),
    IN module_id DECIMAL(18,0), IN module_return_all SMALLINT)
BEGIN
    SELECT CAST(r.Id AS DECIMAL(18,0)) AS Id, r.Name, r.Description
    FROM Roles r
    WHERE r.Id IN (
        SELECT p.Role_Id FROM Permissions p
        WHERE (username IS NULL OR p.Username = username)
          AND (resource_id IS NULL OR p.Resource_Id = resource_id)
          AND (role_id IS NULL OR p.Role_Id = role_id)
          AND (module_return_all = 1 OR module_id IS NULL OR p.Module_Id = module_id))
    ORDER BY r.Name;
END //

-- The modules of a role (its permissions without a user).
CREATE OR REPLACE PROCEDURE SP_AUTHORIZATION_Roles_X_Modules_LIST(
    IN Role_Id DECIMAL(18,0), IN Module_Id DECIMAL(18,0))
BEGIN
    SELECT DISTINCT CAST(r.Id AS DECIMAL(18,0)) AS Id_Role, r.Name, r.Description,
           CAST(m.Id AS DECIMAL(18,0)) AS Id_Module, m.Denominazione, m.Descrizione
    FROM Permissions p
    JOIN Roles r ON r.Id = p.Role_Id
    JOIN Modules m ON m.Id = p.Module_Id
    WHERE p.Username IS NULL
      AND (Role_Id IS NULL OR p.Role_Id = Role_Id)
      AND (Module_Id IS NULL OR p.Module_Id = Module_Id)
    ORDER BY r.Name, m.Id;
END //

-- The modules of a role in a resource, with their status and dates in that resource.
CREATE OR REPLACE PROCEDURE SP_AUTHORIZATION_Roles_X_Modules_InResource_LIST(
    IN Role_Id DECIMAL(18,0), IN Module_Id DECIMAL(18,0), IN Resource_Id DECIMAL(18,0))
BEGIN
    SELECT DISTINCT CAST(r.Id AS DECIMAL(18,0)) AS Id_Role, r.Name, r.Description,
           CAST(m.Id AS DECIMAL(18,0)) AS Id_Module, m.Denominazione, m.Descrizione,
           p.Status, p.Date_Activation, p.Date_Termination
    FROM V_Permissions p
    JOIN Roles r ON r.Id = p.Role_Id
    JOIN Modules m ON m.Id = p.Module_Id
    WHERE p.Username IS NULL
      AND (Role_Id IS NULL OR p.Role_Id = Role_Id)
      AND (Module_Id IS NULL OR p.Module_Id = Module_Id)
      AND (Resource_Id IS NULL OR p.Resource_Id = Resource_Id)
    ORDER BY r.Name, m.Id;
END //

-- ---------------------------------------------------------------------------------------------
-- Permissions
-- ---------------------------------------------------------------------------------------------

-- Grants the permission unless it is held already (rows affected 1, else 0). The role is the one
-- named by Rolename when given (nothing is granted for an unknown name), else Role_Id.
CREATE OR REPLACE PROCEDURE SP_AUTHORIZATION_Users_Permissions_ADD(
    IN Username VARCHAR(100), IN Rolename VARCHAR(100), IN Resource_Id DECIMAL(18,0),
    IN Role_Id DECIMAL(18,0), IN Module_Id DECIMAL(18,0))
BEGIN
    DECLARE role DECIMAL(18,0) DEFAULT Role_Id;
    IF Rolename IS NOT NULL THEN
        SET role = (SELECT r.Id FROM Roles r WHERE r.Name = Rolename);
    END IF;
    IF Rolename IS NULL OR role IS NOT NULL THEN
        INSERT INTO Permissions (Username, Role_Id, Resource_Id, Module_Id)
        SELECT Username, role, Resource_Id, Module_Id FROM DUAL
        WHERE NOT EXISTS (SELECT 1 FROM Permissions p
                          WHERE p.Username <=> Username AND p.Role_Id <=> role
                            AND p.Resource_Id <=> Resource_Id AND p.Module_Id <=> Module_Id);
    END IF;
END //

-- Removes the permission given as to SP_AUTHORIZATION_Users_Permissions_ADD.
CREATE OR REPLACE PROCEDURE SP_AUTHORIZATION_Users_Permissions_DEL(
    IN Username VARCHAR(100), IN Rolename VARCHAR(100), IN Resource_Id DECIMAL(18,0),
    IN Role_Id DECIMAL(18,0), IN Module_Id DECIMAL(18,0))
BEGIN
    DECLARE role DECIMAL(18,0) DEFAULT Role_Id;
    IF Rolename IS NOT NULL THEN
        SET role = (SELECT r.Id FROM Roles r WHERE r.Name = Rolename);
    END IF;
    DELETE FROM Permissions
    WHERE (Rolename IS NULL OR role IS NOT NULL)
      AND Permissions.Username <=> Username AND Permissions.Role_Id <=> role
      AND Permissions.Resource_Id <=> Resource_Id AND Permissions.Module_Id <=> Module_Id;
END //

-- The permissions that match (NULL filters are ignored).
CREATE OR REPLACE PROCEDURE SP_AUTHORIZATION_Permissions_LIST(
    IN Username VARCHAR(100), IN Resource_Id DECIMAL(18,0), IN Role_Id DECIMAL(18,0),
    IN Module_Id DECIMAL(18,0), IN Module_Active SMALLINT)
BEGIN
    SELECT p.Username, p.Role_Id, p.Resource_Id, p.Module_Id, p.Status, p.Date_Activation,
           p.Date_Termination
    FROM V_Permissions p
    WHERE (Username IS NULL OR p.Username = Username)
      AND (Resource_Id IS NULL OR p.Resource_Id = Resource_Id)
      AND (Role_Id IS NULL OR p.Role_Id = Role_Id)
      AND (Module_Id IS NULL OR p.Module_Id = Module_Id)
      AND (COALESCE(Module_Active, 0) = 0 OR p.Status IN (4, 5))
    ORDER BY p.Id;
END //

-- As SP_AUTHORIZATION_Permissions_LIST, with the resource's data.
CREATE OR REPLACE PROCEDURE SP_permissions_with_resource_LIST(
    IN Username VARCHAR(100), IN Resource_Id DECIMAL(18,0), IN Role_Id DECIMAL(18,0),
    IN Module_Id DECIMAL(18,0), IN Module_Active SMALLINT)
BEGIN
    SELECT p.Username, p.Role_Id, CAST(r.Id AS DECIMAL(18,0)) AS r_id, r.Name AS r_name,
           r.Description AS r_description, r.`Order` AS r_order, r.Photo AS r_photo,
           p.Module_Id, p.Status, p.Date_Activation, p.Date_Termination
    FROM V_Permissions p
    LEFT JOIN Resources r ON r.Id = p.Resource_Id
    WHERE (Username IS NULL OR p.Username = Username)
      AND (Resource_Id IS NULL OR p.Resource_Id = Resource_Id)
      AND (Role_Id IS NULL OR p.Role_Id = Role_Id)
      AND (Module_Id IS NULL OR p.Module_Id = Module_Id)
      AND (COALESCE(Module_Active, 0) = 0 OR p.Status IN (4, 5))
    ORDER BY p.Id;
END //

-- Each user with a matching permission, once per resource and module, without the role. Vendor
-- staff (Is_Garvanex) and disabled users only when Add_Garvanex / Add_Disabled is 1.
CREATE OR REPLACE PROCEDURE SP_permissions_with_all_no_roles_LIST(
    IN Username VARCHAR(100), IN Resource_Id DECIMAL(18,0), IN Role_Id DECIMAL(18,0),
    IN Module_Id DECIMAL(18,0), IN Module_Active SMALLINT, IN Add_Garvanex SMALLINT,
    IN Add_Disabled SMALLINT)
BEGIN
    SELECT DISTINCT u.Id AS u_id, u.Username AS u_username, u.CF AS u_cf, u.Email AS u_email,
           u.Approved AS u_approved, u.Disabled AS u_disabled, u.Last_Login AS u_lastlogin,
           CAST(r.Id AS DECIMAL(18,0)) AS r_id, r.Name AS r_name, r.Description AS r_description,
           r.`Order` AS r_order, r.Photo AS r_photo,
           CAST(m.Id AS DECIMAL(18,0)) AS m_id, m.Denominazione AS m_name, m.Descrizione AS m_description,
           p.Status, p.Date_Activation, p.Date_Termination
    FROM V_Permissions p
    JOIN V_Users u ON u.Username = p.Username
    LEFT JOIN Resources r ON r.Id = p.Resource_Id
    LEFT JOIN Modules m ON m.Id = p.Module_Id
    WHERE (Username IS NULL OR p.Username = Username)
      AND (Resource_Id IS NULL OR p.Resource_Id = Resource_Id)
      AND (Role_Id IS NULL OR p.Role_Id = Role_Id)
      AND (Module_Id IS NULL OR p.Module_Id = Module_Id)
      AND (COALESCE(Module_Active, 0) = 0 OR p.Status IN (4, 5))
      AND (Add_Garvanex = 1 OR u.Is_Garvanex = 0)
      AND (Add_Disabled = 1 OR u.Disabled = 0)
    ORDER BY u.Username, r.Id, m.Id;
END //

-- The permissions of a user in a resource.
CREATE OR REPLACE PROCEDURE SP_AUTHORIZATION_RolesByUsernameAndResourceId_LIST(
    IN Username VARCHAR(100), IN Resource_Id DECIMAL(18,0))
BEGIN
    SELECT p.Username, p.Role_Id, p.Resource_Id, p.Module_Id, p.Status, p.Date_Activation,
           p.Date_Termination
    FROM V_Permissions p
    WHERE p.Username = Username AND (Resource_Id IS NULL OR p.Resource_Id = Resource_Id)
    ORDER BY p.Id;
END //

-- The users holding the role of that name (and the one username when given).
CREATE OR REPLACE PROCEDURE SP_AUTHORIZATION_UsersInRoles_LIST(
    IN Username VARCHAR(100), IN Rolename VARCHAR(100))
BEGIN
    SELECT v.* FROM V_Users v
    WHERE (Username IS NULL OR v.Username = Username)
      AND v.Username IN (SELECT p.Username FROM Permissions p JOIN Roles r ON r.Id = p.Role_Id
                         WHERE r.Name = Rolename)
    ORDER BY v.Username;
END //

-- The users with a permission that matches (NULL filters are ignored).
CREATE OR REPLACE PROCEDURE SP_AUTHORIZATION_UsersInResourceAndInRole_LIST(
    IN Username VARCHAR(100), IN Role_Id DECIMAL(18,0), IN Resource_Id DECIMAL(18,0),
    IN Module_Id DECIMAL(18,0))
BEGIN
    SELECT v.* FROM V_Users v
    WHERE v.Username IN (
        SELECT p.Username FROM Permissions p
        WHERE (Username IS NULL OR p.Username = Username)
          AND (Role_Id IS NULL OR p.Role_Id = Role_Id)
          AND (Resource_Id IS NULL OR p.Resource_Id = Resource_Id)
          AND (Module_Id IS NULL OR p.Module_Id = Module_Id))
    ORDER BY v.Username;
END //

-- ---------------------------------------------------------------------------------------------
-- Resources
-- ---------------------------------------------------------------------------------------------

-- Inserts the resource when Resource_Id is NULL, else updates it (rows affected 1, or 0 for an
-- unknown id).
CREATE OR REPLACE PROCEDURE SP_AUTHORIZATION_Resources_REG(
    IN Resource_Id DECIMAL(18,0), IN Name VARCHAR(255), IN Description TEXT,
    IN `Order` VARCHAR(50), IN Photo TEXT, IN Id_Parent DECIMAL(18,0))
BEGIN
    IF Resource_Id IS NULL THEN
        INSERT INTO Resources (Name, Description, `Order`, Photo, Id_Parent)
        VALUES (Name, Description, `Order`, Photo, Id_Parent);
    ELSE
        UPDATE Resources r
        SET r.Name = Name, r.Description = Description, r.`Order` = `Order`, r.Photo = Photo,
            r.Id_Parent = Id_Parent
        WHERE r.Id = Resource_Id;
    END IF;
END //

-- Resources whose name contains the text (all for NULL).
CREATE OR REPLACE PROCEDURE SP_ACL_Resources_FIND(IN Name VARCHAR(255))
BEGIN
    SELECT CAST(r.Id AS DECIMAL(18,0)) AS Resource_Id, r.Name AS Resource_Name,
           r.Description AS Resource_Description, r.`Order` AS Resource_Order,
           r.Photo AS Resource_Photo
    FROM Resources r
    WHERE Name IS NULL OR r.Name LIKE CONCAT('%', Name, '%')
    ORDER BY r.`Order`, r.Name, r.Id;
END //

CREATE OR REPLACE PROCEDURE SP_ACL_Resources_Dati(IN Resource_Id DECIMAL(18,0))
BEGIN
    SELECT r.Name AS Resource_Name, r.Description AS Resource_Description,
           r.`Order` AS Resource_Order, r.Id_Parent AS Resource_Id_Parent, r.Photo AS Resource_Photo
    FROM Resources r
    WHERE r.Id = Resource_Id;
END //

-- The resources in which the user holds a permission.
CREATE OR REPLACE PROCEDURE SP_PROFILE_Users_Resources_LIST(IN Username VARCHAR(100))
BEGIN
    SELECT CAST(r.Id AS DECIMAL(18,0)) AS Resource_Id, r.Name AS Resource_Name,
           r.Description AS Resource_Description, r.`Order` AS Resource_Order,
           r.Photo AS Resource_Photo
    FROM Resources r
    WHERE r.Id IN (SELECT p.Resource_Id FROM Permissions p WHERE p.Username = Username)
    ORDER BY r.`Order`, r.Name, r.Id;
END //

-- The resources that hold the module (active there when module_active is 1) and in which the user
-- holds a permission on that module or on the whole resource (no module).
CREATE OR REPLACE PROCEDURE sp_resources_byUserModule_list(
    IN module_id DECIMAL(18,0), IN module_active SMALLINT, IN user_name VARCHAR(100))
BEGIN
    SELECT CAST(r.Id AS DECIMAL(18,0)) AS Id, r.Name, r.Description, r.`Order`, r.Photo
    FROM Resources r
    JOIN Resources_X_Modules rm ON rm.Resource_Id = r.Id AND rm.Module_Id = module_id
    WHERE (COALESCE(module_active, 0) = 0 OR rm.Status IN (4, 5))
      AND EXISTS (SELECT 1 FROM Permissions p
                  WHERE p.Username = user_name AND p.Resource_Id = r.Id
                    AND (p.Module_Id IS NULL OR p.Module_Id = module_id))
    ORDER BY r.`Order`, r.Name, r.Id;
END //

CREATE OR REPLACE PROCEDURE SP_resources_extra_data_GET(IN resource DECIMAL(18,0))
BEGIN
    SELECT CAST(e.id AS DECIMAL(18,0)) AS id, e.resource, e.official_name, e.fiscal_code
    FROM resources_extra_data e
    WHERE e.resource = resource;
END //

-- ---------------------------------------------------------------------------------------------
-- Modules
-- ---------------------------------------------------------------------------------------------

-- Modules whose name contains the text (all for NULL).
CREATE OR REPLACE PROCEDURE SP_AUTHORIZATION_Modules_LIST(IN Name VARCHAR(100))
BEGIN
    SELECT CAST(m.Id AS DECIMAL(18,0)) AS Id, m.Denominazione, m.Descrizione
    FROM Modules m
    WHERE Name IS NULL OR m.Denominazione LIKE CONCAT('%', Name, '%')
    ORDER BY m.Id;
END //

CREATE OR REPLACE PROCEDURE SP_AUTHORIZATION_Modules_VIS(IN Id DECIMAL(18,0))
BEGIN
    SELECT CAST(m.Id AS DECIMAL(18,0)) AS Id, m.Denominazione, m.Descrizione
    FROM Modules m
    WHERE m.Id = Id;
END //

-- The modules in the resource, with the link's id, status and dates.
CREATE OR REPLACE PROCEDURE SP_AUTHORIZATION_Resources_X_ModulesByIds_LIST(IN Resource_Id DECIMAL(18,0))
BEGIN
    SELECT CAST(m.Id AS DECIMAL(18,0)) AS Id, CAST(rm.Id AS DECIMAL(18,0)) AS Id_ResXMod,
           rm.Status, rm.Date_Activation, rm.Date_Termination, m.Denominazione, m.Descrizione
    FROM Resources_X_Modules rm
    JOIN Modules m ON m.Id = rm.Module_Id
    WHERE rm.Resource_Id = Resource_Id
    ORDER BY m.Id;
END //

-- Every module; those in the resource with the link's id, status and dates (NULL for the others).
CREATE OR REPLACE PROCEDURE SP_AUTHORIZATION_AllModules_Resources_X_Modules_ByIds_LIST(
    IN Resource_Id DECIMAL(18,0))
BEGIN
    SELECT CAST(m.Id AS DECIMAL(18,0)) AS Id, CAST(rm.Id AS DECIMAL(18,0)) AS Id_ResXMod,
           rm.Status, rm.Date_Activation, rm.Date_Termination, m.Denominazione, m.Descrizione
    FROM Modules m
    LEFT JOIN Resources_X_Modules rm ON rm.Module_Id = m.Id AND rm.Resource_Id = Resource_Id
    ORDER BY m.Id;
END //

CREATE OR REPLACE PROCEDURE SP_AUTHORIZATION_Resources_X_ModulesByIds_VIS(
    IN Module_Id DECIMAL(18,0), IN Resource_Id DECIMAL(18,0))
BEGIN
    SELECT CAST(rm.Id AS DECIMAL(18,0)) AS Id_ResXMod, rm.Status, rm.Date_Activation,
           rm.Date_Termination, m.Denominazione, m.Descrizione
    FROM Resources_X_Modules rm
    JOIN Modules m ON m.Id = rm.Module_Id
    WHERE rm.Module_Id = Module_Id AND rm.Resource_Id = Resource_Id;
END //

-- Puts the module in the resource, or updates the link: the one with ResXMod_Id when given (and
-- the module and resource given, if any), else the one of the resource and module.
CREATE OR REPLACE PROCEDURE SP_AUTHORIZATION_Resources_X_Modules_REG(
    IN ResXMod_Id DECIMAL(18,0), IN Resource_Id DECIMAL(18,0), IN Module_Id DECIMAL(18,0),
    IN Status INT, IN Date_Activation DATETIME, IN Date_Termination DATETIME)
BEGIN
    IF ResXMod_Id IS NOT NULL THEN
        UPDATE Resources_X_Modules rm
        SET rm.Status = Status, rm.Date_Activation = Date_Activation,
            rm.Date_Termination = Date_Termination
        WHERE rm.Id = ResXMod_Id AND (Module_Id IS NULL OR rm.Module_Id = Module_Id)
          AND (Resource_Id IS NULL OR rm.Resource_Id = Resource_Id);
    ELSEIF EXISTS (SELECT 1 FROM Resources_X_Modules rm
                   WHERE rm.Resource_Id = Resource_Id AND rm.Module_Id = Module_Id) THEN
        UPDATE Resources_X_Modules rm
        SET rm.Status = Status, rm.Date_Activation = Date_Activation,
            rm.Date_Termination = Date_Termination
        WHERE rm.Resource_Id = Resource_Id AND rm.Module_Id = Module_Id;
    ELSE
        INSERT INTO Resources_X_Modules (Resource_Id, Module_Id, Status, Date_Activation, Date_Termination)
        VALUES (Resource_Id, Module_Id, Status, Date_Activation, Date_Termination);
    END IF;
END //

-- ---------------------------------------------------------------------------------------------
-- Qualifications of a module in a resource (saving one held already changes nothing)
-- ---------------------------------------------------------------------------------------------

CREATE OR REPLACE PROCEDURE SP_AUTHORIZATION_Resources_Zone_Qualification_REG(
    IN Resource_Id DECIMAL(18,0), IN Module_Id DECIMAL(18,0), IN Zone_Id DECIMAL(18,0))
BEGIN
    INSERT IGNORE INTO Resources_Zone_Qualifications (Resource_Id, Module_Id, Zone_Id)
    VALUES (Resource_Id, Module_Id, Zone_Id);
END //

CREATE OR REPLACE PROCEDURE SP_AUTHORIZATION_Resources_Zone_Qualification_DEL(
    IN Resource_Id DECIMAL(18,0), IN Module_Id DECIMAL(18,0), IN Zone_Id DECIMAL(18,0))
BEGIN
    DELETE FROM Resources_Zone_Qualifications
    WHERE Resources_Zone_Qualifications.Resource_Id = Resource_Id
      AND Resources_Zone_Qualifications.Module_Id = Module_Id
      AND Resources_Zone_Qualifications.Zone_Id = Zone_Id;
END //

CREATE OR REPLACE PROCEDURE SP_AUTHORIZATION_Resources_Category_Qualification_REG(
    IN Resource_Id DECIMAL(18,0), IN Module_Id DECIMAL(18,0), IN Category_Id DECIMAL(18,0))
BEGIN
    INSERT IGNORE INTO Resources_Category_Qualifications (Resource_Id, Module_Id, Category_Id)
    VALUES (Resource_Id, Module_Id, Category_Id);
END //

CREATE OR REPLACE PROCEDURE SP_AUTHORIZATION_Resources_Category_Qualification_DEL(
    IN Resource_Id DECIMAL(18,0), IN Module_Id DECIMAL(18,0), IN Category_Id DECIMAL(18,0))
BEGIN
    DELETE FROM Resources_Category_Qualifications
    WHERE Resources_Category_Qualifications.Resource_Id = Resource_Id
      AND Resources_Category_Qualifications.Module_Id = Module_Id
      AND Resources_Category_Qualifications.Category_Id = Category_Id;
END //

DELIMITER ;
