-- Schema of the question-bank database (T-SQL, SQL Server). Seed: one admin account and the admin menu.
CREATE TABLE dbo.AExam_Admin (
    ManageID int IDENTITY(1,1) PRIMARY KEY,
    ManageName nvarchar(50) NOT NULL,
    ManagePwd nvarchar(200) NOT NULL,
    ManageLevel nvarchar(50) NULL,
    LastTime datetime NULL,
    LastIP nvarchar(50) NULL
);
CREATE TABLE dbo.AExam_Admin_loginlog (
    ID int IDENTITY(1,1) PRIMARY KEY,
    UserID int NULL,
    UserName nvarchar(50) NULL,
    RoleID int NULL,
    RoleName nvarchar(50) NULL,
    LoginIP nvarchar(50) NULL,
    IsSucceed nvarchar(50) NULL,
    LoginTime datetime NULL,
    AddTime datetime NULL
);
CREATE TABLE dbo.AExam_Menu (
    id int PRIMARY KEY,
    parentid int NOT NULL,
    menuname nvarchar(50) NOT NULL,
    menuurl nvarchar(200) NULL,
    menucode nvarchar(50) NULL,
    menuicon nvarchar(50) NULL,
    orderid int NULL
);
CREATE TABLE dbo.AExam_MemberUser (
    ID int IDENTITY(1,1) PRIMARY KEY,
    UserName nvarchar(50) NOT NULL,
    PassWord nvarchar(200) NOT NULL,
    TrueName nvarchar(50) NULL,
    Sex nvarchar(10) NULL,
    Birthday nvarchar(50) NULL,
    Email nvarchar(100) NULL,
    UserFace nvarchar(200) NULL,
    IdCard nvarchar(50) NULL,
    Subject int NULL,
    CarModel nvarchar(50) NULL,
    Province nvarchar(50) NULL,
    AddTime datetime NULL,
    UpdateTime datetime NULL,
    LastIP nvarchar(50) NULL,
    LastTime datetime NULL,
    Expiration datetime NULL,
    Remarks nvarchar(500) NULL
);
CREATE TABLE dbo.AExam_MemberUser_loginlog (
    ID int IDENTITY(1,1) PRIMARY KEY,
    UserID int NULL,
    UserName nvarchar(50) NULL,
    KeMuId int NULL,
    KeMuName nvarchar(50) NULL,
    LoginIP nvarchar(50) NULL,
    IsSucceed nvarchar(50) NULL,
    LoginTime datetime NULL,
    AddTime datetime NULL
);
CREATE TABLE dbo.AExam_MemberRole (
    ID int IDENTITY(1,1) PRIMARY KEY,
    Userid int NOT NULL,
    TikuClassid int NOT NULL,
    Subject int NULL,
    AdminID nvarchar(50) NULL,
    AddTime datetime NULL
);
CREATE TABLE dbo.AExam_TikuClass (
    ID int IDENTITY(1,1) PRIMARY KEY,
    SortName nvarchar(100) NOT NULL,
    ViewFlag int NULL,
    ParentID int NOT NULL,
    SortPath nvarchar(200) NULL,
    Sequence int NULL,
    show nvarchar(200) NULL
);
CREATE TABLE dbo.AExam_TikuksClass (
    ID int IDENTITY(1,1) PRIMARY KEY,
    SortName nvarchar(100) NOT NULL,
    ViewFlag int NULL,
    ParentID int NOT NULL,
    SortPath nvarchar(200) NULL,
    Sequence int NULL,
    show nvarchar(200) NULL
);
CREATE TABLE dbo.AExam_Tiku (
    ID int IDENTITY(1,1) PRIMARY KEY,
    TRY_SUBJECT nvarchar(1000) NULL,
    TRY_KEY nvarchar(10) NULL,
    a nvarchar(500) NULL,
    b nvarchar(500) NULL,
    c nvarchar(500) NULL,
    d nvarchar(500) NULL,
    CLASS nvarchar(500) NULL,
    img nvarchar(200) NULL,
    voice nvarchar(200) NULL,
    video nvarchar(200) NULL,
    SortID nvarchar(200) NULL,
    SortPath nvarchar(200) NULL,
    jiexi nvarchar(2000) NULL,
    AddTime datetime NULL,
    display nvarchar(10) NULL,
    qustType nvarchar(10) NULL,
    Sequence int NULL
);
CREATE TABLE dbo.AExam_Tikuks (
    ID int IDENTITY(1,1) PRIMARY KEY,
    TRY_SUBJECT nvarchar(1000) NULL,
    TRY_KEY nvarchar(10) NULL,
    a nvarchar(500) NULL,
    b nvarchar(500) NULL,
    c nvarchar(500) NULL,
    d nvarchar(500) NULL,
    CLASS nvarchar(500) NULL,
    img nvarchar(200) NULL,
    voice nvarchar(200) NULL,
    video nvarchar(200) NULL,
    SortID nvarchar(200) NULL,
    SortPath nvarchar(200) NULL,
    jiexi nvarchar(2000) NULL,
    AddTime datetime NULL,
    display nvarchar(10) NULL,
    qustType nvarchar(10) NULL,
    Sequence int NULL
);
CREATE TABLE dbo.AExam_TikuClass_Tiku (
    ID int IDENTITY(1,1) PRIMARY KEY,
    ClassId int NOT NULL,
    TikuId int NOT NULL
);
CREATE TABLE dbo.AExam_TikuClass_Tikuks (
    ID int IDENTITY(1,1) PRIMARY KEY,
    ClassId int NOT NULL,
    TikuId int NOT NULL
);
CREATE TABLE dbo.AExam_FzksInfo (
    ID nvarchar(50) PRIMARY KEY,
    SortId int NOT NULL,
    Fzks_percentage int NOT NULL,
    FzksName nvarchar(50) NULL,
    AddTime datetime NULL
);
CREATE TABLE dbo.AExam_FzksInfoks (
    ID nvarchar(50) PRIMARY KEY,
    SortId int NOT NULL,
    Fzks_percentage int NOT NULL,
    FzksName nvarchar(50) NULL,
    AddTime datetime NULL
);
CREATE TABLE dbo.AExam_Memberbank (
    id int IDENTITY(1,1) PRIMARY KEY,
    ntype nvarchar(50) NULL,
    Userid int NULL,
    Tiku_id int NULL,
    Tiku_isok int NULL,
    result nvarchar(10) NULL,
    doAnswer nvarchar(10) NULL,
    answer nvarchar(10) NULL,
    times nvarchar(20) NULL,
    AddTime datetime NULL
);
CREATE TABLE dbo.AExam_Memberbanks (
    id int IDENTITY(1,1) PRIMARY KEY,
    ntype nvarchar(50) NULL,
    Userid int NULL,
    Tiku_id int NULL,
    Tiku_isok int NULL,
    result nvarchar(10) NULL,
    doAnswer nvarchar(10) NULL,
    answer nvarchar(10) NULL,
    times nvarchar(20) NULL,
    AddTime datetime NULL
);
-- admin / admin123 (DESEncrypt.Base64Encode(DESEncrypt.EncryptText(password)))
INSERT INTO dbo.AExam_Admin (ManageName, ManagePwd, ManageLevel, LastTime, LastIP) VALUES (N'admin', N'N0VGMjZGNkMyN0U3MkZGNUU4NDlGRTY5MTlCMTNGNUM=', N'0,', getdate(), N'127.0.0.1');
INSERT INTO dbo.AExam_Menu (id, parentid, menuname, menuurl, menucode, menuicon, orderid) VALUES
    (1, 0, N'系统管理', N'', N'ok-icon', N'', 1),
    (2, 1, N'系统设置', N'/Admin/SystemSeting/Index', N'ok-icon', N'', 2),
    (3, 1, N'管理员登录日志', N'/Admin/ManagerLog/Index', N'ok-icon', N'', 3),
    (4, 1, N'文件上传', N'/Upload/Index', N'ok-icon', N'', 4),
    (5, 0, N'科目四题库', N'', N'ok-icon', N'', 5),
    (6, 5, N'科目四分类', N'/Admin/TikuksClass1/Index', N'ok-icon', N'', 6),
    (7, 5, N'仿真考试抽题数量', N'/Admin/TikuksClass1/Fzmodify', N'ok-icon', N'', 7),
    (8, 5, N'科目四试题', N'/Admin/Tikuks/Index', N'ok-icon', N'', 8);
