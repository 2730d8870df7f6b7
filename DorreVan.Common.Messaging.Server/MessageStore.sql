-- The message store's schema (Jet SQL), one table per store (MessageUtil.GetMessageStoreTableName),
-- one column per Message property (Message.getPropertyNames). It is shipped beside DorreVan.exe: when
-- dbPath holds no database and no Messages.mdb can be copied there, the server creates one and runs it.
-- DeletedMessages keeps an alert each time it is deleted, so its Id is not unique.
CREATE TABLE ToDoMessages (
    Id TEXT(255) PRIMARY KEY,
    AppID TEXT(255),
    AppMsgID TEXT(255),
    Title TEXT(255),
    Description MEMO,
    DescriptionDisplayType INTEGER,
    ActionType TEXT(255),
    ActionParameterList MEMO,
    Severity INTEGER,
    State INTEGER,
    BatchUpdateble INTEGER,
    Alert YESNO,
    ReceivedOn DATETIME,
    ExpiresOn DATETIME,
    ElevateSvrOn TEXT(30),
    NextAlertTime DATETIME,
    RemaingAlerts INTEGER,
    AlertFrequency INTEGER
);
CREATE TABLE DeletedMessages (
    Id TEXT(255),
    AppID TEXT(255),
    AppMsgID TEXT(255),
    Title TEXT(255),
    Description MEMO,
    DescriptionDisplayType INTEGER,
    ActionType TEXT(255),
    ActionParameterList MEMO,
    Severity INTEGER,
    State INTEGER,
    BatchUpdateble INTEGER,
    Alert YESNO,
    ReceivedOn DATETIME,
    ExpiresOn DATETIME,
    ElevateSvrOn TEXT(30),
    NextAlertTime DATETIME,
    RemaingAlerts INTEGER,
    AlertFrequency INTEGER
);
