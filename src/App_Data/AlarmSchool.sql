-- The exam database of the false-alarm school, in its plainest form for SQLite.
CREATE TABLE MainSettings (
  NumberOfQuestions DOUBLE, PassingScore DOUBLE
);
CREATE TABLE FalseAlarmQuestions (
  AutoCount1 INTEGER PRIMARY KEY AUTOINCREMENT, Question TEXT,
  Answer1 TEXT, Answer2 TEXT, Answer3 TEXT, Answer4 TEXT, Answer5 TEXT,
  Answer6 TEXT, Answer7 TEXT, Answer8 TEXT, Answer9 TEXT, Answer10 TEXT, CorrectResponse INTEGER
);
