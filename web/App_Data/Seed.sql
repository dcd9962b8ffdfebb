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
