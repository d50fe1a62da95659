-- Feeds, web mail accounts, calendar/card accounts and their collections: the tables and the
-- procedures called by FeedsDaoSp, WebMailDaoSp, CalAndCardDaoSp and CalAndCardCollectionsDaoSp.
-- MariaDB dialect; re-loadable. Ids are BIGINT AUTO_INCREMENT keys handed back as DECIMAL(18,0).
-- Inside the procedures every column is named through its table alias, since a parameter of the
-- same name would otherwise win over the column.

-- One feed text per resource.
CREATE OR REPLACE TABLE Feeds (
    id          BIGINT         NOT NULL AUTO_INCREMENT PRIMARY KEY,
    resource_id DECIMAL(18,0)  NULL,
    feeds       MEDIUMTEXT     NULL,
    KEY IX_Feeds_resource_id (resource_id)
);

-- Web mail accounts of a user, optionally bound to a resource.
CREATE OR REPLACE TABLE WebMail (
    Id          BIGINT         NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `User`      DECIMAL(18,0)  NULL,
    Resource    DECIMAL(18,0)  NULL,
    Email       VARCHAR(320)   NULL,
    Password    VARCHAR(500)   NULL,
    Imap        VARCHAR(255)   NULL,
    Port        INT            NULL,
    `SSL`       BOOLEAN        NOT NULL DEFAULT FALSE,
    KEY IX_WebMail_User_Resource (`User`, Resource)
);

-- A user's account on a calendar and contact server.
CREATE OR REPLACE TABLE CalAndCard (
    id          BIGINT         NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `user`      DECIMAL(18,0)  NULL,
    serverid    DECIMAL(18,0)  NULL,
    username    VARCHAR(255)   NULL,
    password    VARCHAR(500)   NULL,
    KEY IX_CalAndCard_user (`user`)
);

-- Calendar or contact collections of a CalAndCard account (type 0 is stored as NULL by the C#).
CREATE OR REPLACE TABLE CalAndCard_Collections (
    id          BIGINT         NOT NULL AUTO_INCREMENT PRIMARY KEY,
    calandcard  DECIMAL(18,0)  NULL,
    url         VARCHAR(2000)  NULL,
    name        VARCHAR(255)   NULL,
    `readonly`  BOOLEAN        NOT NULL DEFAULT FALSE,
    refreshtime TIME           NOT NULL DEFAULT '00:00:00',
    type        INT            NULL,
    KEY IX_CalAndCard_Collections_calandcard (calandcard)
);

DELIMITER //

-- ---------------------------------------------------------------------------------------------
-- Feeds (FeedsDaoSp)
-- ---------------------------------------------------------------------------------------------

-- The feed of a resource (no row when it has none). The C# sends the resource id as text.
CREATE OR REPLACE PROCEDURE SP_Feed_ByResId_VIS(IN resource_id VARCHAR(40))
BEGIN
    SELECT CAST(f.id AS DECIMAL(18,0)) AS id, f.resource_id, f.feeds
    FROM Feeds f
    WHERE f.resource_id = CAST(resource_id AS DECIMAL(18,0))
    ORDER BY f.id
    LIMIT 1;
END //

-- Saves the feed of a resource: updates the row of the given id, else the resource's row, else
-- inserts one; hands the id back through id.
CREATE OR REPLACE PROCEDURE SP_Feed_REG(
    INOUT id DECIMAL(18,0),
    IN resource_id DECIMAL(18,0),
    IN feeds MEDIUMTEXT)
BEGIN
    IF id IS NULL THEN
        SET id = (SELECT f.id FROM Feeds f WHERE f.resource_id = resource_id ORDER BY f.id LIMIT 1);
    END IF;
    IF id IS NULL THEN
        INSERT INTO Feeds (resource_id, feeds) VALUES (resource_id, feeds);
        SET id = LAST_INSERT_ID();
    ELSE
        UPDATE Feeds f SET f.resource_id = resource_id, f.feeds = feeds WHERE f.id = id;
    END IF;
END //

-- ---------------------------------------------------------------------------------------------
-- Web mail accounts (WebMailDaoSp)
-- ---------------------------------------------------------------------------------------------

-- One account by id, password included.
CREATE OR REPLACE PROCEDURE SP_WebMail_ById_VIS(IN WebMail_Id DECIMAL(18,0))
BEGIN
    SELECT CAST(w.Id AS DECIMAL(18,0)) AS Id, w.`User`, w.Resource, w.Email, w.Password,
           w.Imap, w.Port, w.`SSL`
    FROM WebMail w
    WHERE w.Id = WebMail_Id;
END //

-- The account of a user on a resource (a NULL resource matches accounts bound to none),
-- password included; the oldest one when there are several.
CREATE OR REPLACE PROCEDURE SP_WebMail_VIS(IN User_Id DECIMAL(18,0), IN Resource_Id DECIMAL(18,0))
BEGIN
    SELECT CAST(w.Id AS DECIMAL(18,0)) AS Id, w.`User`, w.Resource, w.Email, w.Password,
           w.Imap, w.Port, w.`SSL`
    FROM WebMail w
    WHERE w.`User` = User_Id AND w.Resource <=> Resource_Id
    ORDER BY w.Id
    LIMIT 1;
END //

-- Inserts the account, or updates it when Id is given; hands the id back through Id.
CREATE OR REPLACE PROCEDURE SP_WebMail_REG(
    INOUT Id DECIMAL(18,0),
    IN `User` DECIMAL(18,0),
    IN Resource DECIMAL(18,0),
    IN Email VARCHAR(320),
    IN Password VARCHAR(500),
    IN Imap VARCHAR(255),
    IN Port INT,
    IN `SSL` BOOLEAN)
BEGIN
    IF Id IS NULL THEN
        INSERT INTO WebMail (`User`, Resource, Email, Password, Imap, Port, `SSL`)
        VALUES (`User`, Resource, Email, Password, Imap, Port, IFNULL(`SSL`, FALSE));
        SET Id = LAST_INSERT_ID();
    ELSE
        UPDATE WebMail w
        SET w.`User` = `User`, w.Resource = Resource, w.Email = Email, w.Password = Password,
            w.Imap = Imap, w.Port = Port, w.`SSL` = IFNULL(`SSL`, FALSE)
        WHERE w.Id = Id;
    END IF;
END //

-- Deletes the account; the rows affected are 1, or 0 for an unknown id.
CREATE OR REPLACE PROCEDURE SP_WebMail_DEL(IN Id DECIMAL(18,0))
BEGIN
    DELETE w FROM WebMail w WHERE w.Id = Id;
END //

-- Accounts matching every filter given (NULL, or 0 for the user, means any): user, resource,
-- and part of the address. No passwords.
CREATE OR REPLACE PROCEDURE SP_WebMail_LIST(
    IN `User` DECIMAL(18,0),
    IN Resource DECIMAL(18,0),
    IN WebMail VARCHAR(320))
BEGIN
    SELECT CAST(w.Id AS DECIMAL(18,0)) AS Id, w.`User`, w.Resource, w.Email, w.Imap, w.Port,
           w.`SSL`
    FROM WebMail w
    WHERE (`User` IS NULL OR `User` = 0 OR w.`User` = `User`)
      AND (Resource IS NULL OR w.Resource = Resource)
      AND (WebMail IS NULL OR w.Email LIKE CONCAT('%', WebMail, '%'))
    ORDER BY w.Email, w.Id;
END //

-- The same filter on user and resource as SP_WebMail_LIST, each account with the name and the
-- description of its resource (NULL when it has none). Reads the users area's table Resources.
CREATE OR REPLACE PROCEDURE SP_WebMail_WithResources_LIST(
    IN `User` DECIMAL(18,0),
    IN Resource DECIMAL(18,0))
BEGIN
    SELECT CAST(w.Id AS DECIMAL(18,0)) AS Id, w.`User`, w.Resource, w.Email, w.Imap, w.Port,
           w.`SSL`, r.Name, r.Description
    FROM WebMail w
    LEFT JOIN Resources r ON r.Id = w.Resource
    WHERE (`User` IS NULL OR `User` = 0 OR w.`User` = `User`)
      AND (Resource IS NULL OR w.Resource = Resource)
    ORDER BY w.Email, w.Id;
END //

-- ---------------------------------------------------------------------------------------------
-- Calendar/card accounts (CalAndCardDaoSp)
-- ---------------------------------------------------------------------------------------------

-- One account by id, password included.
CREATE OR REPLACE PROCEDURE SP_CalAndCard_ById_VIS(IN calandcard_id DECIMAL(18,0))
BEGIN
    SELECT CAST(c.id AS DECIMAL(18,0)) AS id, c.`user`, c.username, c.serverid, c.password
    FROM CalAndCard c
    WHERE c.id = calandcard_id;
END //

-- The account of a user (the oldest one when there are several), password included.
CREATE OR REPLACE PROCEDURE SP_CalAndCard_ByUserId_VIS(IN user_id DECIMAL(18,0))
BEGIN
    SELECT CAST(c.id AS DECIMAL(18,0)) AS id, c.`user`, c.username, c.serverid, c.password
    FROM CalAndCard c
    WHERE c.`user` = user_id
    ORDER BY c.id
    LIMIT 1;
END //

-- Inserts the account, or updates it when id is given; hands the id back through id.
CREATE OR REPLACE PROCEDURE SP_CalAndCard_REG(
    INOUT id DECIMAL(18,0),
    IN `user` DECIMAL(18,0),
    IN serverid DECIMAL(18,0),
    IN username VARCHAR(255),
    IN password VARCHAR(500))
BEGIN
    IF id IS NULL THEN
        INSERT INTO CalAndCard (`user`, serverid, username, password)
        VALUES (`user`, serverid, username, password);
        SET id = LAST_INSERT_ID();
    ELSE
        UPDATE CalAndCard c
        SET c.`user` = `user`, c.serverid = serverid, c.username = username, c.password = password
        WHERE c.id = id;
    END IF;
END //

-- Deletes the account; the rows affected are 1, or 0 for an unknown id. Its collections stay.
CREATE OR REPLACE PROCEDURE SP_CalAndCard_DEL(IN id DECIMAL(18,0))
BEGIN
    DELETE c FROM CalAndCard c WHERE c.id = id;
END //

-- Accounts matching every filter given (NULL, or 0 for the user, means any): user and part of
-- the username. No passwords.
CREATE OR REPLACE PROCEDURE SP_CalAndCard_LIST(IN `user` DECIMAL(18,0), IN username VARCHAR(255))
BEGIN
    SELECT CAST(c.id AS DECIMAL(18,0)) AS id, c.`user`, c.username, c.serverid
    FROM CalAndCard c
    WHERE (`user` IS NULL OR `user` = 0 OR c.`user` = `user`)
      AND (username IS NULL OR c.username LIKE CONCAT('%', username, '%'))
    ORDER BY c.username, c.id;
END //

-- ---------------------------------------------------------------------------------------------
-- Calendar/card collections (CalAndCardCollectionsDaoSp)
-- ---------------------------------------------------------------------------------------------

-- One collection by id.
CREATE OR REPLACE PROCEDURE SP_CalAndCard_Collections_ById_VIS(IN collection_id DECIMAL(18,0))
BEGIN
    SELECT CAST(k.id AS DECIMAL(18,0)) AS id, k.calandcard, k.url, k.name, k.`readonly`,
           k.refreshtime, k.type
    FROM CalAndCard_Collections k
    WHERE k.id = collection_id;
END //

-- Inserts the collection, or updates it when id is given; hands the id back through id.
CREATE OR REPLACE PROCEDURE SP_CalAndCard_Collections_REG(
    INOUT id DECIMAL(18,0),
    IN calandcard DECIMAL(18,0),
    IN url VARCHAR(2000),
    IN name VARCHAR(255),
    IN `readonly` BOOLEAN,
    IN refreshtime TIME,
    IN type SMALLINT)
BEGIN
    IF id IS NULL THEN
        INSERT INTO CalAndCard_Collections (calandcard, url, name, `readonly`, refreshtime, type)
        VALUES (calandcard, url, name, IFNULL(`readonly`, FALSE), IFNULL(refreshtime, '00:00:00'), type);
        SET id = LAST_INSERT_ID();
    ELSE
        UPDATE CalAndCard_Collections k
        SET k.calandcard = calandcard, k.url = url, k.name = name,
            k.`readonly` = IFNULL(`readonly`, FALSE), k.refreshtime = IFNULL(refreshtime, '00:00:00'),
            k.type = type
        WHERE k.id = id;
    END IF;
END //

-- Deletes the collection; the rows affected are 1, or 0 for an unknown id.
CREATE OR REPLACE PROCEDURE SP_CalAndCard_Collections_DEL(IN id DECIMAL(18,0))
BEGIN
    DELETE k FROM CalAndCard_Collections k WHERE k.id = id;
END //

-- Collections matching every filter given (NULL means any): owning account and type.
CREATE OR REPLACE PROCEDURE SP_CalAndCard_Collections_LIST(IN calandcard DECIMAL(18,0), IN type SMALLINT)
BEGIN
    SELECT CAST(k.id AS DECIMAL(18,0)) AS id, k.calandcard, k.url, k.name, k.`readonly`,
           k.refreshtime, k.type
    FROM CalAndCard_Collections k
    WHERE (calandcard IS NULL OR k.calandcard = calandcard)
      AND (type IS NULL OR k.type = type)
    ORDER BY k.name, k.id;
END //

DELIMITER ;
