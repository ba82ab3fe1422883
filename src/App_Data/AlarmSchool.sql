-- The exam database of the false-alarm school, in its plainest form for SQLite.
-- Text compares without regard to case (COLLATE NOCASE), as on Jet and SQL Server.
CREATE TABLE MainSettings (
  NumberOfQuestions DOUBLE, PassingScore DOUBLE
);
-- The one settings row, which updateAlarmSchoolSettings changes.
INSERT INTO MainSettings (NumberOfQuestions, PassingScore) VALUES (10, 70);
CREATE TABLE FalseAlarmQuestions (
  AutoCount1 INTEGER PRIMARY KEY AUTOINCREMENT, Question TEXT COLLATE NOCASE,
  Answer1 TEXT COLLATE NOCASE, Answer2 TEXT COLLATE NOCASE, Answer3 TEXT COLLATE NOCASE, Answer4 TEXT COLLATE NOCASE, Answer5 TEXT COLLATE NOCASE,
  Answer6 TEXT COLLATE NOCASE, Answer7 TEXT COLLATE NOCASE, Answer8 TEXT COLLATE NOCASE, Answer9 TEXT COLLATE NOCASE, Answer10 TEXT COLLATE NOCASE, CorrectResponse INTEGER
);
