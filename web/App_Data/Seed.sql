-- Data for a fresh database, loaded once right after the tables are made (BoxDataEntities.InitDatabase).
-- One org; the administrator admin (password admin: DES hex with the appSetting UserPassword_Password);
-- the user's space and the org's space, each with its root folder (Id = Space.RootDirId, Type -1 folder,
-- State 1 normal); one store.
INSERT INTO "Org" ("Id", "ParentId", "Name", "RegistTime", "Status")
VALUES ('4efe2454ba184aa983c146295e6a2545', NULL, '默认组织', '2024-01-01 00:00:00', 1);

INSERT INTO "User" ("Id", "OrgId", "DepartmentId", "LoginName", "NickName", "Email", "Password", "Status", "IsManager", "IsDiskManager", "EmailVerified", "RegisterTime")
VALUES ('b592bc0a32ca4be7bc4a6896115aa08d', '4efe2454ba184aa983c146295e6a2545', NULL, 'admin', '管理员', 'admin@localhost', '0FF1B5CF3AFFA6E2', 1, TRUE, TRUE, FALSE, '2024-01-01 00:00:00');

INSERT INTO "Space" ("Id", "Size", "Used", "Initialized")
VALUES ('s0996cd09b68474b0ca8a4628acce650ea', 10737418240, 0, TRUE),
       ('s0f6750f0c3685422ab559fcf1033450e7', 10737418240, 0, TRUE);

INSERT INTO "SpaceFile" ("Id", "SpaceID", "Name", "ParentId", "Size", "UserId", "Time", "Star", "ShareCount", "Type", "State", "Version", "ContentVersion")
VALUES ('d0996cd09b68474b0ca8a4628acce650ea', 's0996cd09b68474b0ca8a4628acce650ea', '我的文件', NULL, 0, 'b592bc0a32ca4be7bc4a6896115aa08d', '2024-01-01 00:00:00', 0, 0, -1, 1, '2024-01-01 00:00:00', '2024-01-01 00:00:00'),
       ('d0f6750f0c3685422ab559fcf1033450e7', 's0f6750f0c3685422ab559fcf1033450e7', '组织文件', NULL, 0, 'b592bc0a32ca4be7bc4a6896115aa08d', '2024-01-01 00:00:00', 0, 0, -1, 1, '2024-01-01 00:00:00', '2024-01-01 00:00:00');

INSERT INTO "UserSpace" ("UserId", "SpaceId")
VALUES ('b592bc0a32ca4be7bc4a6896115aa08d', 's0996cd09b68474b0ca8a4628acce650ea');

INSERT INTO "OrgSpace" ("OrgId", "SpaceId")
VALUES ('4efe2454ba184aa983c146295e6a2545', 's0f6750f0c3685422ab559fcf1033450e7');

INSERT INTO "OrgSpaceSize" ("OrgId", "SpaceSize", "Used")
VALUES ('4efe2454ba184aa983c146295e6a2545', 10737418240, 0);

INSERT INTO "Store" ("Id", "Path", "Size", "Used", "IsDisabled")
VALUES ('8620386509824717bced7d924f30bf36', '/var/lib/lanrotec/store', 107374182400, 0, FALSE);

-- The mail template of a password reset ({UserName}, {LoginName}, {ResetUrl}, {CommonUrlPrefix}).
INSERT INTO "Config" ("For", "Type", "Name", "Value")
VALUES ('ResetPassword', 'mailTp', 'RPMail', '<p>{UserName}，您好：</p><p>您的账号 {LoginName} 申请了重置密码，请在两天内打开下面的链接，登录后修改密码：</p><p><a href="{ResetUrl}">{ResetUrl}</a></p>');

-- BaseCenter: the plugin the Box loads at start (its dll in the site's bin); the functions that guard
-- departments, users and roles (ACL in Lanrotec.BaseCenter.Data); the administrator's role with them; the public roles
-- given to registered users and to common users (ConstantBase in Lanrotec.BaseCenter.Core).
INSERT INTO "Plugin" ("Id", "Path", "Name", "Enable", "Description", "Author", "Site")
VALUES ('00000000-BA00-0000-0000-000000000000', 'Lanrotec.BaseCenter.Plugin.ForSoltaLix.dll', 'Fly基础数据管理', TRUE, '基础管理插件。', NULL, NULL);

INSERT INTO "Function" ("Id", "ModuleId", "Key", "Name", "Description")
VALUES ('00000000-BA00-0000-4000-000000000000', NULL, 'department', '部门', NULL),
       ('00000000-BA00-0000-6000-000000000000', NULL, 'user', '用户', NULL),
       ('00000000-BA00-0000-7000-000000000000', NULL, 'role', '角色', NULL);

INSERT INTO "Role" ("Id", "OrgId", "Name", "IsManager", "IsPublic", "Type")
VALUES ('role-base-manager', NULL, '基础数据管理员', FALSE, FALSE, NULL),
       ('role-regist-user', NULL, '注册用户', FALSE, TRUE, NULL),
       ('role-normal-user', NULL, '普通用户', FALSE, TRUE, NULL);

INSERT INTO "RoleFunction" ("Id", "RoleId", "FunctionId")
VALUES ('rf-base-department', 'role-base-manager', '00000000-BA00-0000-4000-000000000000'),
       ('rf-base-user', 'role-base-manager', '00000000-BA00-0000-6000-000000000000'),
       ('rf-base-role', 'role-base-manager', '00000000-BA00-0000-7000-000000000000');

INSERT INTO "UserRole" ("Id", "UserId", "RoleId")
VALUES ('ur-admin-base-manager', 'b592bc0a32ca4be7bc4a6896115aa08d', 'role-base-manager');
