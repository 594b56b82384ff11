/*
 * Copies menu-usage records from the query string into a database. Page_Load runs DumpMenuInfoInDB
 * on the first request only. That method reads the parameters from one of three places: Base64
 * text, TDES-decrypted text, or the raw query string. It then builds a SQL Server connection
 * string from the DB* values and passes each '~'-separated, '|'-delimited record to a stored
 * procedure. QueryForLog masks the password in the copies of the parameters that get logged.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Net.NetworkInformation;

using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.SqlClient;

using FT.GenericBL;
using FT.TradingBL;

public partial class FrontEnd_DumpMenuInfoInDB : FT.BasePageUI
{
    /// <summary>
    /// Row count returned by the stored procedure for the latest record; zero marks the whole batch
    /// as failed.
    /// </summary>
    int intResponse;
    /// <summary>
    /// Starts false, so the method returns false when it does nothing. That happens when 'param' is
    /// present, when TotalMenuInfo is blank after trimming, or when an exception is caught.
    /// </summary>
    bool bSuccess;
    /// <summary>
    /// The fields from App through sRemarks hold one record at a time and are overwritten on each
    /// loop pass.
    /// </summary>
    string TotalMenuInfo;
    string App;
    string MenuString;
    string sEvent;
    string Counter;
    string IPAddress;
    string Broker;
    string User;
    string UserName;
    string ServerIP;
    string GroupId;
    string sTime;
    string sRemarks;

    int nLoginStatusCode = -1;
    /// <summary>
    /// The connection settings stay empty strings when their keys are absent, so the builder gets
    /// blank values rather than null.
    /// </summary>
    string DBIP = "";
    string DBName = "";
    string DBUID = "";
    string DBPWD = "";
    NameValueCollection nvQS = new NameValueCollection();

    #region "Nullable page properties"
    static string strProduct = string.Empty;
    #endregion //Nullable page properties

    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            DumpMenuInfoInDB();
        }
    }

    public bool DumpMenuInfoInDB() 
    {
        // When a 'param' key is present, nothing is read or written and false is returned.
        if (Request.QueryString["param"] == null)
        {
            try
            {
                string Atype  = Request.QueryString["type"];
                if(Atype == "1" || Atype == "2")
                {
                    if (Request.QueryString["enct"] != null)
                    {

                            // Used only when type is 1 or 2. Any other type, or a missing enct,
                            // falls back to the plain query string.
                            string enct = Request.QueryString["enct"];

                            if (Atype == "1")
                            {
                                string sDecryptedString = string.Empty;
                                byte[] base64DecodedByte = null;
                                base64DecodedByte = Convert.FromBase64String(enct); //Decoding Base64.
                                if(base64DecodedByte != null)
                                {
                                    sDecryptedString = System.Text.Encoding.ASCII.GetString(base64DecodedByte); //ASCII Decoding
                                }
                                // The decoded text must itself be in query-string form, for
                                // example "DBIP=x&TotalMenuInfo=...".
                                nvQS = HttpUtility.ParseQueryString(sDecryptedString);
                                ErrorLog.WriteLog("DumpMenuInfoInDB.aspx", "3.DumpMenuInfoInDBParameter", QueryForLog(nvQS));
                            }
                            else if (Atype == "2")
                            {
                                nvQS = HttpUtility.ParseQueryString(CommonMethods.DecryptTDES(enct, ConfigManager.WAVE_API_KEY));
                              ErrorLog.WriteLog("DumpMenuInfoInDB.aspx", "2.DumpMenuInfoInDBParameter", QueryForLog(nvQS));
                            }
                        }
                        else
                        {
                            nvQS = Request.QueryString;
                            ErrorLog.WriteLog("DumpMenuInfoInDB.aspx", "1.Backworrd Compatible", QueryForLog(nvQS));
                        }                    
                    }
                    else
                    {
                        //Backworrd Compatible
                        nvQS = Request.QueryString;
                        ErrorLog.WriteLog("DumpMenuInfoInDB.aspx", "1.Backworrd Compatible", QueryForLog(nvQS));
                    }
                

                if (nvQS["DBIP"] != null)
                {
                    DBIP = nvQS["DBIP"].Trim();
                }

                if (nvQS["DBName"] != null)
                {
                    DBName = nvQS["DBName"].Trim();
                }

                if (nvQS["DBUID"] != null)
                {
                    DBUID = nvQS["DBUID"].Trim();
                }

                if (nvQS["DBPWD"] != null)
                {
                    DBPWD = nvQS["DBPWD"].Trim();
                }

                if (nvQS["TotalMenuInfo"] != null)
                {
                    TotalMenuInfo = nvQS["TotalMenuInfo"].Trim();
                }
                else
                {
                    // This is caught below, so a missing TotalMenuInfo logs the error and returns
                    // false without touching the database.
                    throw new ArgumentNullException("TotalMenuInfo");
                }

                // Turns escape sequences still left after parsing back into characters. For
                // example, "A%7CB" becomes "A|B", so the '|' split below finds the field
                // boundaries.
                TotalMenuInfo = TotalMenuInfo.Replace("%7C", "|");
                TotalMenuInfo = TotalMenuInfo.Replace("%20", " ");
                TotalMenuInfo = TotalMenuInfo.Replace("%5B", "[");
                TotalMenuInfo = TotalMenuInfo.Replace("%5D", "]");

                string strConnectionString = string.Empty;
                SqlConnectionStringBuilder connectionBuilder = new SqlConnectionStringBuilder();
                connectionBuilder.DataSource = DBIP;
                connectionBuilder.InitialCatalog = DBName;
                connectionBuilder.UserID = DBUID;
                connectionBuilder.Password = DBPWD;
                strConnectionString = connectionBuilder.ConnectionString;

                Database dbConnection = DatabaseFactory.CreateDatabase(strConnectionString, true);
                // Records are split on '~' and fields on '|'. A record such as
                // "App|Menu|Ev|1|ip|Br|U|Name|Srv|G|T|Rem" supplies the 12 procedure arguments in
                // that order.
                string[] strMenuInfoArray = TotalMenuInfo.Trim().Split('~');
                if (TotalMenuInfo.Trim().Length > 0)
                {
                    bSuccess = true;
                    foreach (string strMainValue in strMenuInfoArray)
                    {
                        // A record with fewer than 12 fields throws IndexOutOfRangeException.
                        // Earlier records stay written, and the method returns false.
                        string[] strSubValue = strMainValue.Trim().Split('|');

                        App = strSubValue[0];
                        MenuString = strSubValue[1];
                        sEvent = strSubValue[2];
                        Counter = strSubValue[3];
                        IPAddress = strSubValue[4];
                        Broker = strSubValue[5];
                        User = strSubValue[6];
                        UserName = strSubValue[7];
                        ServerIP = strSubValue[8];
                        GroupId = strSubValue[9];
                        sTime = strSubValue[10];
                        sRemarks = strSubValue[11];

                        // The values are passed positionally, so their order must match the
                        // procedure's parameter order.
                        intResponse = dbConnection.ExecuteNonQuery("stp_UserDumpMenuInfoInDBNew", new object[] { App, MenuString, sEvent, Counter, IPAddress, Broker, User, UserName, ServerIP, GroupId, sTime, sRemarks }
                        );

                        // The loop keeps going after a zero result, so later records are still
                        // sent.
                        if (intResponse == 0)
                            bSuccess = false;
                    }
                }
            }
            catch (Exception e)
            {
                bSuccess = false;
                LogWriter.WriteLog("DumpMenuInfoInDB.aspx", "Page_Load", e.ToString(), "FE");
            }
        }
        return bSuccess;
    }

    private static string QueryForLog(NameValueCollection values)
    {
        // ParseQueryString on an empty string returns a collection whose ToString gives
        // URL-encoded "key=value&..." text. Copying into it leaves the caller's collection
        // unmasked.
        NameValueCollection copy = HttpUtility.ParseQueryString(string.Empty);
        if (values != null)
        {
            copy.Add(values);
        }
        if (copy["DBPWD"] != null)
        {
            // Only an existing DBPWD key is replaced, so the logged text never gains a DBPWD entry
            // that was not sent.
            copy["DBPWD"] = "****";
        }
        return copy.ToString();
    }
}
