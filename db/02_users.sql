-- User accounts, temporary users and the users' zone and category preferences: the tables and
-- procedures called by UsersDaoSp and UsersTemporaryDaoSp, and the personal data of a user given
-- by username (PersonalDataDaoSp.Get). MariaDB dialect; re-loadable into a live database.
-- A write procedure leaves the rows it changed as its rows affected (MariaDB adds up the counts of
-- the statements of a CALL; SET adds nothing, SELECT ... INTO adds 1, so writes use SET).

CREATE OR REPLACE TABLE Users (
    Id                                   BIGINT        NOT NULL AUTO_INCREMENT PRIMARY KEY,
    Username                             VARCHAR(100)  NOT NULL,
    CF                                   VARCHAR(16)   NULL,
    Email                                VARCHAR(255)  NULL,
    Password                             VARCHAR(255)  NULL,
    Question                             VARCHAR(255)  NULL,
    Answer                               VARCHAR(255)  NULL,
    Comment                              TEXT          NULL,
    Disabled                             BOOLEAN       NOT NULL DEFAULT 0,
    Approved                             BOOLEAN       NOT NULL DEFAULT 0,
    Disable_Username_Change              BOOLEAN       NOT NULL DEFAULT 0,
    -- Staff of the product's vendor; ListWithAllNoRoles leaves them out unless asked.
    Is_Garvanex                          BOOLEAN       NOT NULL DEFAULT 0,
    Date_Created                         DATETIME      NULL,
    Last_Activity                        DATETIME      NULL,
    Last_Lockout                         DATETIME      NULL,
    Last_Password_Change                 DATETIME      NULL,
    Last_Login                           DATETIME      NULL,
    Last_Username_Change                 DATETIME      NULL,
    Failed_Password_Attempt              INT           NOT NULL DEFAULT 0,
    Failed_Password_Attempt_Window_Start DATETIME      NULL,
    Failed_Answer_Attempt                INT           NOT NULL DEFAULT 0,
    Failed_Answer_Attempt_Window_Start   DATETIME      NULL,
    UNIQUE KEY UX_Users_Username (Username),
    KEY IX_Users_CF (CF),
    KEY IX_Users_Email (Email)
);

-- A user's row as the DAOs read it: account columns, the Id as DECIMAL, and Nome and Cognome of
-- the person with the user's fiscal code (Anagrafiche, db/01).
CREATE OR REPLACE VIEW V_Users AS
SELECT CAST(u.Id AS DECIMAL(18,0)) AS Id, u.Username, u.CF, u.Email, u.Password, u.Question,
       u.Answer, u.Comment, u.Disabled, u.Approved, u.Disable_Username_Change, u.Is_Garvanex,
       u.Date_Created, u.Last_Activity, u.Last_Lockout, u.Last_Password_Change, u.Last_Login,
       u.Last_Username_Change, u.Failed_Password_Attempt, u.Failed_Password_Attempt_Window_Start,
       u.Failed_Answer_Attempt, u.Failed_Answer_Attempt_Window_Start, a.Nome, a.Cognome
FROM Users u
LEFT JOIN Anagrafiche a ON a.CF = u.CF;

CREATE OR REPLACE TABLE users_temporary (
    id            BIGINT        NOT NULL AUTO_INCREMENT PRIMARY KEY,
    username      VARCHAR(100)  NULL,
    password      VARCHAR(255)  NULL,
    id_user       DECIMAL(18,0) NULL,
    date_creation DATETIME      NULL,
    KEY IX_users_temporary_username (username),
    KEY IX_users_temporary_id_user (id_user)
);

CREATE OR REPLACE TABLE Users_Zone_Preferences (
    Username    VARCHAR(100)  NOT NULL,
    Resource_Id DECIMAL(18,0) NOT NULL,
    Module_Id   DECIMAL(18,0) NOT NULL,
    Zone_Id     DECIMAL(18,0) NOT NULL,
    PRIMARY KEY (Username, Resource_Id, Module_Id, Zone_Id)
);

CREATE OR REPLACE TABLE Users_Category_Preferences (
    Username    VARCHAR(100)  NOT NULL,
    Resource_Id DECIMAL(18,0) NOT NULL,
    Module_Id   DECIMAL(18,0) NOT NULL,
    Category_Id DECIMAL(18,0) NOT NULL,
    PRIMARY KEY (Username, Resource_Id, Module_Id, Category_Id)
);

DELIMITER //

-- ---------------------------------------------------------------------------------------------
-- Accounts
-- ---------------------------------------------------------------------------------------------

-- Inserts the user when Id is NULL (Id comes back with the new key), else updates the user with
-- that Id (a NULL Password or Answer keeps the stored one). Rows affected: 1, or 0 for an unknown
-- Id. A username taken already fails on the unique key.
CREATE OR REPLACE PROCEDURE SP_AUTHENTICATION_Users_REG(
    INOUT Id DECIMAL(18,0),
    IN Username VARCHAR(100),
    IN CF VARCHAR(16),
    IN Email VARCHAR(255),
    IN Password VARCHAR(255),
    IN Question VARCHAR(255),
    IN Answer VARCHAR(255),
    IN Comment TEXT,
    IN Disabled BOOLEAN,
    IN Approved BOOLEAN,
    IN Disable_Username_Change BOOLEAN,
    IN Last_Username_Change DATETIME)
BEGIN
    IF Id IS NULL THEN
        INSERT INTO Users (Username, CF, Email, Password, Question, Answer, Comment, Disabled,
                           Approved, Disable_Username_Change, Last_Username_Change, Date_Created,
                           Last_Password_Change)
        VALUES (Username, CF, Email, Password, Question, Answer, Comment, COALESCE(Disabled, 0),
                COALESCE(Approved, 0), COALESCE(Disable_Username_Change, 0), Last_Username_Change,
                NOW(), NOW());
        SET Id = LAST_INSERT_ID();
    ELSE
        UPDATE Users u
        SET u.Username = Username, u.CF = CF, u.Email = Email,
            u.Password = COALESCE(Password, u.Password), u.Question = Question,
            u.Answer = COALESCE(Answer, u.Answer), u.Comment = Comment,
            u.Disabled = COALESCE(Disabled, 0), u.Approved = COALESCE(Approved, 0),
            u.Disable_Username_Change = COALESCE(Disable_Username_Change, 0),
            u.Last_Username_Change = Last_Username_Change
        WHERE u.Id = Id;
    END IF;
END //

CREATE OR REPLACE PROCEDURE SP_ACL_Users_DEL(IN Username VARCHAR(100))
BEGIN
    DELETE FROM Users WHERE Users.Username = Username;
END //

-- Changes the password when the old one matches; selects '1' when it did, else '0'.
CREATE OR REPLACE PROCEDURE SP_AUTH_ChangePassword(
    IN Username VARCHAR(100), IN Password VARCHAR(255), IN NewPassword VARCHAR(255))
BEGIN
    DECLARE n INT DEFAULT 0;
    SET n = (SELECT COUNT(*) FROM Users u WHERE u.Username = Username AND u.Password = Password);
    IF n > 0 THEN
        UPDATE Users u SET u.Password = NewPassword, u.Last_Password_Change = NOW()
        WHERE u.Username = Username AND u.Password = Password;
    END IF;
    SELECT CAST(n AS CHAR) AS Result;
END //

-- Sets the password without the old one; rows affected 1, or 0 for an unknown username.
CREATE OR REPLACE PROCEDURE SP_AUTHENTICATION_UserPassword_REG(
    IN Username VARCHAR(100), IN NewPassword VARCHAR(255))
BEGIN
    UPDATE Users u SET u.Password = NewPassword, u.Last_Password_Change = NOW()
    WHERE u.Username = Username;
END //

-- Sets question and answer when username and current password match; rows affected 1, else 0.
CREATE OR REPLACE PROCEDURE SP_AUTHENTICATION_UserQuestionAndAnswer_UPD(
    IN Username VARCHAR(100), IN Password VARCHAR(255),
    IN NewQuestion VARCHAR(255), IN NewAnswer VARCHAR(255))
BEGIN
    UPDATE Users u SET u.Question = NewQuestion, u.Answer = NewAnswer
    WHERE u.Username = Username AND u.Password = Password;
END //

CREATE OR REPLACE PROCEDURE SP_AUTHENTICATION_UserPasswordFailure_UPD(
    IN Username VARCHAR(100), IN Count INT, IN DateStart DATETIME)
BEGIN
    UPDATE Users u
    SET u.Failed_Password_Attempt = COALESCE(Count, 0), u.Failed_Password_Attempt_Window_Start = DateStart
    WHERE u.Username = Username;
END //

CREATE OR REPLACE PROCEDURE SP_AUTHENTICATION_UserAnswerFailure_UPD(
    IN Username VARCHAR(100), IN Count INT, IN DateStart DATETIME)
BEGIN
    UPDATE Users u
    SET u.Failed_Answer_Attempt = COALESCE(Count, 0), u.Failed_Answer_Attempt_Window_Start = DateStart
    WHERE u.Username = Username;
END //

-- Locking disables the account and records when.
CREATE OR REPLACE PROCEDURE SP_AUTHENTICATION_UserLock_UPD(IN Username VARCHAR(100))
BEGIN
    UPDATE Users u SET u.Disabled = 1, u.Last_Lockout = NOW() WHERE u.Username = Username;
END //

-- Unlocking enables the account and clears both failure counters.
CREATE OR REPLACE PROCEDURE SP_AUTHENTICATION_UserUnLock_UPD(IN Username VARCHAR(100))
BEGIN
    UPDATE Users u
    SET u.Disabled = 0, u.Failed_Password_Attempt = 0, u.Failed_Password_Attempt_Window_Start = NULL,
        u.Failed_Answer_Attempt = 0, u.Failed_Answer_Attempt_Window_Start = NULL
    WHERE u.Username = Username;
END //

CREATE OR REPLACE PROCEDURE SP_AUTHENTICATION_UserLastActivity_UPD(
    IN Username VARCHAR(100), IN DateActivity DATETIME)
BEGIN
    UPDATE Users u SET u.Last_Activity = DateActivity WHERE u.Username = Username;
END //

CREATE OR REPLACE PROCEDURE SP_AUTHENTICATION_UserLastLogin_UPD(
    IN Username VARCHAR(100), IN DateLogin DATETIME)
BEGIN
    UPDATE Users u SET u.Last_Login = DateLogin WHERE u.Username = Username;
END //

-- ---------------------------------------------------------------------------------------------
-- Reads
-- ---------------------------------------------------------------------------------------------

-- Users whose username contains the text (all users for NULL), by username.
CREATE OR REPLACE PROCEDURE SP_ACL_Users_VIS(IN Username VARCHAR(100))
BEGIN
    SELECT v.* FROM V_Users v
    WHERE Username IS NULL OR v.Username LIKE CONCAT('%', Username, '%')
    ORDER BY v.Username;
END //

-- One user: every filter given must match (NULL filters are ignored).
CREATE OR REPLACE PROCEDURE SP_AUTHENTICATION_Users_VIS(
    IN Id DECIMAL(18,0), IN Username VARCHAR(100), IN CF VARCHAR(16), IN Email VARCHAR(255))
BEGIN
    SELECT v.* FROM V_Users v
    WHERE (Id IS NULL OR v.Id = Id) AND (Username IS NULL OR v.Username = Username)
      AND (CF IS NULL OR v.CF = CF) AND (Email IS NULL OR v.Email = Email)
    ORDER BY v.Id
    LIMIT 1;
END //

CREATE OR REPLACE PROCEDURE SP_AUTHENTICATION_UsersOnlyRelationalData_VIS(
    IN Username VARCHAR(100), IN CF VARCHAR(16), IN Email VARCHAR(255))
BEGIN
    SELECT v.Id, v.Username, v.Email, v.CF FROM V_Users v
    WHERE (Username IS NULL OR v.Username = Username) AND (CF IS NULL OR v.CF = CF)
      AND (Email IS NULL OR v.Email = Email)
    ORDER BY v.Id
    LIMIT 1;
END //

CREATE OR REPLACE PROCEDURE SP_AUTHENTICATION_UsersWithSecurityData_VIS(IN Username VARCHAR(100))
BEGIN
    SELECT v.* FROM V_Users v WHERE v.Username = Username;
END //

-- The user only when the answer matches.
CREATE OR REPLACE PROCEDURE SP_AUTHENTICATION_UsersRetrievePassword_VIS(
    IN Username VARCHAR(100), IN Answer VARCHAR(255))
BEGIN
    SELECT v.* FROM V_Users v WHERE v.Username = Username AND v.Answer = Answer;
END //

-- Paged list, filters by equality (NULL filters are ignored), ordered by username. The page is
-- the rows at 0-based positions StartIndex .. EndIndex - 1; RowNumber carries on every row the
-- count of all the users that match. (The user's columns are read from V_Users again: taken
-- through the window's derived table, the booleans would come back as numbers.)
CREATE OR REPLACE PROCEDURE SP_AUTHENTICATION_Users_LIST(
    IN Username VARCHAR(100), IN Cf VARCHAR(16), IN Email VARCHAR(255),
    IN Nome VARCHAR(100), IN Cognome VARCHAR(100), IN StartIndex INT, IN EndIndex INT)
BEGIN
    SELECT u.*, x.RowNumber FROM (
        SELECT v.Id, ROW_NUMBER() OVER (ORDER BY v.Username) AS Position,
               COUNT(*) OVER () AS RowNumber
        FROM V_Users v
        WHERE (Username IS NULL OR v.Username = Username) AND (Cf IS NULL OR v.CF = Cf)
          AND (Email IS NULL OR v.Email = Email) AND (Nome IS NULL OR v.Nome = Nome)
          AND (Cognome IS NULL OR v.Cognome = Cognome)
    ) x
    JOIN V_Users u ON u.Id = x.Id
    WHERE x.Position > StartIndex AND x.Position <= EndIndex
    ORDER BY x.Position;
END //

-- As SP_AUTHENTICATION_Users_LIST, but each filter given matches as "contains".
CREATE OR REPLACE PROCEDURE SP_AUTHENTICATION_Users_FIND(
    IN Username VARCHAR(100), IN Cf VARCHAR(16), IN Email VARCHAR(255),
    IN Nome VARCHAR(100), IN Cognome VARCHAR(100), IN StartIndex INT, IN EndIndex INT)
BEGIN
    SELECT u.*, x.RowNumber FROM (
        SELECT v.Id, ROW_NUMBER() OVER (ORDER BY v.Username) AS Position,
               COUNT(*) OVER () AS RowNumber
        FROM V_Users v
        WHERE (Username IS NULL OR v.Username LIKE CONCAT('%', Username, '%'))
          AND (Cf IS NULL OR v.CF LIKE CONCAT('%', Cf, '%'))
          AND (Email IS NULL OR v.Email LIKE CONCAT('%', Email, '%'))
          AND (Nome IS NULL OR v.Nome LIKE CONCAT('%', Nome, '%'))
          AND (Cognome IS NULL OR v.Cognome LIKE CONCAT('%', Cognome, '%'))
    ) x
    JOIN V_Users u ON u.Id = x.Id
    WHERE x.Position > StartIndex AND x.Position <= EndIndex
    ORDER BY x.Position;
END //

-- How many users were active after the given time.
CREATE OR REPLACE PROCEDURE SP_AUTHENTICATION_UsersOnline(IN DateToCheck DATETIME)
BEGIN
    SELECT COUNT(*) AS Online FROM Users u WHERE u.Last_Activity > DateToCheck;
END //

-- ---------------------------------------------------------------------------------------------
-- Preferences and profile
-- ---------------------------------------------------------------------------------------------

-- Saving a preference held already changes nothing (rows affected 0).
CREATE OR REPLACE PROCEDURE SP_AUTHORIZATION_Users_Zone_Preference_REG(
    IN Username VARCHAR(100), IN Resource_Id DECIMAL(18,0), IN Module_Id DECIMAL(18,0),
    IN Zone_Id DECIMAL(18,0))
BEGIN
    INSERT IGNORE INTO Users_Zone_Preferences (Username, Resource_Id, Module_Id, Zone_Id)
    VALUES (Username, Resource_Id, Module_Id, Zone_Id);
END //

CREATE OR REPLACE PROCEDURE SP_AUTHORIZATION_Users_Zone_Preference_DEL(
    IN Username VARCHAR(100), IN Resource_Id DECIMAL(18,0), IN Module_Id DECIMAL(18,0),
    IN Zone_Id DECIMAL(18,0))
BEGIN
    DELETE FROM Users_Zone_Preferences
    WHERE Users_Zone_Preferences.Username = Username AND Users_Zone_Preferences.Resource_Id = Resource_Id
      AND Users_Zone_Preferences.Module_Id = Module_Id AND Users_Zone_Preferences.Zone_Id = Zone_Id;
END //

CREATE OR REPLACE PROCEDURE SP_AUTHORIZATION_Users_Category_Preference_REG(
    IN Username VARCHAR(100), IN Resource_Id DECIMAL(18,0), IN Module_Id DECIMAL(18,0),
    IN Category_Id DECIMAL(18,0))
BEGIN
    INSERT IGNORE INTO Users_Category_Preferences (Username, Resource_Id, Module_Id, Category_Id)
    VALUES (Username, Resource_Id, Module_Id, Category_Id);
END //

CREATE OR REPLACE PROCEDURE SP_AUTHORIZATION_Users_Category_Preference_DEL(
    IN Username VARCHAR(100), IN Resource_Id DECIMAL(18,0), IN Module_Id DECIMAL(18,0),
    IN Category_Id DECIMAL(18,0))
BEGIN
    DELETE FROM Users_Category_Preferences
    WHERE Users_Category_Preferences.Username = Username
      AND Users_Category_Preferences.Resource_Id = Resource_Id
      AND Users_Category_Preferences.Module_Id = Module_Id
      AND Users_Category_Preferences.Category_Id = Category_Id;
END //

-- The user's authorization profile: its permissions (db/03_roles_resources.sql) and its zone and
-- category preferences. Rows affected: all the rows removed.
CREATE OR REPLACE PROCEDURE SP_AUTHORIZATION_Users_Profile_DEL(IN Username VARCHAR(100))
BEGIN
    DELETE FROM Users_Zone_Preferences WHERE Users_Zone_Preferences.Username = Username;
    DELETE FROM Users_Category_Preferences WHERE Users_Category_Preferences.Username = Username;
    DELETE FROM Permissions WHERE Permissions.Username = Username;
END //

-- ---------------------------------------------------------------------------------------------
-- Personal data of a user given by username
-- ---------------------------------------------------------------------------------------------

-- The person whose Username is this one, or else the person with the user's fiscal code.
CREATE OR REPLACE PROCEDURE SP_AUTHENTICATION_AnagraficheByUsername_VIS(IN Username VARCHAR(100))
BEGIN
    SELECT a.Nome, a.Cognome, a.CF, a.Foto, a.Resource_Id
    FROM Anagrafiche a
    WHERE a.Username = Username
       OR a.CF IN (SELECT u.CF FROM Users u WHERE u.Username = Username)
    ORDER BY (a.Username <=> Username) DESC
    LIMIT 1;
END //

-- ---------------------------------------------------------------------------------------------
-- Temporary users
-- ---------------------------------------------------------------------------------------------

-- Inserts when id is NULL (id comes back with the new key), else updates that row (a NULL
-- id_user keeps the stored one).
CREATE OR REPLACE PROCEDURE SP_users_temporary_REG(
    INOUT id DECIMAL(18,0), IN username VARCHAR(100), IN password VARCHAR(255),
    IN id_user DECIMAL(18,0))
BEGIN
    IF id IS NULL THEN
        INSERT INTO users_temporary (username, password, id_user, date_creation)
        VALUES (username, password, id_user, NOW());
        SET id = LAST_INSERT_ID();
    ELSE
        UPDATE users_temporary t
        SET t.username = username, t.password = password, t.id_user = COALESCE(id_user, t.id_user)
        WHERE t.id = id;
    END IF;
END //

-- A temporary user by id, or by username (and password when given); never all of them.
CREATE OR REPLACE PROCEDURE SP_users_temporary_DEL(
    IN id DECIMAL(18,0), IN username VARCHAR(100), IN password VARCHAR(255))
BEGIN
    DELETE FROM users_temporary
    WHERE (id IS NOT NULL OR username IS NOT NULL)
      AND (id IS NULL OR users_temporary.id = id)
      AND (username IS NULL OR users_temporary.username = username)
      AND (password IS NULL OR users_temporary.password = password);
END //

CREATE OR REPLACE PROCEDURE SP_users_temporary_VIS(
    IN id DECIMAL(18,0), IN username VARCHAR(100), IN password VARCHAR(255))
BEGIN
    SELECT CAST(t.id AS DECIMAL(18,0)) AS id, t.username, t.password, t.id_user, t.date_creation
    FROM users_temporary t
    WHERE (id IS NOT NULL OR username IS NOT NULL)
      AND (id IS NULL OR t.id = id)
      AND (username IS NULL OR t.username = username)
      AND (password IS NULL OR t.password = password)
    ORDER BY t.id
    LIMIT 1;
END //

-- The temporary users of a user (all of them for NULL), oldest first.
CREATE OR REPLACE PROCEDURE SP_users_temporary_LIST(IN id_user DECIMAL(18,0))
BEGIN
    SELECT CAST(t.id AS DECIMAL(18,0)) AS id, t.username, t.password, t.id_user, t.date_creation
    FROM users_temporary t
    WHERE id_user IS NULL OR t.id_user = id_user
    ORDER BY t.id;
END //

DELIMITER ;
