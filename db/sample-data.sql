-- Sample data for the start: this server's settings (AipServerId 1 in appsettings.json), one
-- linked system with one server, 127.0.0.1, an API key that holds every permission and a decrypt
-- key. psql variables: mipdata, the MIP stand-in's data folder; tmp, the system's temp folder.

INSERT INTO TB_AIP_CONFIG (AipServerId, ConfigKey, ConfigValue) VALUES
    (1, 'AppName', 'Aip.Service'),
    (1, 'AppVersion', '1.0.0'),
    (1, 'ClientId', '5b8c0e2a-0000-4000-8000-00000000c11e'),
    (1, 'TenantId', '5b8c0e2a-0000-4000-8000-000000007e4a'),
    (1, 'MipData', :'mipdata'),
    (1, 'Domain', 'example.com'),
    (1, 'EMail', 'aip-service@example.com'),
    (1, 'SecretValue', 'sample-secret-not-used-by-the-stand-in'),
    (1, 'CertThumbPrint', ''),
    (1, 'LoginType', 'authLoginId'),
    (1, 'SourceFileDir', :'tmp' || '/aip-service/source/'),
    (1, 'TargetFileDir', :'tmp' || '/aip-service/target/'),
    (1, 'SetLabelId', '0a1b2c3d-0000-4000-8000-000000000003'),
    (1, 'DeleteLabelId', '0a1b2c3d-0000-4000-8000-000000000001'),
    (1, 'SetTemplateId', '7e8f9a0b-0000-4000-8000-000000000001'),
    (1, 'DeleteTemplateId', '7e8f9a0b-0000-4000-8000-000000000001'),
    (1, 'SupportedFileExt', '.docx;.xlsx;.pptx;.pdf;.txt'),
    (1, 'ProtectedFileExt', '.pdf-.ppdf');

INSERT INTO TB_LINKED_SYSTEM (SystemName, SystemDesc, UseYn) VALUES ('Sample System', 'A system that sends documents', TRUE);

INSERT INTO TB_LINKED_SERVER (SystemId, ServerIpAddr, ServerDesc, UseYn) VALUES (1, '127.0.0.1', 'This machine', TRUE);

INSERT INTO TB_LINKED_API_KEY (ServerId, ApiKey, policyLookupYn, fileInfoLookupYn, applyLabelYn, releaseLabelYn, encryptionFileYn, decryptionFileYn, ExpiredAt, UseYn)
    VALUES (1, 'sample-api-key', TRUE, TRUE, TRUE, TRUE, TRUE, TRUE, '2099-12-31', TRUE);

INSERT INTO TB_LINKED_DECRYPT_KEY (ServerId, DecryptKey, ExpiredAt, UseYn) VALUES (1, 'sample-decrypt-key', '2099-12-31', TRUE);
