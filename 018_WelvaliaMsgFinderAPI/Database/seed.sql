-- Message finder seed data: languages, workflow states, tip types, the permissions (one per
-- member of the Permission enum), an administrator role and user, a small liuid and component
-- taxonomy (hierarchy ids as text paths) and the database version.
INSERT INTO data.tLanguage (Id, ModifiedBy, Name, ControllerName, GermanName, EnglishName, NativeName, IsoCode, Locale) VALUES
  (1, 'seed', 'English', 'english', 'Englisch', 'English', 'English', 'en', 'en-US'),
  (2, 'seed', 'German', 'german', 'Deutsch', 'German', 'Deutsch', 'de', 'de-DE');

-- Status 0 is a released text, status 1 a questionable one (IsQuestionable).
INSERT INTO data.tWorkflowStatus (Id, ModifiedBy, Code) VALUES (0, 'seed', 'Released'), (1, 'seed', 'Questionable');
INSERT INTO data.tWorkflowStatusName (ModifiedBy, WorkflowStatusId, LanguageId, Name, Description) VALUES
  ('seed', 0, 1, 'Released', 'The text is released.'),
  ('seed', 0, 2, 'Freigegeben', 'Der Text ist freigegeben.'),
  ('seed', 1, 1, 'Questionable', 'The text needs review.'),
  ('seed', 1, 2, 'Fraglich', 'Der Text muss geprüft werden.');

-- Level null: every user who may view tips sees them; levels 1 to 3 need the matching permission.
INSERT INTO data.tTipType (Id, ModifiedBy, Code, Level) VALUES (1, 'seed', 'Hint', NULL), (2, 'seed', 'Service', 1), (3, 'seed', 'Expert', 3);
INSERT INTO data.tTipTypeName (ModifiedBy, TipTypeId, LanguageId, Name, Description) VALUES
  ('seed', 1, 1, 'Hint', 'General hint'),
  ('seed', 1, 2, 'Hinweis', 'Allgemeiner Hinweis'),
  ('seed', 2, 1, 'Service', 'Hint for service staff'),
  ('seed', 2, 2, 'Service', 'Hinweis für den Service'),
  ('seed', 3, 1, 'Expert', 'Hint for experts'),
  ('seed', 3, 2, 'Experte', 'Hinweis für Experten');

INSERT INTO data.tPermission (Id, ModifiedBy, Code, Name, IsPermanent) VALUES
  (1, 'seed', 'SearchMessages', 'SearchMessages', 0),
  (2, 'seed', 'ModifyMessages', 'ModifyMessages', 0),
  (3, 'seed', 'ViewTips', 'ViewTips', 0),
  (4, 'seed', 'ViewTipTypesLevel1', 'ViewTipTypesLevel1', 0),
  (5, 'seed', 'ViewTipTypesLevel2', 'ViewTipTypesLevel2', 0),
  (6, 'seed', 'ViewTipTypesLevel3', 'ViewTipTypesLevel3', 0),
  (7, 'seed', 'SearchTips', 'SearchTips', 0),
  (8, 'seed', 'ModifyTips', 'ModifyTips', 0),
  (9, 'seed', 'PerformImports', 'PerformImports', 0),
  (10, 'seed', 'ImportNewTips', 'ImportNewTips', 0),
  (11, 'seed', 'PerformExports', 'PerformExports', 0),
  (12, 'seed', 'ModifyExportTemplates', 'ModifyExportTemplates', 0),
  (13, 'seed', 'Administrate', 'Administrate', 0),
  (14, 'seed', 'DeleteEntities', 'DeleteEntities', 0),
  (15, 'seed', 'PerformBulkOperations', 'PerformBulkOperations', 0);

INSERT INTO data.tRole (Id, ModifiedBy, Name, Description) VALUES (1, 'seed', 'Administrator', 'Holds every permission');
INSERT INTO data.rtRolePermission (RoleId, PermissionId) SELECT 1, Id FROM data.tPermission;
INSERT INTO data.tUser (Id, ModifiedBy, FirstName, LastName, ShortName, AdName, Email) VALUES (1, 'seed', 'Admin', 'Istrator', 'ADM', 'admin', 'admin@localhost');
INSERT INTO data.rtUserRole (UserId, RoleId) VALUES (1, 1);

INSERT INTO data.tLiuid (Id, ModifiedBy, HierarchyId, ParentHierarchyId, Name, FullPath) VALUES
  (1, 'seed', '/', NULL, 'Vehicle', 'Vehicle'),
  (2, 'seed', '/1/', '/', 'Engine', 'Vehicle/Engine'),
  (3, 'seed', '/2/', '/', 'Gearbox', 'Vehicle/Gearbox');
INSERT INTO data.tComponent (Id, ModifiedBy, HierarchyId, ParentHierarchyId, Name, FullPath) VALUES
  (1, 'seed', '/', NULL, 'Machine', 'Machine'),
  (2, 'seed', '/1/', '/', 'Pump', 'Machine/Pump'),
  (3, 'seed', '/2/', '/', 'Valve', 'Machine/Valve');

INSERT INTO config.tSystemOption (ModifiedBy, Name, Value, Description) VALUES ('seed', 'Database.Version', '1.0.0', 'Version of the database schema');
