-- Payments (compensi): payments, their attachments and attachment files, and the extra data of
-- tasks to employees or consultants; read and written by PaymentsDaoSp.
-- MariaDB dialect; loaded in file-name order into the database Documentale.
-- Procedure parameters share names with columns, so every column is written with its alias.
-- Comma-separated lists (states, types) are matched with FIND_IN_SET, spaces dropped.

CREATE OR REPLACE TABLE Payments (
    Id                        BIGINT         NOT NULL AUTO_INCREMENT PRIMARY KEY,
    Pubblicazione_Prefisso    INT            NULL,
    Pubblicazione_Suffisso    VARCHAR(50)    NULL,
    Tipo                      INT            NULL,
    Id_Risorsa                DECIMAL(18,0)  NULL,
    Id_Autore                 DECIMAL(18,0)  NULL,
    Beneficiario_Tipo         INT            NULL,
    Beneficiario_PIVA_CF      VARCHAR(50)    NULL,
    Beneficiario_Ragione_Nome VARCHAR(255)   NULL,
    Importo                   DECIMAL(18,2)  NOT NULL DEFAULT 0,
    Norma_Titolo              VARCHAR(1000)  NULL,
    Ufficio_Procedimento      VARCHAR(255)   NULL,
    Responsabile_Procedimento VARCHAR(255)   NULL,
    Modalita_Assegnazione     VARCHAR(1000)  NULL,
    Stato                     INT            NULL,
    Inserimento               DATETIME       NULL,
    Modifica                  DATETIME       NULL,
    Mandato                   DATETIME       NULL,
    Impegno                   DATETIME       NULL,
    Note                      TEXT           NULL,
    Note_Annullamento         TEXT           NULL,
    Privacy                   BOOLEAN        NOT NULL DEFAULT 0,
    KEY IX_Payments_Risorsa (Id_Risorsa),
    KEY IX_Payments_Pubblicazione (Pubblicazione_Suffisso, Pubblicazione_Prefisso)
);

-- The payment columns as PaymentsDaoSp reads them (the id as DECIMAL).
CREATE OR REPLACE VIEW V_Payments AS
SELECT CAST(p.Id AS DECIMAL(18,0)) AS Id, p.Pubblicazione_Prefisso, p.Pubblicazione_Suffisso,
    p.Tipo, p.Id_Risorsa, p.Id_Autore, p.Beneficiario_Tipo, p.Beneficiario_PIVA_CF,
    p.Beneficiario_Ragione_Nome, p.Importo, p.Norma_Titolo, p.Ufficio_Procedimento,
    p.Responsabile_Procedimento, p.Modalita_Assegnazione, p.Stato, p.Inserimento, p.Modifica,
    p.Mandato, p.Impegno, p.Note, p.Note_Annullamento, p.Privacy
FROM Payments p;

CREATE OR REPLACE TABLE Payments_Attachments (
    Id          BIGINT         NOT NULL AUTO_INCREMENT PRIMARY KEY,
    Id_Pay      DECIMAL(18,0)  NOT NULL,
    Tipo        INT            NULL,
    Stato       INT            NULL,
    Descrizione TEXT           NULL,
    KEY IX_Payments_Attachments_Pay (Id_Pay)
);

CREATE OR REPLACE TABLE Payments_Attachments_Files (
    Id            BIGINT         NOT NULL AUTO_INCREMENT PRIMARY KEY,
    Id_Att        DECIMAL(18,0)  NOT NULL,
    Id_Repository VARCHAR(255)   NULL,
    KEY IX_Payments_Attachments_Files_Att (Id_Att)
);

-- One row per payment (Id) of type TasksToEmployeesOrConsultants.
CREATE OR REPLACE TABLE Payments_To_Employees_Or_Consultants (
    Id_PayTo             BIGINT         NOT NULL AUTO_INCREMENT PRIMARY KEY,
    Id                   DECIMAL(18,0)  NOT NULL,
    Causa_Incarico       TEXT           NULL,
    Componente_Variabile DECIMAL(18,2)  NULL,
    Inizio               DATETIME       NULL,
    Fine                 DATETIME       NULL,
    KEY IX_Payments_To_Employees_Or_Consultants_Id (Id)
);

DELIMITER //

-- ---------------------------------------------------------------------------------------------
-- Payments
-- ---------------------------------------------------------------------------------------------

-- Inserts the payment when Id is null (Inserimento and Modifica default to now) and hands the
-- new id back; otherwise updates the payment with that Id (an unset Inserimento keeps the stored
-- one) and hands the same Id back.
CREATE OR REPLACE PROCEDURE SP_Payments_REG(
    INOUT Id DECIMAL(18,0),
    IN Tipo INT,
    IN Id_Risorsa DECIMAL(18,0),
    IN Id_Autore DECIMAL(18,0),
    IN Beneficiario_Tipo INT,
    IN Beneficiario_PIVA_CF VARCHAR(50),
    IN Beneficiario_Ragione_Nome VARCHAR(255),
    IN Importo DECIMAL(18,2),
    IN Norma_Titolo VARCHAR(1000),
    IN Ufficio_Procedimento VARCHAR(255),
    IN Responsabile_Procedimento VARCHAR(255),
    IN Modalita_Assegnazione VARCHAR(1000),
    IN Stato INT,
    IN Inserimento DATETIME,
    IN Modifica DATETIME,
    IN Mandato DATETIME,
    IN Impegno DATETIME,
    IN Note TEXT,
    IN Note_Annullamento TEXT,
    IN Privacy BOOLEAN)
BEGIN
    IF Id IS NULL THEN
        INSERT INTO Payments (Tipo, Id_Risorsa, Id_Autore, Beneficiario_Tipo, Beneficiario_PIVA_CF,
            Beneficiario_Ragione_Nome, Importo, Norma_Titolo, Ufficio_Procedimento,
            Responsabile_Procedimento, Modalita_Assegnazione, Stato, Inserimento, Modifica, Mandato,
            Impegno, Note, Note_Annullamento, Privacy)
        VALUES (Tipo, Id_Risorsa, Id_Autore, Beneficiario_Tipo, Beneficiario_PIVA_CF,
            Beneficiario_Ragione_Nome, COALESCE(Importo, 0), Norma_Titolo, Ufficio_Procedimento,
            Responsabile_Procedimento, Modalita_Assegnazione, Stato, COALESCE(Inserimento, NOW()),
            COALESCE(Modifica, NOW()), Mandato, Impegno, Note, Note_Annullamento,
            COALESCE(Privacy, 0));
        SET Id = LAST_INSERT_ID();
    ELSE
        UPDATE Payments p
        SET p.Tipo = Tipo, p.Id_Risorsa = Id_Risorsa, p.Id_Autore = Id_Autore,
            p.Beneficiario_Tipo = Beneficiario_Tipo, p.Beneficiario_PIVA_CF = Beneficiario_PIVA_CF,
            p.Beneficiario_Ragione_Nome = Beneficiario_Ragione_Nome, p.Importo = COALESCE(Importo, 0),
            p.Norma_Titolo = Norma_Titolo, p.Ufficio_Procedimento = Ufficio_Procedimento,
            p.Responsabile_Procedimento = Responsabile_Procedimento,
            p.Modalita_Assegnazione = Modalita_Assegnazione, p.Stato = Stato,
            p.Inserimento = COALESCE(Inserimento, p.Inserimento), p.Modifica = COALESCE(Modifica, NOW()),
            p.Mandato = Mandato, p.Impegno = Impegno, p.Note = Note,
            p.Note_Annullamento = Note_Annullamento, p.Privacy = COALESCE(Privacy, 0)
        WHERE p.Id = Id;
    END IF;
END //

-- One payment; when Id_Resource is given the payment must belong to that resource.
CREATE OR REPLACE PROCEDURE SP_Payments_VIS(IN Id DECIMAL(18,0), IN Id_Resource DECIMAL(18,0))
BEGIN
    SELECT p.*
    FROM V_Payments p
    WHERE p.Id = Id
      AND (Id_Resource IS NULL OR p.Id_Risorsa = Id_Resource);
END //

-- Payments matching every filter given (null = no filter): resource, beneficiary (part of the
-- tax code or of the name), amount, law/title, officer and assignment method (parts of the text),
-- state, day of insertion. Newest first.
CREATE OR REPLACE PROCEDURE SP_Payments_LIST(
    IN Id_Risorsa DECIMAL(18,0),
    IN Beneficiario VARCHAR(255),
    IN Importo DECIMAL(18,2),
    IN Norma_Titolo VARCHAR(1000),
    IN Responsabile_Procedimento VARCHAR(255),
    IN Modalita_Assegnazione VARCHAR(1000),
    IN Stato INT,
    IN Inserimento DATETIME)
BEGIN
    CALL SP_Payments_ByCommaSeparatedStatus_LIST(Id_Risorsa, Beneficiario, Importo, Norma_Titolo,
        Responsabile_Procedimento, Modalita_Assegnazione, CAST(Stato AS CHAR), Inserimento);
END //

-- As SP_Payments_LIST, the state being a comma-separated list of states.
CREATE OR REPLACE PROCEDURE SP_Payments_ByCommaSeparatedStatus_LIST(
    IN Id_Risorsa DECIMAL(18,0),
    IN Beneficiario VARCHAR(255),
    IN Importo DECIMAL(18,2),
    IN Norma_Titolo VARCHAR(1000),
    IN Responsabile_Procedimento VARCHAR(255),
    IN Modalita_Assegnazione VARCHAR(1000),
    IN Stato VARCHAR(1000),
    IN Inserimento DATETIME)
BEGIN
    SELECT p.*
    FROM V_Payments p
    WHERE (Id_Risorsa IS NULL OR p.Id_Risorsa = Id_Risorsa)
      AND (Beneficiario IS NULL OR p.Beneficiario_PIVA_CF LIKE CONCAT('%', Beneficiario, '%')
           OR p.Beneficiario_Ragione_Nome LIKE CONCAT('%', Beneficiario, '%'))
      AND (Importo IS NULL OR p.Importo = Importo)
      AND (Norma_Titolo IS NULL OR p.Norma_Titolo LIKE CONCAT('%', Norma_Titolo, '%'))
      AND (Responsabile_Procedimento IS NULL
           OR p.Responsabile_Procedimento LIKE CONCAT('%', Responsabile_Procedimento, '%'))
      AND (Modalita_Assegnazione IS NULL
           OR p.Modalita_Assegnazione LIKE CONCAT('%', Modalita_Assegnazione, '%'))
      AND (Stato IS NULL OR FIND_IN_SET(p.Stato, REPLACE(Stato, ' ', '')) > 0)
      AND (Inserimento IS NULL OR DATE(p.Inserimento) = DATE(Inserimento))
    ORDER BY p.Inserimento DESC, p.Id DESC;
END //

-- Free-text search: the text found in the beneficiary (tax code or name), law/title, office,
-- officer, assignment method, note or publication number ("prefix / suffix"); states and types
-- are comma-separated lists. Null filters are left out.
CREATE OR REPLACE PROCEDURE SP_Payments_byText_LIST(
    IN Id_Risorsa DECIMAL(18,0),
    IN `Text` VARCHAR(1000),
    IN Stato VARCHAR(1000),
    IN Tipo VARCHAR(1000))
BEGIN
    SELECT p.*
    FROM V_Payments p
    WHERE (Id_Risorsa IS NULL OR p.Id_Risorsa = Id_Risorsa)
      AND (`Text` IS NULL
           OR p.Beneficiario_PIVA_CF LIKE CONCAT('%', `Text`, '%')
           OR p.Beneficiario_Ragione_Nome LIKE CONCAT('%', `Text`, '%')
           OR p.Norma_Titolo LIKE CONCAT('%', `Text`, '%')
           OR p.Ufficio_Procedimento LIKE CONCAT('%', `Text`, '%')
           OR p.Responsabile_Procedimento LIKE CONCAT('%', `Text`, '%')
           OR p.Modalita_Assegnazione LIKE CONCAT('%', `Text`, '%')
           OR p.Note LIKE CONCAT('%', `Text`, '%')
           OR CONCAT(p.Pubblicazione_Prefisso, ' / ', p.Pubblicazione_Suffisso) LIKE CONCAT('%', `Text`, '%'))
      AND (Stato IS NULL OR FIND_IN_SET(p.Stato, REPLACE(Stato, ' ', '')) > 0)
      AND (Tipo IS NULL OR FIND_IN_SET(p.Tipo, REPLACE(Tipo, ' ', '')) > 0)
    ORDER BY p.Inserimento DESC, p.Id DESC;
END //

-- Payments whose publication number starts with the prefix and whose suffix starts with the
-- suffix given; the prefix comes as text, and "" (a payment with no prefix) or null means no
-- prefix filter, as a null or "" suffix means no suffix filter. States and types are
-- comma-separated lists.
CREATE OR REPLACE PROCEDURE SP_Payments_byPubblication_LIST(
    IN Id_Risorsa DECIMAL(18,0),
    IN Prefix VARCHAR(50),
    IN Suffix VARCHAR(50),
    IN Stato VARCHAR(1000),
    IN Tipo VARCHAR(1000))
BEGIN
    SELECT p.*
    FROM V_Payments p
    WHERE (Id_Risorsa IS NULL OR p.Id_Risorsa = Id_Risorsa)
      AND (NULLIF(TRIM(Prefix), '') IS NULL
           OR CAST(p.Pubblicazione_Prefisso AS CHAR) LIKE CONCAT(TRIM(Prefix), '%'))
      AND (NULLIF(Suffix, '') IS NULL OR p.Pubblicazione_Suffisso LIKE CONCAT(Suffix, '%'))
      AND (Stato IS NULL OR FIND_IN_SET(p.Stato, REPLACE(Stato, ' ', '')) > 0)
      AND (Tipo IS NULL OR FIND_IN_SET(p.Tipo, REPLACE(Tipo, ' ', '')) > 0)
    ORDER BY p.Pubblicazione_Suffisso DESC, p.Pubblicazione_Prefisso DESC, p.Id DESC;
END //

-- The one payment with exactly this publication number (prefix as text, "" or null = any;
-- suffix null or "" = any), states and types as comma-separated lists; the newest when several
-- match.
CREATE OR REPLACE PROCEDURE SP_Payments_byPubblication_VIS(
    IN Id_Risorsa DECIMAL(18,0),
    IN Prefix VARCHAR(50),
    IN Suffix VARCHAR(50),
    IN Stato VARCHAR(1000),
    IN Tipo VARCHAR(1000))
BEGIN
    SELECT p.*
    FROM V_Payments p
    WHERE (Id_Risorsa IS NULL OR p.Id_Risorsa = Id_Risorsa)
      AND (NULLIF(TRIM(Prefix), '') IS NULL OR CAST(p.Pubblicazione_Prefisso AS CHAR) = TRIM(Prefix))
      AND (NULLIF(Suffix, '') IS NULL OR p.Pubblicazione_Suffisso = Suffix)
      AND (Stato IS NULL OR FIND_IN_SET(p.Stato, REPLACE(Stato, ' ', '')) > 0)
      AND (Tipo IS NULL OR FIND_IN_SET(p.Tipo, REPLACE(Tipo, ' ', '')) > 0)
    ORDER BY p.Id DESC
    LIMIT 1;
END //

-- Publishes the payment: it keeps the publication prefix it already has, else takes the next
-- number after the highest prefix among the payments of the same resource and suffix whose type
-- is in the comma-separated list (null = every type). Writes suffix, prefix, state (unset keeps
-- the stored one), mandate and privacy, and hands the prefix back.
CREATE OR REPLACE PROCEDURE SP_Payments_Publish_UPD(
    IN Id DECIMAL(18,0),
    IN Pubblicazione_Suffisso VARCHAR(50),
    IN Id_Risorsa DECIMAL(18,0),
    IN Stato INT,
    IN Mandato DATETIME,
    IN Privacy BOOLEAN,
    IN Tipo VARCHAR(1000),
    OUT Pubblicazione_Prefisso INT)
BEGIN
    SELECT p.Pubblicazione_Prefisso INTO Pubblicazione_Prefisso
    FROM Payments p
    WHERE p.Id = Id
      AND p.Pubblicazione_Suffisso <=> Pubblicazione_Suffisso;

    IF Pubblicazione_Prefisso IS NULL THEN
        SELECT COALESCE(MAX(p.Pubblicazione_Prefisso), 0) + 1 INTO Pubblicazione_Prefisso
        FROM Payments p
        WHERE (Id_Risorsa IS NULL OR p.Id_Risorsa = Id_Risorsa)
          AND p.Pubblicazione_Suffisso <=> Pubblicazione_Suffisso
          AND (Tipo IS NULL OR FIND_IN_SET(p.Tipo, REPLACE(Tipo, ' ', '')) > 0)
        FOR UPDATE;
    END IF;

    UPDATE Payments p
    SET p.Pubblicazione_Prefisso = Pubblicazione_Prefisso,
        p.Pubblicazione_Suffisso = Pubblicazione_Suffisso,
        p.Stato = COALESCE(Stato, p.Stato),
        p.Mandato = Mandato,
        p.Privacy = COALESCE(Privacy, 0),
        p.Modifica = NOW()
    WHERE p.Id = Id;
END //

-- Cancels the payment: writes the cancellation note and the state (unset keeps the stored one).
CREATE OR REPLACE PROCEDURE SP_Payments_Cancel_UPD(
    IN Id DECIMAL(18,0),
    IN Note_Annullamento TEXT,
    IN Stato INT)
BEGIN
    UPDATE Payments p
    SET p.Note_Annullamento = Note_Annullamento,
        p.Stato = COALESCE(Stato, p.Stato),
        p.Modifica = NOW()
    WHERE p.Id = Id;
END //

-- Deletes the payment with its attachments, their files and its employee/consultant data. A
-- CALL reports the sum of its statements' counts (as SQL Server sums them without NOCOUNT), so
-- the rows affected are all the rows deleted: 0 when the payment is not there.
CREATE OR REPLACE PROCEDURE SP_Payments_DEL(IN Id DECIMAL(18,0))
BEGIN
    DELETE f FROM Payments_Attachments_Files f
        JOIN Payments_Attachments a ON a.Id = f.Id_Att
    WHERE a.Id_Pay = Id;
    DELETE a FROM Payments_Attachments a WHERE a.Id_Pay = Id;
    DELETE t FROM Payments_To_Employees_Or_Consultants t WHERE t.Id = Id;
    DELETE p FROM Payments p WHERE p.Id = Id;
END //

-- Offices in use (each once), starting with Ufficio and containing Filtro (null = any).
CREATE OR REPLACE PROCEDURE SP_Payments_Offices_LIST(IN Ufficio VARCHAR(255), IN Filtro VARCHAR(255))
BEGIN
    SELECT DISTINCT p.Ufficio_Procedimento
    FROM Payments p
    WHERE p.Ufficio_Procedimento IS NOT NULL AND p.Ufficio_Procedimento <> ''
      AND (Ufficio IS NULL OR p.Ufficio_Procedimento LIKE CONCAT(Ufficio, '%'))
      AND (Filtro IS NULL OR p.Ufficio_Procedimento LIKE CONCAT('%', Filtro, '%'))
    ORDER BY p.Ufficio_Procedimento;
END //

-- Officers in use (each once), starting with Responsabile, within the office Ufficio and
-- containing Filtro (null = any).
CREATE OR REPLACE PROCEDURE SP_Payments_Liable_LIST(
    IN Responsabile VARCHAR(255),
    IN Ufficio VARCHAR(255),
    IN Filtro VARCHAR(255))
BEGIN
    SELECT DISTINCT p.Responsabile_Procedimento
    FROM Payments p
    WHERE p.Responsabile_Procedimento IS NOT NULL AND p.Responsabile_Procedimento <> ''
      AND (Responsabile IS NULL OR p.Responsabile_Procedimento LIKE CONCAT(Responsabile, '%'))
      AND (Ufficio IS NULL OR p.Ufficio_Procedimento = Ufficio)
      AND (Filtro IS NULL OR p.Responsabile_Procedimento LIKE CONCAT('%', Filtro, '%'))
    ORDER BY p.Responsabile_Procedimento;
END //

-- Beneficiaries in use, each tax code once with its latest name: tax code starting with PivaCf,
-- beneficiary type Type, payment type in the comma-separated list Tipo, tax code or name
-- containing Filtro (null = any).
CREATE OR REPLACE PROCEDURE SP_Payments_Beneficiary_LIST(
    IN PivaCf VARCHAR(50),
    IN `Type` INT,
    IN Filtro VARCHAR(255),
    IN Tipo VARCHAR(1000))
BEGIN
    SELECT b.Beneficiario_PIVA_CF AS Beneficiario_PIVA_Cf,
        (SELECT p2.Beneficiario_Ragione_Nome FROM Payments p2
         WHERE p2.Id = b.LastId) AS Beneficiario_Ragione_Nome
    FROM (SELECT p.Beneficiario_PIVA_CF, MAX(p.Id) AS LastId
          FROM Payments p
          WHERE p.Beneficiario_PIVA_CF IS NOT NULL AND p.Beneficiario_PIVA_CF <> ''
            AND (PivaCf IS NULL OR p.Beneficiario_PIVA_CF LIKE CONCAT(PivaCf, '%'))
            AND (`Type` IS NULL OR p.Beneficiario_Tipo = `Type`)
            AND (Tipo IS NULL OR FIND_IN_SET(p.Tipo, REPLACE(Tipo, ' ', '')) > 0)
            AND (Filtro IS NULL OR p.Beneficiario_PIVA_CF LIKE CONCAT('%', Filtro, '%')
                 OR p.Beneficiario_Ragione_Nome LIKE CONCAT('%', Filtro, '%'))
          GROUP BY p.Beneficiario_PIVA_CF) b
    ORDER BY Beneficiario_Ragione_Nome, b.Beneficiario_PIVA_CF;
END //

-- True (a row) when the attachment file docid belongs to a payment of the resource resourceid.
CREATE OR REPLACE PROCEDURE SP_Payments_Document_In_Resource_VIS(
    IN docid DECIMAL(18,0),
    IN resourceid DECIMAL(18,0))
BEGIN
    SELECT CAST(f.Id AS DECIMAL(18,0)) AS Id
    FROM Payments_Attachments_Files f
        JOIN Payments_Attachments a ON a.Id = f.Id_Att
        JOIN Payments p ON p.Id = a.Id_Pay
    WHERE f.Id = docid AND p.Id_Risorsa = resourceid;
END //

-- ---------------------------------------------------------------------------------------------
-- Attachments and their files
-- ---------------------------------------------------------------------------------------------

-- Inserts the attachment when Id is null and hands the new id back, else updates it.
CREATE OR REPLACE PROCEDURE SP_Payments_Attachment_REG(
    INOUT Id DECIMAL(18,0),
    IN Id_Pay DECIMAL(18,0),
    IN Tipo INT,
    IN Stato INT,
    IN Descrizione TEXT)
BEGIN
    IF Id IS NULL THEN
        INSERT INTO Payments_Attachments (Id_Pay, Tipo, Stato, Descrizione)
        VALUES (Id_Pay, Tipo, Stato, Descrizione);
        SET Id = LAST_INSERT_ID();
    ELSE
        UPDATE Payments_Attachments a
        SET a.Id_Pay = Id_Pay, a.Tipo = Tipo, a.Stato = Stato, a.Descrizione = Descrizione
        WHERE a.Id = Id;
    END IF;
END //

-- One attachment of the payment Id_Pay, the payment being in the state Stato_Pay (unset = any).
CREATE OR REPLACE PROCEDURE SP_Payments_Attachment_VIS(
    IN Id_Pay DECIMAL(18,0),
    IN Stato_Pay INT,
    IN Id_Attachment DECIMAL(18,0))
BEGIN
    SELECT CAST(a.Id AS DECIMAL(18,0)) AS Id, a.Id_Pay, a.Tipo, a.Stato, a.Descrizione
    FROM Payments_Attachments a
        JOIN Payments p ON p.Id = a.Id_Pay
    WHERE a.Id = Id_Attachment AND a.Id_Pay = Id_Pay
      AND (Stato_Pay IS NULL OR p.Stato = Stato_Pay);
END //

-- The attachments of a payment, of the type Att_Type (null = every type), in insertion order.
CREATE OR REPLACE PROCEDURE SP_Payments_Attachments_ByPayId_LIST(IN Id_Pay DECIMAL(18,0), IN Att_Type INT)
BEGIN
    SELECT CAST(a.Id AS DECIMAL(18,0)) AS Id, a.Id_Pay, a.Tipo, a.Stato, a.Descrizione
    FROM Payments_Attachments a
    WHERE a.Id_Pay = Id_Pay AND (Att_Type IS NULL OR a.Tipo = Att_Type)
    ORDER BY a.Id;
END //

-- The same list, called with the type of a given attachment.
CREATE OR REPLACE PROCEDURE SP_Payments_Attachments_ByPayIds_LIST(IN Id_Pay DECIMAL(18,0), IN Att_Type INT)
BEGIN
    SELECT CAST(a.Id AS DECIMAL(18,0)) AS Id, a.Id_Pay, a.Tipo, a.Stato, a.Descrizione
    FROM Payments_Attachments a
    WHERE a.Id_Pay = Id_Pay AND (Att_Type IS NULL OR a.Tipo = Att_Type)
    ORDER BY a.Id;
END //

-- The files of an attachment, in insertion order.
CREATE OR REPLACE PROCEDURE SP_Payments_Attachments_File_ByAttId_LIST(IN Id_Att DECIMAL(18,0))
BEGIN
    SELECT CAST(f.Id AS DECIMAL(18,0)) AS Id, f.Id_Att, f.Id_Repository
    FROM Payments_Attachments_Files f
    WHERE f.Id_Att = Id_Att
    ORDER BY f.Id;
END //

-- Inserts the file when Id is null and hands the new id back, else updates it.
CREATE OR REPLACE PROCEDURE SP_Payments_Attachment_File_REG(
    INOUT Id DECIMAL(18,0),
    IN Id_Att DECIMAL(18,0),
    IN Id_Repository VARCHAR(255))
BEGIN
    IF Id IS NULL THEN
        INSERT INTO Payments_Attachments_Files (Id_Att, Id_Repository) VALUES (Id_Att, Id_Repository);
        SET Id = LAST_INSERT_ID();
    ELSE
        UPDATE Payments_Attachments_Files f
        SET f.Id_Att = Id_Att, f.Id_Repository = Id_Repository
        WHERE f.Id = Id;
    END IF;
END //

-- Deletes the file Id of the attachment Id_Att; rows affected 1, or 0 when it is not there.
CREATE OR REPLACE PROCEDURE SP_Payments_Attachment_File_DEL(IN Id DECIMAL(18,0), IN Id_Att DECIMAL(18,0))
BEGIN
    DELETE f FROM Payments_Attachments_Files f WHERE f.Id = Id AND f.Id_Att = Id_Att;
END //

-- ---------------------------------------------------------------------------------------------
-- Tasks to employees or consultants
-- ---------------------------------------------------------------------------------------------

-- Inserts the extra data of the payment Id when Id_PayTo is null and hands the new id back,
-- else updates the row Id_PayTo.
CREATE OR REPLACE PROCEDURE SP_Payments_To_Employees_Or_Consultants_REG(
    IN Id DECIMAL(18,0),
    INOUT Id_PayTo DECIMAL(18,0),
    IN Causa_Incarico TEXT,
    IN Componente_Variabile DECIMAL(18,2),
    IN Inizio DATETIME,
    IN Fine DATETIME)
BEGIN
    IF Id_PayTo IS NULL THEN
        INSERT INTO Payments_To_Employees_Or_Consultants (Id, Causa_Incarico, Componente_Variabile, Inizio, Fine)
        VALUES (Id, Causa_Incarico, Componente_Variabile, Inizio, Fine);
        SET Id_PayTo = LAST_INSERT_ID();
    ELSE
        UPDATE Payments_To_Employees_Or_Consultants t
        SET t.Id = Id, t.Causa_Incarico = Causa_Incarico,
            t.Componente_Variabile = Componente_Variabile, t.Inizio = Inizio, t.Fine = Fine
        WHERE t.Id_PayTo = Id_PayTo;
    END IF;
END //

-- The payment (as SP_Payments_VIS) with its employee/consultant columns (null when it has none).
CREATE OR REPLACE PROCEDURE SP_Payments_To_Employees_Or_Consultants_VIS(
    IN Id DECIMAL(18,0),
    IN Id_Resource DECIMAL(18,0))
BEGIN
    SELECT p.*,
        CAST(t.Id_PayTo AS DECIMAL(18,0)) AS Id_PayTo, t.Componente_Variabile, t.Causa_Incarico,
        t.Inizio, t.Fine
    FROM V_Payments p
        LEFT JOIN Payments_To_Employees_Or_Consultants t ON t.Id = p.Id
    WHERE p.Id = Id
      AND (Id_Resource IS NULL OR p.Id_Risorsa = Id_Resource)
    ORDER BY t.Id_PayTo DESC
    LIMIT 1;
END //

-- Deletes the employee/consultant data of the payment Id (not the payment).
CREATE OR REPLACE PROCEDURE SP_Payments_To_Employees_Or_Consultants_DEL(IN Id DECIMAL(18,0))
BEGIN
    DELETE t FROM Payments_To_Employees_Or_Consultants t WHERE t.Id = Id;
END //

DELIMITER ;
