-- Menu-usage records stored by FrontEnd/DumpMenuInfoInDB.aspx (MariaDB dialect).
CREATE TABLE IF NOT EXISTS UserMenuInfo (
    Id INT AUTO_INCREMENT PRIMARY KEY,
    App VARCHAR(100), MenuString VARCHAR(500), Event VARCHAR(100), Counter VARCHAR(50),
    IPAddress VARCHAR(50), Broker VARCHAR(100), UserId VARCHAR(100), UserName VARCHAR(200),
    ServerIP VARCHAR(50), GroupId VARCHAR(100), Time VARCHAR(50), Remarks VARCHAR(500)
);

CREATE OR REPLACE PROCEDURE stp_UserDumpMenuInfoInDBNew(
    pApp VARCHAR(100), pMenuString VARCHAR(500), pEvent VARCHAR(100), pCounter VARCHAR(50),
    pIPAddress VARCHAR(50), pBroker VARCHAR(100), pUser VARCHAR(100), pUserName VARCHAR(200),
    pServerIP VARCHAR(50), pGroupId VARCHAR(100), pTime VARCHAR(50), pRemarks VARCHAR(500))
    INSERT INTO UserMenuInfo (App, MenuString, Event, Counter, IPAddress, Broker, UserId, UserName, ServerIP, GroupId, Time, Remarks)
    VALUES (pApp, pMenuString, pEvent, pCounter, pIPAddress, pBroker, pUser, pUserName, pServerIP, pGroupId, pTime, pRemarks);
