-- Test support, loaded after db/ by stubs/SqlServer/start.sh: procedures that only the tests call,
-- to make the reference rows that the library reads but never writes.

DELIMITER //
-- The library reads categories, zones, sources and contexts but never writes them; the tests
-- make their own rows through these procedures and remove them with TEST_DOC_Reference_DEL.

CREATE OR REPLACE PROCEDURE TEST_DOC_Categorie_INS(
    IN Denominazione VARCHAR(200), IN Codice_Gerarchia VARCHAR(100), IN Id_Padre DECIMAL(18,0),
    IN Id_Gruppo DECIMAL(18,0), OUT Id DECIMAL(18,0))
BEGIN
    INSERT INTO Categorie (Denominazione, Descrizione, Codice_Gerarchia, Id_Padre)
    VALUES (Denominazione, CONCAT('desc ', Denominazione), Codice_Gerarchia, Id_Padre);
    SET Id = LAST_INSERT_ID();
    IF Id_Gruppo IS NOT NULL THEN
        INSERT INTO Categorie_Gruppi_X_Categorie (Id_Gruppo, Id_Categoria) VALUES (Id_Gruppo, Id);
    END IF;
END //

CREATE OR REPLACE PROCEDURE TEST_DOC_Zone_Geografiche_INS(
    IN Denominazione VARCHAR(200), IN Id_Tipo DECIMAL(18,0), IN Id_Padre DECIMAL(18,0), OUT Id DECIMAL(18,0))
BEGIN
    INSERT INTO Zone_Geografiche (Denominazione, Descrizione, Id_Tipo, Id_Padre)
    VALUES (Denominazione, CONCAT('desc ', Denominazione), Id_Tipo, Id_Padre);
    SET Id = LAST_INSERT_ID();
END //

CREATE OR REPLACE PROCEDURE TEST_DOC_Fonti_INS(
    IN Denominazione VARCHAR(200), IN Web_Site_Url VARCHAR(500), IN Id_Tipo DECIMAL(18,0), OUT Id DECIMAL(18,0))
BEGIN
    INSERT INTO Fonti (Denominazione, Descrizione, Web_Site_Url, Id_Tipo)
    VALUES (Denominazione, CONCAT('desc ', Denominazione), Web_Site_Url, Id_Tipo);
    SET Id = LAST_INSERT_ID();
END //

-- A context, given to the resource for the relation.
CREATE OR REPLACE PROCEDURE TEST_DOC_Contesti_INS(
    IN Denominazione VARCHAR(200), IN Resource_Id DECIMAL(18,0), IN Id_Relazione DECIMAL(18,0), OUT Id DECIMAL(18,0))
BEGIN
    INSERT INTO Contesti (Denominazione) VALUES (Denominazione);
    SET Id = LAST_INSERT_ID();
    IF Resource_Id IS NOT NULL THEN
        INSERT INTO Resources_X_Contesti (Resource_Id, Id_Contesto, Id_Relazione) VALUES (Resource_Id, Id, Id_Relazione);
    END IF;
END //

-- Removes the categories, zones, sources and contexts whose name starts with Prefix, and their links.
CREATE OR REPLACE PROCEDURE TEST_DOC_Reference_DEL(IN Prefix VARCHAR(100))
BEGIN
    DELETE g FROM Categorie_Gruppi_X_Categorie g JOIN Categorie c ON c.Id = g.Id_Categoria
    WHERE c.Denominazione LIKE CONCAT(Prefix, '%');
    DELETE FROM Categorie WHERE Denominazione LIKE CONCAT(Prefix, '%');
    DELETE FROM Zone_Geografiche WHERE Denominazione LIKE CONCAT(Prefix, '%');
    DELETE FROM Fonti WHERE Denominazione LIKE CONCAT(Prefix, '%');
    DELETE rc FROM Resources_X_Contesti rc JOIN Contesti c ON c.Id = rc.Id_Contesto
    WHERE c.Denominazione LIKE CONCAT(Prefix, '%');
    DELETE FROM Contesti WHERE Denominazione LIKE CONCAT(Prefix, '%');
END //

-- The library reads URL and file objects but never writes them; the tests attach them to an
-- object through these procedures (SP_DOC_PressAndCo_DEL removes them with the object).

CREATE OR REPLACE PROCEDURE TEST_DOC_Objects_X_URLs_INS(
    IN Id_Object DECIMAL(18,0), IN Scheme VARCHAR(50), IN Scheme_specific_part VARCHAR(2000), IN URL VARCHAR(2000))
BEGIN
    INSERT INTO Objects_X_URLs (Id_Object, Scheme, Scheme_specific_part, URL)
    VALUES (Id_Object, Scheme, Scheme_specific_part, URL);
END //

CREATE OR REPLACE PROCEDURE TEST_DOC_Objects_X_Files_INS(
    IN Id_Object DECIMAL(18,0), IN Filename VARCHAR(500), IN Bytes DECIMAL(18,0),
    IN Extension VARCHAR(20), IN Extension_Label VARCHAR(100))
BEGIN
    INSERT INTO Objects_X_Files (Id_Object, Filename, Bytes, Extension, Extension_Label)
    VALUES (Id_Object, Filename, Bytes, Extension, Extension_Label);
END //

DELIMITER ;
