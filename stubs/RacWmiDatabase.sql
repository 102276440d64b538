-- Sample reliability file for the System.Data.SqlServerCe stand-in: the plainest tables that
-- SdfReader's two queries read, with a few rows. Make a file with: sqlite3 sample.sdf < stubs/RacWmiDatabase.sql
-- Times: int columns hold seconds since 1970, bigint ones 100 ns ticks since 1601.
CREATE TABLE StabilityIndex (Idx int, RelID uniqueidentifier, StartMeasurementDate int, EndMeasurementDate int,
    DisrupCount int, Flags int, SystemStabilityIndex float, TimeGenerated bigint);
INSERT INTO StabilityIndex VALUES (1, '0f8fad5b-d9cb-469f-a165-70867728950e', 1700000000, 1700003600, 0, 0, 10.0, 133444736000000000);
INSERT INTO StabilityIndex VALUES (2, '7c9e6679-7425-40de-944b-e07fc1f90ae7', 1700086400, 1700090000, 1, 0, 8.25, 133445600000000000);

CREATE TABLE RacWmiEventData (Idx int, ComputerNameID int, EventID int, ChannelID int, MessageID int,
    ProductNameID int, RecordNumber bigint, ProviderID int, EventTime bigint, UserNameID int);
INSERT INTO RacWmiEventData VALUES (1, 1, 1000, 2, 1, 1, 4294967301, 3, 133444736000000000, 4);
INSERT INTO RacWmiEventData VALUES (2, 1, 11707, 5, 2, 2, 4294967302, 6, 133445600000000000, 4);
INSERT INTO RacWmiEventData VALUES (3, 1, 1001, 2, 1, 1, 4294967303, 3, 133446464000000000, 4);

CREATE TABLE RacWmiEventStringHash (HashValue int, StringData nvarchar);
INSERT INTO RacWmiEventStringHash VALUES (1, 'HOST1');
INSERT INTO RacWmiEventStringHash VALUES (2, 'Application');
INSERT INTO RacWmiEventStringHash VALUES (3, 'Application Error');
INSERT INTO RacWmiEventStringHash VALUES (4, 'SYSTEM');
INSERT INTO RacWmiEventStringHash VALUES (5, 'Setup');
INSERT INTO RacWmiEventStringHash VALUES (6, 'MsiInstaller');

CREATE TABLE RacWmiMessageStringHash (HashValue int, StringData ntext);
INSERT INTO RacWmiMessageStringHash VALUES (1, 'Faulting application name: app.exe');
INSERT INTO RacWmiMessageStringHash VALUES (2, 'Installation completed successfully.');

CREATE TABLE RacWmiEventProductNameStringHash (HashValue int, StringData nvarchar);
INSERT INTO RacWmiEventProductNameStringHash VALUES (1, 'app.exe');
INSERT INTO RacWmiEventProductNameStringHash VALUES (2, 'Sample Tool');

CREATE TABLE RacWmiEventDataDetail (Fk_Idx int, PositionID int, StringID int);
INSERT INTO RacWmiEventDataDetail VALUES (1, 2, 12);
INSERT INTO RacWmiEventDataDetail VALUES (1, 1, 11);
INSERT INTO RacWmiEventDataDetail VALUES (1, 3, 13);
INSERT INTO RacWmiEventDataDetail VALUES (2, 2, 22);
INSERT INTO RacWmiEventDataDetail VALUES (2, 1, 21);

CREATE TABLE RacWmiEventDetailStringHash (HashValue int, StringData nvarchar);
INSERT INTO RacWmiEventDetailStringHash VALUES (11, 'app.exe');
INSERT INTO RacWmiEventDetailStringHash VALUES (12, '1.0.0.0');
INSERT INTO RacWmiEventDetailStringHash VALUES (13, 'c0000005');
INSERT INTO RacWmiEventDetailStringHash VALUES (21, 'Sample Tool');
INSERT INTO RacWmiEventDetailStringHash VALUES (22, '0');

PRAGMA user_version = 4;
