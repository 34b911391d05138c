-- The site's database, for the sqlite3 command: the Access tables with autonumber IDs.
-- A place without a dsplOrder is not let this season, and the pages leave it out.
CREATE TABLE tbl_place (ID INTEGER PRIMARY KEY AUTOINCREMENT, place TEXT, abbre TEXT, dsplOrder INTEGER);
CREATE TABLE tbl_events (ID INTEGER PRIMARY KEY AUTOINCREMENT, [date] DATETIME, cust TEXT, place_ID INTEGER);
INSERT INTO tbl_place (place, abbre, dsplOrder) VALUES
	('Rose Cottage', 'RC', 2),
	('Beach House', 'BH', 1),
	('Old Mill', 'OM', NULL),
	('Lake Cabin', 'LC', 3),
	('Hill Barn', 'HB', 4);
