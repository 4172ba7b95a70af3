-- TELRANOR schema for SQLite (stands in for SQL Server; see README.md).
-- Idempotent: the web app's start runs it when the tables are missing.

-- Identity tables (AspNet*)
-- ASP.NET Identity (stubs/Identity): users with the app's EmployeeId/LevelId, roles (TPH with ApplicationRole:
-- Discriminator 'ApplicationRole' or 'IdentityRole'), user-roles. Dates are TEXT, bools INTEGER 0/1.
-- UserName, Email and role Name ignore case, as under SQL Server's default collation.
CREATE TABLE IF NOT EXISTS AspNetUsers (
    Id                   TEXT    NOT NULL PRIMARY KEY,
    Email                TEXT    NULL COLLATE NOCASE,
    EmailConfirmed       INTEGER NOT NULL DEFAULT 0,
    PasswordHash         TEXT    NULL,
    SecurityStamp        TEXT    NULL,
    PhoneNumber          TEXT    NULL,
    PhoneNumberConfirmed INTEGER NOT NULL DEFAULT 0,
    TwoFactorEnabled     INTEGER NOT NULL DEFAULT 0,
    LockoutEndDateUtc    TEXT    NULL,
    LockoutEnabled       INTEGER NOT NULL DEFAULT 0,
    AccessFailedCount    INTEGER NOT NULL DEFAULT 0,
    UserName             TEXT    NOT NULL COLLATE NOCASE,
    EmployeeId           INTEGER NOT NULL DEFAULT 0,
    LevelId              INTEGER NOT NULL DEFAULT 0
);
CREATE UNIQUE INDEX IF NOT EXISTS UserNameIndex ON AspNetUsers (UserName);

CREATE TABLE IF NOT EXISTS AspNetRoles (
    Id            TEXT NOT NULL PRIMARY KEY,
    Name          TEXT NOT NULL COLLATE NOCASE,
    Description   TEXT NULL,
    Discriminator TEXT NOT NULL
);
CREATE UNIQUE INDEX IF NOT EXISTS RoleNameIndex ON AspNetRoles (Name);

CREATE TABLE IF NOT EXISTS AspNetUserRoles (
    UserId TEXT NOT NULL REFERENCES AspNetUsers (Id) ON DELETE CASCADE,
    RoleId TEXT NOT NULL REFERENCES AspNetRoles (Id) ON DELETE CASCADE,
    PRIMARY KEY (UserId, RoleId)
);
CREATE INDEX IF NOT EXISTS IX_AspNetUserRoles_RoleId ON AspNetUserRoles (RoleId);
-- end of Identity tables

-- Entity tables
-- Text columns compare without regard to letter case, as under SQL Server's usual collation: NOCASE is the
-- compat layer's (stubs/EntityFramework.SQLite), which folds the Vietnamese capitals too. Date columns have none.
CREATE TABLE IF NOT EXISTS "Employees" (
    "ID" INTEGER PRIMARY KEY AUTOINCREMENT,
    "Code" TEXT COLLATE NOCASE,
    "FullName" TEXT COLLATE NOCASE,
    "Male" INTEGER NOT NULL DEFAULT 0,
    "BirthDay" TEXT NOT NULL,
    "PhoneNumber" TEXT COLLATE NOCASE,
    "Email" TEXT COLLATE NOCASE,
    "EditorLink" TEXT COLLATE NOCASE,
    "ApproveBy" TEXT COLLATE NOCASE,
    "CreateDate" TEXT,
    "CreateBy" TEXT COLLATE NOCASE,
    "UpdateDate" TEXT,
    "UpdateBy" TEXT COLLATE NOCASE,
    "Active" INTEGER NOT NULL DEFAULT 0,
    "ActiveDate" TEXT,
    "ActiveBy" TEXT COLLATE NOCASE
);

CREATE TABLE IF NOT EXISTS "ApplicationGroups" (
    "ID" INTEGER PRIMARY KEY AUTOINCREMENT,
    "Name" TEXT COLLATE NOCASE
);

CREATE TABLE IF NOT EXISTS "ApplicationRoleGroups" (
    "GroupId" INTEGER NOT NULL,
    "RoleId" TEXT COLLATE NOCASE NOT NULL,
    PRIMARY KEY ("GroupId","RoleId"),
    FOREIGN KEY ("GroupId") REFERENCES "ApplicationGroups"("ID") ON DELETE CASCADE,
    FOREIGN KEY ("RoleId") REFERENCES "AspNetRoles"("Id") ON DELETE CASCADE
);

CREATE TABLE IF NOT EXISTS "ApplicationUserGroups" (
    "UserId" TEXT COLLATE NOCASE NOT NULL,
    "GroupId" INTEGER NOT NULL,
    PRIMARY KEY ("UserId","GroupId"),
    FOREIGN KEY ("UserId") REFERENCES "AspNetUsers"("Id") ON DELETE CASCADE,
    FOREIGN KEY ("GroupId") REFERENCES "ApplicationGroups"("ID") ON DELETE CASCADE
);

CREATE TABLE IF NOT EXISTS "ApplicationGroupMenus" (
    "GroupId" INTEGER NOT NULL,
    "MenuId" INTEGER NOT NULL,
    PRIMARY KEY ("GroupId","MenuId"),
    FOREIGN KEY ("GroupId") REFERENCES "ApplicationGroups"("ID") ON DELETE CASCADE,
    FOREIGN KEY ("MenuId") REFERENCES "Menus"("ID") ON DELETE CASCADE
);

CREATE TABLE IF NOT EXISTS "MenuGroups" (
    "ID" INTEGER PRIMARY KEY AUTOINCREMENT,
    "Name" TEXT COLLATE NOCASE,
    "CreateDate" TEXT,
    "CreateBy" TEXT COLLATE NOCASE,
    "UpdateDate" TEXT,
    "UpdateBy" TEXT COLLATE NOCASE,
    "Active" INTEGER NOT NULL DEFAULT 0,
    "ActiveDate" TEXT,
    "ActiveBy" TEXT COLLATE NOCASE
);

CREATE TABLE IF NOT EXISTS "Menus" (
    "ID" INTEGER PRIMARY KEY AUTOINCREMENT,
    "Name" TEXT COLLATE NOCASE,
    "Url" TEXT COLLATE NOCASE,
    "MenuGroupId" INTEGER NOT NULL DEFAULT 0,
    "CreateDate" TEXT,
    "CreateBy" TEXT COLLATE NOCASE,
    "UpdateDate" TEXT,
    "UpdateBy" TEXT COLLATE NOCASE,
    "Active" INTEGER NOT NULL DEFAULT 0,
    "ActiveDate" TEXT,
    "ActiveBy" TEXT COLLATE NOCASE,
    FOREIGN KEY ("MenuGroupId") REFERENCES "MenuGroups"("ID")
);

CREATE TABLE IF NOT EXISTS "Levels" (
    "ID" INTEGER PRIMARY KEY AUTOINCREMENT,
    "Name" TEXT COLLATE NOCASE,
    "Value" INTEGER NOT NULL DEFAULT 0,
    "CreateDate" TEXT,
    "CreateBy" TEXT COLLATE NOCASE,
    "UpdateDate" TEXT,
    "UpdateBy" TEXT COLLATE NOCASE,
    "Active" INTEGER NOT NULL DEFAULT 0,
    "ActiveDate" TEXT,
    "ActiveBy" TEXT COLLATE NOCASE
);

CREATE TABLE IF NOT EXISTS "UserGradeGroups" (
    "UserId" TEXT COLLATE NOCASE NOT NULL,
    "GradeGroupId" INTEGER NOT NULL,
    "CreateBy" TEXT COLLATE NOCASE,
    PRIMARY KEY ("UserId","GradeGroupId"),
    FOREIGN KEY ("UserId") REFERENCES "AspNetUsers"("Id") ON DELETE CASCADE,
    FOREIGN KEY ("GradeGroupId") REFERENCES "GradeGroups"("ID") ON DELETE CASCADE
);

CREATE TABLE IF NOT EXISTS "UserCourses" (
    "UserId" TEXT COLLATE NOCASE NOT NULL,
    "CourseId" INTEGER NOT NULL,
    "CreateBy" TEXT COLLATE NOCASE,
    PRIMARY KEY ("UserId","CourseId"),
    FOREIGN KEY ("UserId") REFERENCES "AspNetUsers"("Id") ON DELETE CASCADE,
    FOREIGN KEY ("CourseId") REFERENCES "Courses"("ID") ON DELETE CASCADE
);

CREATE TABLE IF NOT EXISTS "UserGrades" (
    "UserId" TEXT COLLATE NOCASE NOT NULL,
    "GradeId" INTEGER NOT NULL,
    "CreateBy" TEXT COLLATE NOCASE,
    PRIMARY KEY ("UserId","GradeId"),
    FOREIGN KEY ("UserId") REFERENCES "AspNetUsers"("Id") ON DELETE CASCADE,
    FOREIGN KEY ("GradeId") REFERENCES "Grades"("ID") ON DELETE CASCADE
);

CREATE TABLE IF NOT EXISTS "Schools" (
    "ID" INTEGER PRIMARY KEY AUTOINCREMENT,
    "Name" TEXT COLLATE NOCASE,
    "ManageBy" TEXT COLLATE NOCASE,
    "CreateDate" TEXT,
    "CreateBy" TEXT COLLATE NOCASE,
    "UpdateDate" TEXT,
    "UpdateBy" TEXT COLLATE NOCASE,
    "Active" INTEGER NOT NULL DEFAULT 0,
    "ActiveDate" TEXT,
    "ActiveBy" TEXT COLLATE NOCASE
);

CREATE TABLE IF NOT EXISTS "GradeGroups" (
    "ID" INTEGER PRIMARY KEY AUTOINCREMENT,
    "Name" TEXT COLLATE NOCASE,
    "Number" INTEGER NOT NULL DEFAULT 0,
    "SchoolId" INTEGER NOT NULL DEFAULT 0,
    "CreateDate" TEXT,
    "CreateBy" TEXT COLLATE NOCASE,
    "UpdateDate" TEXT,
    "UpdateBy" TEXT COLLATE NOCASE,
    "Active" INTEGER NOT NULL DEFAULT 0,
    "ActiveDate" TEXT,
    "ActiveBy" TEXT COLLATE NOCASE,
    FOREIGN KEY ("SchoolId") REFERENCES "Schools"("ID")
);

CREATE TABLE IF NOT EXISTS "Courses" (
    "ID" INTEGER PRIMARY KEY AUTOINCREMENT,
    "Name" TEXT COLLATE NOCASE,
    "GradeGroupId" INTEGER NOT NULL DEFAULT 0,
    "CreateDate" TEXT,
    "CreateBy" TEXT COLLATE NOCASE,
    "UpdateDate" TEXT,
    "UpdateBy" TEXT COLLATE NOCASE,
    "Active" INTEGER NOT NULL DEFAULT 0,
    "ActiveDate" TEXT,
    "ActiveBy" TEXT COLLATE NOCASE
);

CREATE TABLE IF NOT EXISTS "Scholastics" (
    "ID" INTEGER PRIMARY KEY AUTOINCREMENT,
    "Name" TEXT COLLATE NOCASE,
    "FromTime" TEXT NOT NULL,
    "ToTime" TEXT NOT NULL,
    "CreateDate" TEXT,
    "CreateBy" TEXT COLLATE NOCASE,
    "UpdateDate" TEXT,
    "UpdateBy" TEXT COLLATE NOCASE,
    "Active" INTEGER NOT NULL DEFAULT 0,
    "ActiveDate" TEXT,
    "ActiveBy" TEXT COLLATE NOCASE
);

CREATE TABLE IF NOT EXISTS "Grades" (
    "ID" INTEGER PRIMARY KEY AUTOINCREMENT,
    "Name" TEXT COLLATE NOCASE,
    "Prefix" TEXT COLLATE NOCASE,
    "Description" TEXT COLLATE NOCASE,
    "Number" INTEGER NOT NULL DEFAULT 0,
    "ScholasticId" INTEGER NOT NULL DEFAULT 0,
    "GradeGroupId" INTEGER NOT NULL DEFAULT 0,
    "CreateDate" TEXT,
    "CreateBy" TEXT COLLATE NOCASE,
    "UpdateDate" TEXT,
    "UpdateBy" TEXT COLLATE NOCASE,
    "Active" INTEGER NOT NULL DEFAULT 0,
    "ActiveDate" TEXT,
    "ActiveBy" TEXT COLLATE NOCASE,
    FOREIGN KEY ("GradeGroupId") REFERENCES "GradeGroups"("ID")
);

CREATE TABLE IF NOT EXISTS "Provinces" (
    "ID" INTEGER PRIMARY KEY AUTOINCREMENT,
    "Code" TEXT COLLATE NOCASE,
    "Name" TEXT COLLATE NOCASE,
    "CreateDate" TEXT,
    "CreateBy" TEXT COLLATE NOCASE,
    "UpdateDate" TEXT,
    "UpdateBy" TEXT COLLATE NOCASE,
    "Active" INTEGER NOT NULL DEFAULT 0,
    "ActiveDate" TEXT,
    "ActiveBy" TEXT COLLATE NOCASE
);

CREATE TABLE IF NOT EXISTS "Districts" (
    "ID" INTEGER PRIMARY KEY AUTOINCREMENT,
    "Code" TEXT COLLATE NOCASE,
    "Name" TEXT COLLATE NOCASE,
    "ProvinceId" INTEGER NOT NULL DEFAULT 0,
    "CreateDate" TEXT,
    "CreateBy" TEXT COLLATE NOCASE,
    "UpdateDate" TEXT,
    "UpdateBy" TEXT COLLATE NOCASE,
    "Active" INTEGER NOT NULL DEFAULT 0,
    "ActiveDate" TEXT,
    "ActiveBy" TEXT COLLATE NOCASE,
    FOREIGN KEY ("ProvinceId") REFERENCES "Provinces"("ID")
);

CREATE TABLE IF NOT EXISTS "Wards" (
    "ID" INTEGER PRIMARY KEY AUTOINCREMENT,
    "Code" TEXT COLLATE NOCASE,
    "Name" TEXT COLLATE NOCASE,
    "DistrictId" INTEGER NOT NULL DEFAULT 0,
    "CreateDate" TEXT,
    "CreateBy" TEXT COLLATE NOCASE,
    "UpdateDate" TEXT,
    "UpdateBy" TEXT COLLATE NOCASE,
    "Active" INTEGER NOT NULL DEFAULT 0,
    "ActiveDate" TEXT,
    "ActiveBy" TEXT COLLATE NOCASE
);

CREATE TABLE IF NOT EXISTS "TypeQuestions" (
    "ID" INTEGER PRIMARY KEY AUTOINCREMENT,
    "Name" TEXT COLLATE NOCASE,
    "Choice" INTEGER NOT NULL DEFAULT 0,
    "DisplayOrder" INTEGER NOT NULL DEFAULT 0,
    "CreateDate" TEXT,
    "CreateBy" TEXT COLLATE NOCASE,
    "UpdateDate" TEXT,
    "UpdateBy" TEXT COLLATE NOCASE,
    "Active" INTEGER NOT NULL DEFAULT 0,
    "ActiveDate" TEXT,
    "ActiveBy" TEXT COLLATE NOCASE
);

CREATE TABLE IF NOT EXISTS "TypeScores" (
    "ID" INTEGER PRIMARY KEY AUTOINCREMENT,
    "Name" TEXT COLLATE NOCASE,
    "CreateDate" TEXT,
    "CreateBy" TEXT COLLATE NOCASE,
    "UpdateDate" TEXT,
    "UpdateBy" TEXT COLLATE NOCASE,
    "Active" INTEGER NOT NULL DEFAULT 0,
    "ActiveDate" TEXT,
    "ActiveBy" TEXT COLLATE NOCASE
);

CREATE TABLE IF NOT EXISTS "LevelQuestions" (
    "ID" INTEGER PRIMARY KEY AUTOINCREMENT,
    "Name" TEXT COLLATE NOCASE,
    "TypeId" INTEGER NOT NULL DEFAULT 0,
    "DisplayOrder" INTEGER NOT NULL DEFAULT 0,
    "CreateDate" TEXT,
    "CreateBy" TEXT COLLATE NOCASE,
    "UpdateDate" TEXT,
    "UpdateBy" TEXT COLLATE NOCASE,
    "Active" INTEGER NOT NULL DEFAULT 0,
    "ActiveDate" TEXT,
    "ActiveBy" TEXT COLLATE NOCASE,
    FOREIGN KEY ("TypeId") REFERENCES "TypeQuestions"("ID")
);

CREATE TABLE IF NOT EXISTS "Students" (
    "ID" INTEGER PRIMARY KEY AUTOINCREMENT,
    "Code" TEXT COLLATE NOCASE,
    "FullName" TEXT COLLATE NOCASE,
    "Male" INTEGER NOT NULL DEFAULT 0,
    "BirthDay" TEXT NOT NULL,
    "PhoneNumber" TEXT COLLATE NOCASE,
    "ProvinceId" INTEGER NOT NULL DEFAULT 0,
    "DistrictId" INTEGER NOT NULL DEFAULT 0,
    "WardId" INTEGER NOT NULL DEFAULT 0,
    "Street" TEXT COLLATE NOCASE,
    "CreateDate" TEXT,
    "CreateBy" TEXT COLLATE NOCASE,
    "UpdateDate" TEXT,
    "UpdateBy" TEXT COLLATE NOCASE,
    "Active" INTEGER NOT NULL DEFAULT 0,
    "ActiveDate" TEXT,
    "ActiveBy" TEXT COLLATE NOCASE
);

CREATE TABLE IF NOT EXISTS "StudentGrades" (
    "ID" INTEGER PRIMARY KEY AUTOINCREMENT,
    "StudentId" INTEGER NOT NULL DEFAULT 0,
    "GradeId" INTEGER NOT NULL DEFAULT 0,
    "CreateDate" TEXT,
    "CreateBy" TEXT COLLATE NOCASE,
    "UpdateDate" TEXT,
    "UpdateBy" TEXT COLLATE NOCASE,
    "Active" INTEGER NOT NULL DEFAULT 0,
    "ActiveDate" TEXT,
    "ActiveBy" TEXT COLLATE NOCASE,
    FOREIGN KEY ("StudentId") REFERENCES "Students"("ID") ON DELETE CASCADE,
    FOREIGN KEY ("GradeId") REFERENCES "Grades"("ID")
);

CREATE TABLE IF NOT EXISTS "Scores" (
    "ID" INTEGER PRIMARY KEY AUTOINCREMENT,
    "ScholasticId" INTEGER NOT NULL DEFAULT 0,
    "GradeId" INTEGER NOT NULL DEFAULT 0,
    "CourseId" INTEGER NOT NULL DEFAULT 0,
    "StudentId" INTEGER NOT NULL DEFAULT 0,
    "Type" INTEGER NOT NULL DEFAULT 0,
    "Code" TEXT COLLATE NOCASE,
    "FullName" TEXT COLLATE NOCASE,
    "BirthDay" TEXT NOT NULL,
    "PointDDGTXOne" NUMERIC,
    "PointDDGTXTwo" NUMERIC,
    "PointDDGTXThree" NUMERIC,
    "PointDDGTXFour" NUMERIC,
    "PointDDGTXFive" NUMERIC,
    "PointDDGGK" NUMERIC,
    "PointDDGCK" NUMERIC,
    "PointDTBMHK" NUMERIC,
    "CreateDate" TEXT,
    "CreateBy" TEXT COLLATE NOCASE,
    "UpdateDate" TEXT,
    "UpdateBy" TEXT COLLATE NOCASE,
    "Active" INTEGER NOT NULL DEFAULT 0,
    "ActiveDate" TEXT,
    "ActiveBy" TEXT COLLATE NOCASE,
    FOREIGN KEY ("GradeId") REFERENCES "Grades"("ID"),
    FOREIGN KEY ("CourseId") REFERENCES "Courses"("ID")
);

CREATE TABLE IF NOT EXISTS "Topics" (
    "ID" INTEGER PRIMARY KEY AUTOINCREMENT,
    "Name" TEXT COLLATE NOCASE,
    "CourseId" INTEGER NOT NULL DEFAULT 0,
    "CreateDate" TEXT,
    "CreateBy" TEXT COLLATE NOCASE,
    "UpdateDate" TEXT,
    "UpdateBy" TEXT COLLATE NOCASE,
    "Active" INTEGER NOT NULL DEFAULT 0,
    "ActiveDate" TEXT,
    "ActiveBy" TEXT COLLATE NOCASE
);

CREATE TABLE IF NOT EXISTS "Questions" (
    "ID" INTEGER PRIMARY KEY AUTOINCREMENT,
    "Name" TEXT COLLATE NOCASE,
    "Content" TEXT COLLATE NOCASE,
    "TypeId" INTEGER NOT NULL DEFAULT 0,
    "LevelId" INTEGER NOT NULL DEFAULT 0,
    "TopicId" INTEGER NOT NULL DEFAULT 0,
    "ManyAnswer" INTEGER NOT NULL DEFAULT 0,
    "LineNumber" INTEGER NOT NULL DEFAULT 0,
    "Point" NUMERIC NOT NULL DEFAULT 0,
    "CreateDate" TEXT,
    "CreateBy" TEXT COLLATE NOCASE,
    "UpdateDate" TEXT,
    "UpdateBy" TEXT COLLATE NOCASE,
    "Active" INTEGER NOT NULL DEFAULT 0,
    "ActiveDate" TEXT,
    "ActiveBy" TEXT COLLATE NOCASE,
    FOREIGN KEY ("TypeId") REFERENCES "TypeQuestions"("ID"),
    FOREIGN KEY ("LevelId") REFERENCES "LevelQuestions"("ID")
);

CREATE TABLE IF NOT EXISTS "Answers" (
    "ID" INTEGER PRIMARY KEY AUTOINCREMENT,
    "Name" TEXT COLLATE NOCASE,
    "Content" TEXT COLLATE NOCASE,
    "Correct" INTEGER NOT NULL DEFAULT 0,
    "QuestionId" INTEGER NOT NULL DEFAULT 0,
    "CreateDate" TEXT,
    "CreateBy" TEXT COLLATE NOCASE,
    "UpdateDate" TEXT,
    "UpdateBy" TEXT COLLATE NOCASE,
    "Active" INTEGER NOT NULL DEFAULT 0,
    "ActiveDate" TEXT,
    "ActiveBy" TEXT COLLATE NOCASE,
    FOREIGN KEY ("QuestionId") REFERENCES "Questions"("ID") ON DELETE CASCADE
);

CREATE TABLE IF NOT EXISTS "Exams" (
    "ID" INTEGER PRIMARY KEY AUTOINCREMENT,
    "Name" TEXT COLLATE NOCASE,
    "Code" TEXT COLLATE NOCASE,
    "NumberTest" INTEGER NOT NULL DEFAULT 0,
    "Time" INTEGER NOT NULL DEFAULT 0,
    "View" TEXT COLLATE NOCASE,
    "PointChoice" INTEGER NOT NULL DEFAULT 0,
    "PointEssay" INTEGER NOT NULL DEFAULT 0,
    "CreateDate" TEXT,
    "CreateBy" TEXT COLLATE NOCASE,
    "UpdateDate" TEXT,
    "UpdateBy" TEXT COLLATE NOCASE,
    "Active" INTEGER NOT NULL DEFAULT 0,
    "ActiveDate" TEXT,
    "ActiveBy" TEXT COLLATE NOCASE
);

CREATE TABLE IF NOT EXISTS "ExamLevels" (
    "ID" INTEGER PRIMARY KEY AUTOINCREMENT,
    "ExamId" INTEGER NOT NULL DEFAULT 0,
    "LevelId" INTEGER NOT NULL DEFAULT 0,
    "TopicId" INTEGER NOT NULL DEFAULT 0,
    "Number" INTEGER NOT NULL DEFAULT 0,
    "CreateDate" TEXT,
    "CreateBy" TEXT COLLATE NOCASE,
    "UpdateDate" TEXT,
    "UpdateBy" TEXT COLLATE NOCASE,
    "Active" INTEGER NOT NULL DEFAULT 0,
    "ActiveDate" TEXT,
    "ActiveBy" TEXT COLLATE NOCASE,
    FOREIGN KEY ("LevelId") REFERENCES "LevelQuestions"("ID")
);

CREATE TABLE IF NOT EXISTS "QuestionEssays" (
    "ID" INTEGER PRIMARY KEY AUTOINCREMENT,
    "Name" TEXT COLLATE NOCASE,
    "Content" TEXT COLLATE NOCASE,
    "ExamId" INTEGER NOT NULL DEFAULT 0,
    "Point" INTEGER NOT NULL DEFAULT 0,
    "CreateDate" TEXT,
    "CreateBy" TEXT COLLATE NOCASE,
    "UpdateDate" TEXT,
    "UpdateBy" TEXT COLLATE NOCASE,
    "Active" INTEGER NOT NULL DEFAULT 0,
    "ActiveDate" TEXT,
    "ActiveBy" TEXT COLLATE NOCASE
);

CREATE TABLE IF NOT EXISTS "Tests" (
    "ID" INTEGER PRIMARY KEY AUTOINCREMENT,
    "Name" TEXT COLLATE NOCASE,
    "Description" TEXT COLLATE NOCASE,
    "Time" INTEGER NOT NULL DEFAULT 0,
    "View" TEXT COLLATE NOCASE,
    "CreateDate" TEXT,
    "CreateBy" TEXT COLLATE NOCASE,
    "UpdateDate" TEXT,
    "UpdateBy" TEXT COLLATE NOCASE,
    "Active" INTEGER NOT NULL DEFAULT 0,
    "ActiveDate" TEXT,
    "ActiveBy" TEXT COLLATE NOCASE
);

CREATE TABLE IF NOT EXISTS "ExamTests" (
    "ID" INTEGER PRIMARY KEY AUTOINCREMENT,
    "ExamId" INTEGER NOT NULL DEFAULT 0,
    "TestId" INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS "TestQuestions" (
    "ID" INTEGER PRIMARY KEY AUTOINCREMENT,
    "TestId" INTEGER NOT NULL DEFAULT 0,
    "QuestionId" INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS "TypeBooks" (
    "ID" INTEGER PRIMARY KEY AUTOINCREMENT,
    "Name" TEXT COLLATE NOCASE
);

CREATE TABLE IF NOT EXISTS "TypeLessonPlans" (
    "ID" INTEGER PRIMARY KEY AUTOINCREMENT,
    "Name" TEXT COLLATE NOCASE
);

CREATE TABLE IF NOT EXISTS "TypeLibrarys" (
    "ID" INTEGER PRIMARY KEY AUTOINCREMENT,
    "Name" TEXT COLLATE NOCASE
);

CREATE TABLE IF NOT EXISTS "Files" (
    "ID" INTEGER PRIMARY KEY AUTOINCREMENT,
    "Name" TEXT COLLATE NOCASE,
    "Author" TEXT COLLATE NOCASE,
    "Size" INTEGER NOT NULL DEFAULT 0,
    "TypeLibraryId" INTEGER NOT NULL DEFAULT 0,
    "Category" INTEGER NOT NULL DEFAULT 0,
    "Path" TEXT COLLATE NOCASE,
    "CourseId" INTEGER NOT NULL DEFAULT 0,
    "TopicId" INTEGER NOT NULL DEFAULT 0,
    "Description" TEXT COLLATE NOCASE,
    "ApproveBy" TEXT COLLATE NOCASE,
    "PreviewImage" TEXT COLLATE NOCASE,
    "CreateDate" TEXT,
    "CreateBy" TEXT COLLATE NOCASE,
    "UpdateDate" TEXT,
    "UpdateBy" TEXT COLLATE NOCASE,
    "Active" INTEGER NOT NULL DEFAULT 0,
    "ActiveDate" TEXT,
    "ActiveBy" TEXT COLLATE NOCASE
);

CREATE TABLE IF NOT EXISTS "FileBooks" (
    "ID" INTEGER PRIMARY KEY AUTOINCREMENT,
    "Name" TEXT COLLATE NOCASE,
    "Size" REAL NOT NULL DEFAULT 0,
    "TypeBookId" INTEGER NOT NULL DEFAULT 0,
    "TypeLessonId" INTEGER NOT NULL DEFAULT 0,
    "Path" TEXT COLLATE NOCASE,
    "CourseId" INTEGER NOT NULL DEFAULT 0,
    "PreviewImage" TEXT COLLATE NOCASE,
    "CreateDate" TEXT,
    "CreateBy" TEXT COLLATE NOCASE,
    "UpdateDate" TEXT,
    "UpdateBy" TEXT COLLATE NOCASE,
    "Active" INTEGER NOT NULL DEFAULT 0,
    "ActiveDate" TEXT,
    "ActiveBy" TEXT COLLATE NOCASE
);

CREATE TABLE IF NOT EXISTS "FileLibraries" (
    "ID" INTEGER PRIMARY KEY AUTOINCREMENT,
    "Name" TEXT COLLATE NOCASE,
    "Size" REAL NOT NULL DEFAULT 0,
    "TypeLibraryId" INTEGER NOT NULL DEFAULT 0,
    "Path" TEXT COLLATE NOCASE,
    "CourseId" INTEGER NOT NULL DEFAULT 0,
    "TopicId" INTEGER NOT NULL DEFAULT 0,
    "PreviewImage" TEXT COLLATE NOCASE,
    "CreateDate" TEXT,
    "CreateBy" TEXT COLLATE NOCASE,
    "UpdateDate" TEXT,
    "UpdateBy" TEXT COLLATE NOCASE,
    "Active" INTEGER NOT NULL DEFAULT 0,
    "ActiveDate" TEXT,
    "ActiveBy" TEXT COLLATE NOCASE
);

CREATE TABLE IF NOT EXISTS "PuzzleSessions" (
    "ID" INTEGER PRIMARY KEY AUTOINCREMENT,
    "SessionName" TEXT COLLATE NOCASE
);

CREATE TABLE IF NOT EXISTS "Puzzles" (
    "ID" INTEGER PRIMARY KEY AUTOINCREMENT,
    "Suggest" TEXT COLLATE NOCASE,
    "Answer" TEXT COLLATE NOCASE,
    "SessionID" INTEGER,
    "CreateDate" TEXT,
    "CreateBy" TEXT COLLATE NOCASE,
    "UpdateDate" TEXT,
    "UpdateBy" TEXT COLLATE NOCASE,
    "Active" INTEGER NOT NULL DEFAULT 0,
    "ActiveDate" TEXT,
    "ActiveBy" TEXT COLLATE NOCASE,
    FOREIGN KEY ("SessionID") REFERENCES "PuzzleSessions"("ID") ON DELETE CASCADE
);
-- end of entity tables
