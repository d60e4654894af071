/*
 * Exposes a COM-callable object through which a host logs in to document servers, keeps the
 * resulting sessions, and shows the iManage Work tools pickers, returning every result through out
 * strings. Login or SetToken adds a session to WorkSessions, and Login or SetCurrentServerSite
 * sets CurrentServer. Each dialog method then builds a picker server list from all stored sessions
 * and makes current the one whose Url equals CurrentServer. It shows a modal picker and copies the
 * chosen document's fields plus that session's domain, token, user id and URL into the outputs.
 * DisLogin disconnects and drops sessions by URL, so a session must be added before any dialog can
 * be shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using iManage.Work.Tools;
using iManage.Work.Tools.Host;
using iManage.Work.Tools.WPickerData;
using iwForms;

namespace ClassLibrary1
{
    /// <summary>
    /// COM interface for the host; each DispId fixes the dispatch number a late-bound caller uses,
    /// so changing or reusing a number breaks callers that were bound to the old one.
    /// </summary>
    [Guid("1D73CB6E-4B7B-43EE-A629-F79BD19C14D0")]
    public interface ICalc
    {
        [DispId(1)]
        bool Imanage_OpenDlg(bool bSelect, bool bMultipleSelection, out string strDatabase, out string strId, out string fileName, out string strToken, out string strDomain, out string strUserId, out string strExtension, out string strCurrentServer, string sExtension);
        [DispId(2)]
        bool Imanage_SaveNewDocDlg(string sInitName, out string sUserId, out string sDatabase, out string sFolder, out string sfileName, out string sComment, out string strToken, out string strDomain, out string strSecurity, out string strClass, out string strSubClass, out string strAuthor, out string strCurrentServer, out string sDocProfileJson, string sExtension);
        [DispId(3)]
        bool Imanage_Login(string strServerUrl, bool bIsCloud, out string UserId, out string strToken, out string strDomain, out string sCustomerRestEndPoint, out string sLastError, out int iError);
        [DispId(4)]
        bool Imanage_SaveNewVersionDocDlg(string sDocId, out string sUserId, out string sAuthor, out string strDatabase, out string sFolder, out string sfileName, out string sComment, out string strToken, out string strDomain, out string strSecurity, out string strClass, out string strSubClass, out string strCurrentServer, out string strOutputParamsAsJSON);
        [DispId(5)]
        bool Imanage_ShowProfileDlg(string sInitName, out string sToken, out string sFolder, out string sfileName);
        [DispId(6)]
        bool Imanage_SetToken(string strServerUrl, string sToken, string sUserId, string sDomain);
        [DispId(7)]
        bool Imanage_SetCurrentServerSite(string strCurrentServer);
        [DispId(8)]
        bool Imanage_DisLogin(string strServerUrl);
        [DispId(9)]
        bool Imanage_SaveNewVersionSelect(out string sUserId, out string sAuthor, out string strDatabase, out string sFolder, out string strToken, out string strDomain, out string strClass, out string strSubClass, out string strCurrentServer);
        [DispId(10)]
        string Imanage_GetCurrentServerSite();
    }

    /// <summary>
    /// Implements ICalc; ClassInterfaceType.None keeps COM from generating a class interface, so
    /// COM clients reach the members only through ICalc and its fixed DispIds.
    /// </summary>
    [Guid("5AFD778E-AC08-4D78-94CA-D600FC2DEB44")]
    [ClassInterface(ClassInterfaceType.None)]
    public class Calc : ICalc
    {
        /// <summary>
        /// URL that each dialog compares with session.Url to pick the current session; it starts
        /// null, Login and SetCurrentServerSite set it, and DisLogin clears it to "" when it drops
        /// that server.
        /// </summary>
        string CurrentServer;
        /// <summary>
        /// Every session added by SetToken or a successful Login; nothing checks for an existing
        /// URL, so the same server can appear more than once, and the dialogs pick the first match.
        /// </summary>
        List<IWHostSession> WorkSessions { get; set; }
        /// <summary>
        /// The only setup is the empty session list; any exception is reported through ShowResult,
        /// which shows a message box by default.
        /// </summary>
        public Calc()
        {
            try
            {
                WorkSessions = new List<IWHostSession>();
            }
            catch(Exception e)
            {
                ShowResult(e.Message);
            }   
        }
        /// <summary>
        /// Builds a session from credentials the host already has instead of calling Connect. An
        /// empty or null URL gives an empty session, and each call adds a new entry without
        /// changing CurrentServer, so SetCurrentServerSite is still needed to make it current.
        /// Always returns true.
        /// </summary>
        public bool Imanage_SetToken(string strServerUrl, string sToken, string sUserId, string sDomain)
        {
            string sTitle = "Imanage_Login!";
            // No box is shown: it would block the host's thread on every call.
            ShowResult(sTitle, false);
            string strServer = strServerUrl;
            IWHostSession hostSession;
            if(string.IsNullOrEmpty(strServer))
            {
                hostSession = WHostFactory.CreateEmptySession();
            }
            else
            {
                hostSession = WHostFactory.CreateSession(strServer);
            }
            // The session takes the token the host already holds, and the dialogs use it from
            // WorkSessions.
            hostSession.AuthToken = sToken;
            hostSession.UserId = sUserId;
            hostSession.Domain = sDomain;
            WorkSessions.Add(hostSession);
            return true;
        }

        /// <summary>
        /// Only records the URL; nothing checks that a stored session has it. If none matches, the
        /// dialogs' loops leave CurrentSession as CreatePickerServerList set it. Always returns
        /// true.
        /// </summary>
        public bool Imanage_SetCurrentServerSite (string strCurrentServer)
        {
            if(strCurrentServer != CurrentServer)
            {
                CurrentServer = strCurrentServer;
            }
            return true;
        }

        public string Imanage_GetCurrentServerSite()
        {
            return CurrentServer;
        }
        /// <summary>
        /// Tries a cacheable session first: Session2 for on-premises, or the OAuth2 cacheable type
        /// when bIsCloud is true. An unreachable server returns false with iError 1 and an empty
        /// sLastError. If Connect fails with code 1 or 501, it retries once with a plain session;
        /// any other code returns that code and message. Success stores the session, makes
        /// strServerUrl current and copies its credentials out.
        /// </summary>
        public bool Imanage_Login(string strServerUrl, bool bIsCloud, out string UserId, out string strToken, out string strDomain, out string sCustomerRestEndPoint, out string sLastError, out int iError)
        {
            const string CLIENT_ID = "YOUR_CLIENT_ID";
            const string SESSION_TYPE_ID = "1D73CB6E-4B7B-43EE-A629-F79BD19C14D0";
            Guid SESSION_TYPE_GUID = Guid.Empty;
            // The constant parses, so SESSION_TYPE_GUID gets that value; if parsing ever failed,
            // TryParse would leave Guid.Empty.
            Guid.TryParse(SESSION_TYPE_ID, out SESSION_TYPE_GUID);

            IWHostSession2 hostSession2;
            string strServer = strServerUrl;
            // Every out parameter must be assigned before the first return, so all start empty and
            // stay empty on the failure paths unless set below.
            sLastError = "";
            iError = 0;
            strDomain = "";
            strToken = "";
            UserId = "";
            sCustomerRestEndPoint = "";
            if (!bIsCloud)
            {
                hostSession2 = string.IsNullOrEmpty(strServer) ? WHostFactory.CreateEmptySession2() : WHostFactory.CreateSession2(strServer);
            }
            else
            {
                hostSession2 = string.IsNullOrEmpty(strServer) ? WHostFactory.CreateEmptyOAuth2CacheableSession(SESSION_TYPE_GUID, CLIENT_ID) : WHostFactory.CreateOAuth2CacheableSession(SESSION_TYPE_GUID, strServer, CLIENT_ID);
            }
            // Checked before Connect, so an unreachable server never reaches the error-code
            // branches; for example, it gives iError 1 with nothing in sLastError.
            if (!hostSession2.IsServerReachable)
            {
                iError = 1;
                return false;
            }
            // The session is added to WorkSessions only after Connect succeeds, so a failed login
            // leaves the list and CurrentServer unchanged.
            if (hostSession2.Connect())
            {
                // The URL exactly as passed becomes current, so an empty strServerUrl makes ""
                // current, and the dialogs then match a session whose Url is "".
                CurrentServer = strServer;
                WorkSessions.Add(hostSession2);
                strDomain = hostSession2.Domain;
                strToken = hostSession2.AuthToken;
                UserId = hostSession2.UserId;
                sCustomerRestEndPoint = hostSession2.CustomerRestEndPoint;
                return true;
            }
            else
            {
                int nLastErrCode = hostSession2.LastErrorCode;
                // Only these two codes lead to the fallback; for example, code 501 tries a plain
                // CreateSession, while code 2 returns at once with hostSession2's error.
                if (nLastErrCode == 1 ||
                    nLastErrCode == 501)
                {
                    //login failed trying non cache
                    IWHostSession hostSession = null;
                    if (string.IsNullOrEmpty(strServer))
                    {
                        hostSession = WHostFactory.CreateEmptySession();
                    }
                    else
                    {
                        hostSession = WHostFactory.CreateSession(strServer);
                    }
                    if (hostSession.Connect())
                    {
                        CurrentServer = strServer;
                        WorkSessions.Add(hostSession);
                        strDomain = hostSession.Domain;
                        strToken = hostSession.AuthToken;
                        UserId = hostSession.UserId;
                        // The fallback is a plain IWHostSession, which has no CustomerRestEndPoint
                        // member here, so that output stays empty on this path.
                        sCustomerRestEndPoint = "";
                        return true;
                    }
                    // When the fallback also fails, its error replaces the first one, so the
                    // caller sees the plain session's message and code, not 1 or 501.
                    sLastError = hostSession.LastError;
                    iError = hostSession.LastErrorCode;
                    return false;
                }
                else
                {
                    sLastError = hostSession2.LastError;
                    iError = nLastErrCode;
                    return false;
                }
            }
        }
        /// <summary>
        /// Disconnects and removes every stored session whose Url equals strServerUrl. If that
        /// server was current, CurrentServer becomes "", so the next dialog no longer matches it
        /// until a new server is set.
        /// </summary>
        public bool Imanage_DisLogin(string strServerUrl)
        {
            string strServer = strServerUrl;
            // An empty URL returns false and changes nothing; a URL with no matching session still
            // returns true.
            if (string.IsNullOrEmpty(strServer))
            {
                return false;
            }
            // Walks backwards so removing an entry does not shift the indexes still to be visited,
            // which lets duplicate entries for one URL all be dropped in a single pass.
            for (int i = WorkSessions.Count - 1; i >= 0; i--)
            {
                if (WorkSessions[i].Url == strServer)
                {
                    WorkSessions[i].Disconnect();
                    WorkSessions.Remove(WorkSessions[i]);
                    if(CurrentServer == strServer)
                    {
                        CurrentServer = "";
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Shows the file picker and returns the selected documents as "|"-joined lists. With no
        /// stored session, it shows no dialog and returns true with all outputs empty, unlike the
        /// save methods, which return false. Cancel returns false.
        /// </summary>
        public bool Imanage_OpenDlg(bool bSelect, bool bMultipleSelection, out string strDatabase, out string strId, out string fileName, out string strToken, out string strDomain, out string strUserId, out string strExtension, out string strCurrentServer, string sExtension)
        {
            strId = "";
            fileName = "";
            strToken = "";
            strDomain = "";
            strUserId = "";
            strDatabase = "";
            strExtension = "";
            strCurrentServer = "";
            if (WorkSessions != null && WorkSessions.Count > 0)
            {
                // The list gets every session, so the picker can offer each stored server, while
                // the loop below only chooses which one starts current.
                IWPickerServerList serverList = WHostFactory.CreatePickerServerList(WorkSessions.ToArray());
                foreach (IWHostSession session in WorkSessions)
                {
                    if (session.Url == CurrentServer)
                    {
                        serverList.CurrentSession = session;
                        break;
                    }
                }
                IWFilePicker picker = WPickerFactory.CreateFilePicker(serverList);
                WOpenTypeFilters openTypeFilters = new WOpenTypeFilters();

                // Only the end of sExtension matters: "x.bdrzip" gives 5 and "x.bdrlink" gives 6,
                // and anything else keeps 1, the "ALL" plus PDF filters.
                int nType = 1;
                if (sExtension.EndsWith(".bdrzip"))
                {
                    nType = 5;
                }
                if (sExtension.EndsWith(".bdrlink"))
                {
                    nType = 6;
                }
                switch (nType)
                {
                    case 1: //公共类型 
                        {
                            openTypeFilters.Add(new WOpenTypeFilter("ALL (*.*)", 0, ""));
                            openTypeFilters.Add(new WOpenTypeFilter("EvviriaPDFEditor PDF", 1, "ACROBAT"));
                        }
                        break;
                    case 2: //单选
                        {
                            openTypeFilters.Add(new WOpenTypeFilter(string.Format("{0} @ {1}|{2}", "EvviriaPDFEditor PDF", 0, "ACROBAT")));
                        }
                        break;
                    case 3: //EXCEL
                        {
                            openTypeFilters.Add(new WOpenTypeFilter("Microsoft Excel", 0, "EXCEL,EXCELX,EXCELXT,XLSM,XLSB,XLAM,XLTX,XLTM,XLT,MHT,XLA,XLM,XLW,ODC,ODS"));
                        }
                        break;
                    case 4: //PPT
                        {
                            openTypeFilters.Add(new WOpenTypeFilter("Microsoft PowerPoint", 0, "PPTX,PPT,PPTM,PPSX,PPS,PPSM,POTX,POT,POTM,ODP,PPTXT"));
                        }
                        break;
                    case 5: //项目
                        {
                            openTypeFilters.Add(new WOpenTypeFilter("EvviriaPDFEditor Binder Project", 0, "bdrzip"));
                        }
                        break;
                    case 6: //快捷方式   bdrlink
                        {
                            openTypeFilters.Add(new WOpenTypeFilter("EvviriaPDFEditor Binder Link", 0, "bdrlink"));
                        }
                        break;
                }


                // Index 0 is the first filter added above, so the picker opens on "ALL (*.*)" when
                // nType is 1.
                picker.TypeFilters = openTypeFilters;
                picker.SelectedTypeFilterIndex = 0;
                picker.MultipleSelection = bMultipleSelection;
                // bSelect only changes the caption text; both cases use the same filters, action
                // and result handling.
                if (bSelect)
                {
                    string sCaption = "Select the file to update [";
                    sCaption += serverList.CurrentSession.Domain;
                    sCaption += "]";
                    picker.Caption = sCaption;
                }
                else
                {
                    string sCaption = "Open [";
                    sCaption += serverList.CurrentSession.Domain;
                    sCaption += "]";
                    picker.Caption = sCaption;
                }
                picker.SetAction(new WAction("Open", 100));
               

                // Only Cancel returns false; any other dialog result reads the selection.
                if (picker.ShowModal() == DialogResult.Cancel)
                {
                    return false;
                }

                // Each name, id and extension is appended with a trailing "|", so two documents
                // "A" and "B" with ids 1 and 2 give fileName "A|B|" and strId "1|2|", while
                // strDatabase holds only the first document's database.
                foreach (WObject document in picker.SelectedDocuments)
                {

                    string sDocID = document.ID;
                    string sDocName = (string)(document.GetValueByName("name"));
                    fileName += sDocName;
                    fileName += "|";
                    strId += sDocID;
                    strId += "|";
                    if (string.IsNullOrEmpty(strDatabase))
                    {
                        strDatabase = (string)(document.GetValueByName("database"));
                    }
                    string sDocExtension = (string)(document.GetValueByName("extension"));
                    strExtension += sDocExtension;
                    strExtension += "|";
                }

                // These come from the session that is current after the dialog, which may differ
                // from CurrentServer if the user switched servers in the picker.
                strDomain = serverList.CurrentSession.Domain;

                strToken = serverList.CurrentSession.AuthToken;
                strUserId = serverList.CurrentSession.UserId;
                strCurrentServer = serverList.CurrentSession.Url;
            }
            return true;
        }
        /// <summary>
        /// Shows the new-profile picker for saving a new document and returns its profile fields,
        /// the profile JSON and the current session's credentials. Cancel returns false with empty
        /// outputs, and with no stored session it shows a message box and returns false.
        /// </summary>
        public bool Imanage_SaveNewDocDlg(string sInitName, out string sUserId, out string sDatabase, out string sFolder, out string sfileName, out string sComment, out string strToken, out string strDomain, out string strSecurity, out string strClass, out string strSubClass, out string strAuthor, out string strCurrentServer, out string sDocProfileJson, string sExtension)
        {
            sFolder = "";
            sfileName = "";
            sDatabase = "";
            strToken = "";
            strDomain = "";
            sUserId = "";
            sComment = "";
            strSecurity = "";
            strClass = "";
            strSubClass = "";
            strAuthor = "";
            sDocProfileJson = "";
            strCurrentServer = "";
            if (WorkSessions != null && WorkSessions.Count > 0)
            {
                IWPickerServerList serverList = WHostFactory.CreatePickerServerList(WorkSessions.ToArray());
                foreach (IWHostSession session in WorkSessions)
                {
                    if (session.Url == CurrentServer)
                    {
                        serverList.CurrentSession = session;
                        break;
                    }
                }
                IWNewProfilePicker picker = WPickerFactory.CreateNewProfilePicker(serverList);
                // Defaults to the PDF filter; only a ".bdrzip" or ".bdrlink" ending selects 5 or
                // 6.
                int nType = 2;
                if (sExtension.EndsWith(".bdrzip"))
                {
                    nType = 5;
                }
                if (sExtension.EndsWith(".bdrlink"))
                {
                    nType = 6;
                }
                // sInitName pre-fills the name box without an extension; the extension comes from
                // the chosen save filter.
                picker.FileNameWithoutExtension = sInitName;
                WSaveTypeFilters saveTypeFilters = new WSaveTypeFilters();
                switch (nType)
                {
                 
                    case 2: //PDF  acrobat
                        {
                            // The filter string has the form "label@index", for example
                            // "EvviriaPDFEditor PDF(*.pdf)@0".
                            saveTypeFilters.Add(new WSaveTypeFilter(string.Format("{0}@{1}", "EvviriaPDFEditor PDF(*.pdf)", 0)));
                        }
                        break;
                    case 5: //项目
                        {
                            saveTypeFilters.Add(new WSaveTypeFilter(string.Format("{0}@{1}", "EvviriaPDFEditor Binder Project (*.bdrzip)", 0)));
                        }
                        break;
                    case 6: //快捷方式   bdrlink
                        {
                            saveTypeFilters.Add(new WSaveTypeFilter(string.Format("{0}@{1}", "EvviriaPDFEditor Binder link (*.bdrlink)", 0)));
                        }
                        break;
                }
                picker.TypeFilters = saveTypeFilters;
                picker.SelectedTypeFilterIndex = 0;
                // Makes the picker open at the recent-folders location, not a specific folder.
                picker.StartingLocation = "RecentFolders";
                string sCaption = "Save As [";
                sCaption += serverList.CurrentSession.Domain;
                sCaption += "]";
                picker.Caption = sCaption;
                picker.SetAction(new WAction("Save", 100));
               

                if (picker.ShowModal() == DialogResult.Cancel)
                {
                    return false;
                }
                //获取属性
                sFolder = picker.SaveLocation.ID;
                // Each value is cast to string, so a missing value gives null, but a value of
                // another type throws InvalidCastException out of this method.
                sfileName = (string)(picker.NewDocument.GetValueByName("name"));
                sDatabase = (string)(picker.NewDocument.GetValueByName("database"));
                sComment = (string)(picker.NewDocument.GetValueByName("comment"));
                strSecurity = (string)(picker.NewDocument.GetValueByName("default_security"));
                strClass = (string)(picker.NewDocument.GetValueByName("class"));
                strSubClass = (string)(picker.NewDocument.GetValueByName("subclass"));
                strAuthor = (string)(picker.NewDocument.GetValueByName("author"));
                // The full profile as JSON sits beside the single fields, so the caller can read
                // fields that are not copied out one by one.
                sDocProfileJson = picker.NewDocument.ProfileAsJson;
                //服务器地址 域名 token UserID
                strDomain = serverList.CurrentSession.Domain;

                strToken = serverList.CurrentSession.AuthToken;
                sUserId = serverList.CurrentSession.UserId;
                strCurrentServer = serverList.CurrentSession.Url;
            }
            else
            {
                // With no session this shows a message box and returns false, like the two
                // version methods.
                ShowResult("error: connection failed", true);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Shows the new-version picker for sDocId on the current session and returns the new
        /// version's fields and extra output JSON. An empty sDocId returns false without a message,
        /// Cancel returns false, and with no stored session it shows a message box and returns
        /// false.
        /// </summary>
        public bool Imanage_SaveNewVersionDocDlg(string sDocId, out string sUserId, out string sAuthor, out string strDatabase, out string sFolder, out string sfileName, out string sComment, out string strToken, out string strDomain, out string strSecurity, out string strClass, out string strSubClass, out string strCurrentServer, out string strOutputParamsAsJSON)
        {
            sFolder = "";
            sfileName = "";
            strToken = "";
            strDomain = "";
            sComment = "";
            strDatabase = "";
            sUserId = "";
            sAuthor = "";
            strSecurity = "";
            strClass = "";
            strSubClass = "";
            strCurrentServer = "";
            strOutputParamsAsJSON = "";
            if (WorkSessions != null && WorkSessions.Count > 0)
            {
                IWPickerServerList serverList = WHostFactory.CreatePickerServerList(WorkSessions.ToArray());
                foreach (IWHostSession session in WorkSessions)
                {
                    if (session.Url == CurrentServer)
                    {
                        serverList.CurrentSession = session;
                        break;
                    }
                }
                // Checked after the session loop but before any dialog, so an empty id returns
                // false without showing anything.
                if (string.IsNullOrEmpty(sDocId))
                {
                    return false;
                }
                // Unlike the other pickers, this one gets only the current session, not the server
                // list, so the user cannot switch servers in this dialog.
                IWNewVersionPicker picker = WPickerFactory.CreateNewVersionPicker(serverList.CurrentSession);
                picker.OriginalDocumentID = sDocId;
                string sCaption = "New Version [";
                sCaption += serverList.CurrentSession.Domain;
                sCaption += "]";
                picker.Caption = sCaption;

                if (picker.ShowModal() == DialogResult.Cancel)
                {
                    return false;
                }
                //获取属性

                sFolder = picker.NewVersionDocument.ID;
                // As in the new-document dialog, each profile value is cast to string, so a
                // non-string value throws instead of returning false.
                sfileName = (string)(picker.NewVersionDocument.GetValueByName("name"));
                sComment = (string)(picker.NewVersionDocument.GetValueByName("comment"));
                strDatabase = (string)(picker.NewVersionDocument.GetValueByName("database"));
                sAuthor = (string)(picker.NewVersionDocument.GetValueByName("author"));
                strSecurity = (string)(picker.NewVersionDocument.GetValueByName("default_security"));
                strClass = (string)(picker.NewVersionDocument.GetValueByName("class"));
                strSubClass = (string)(picker.NewVersionDocument.GetValueByName("subclass"));

                // The output JSON is read from the concrete iwNewVersionForm type; the cast throws
                // InvalidCastException if the picker object is not that form.
                iwNewVersionForm newVersionForm = (iwNewVersionForm)picker;
                strOutputParamsAsJSON = newVersionForm.OutputParamsAsJSON;
                //服务器地址 域名 token UserID
                strDomain = serverList.CurrentSession.Domain;

                strToken = serverList.CurrentSession.AuthToken;
                sUserId = serverList.CurrentSession.UserId;
                strCurrentServer = serverList.CurrentSession.Url;
            }
            else
            {
                ShowResult("error: connection failed", true);
                return false;
            }

            return true;
        }


        /// <summary>
        /// Shows a single-selection file picker for choosing the document that will get a new
        /// version, and returns its id, database, author, class and subclass with the current
        /// session's credentials. Cancel or no selection returns false, and with no stored session
        /// it shows a message box and returns false.
        /// </summary>
        public bool Imanage_SaveNewVersionSelect(out string sUserId, out string sAuthor, out string strDatabase, out string sDocID, out string strToken, out string strDomain, out string strClass, out string strSubClass, out string strCurrentServer)
        {
            sDocID = "";
            strToken = "";
            strDomain = "";
            strClass = "";
            strSubClass = "";
            strDatabase = "";
            sUserId = "";
            sAuthor = "";
            strCurrentServer = "";
            if (WorkSessions != null && WorkSessions.Count > 0)
            {
                IWPickerServerList serverList = WHostFactory.CreatePickerServerList(WorkSessions.ToArray());
                foreach (IWHostSession session in WorkSessions)
                {
                    if (session.Url == CurrentServer)
                    {
                        serverList.CurrentSession = session;
                        break;
                    }
                }
                IWFilePicker picker = WPickerFactory.CreateFilePicker(serverList);
                // Sets the route the picker dialog opens; the other file picker keeps its default
                // route.
                picker.UrlRoute = "/dialogs/file-picker/";
                // Only one document is read below, so multiple selection is turned off to match.
                picker.MultipleSelection = false;
                string sCaption = "Select the file to update [";
                sCaption += serverList.CurrentSession.Domain;
                sCaption += "]";
                picker.Caption = sCaption;
                picker.SetAction(new WAction("Save", 100));
               

                if (picker.ShowModal() == DialogResult.Cancel)
                {
                    return false;
                }

                // A null collection or no selected document returns false, as Cancel does.
                WObject document = picker.SelectedDocuments?.FirstOrDefault();
                if (document == null)
                {
                    return false;
                }
                sDocID = document.ID;
                strDatabase = (string)(document.GetValueByName("database"));
                sAuthor = (string)(document.GetValueByName("author"));
                strClass = (string)(document.GetValueByName("class"));
                strSubClass = (string)(document.GetValueByName("subclass"));

                strDomain = serverList.CurrentSession.Domain;

                strToken = serverList.CurrentSession.AuthToken;
                sUserId = serverList.CurrentSession.UserId;
                strCurrentServer = serverList.CurrentSession.Url;
            }
            else
            {
                ShowResult("error: connection failed", true);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Shows the new-profile picker for sInitName and returns only the token, the save location
        /// id and the chosen name. Cancel returns false, and with no stored session it shows a
        /// message box and returns false.
        /// </summary>
        public bool Imanage_ShowProfileDlg(string sInitName, out string sToken, out string sFolder, out string sfileName)
        {
            sToken = "";
            sFolder = "";
            sfileName = "";
            if (WorkSessions != null && WorkSessions.Count > 0)
            {
                IWPickerServerList serverList = WHostFactory.CreatePickerServerList(WorkSessions.ToArray());
                foreach (IWHostSession session in WorkSessions)
                {
                    if (session.Url == CurrentServer)
                    {
                        serverList.CurrentSession = session;
                        break;
                    }
                }
                IWNewProfilePicker picker = WPickerFactory.CreateNewProfilePicker(serverList);
                // The incoming name is passed as the original document id, not as a file name.
                picker.OriginalDocumentID = sInitName;
                if (picker.ShowModal() == DialogResult.Cancel)
                {
                    return false;
                }
                // The token is read before the profile values, so a cast failure on the name still
                // throws out of the method instead of returning false.
                sToken = serverList.CurrentSession.AuthToken;
                sFolder = picker.SaveLocation.ID;
                sfileName = (string)(picker.NewDocument.GetValueByName("name"));
            }
            else
            {
                ShowResult("error: connection failed", true);
                return false;
            }
           
            return true;
        }


        /// <summary>
        /// The showMessageBox parameter defaults to true, so a call that leaves it out shows a modal
        /// box titled "Result" and blocks the calling thread until it is closed.
        /// </summary>
        private void ShowResult(string text, bool showMessageBox = true)
        {
            // With false nothing happens at all, so the text is neither shown nor kept.
            if (showMessageBox)
                MessageBox.Show(text, "Result");
        }


       
    }
}
