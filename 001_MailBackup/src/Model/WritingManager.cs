/*
 * Exports mail items to one chosen output format, either by loading a writer plugin at run time
 * and feeding it items, or, for EML, by saving files directly with Chilkat. A caller builds the
 * manager with the folder list and sets m_isResume, then calls InitializeWriter. InitializeWriter
 * builds the target path and calls CreateBackupFile, which finds the writer DLL in an encrypted
 * XML list, loads it by reflection and hooks its success, failure and rename events. AddItem then
 * turns each Mail into writer parameters or an EML file, naming it by
 * Common.Common.Naming_Convention and shortening long paths. Progress leaves through onItemFound,
 * which carries the shared Constants.m_MailCount, and through the success, failure and rename
 * events; ReleaseWriter passes the end of the session to the writer's Release.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml;
using System.Collections;
using TORTEZA.MailExaminerCommon;
using TORTEZA.Writer;
using TORTEZA.SysMessagingItems;
using System.Reflection;
using TORTEZA.MessagingHelper;
using TORTEZA.Writer.SysWriterCommon;
using MailBackup.Common;

namespace MailBackup.Model
{
    /// <summary>
    /// Holds one writer per export run. m_objWriter and m_ExportType are set together by
    /// CreateBackupFile and read by AddItem, AddItems, AddFolder and ReleaseWriter, so those calls
    /// assume CreateBackupFile has already run. The mail counter, the naming convention and the
    /// auto-increment number live in static members of Constants and Common, so every instance in
    /// the process shares them.
    /// </summary>
    internal class WritingManager
    {
        /// <summary>
        /// Signatures for the four outward events. ItemFound takes an Object because AddItem and
        /// ConvertMailToEml pass the boxed running total Constants.m_MailCount rather than the item
        /// itself.
        /// </summary>
        internal delegate void ItemFound(Object p_Obj);
        internal delegate void FileNameChanged(ExportFileInfo p_ObjExportInfo);
        internal delegate void ItemExportSuccess(ItemInfo p_ObjItemInfo);
        internal delegate void ItemExportFailure(ItemInfo p_ObjItemInfo);

        /// <summary>
        /// Raised after an item has been handled, with the updated total. ConvertMailToEml raises
        /// it after failures as well as successes, so a listener gets the current count, not a
        /// per-item result.
        /// </summary>
        internal event ItemFound onItemFound;
        /// <summary>
        /// Raised with the original and the changed file name whenever a path is rewritten: by this
        /// class when it shortens a long path or moves an EML to the destination root, or by the
        /// MSG, PDF and VCF writers through Writer_onExportFileNameChanged.
        /// </summary>
        internal event FileNameChanged eFileNameChanged;
        /// <summary>
        /// Both the writer's own success event and AddSuccessCount arrive here through
        /// AddItemExportSuccess, so one listener receives successes from both sources.
        /// </summary>
        internal event ItemExportSuccess onItemExportSuccess;
        /// <summary>
        /// Fed by the writer's failure event and by AddFailureCount, with an ItemInfo describing
        /// the mail that could not be exported.
        /// </summary>
        internal event ItemExportFailure onItemExportFailure;

        /// <summary>
        /// The loaded writer plugin. It is null until CreateBackupFile loads one, and it stays null
        /// for EML exports, which never use a writer.
        /// </summary>
        private IWriter m_objWriter;
        /// <summary>
        /// Export format recorded by CreateBackupFile; AddItem's switch uses it to pick the
        /// per-item branch.
        /// </summary>
        private Common.ExportType m_ExportType;
        /// <summary>
        /// Folders that GetFolderItem searches by ID to give the writer the Folder an item belongs
        /// to. The parameterless constructor leaves this null.
        /// </summary>
        List<Folder> m_LstFolders;

        internal WritingManager()
        {
            // With no folder list, every GetFolderItem call returns null, so the writer-based
            // branches of AddItem get no Folder.
            m_objWriter = null;
            m_LstFolders = null;
            m_isResume = false;
        }

        /// <summary>
        /// Used for a fresh or a resumed run. lastEmailCount seeds the process-wide
        /// Constants.m_MailCount, so totals reported through onItemFound carry on from it: a value
        /// of 120 makes the next counted success report 121.
        /// </summary>
        internal WritingManager(List<Folder> p_LstFolders, int lastEmailCount)
        {
            m_objWriter = null;
            m_LstFolders = null;
            m_isResume = false;
            Constants.m_MailCount = lastEmailCount;
            // The list is kept by reference, and the MBOX and PDF branches of AddItem write into
            // its Folder objects, so the caller sees those changes.
            m_LstFolders = p_LstFolders;
        }

        /// <summary>
        /// Read by CreateWriterObject to open the writer in Mode.Update instead of Mode.Create. Set
        /// it before InitializeWriter or CreateBackupFile: the writer is created there, and the
        /// mode is not checked again afterwards.
        /// </summary>
        public bool m_isResume;

        /// <summary>
        /// Passes the writer's rename notice on to eFileNameChanged. An exception thrown by a
        /// listener is logged here and does not travel back into the writer that raised the event.
        /// </summary>
        void Writer_onExportFileNameChanged(ExportFileInfo p_objEptFileInfo)
        {
            try
            {
                if (eFileNameChanged != null)
                    eFileNameChanged(p_objEptFileInfo);
            }
            catch (Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError("WritingManager", "Writer_onExportFileNameChanged", ex);
            }
        }

        /// <summary>
        /// this method is used to create writer object for mentioned export format
        /// </summary>
        /// <param name="p_ExportType">Export File Format</param>
        /// <param name="p_strDestPath">Folder Destination backup selected by user</param>
        /// <returns></returns>
        public bool CreateBackupFile(Common.ExportType p_ExportType, string p_strDestPath)
        {
            bool b_IshasAttachment = false;
            string p_FactoryClassName = string.Empty; ;
            string p_DllName = string.Empty;
            // Reset on every call and set to true only when the PST branch falls back to the
            // PSTWriter entry, so it reflects the writer chosen by the most recent call.
            Common.Constants.IsAspose = false;
            IWriter objWriter = null;
            try
            {
                // Recorded before any writer is built, so AddItem's switch follows this format
                // even if loading the writer fails below.
                m_ExportType = p_ExportType;
                switch (p_ExportType)
                {
                    // PST has two possible writers. The REDEWriter entry is used only when the
                    // Outlook.Application ProgID is registered and the OutlookMustValue node in
                    // the XML at OutlookMustXMLFilePath has a Value of true. In every other case
                    // the PSTWriter entry is used and Constants.IsAspose is set.
                    case Common.ExportType.PST:
                        XmlDocument doc = null;
                        XmlNode mustExportNode = null;
                        try
                        {
                            // GetTypeFromProgID returns null when the ProgID is not registered. A
                            // null value fails the "is Type" test below, so a missing registration
                            // selects the PSTWriter branch.
                            Type objOutlookType = System.Type.GetTypeFromProgID("Outlook.Application");
                            doc = new XmlDocument();
                            doc.Load(Common.Constants.OutlookMustXMLFilePath);
                            mustExportNode = doc.SelectSingleNode("//OutlookMustValue");
                            // Convert.ToBoolean accepts only "true" or "false", in any letter
                            // case. Any other value throws FormatException, and a missing node or
                            // attribute throws NullReferenceException; both are caught below, and
                            // no writer is created by this call.
                            bool Value = Convert.ToBoolean(mustExportNode.Attributes["Value"].Value);
                            if ((objOutlookType is Type) && (Value))
                            {
                                // The log line only records which PST branch was taken; the
                                // logger's LogError is used for this plain trace too.
                                GetClassNameFromWriterXMLFile(Common.Constants.WriterName.REDEWriter, out p_FactoryClassName, out p_DllName);
                                Common.MessageConst.m_ExceptionLogger.LogError("WritingManager", "CreateBackupFile", "**************** With Rede *************");
                            }
                            else
                            {
                                GetClassNameFromWriterXMLFile(Common.Constants.WriterName.PSTWriter, out p_FactoryClassName, out p_DllName);
                                Common.MessageConst.m_ExceptionLogger.LogError("WritingManager", "CreateBackupFile", "**************** With Aspo *************");
                                Constants.IsAspose = true;
                            }
                            // The XML holds only a DLL file name, so the DLL is looked for in the
                            // directory of the running assembly, for example "C:\App" + "\" +
                            // "Writers.dll".
                            p_DllName = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\" + p_DllName;
                            // The result is null when the DLL file is absent or holds no factory
                            // type. Only this branch checks for null; it logs the problem and
                            // subscribes to nothing.
                            objWriter = (IWriter)(CreateWriterObject(p_ExportType, p_DllName, p_strDestPath));
                            if (objWriter == null)
                                Common.MessageConst.m_ExceptionLogger.LogError("WritingManager", "CreateBackupFile", "Writer Object Unable To Initialsise...\n" + p_DllName);
                            else
                            {
                                m_objWriter = objWriter;
                                // PST and MBOX subscribe only to success and failure. The rename
                                // event is wired only for MSG, PDF and VCF.
                                m_objWriter.OnExportFailure += new ExportFailure(M_objWriter_OnExportFailure);
                                m_objWriter.OnExportSuccess += new ExportSuccess(M_objWriter_OnExportSuccess);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any failure while choosing or loading the PST writer ends here.
                            // m_objWriter keeps its previous value, and the method still returns
                            // normally.
                            Common.MessageConst.m_ExceptionLogger.LogError("WritingManager", "CreateBackupFile", "====Selection of writer .dll ", ex);
                        }
                        finally
                        {
                            doc = null;
                            mustExportNode = null;
                        }
                        break;
                    // The MBOX, MSG, PDF and VCF branches assume the writer loaded. If it did not,
                    // the null result makes the event subscription throw NullReferenceException,
                    // which the outer catch logs before returning false.
                    case Common.ExportType.MBOX:
                        GetClassNameFromWriterXMLFile(Common.Constants.WriterName.MBOXWriter, out p_FactoryClassName, out p_DllName);
                        p_DllName = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\" + p_DllName;
                        objWriter = (IWriter)(CreateWriterObject(p_ExportType, p_DllName, p_strDestPath));
                        m_objWriter = objWriter;
                        m_objWriter.OnExportFailure += new ExportFailure(M_objWriter_OnExportFailure);
                        m_objWriter.OnExportSuccess += new ExportSuccess(M_objWriter_OnExportSuccess);
                        break;
                    // No writer is loaded for EML, because AddItem writes EML files itself through
                    // ConvertMailToEml.
                    case Common.ExportType.EML:
                        break;
                    case Common.ExportType.MSG:
                        GetClassNameFromWriterXMLFile(Common.Constants.WriterName.MSGWriter, out p_FactoryClassName, out p_DllName);
                        p_DllName = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\" + p_DllName;
                        objWriter = (IWriter)(CreateWriterObject(p_ExportType, p_DllName, p_strDestPath));
                        m_objWriter = objWriter;
                        // MSG, PDF and VCF writers may rename their output, so their rename
                        // notices are relayed to eFileNameChanged.
                        m_objWriter.onExportFileNameChanged += new ExportFileNameChanged(Writer_onExportFileNameChanged);
                        m_objWriter.OnExportFailure += new ExportFailure(M_objWriter_OnExportFailure);
                        m_objWriter.OnExportSuccess += new ExportSuccess(M_objWriter_OnExportSuccess);
                        break;
                    case Common.ExportType.PDF:
                        GetClassNameFromWriterXMLFile(Common.Constants.WriterName.PDFWriter, out p_FactoryClassName, out p_DllName);
                        p_DllName = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\" + p_DllName;
                        objWriter = (IWriter)(CreateWriterObject(p_ExportType, p_DllName, p_strDestPath));
                        m_objWriter = objWriter;
                        m_objWriter.onExportFileNameChanged += new ExportFileNameChanged(Writer_onExportFileNameChanged);
                        m_objWriter.OnExportFailure += new ExportFailure(M_objWriter_OnExportFailure);
                        m_objWriter.OnExportSuccess += new ExportSuccess(M_objWriter_OnExportSuccess);
                        break;
                    case Common.ExportType.VCF:
                        GetClassNameFromWriterXMLFile(Common.Constants.WriterName.VCardWriter, out p_FactoryClassName, out p_DllName);
                        p_DllName = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\" + p_DllName;
                        objWriter = (IWriter)(CreateWriterObject(p_ExportType, p_DllName, p_strDestPath));
                        m_objWriter = objWriter;
                        m_objWriter.onExportFileNameChanged += new ExportFileNameChanged(Writer_onExportFileNameChanged);
                        m_objWriter.OnExportFailure += new ExportFailure(M_objWriter_OnExportFailure);
                        m_objWriter.OnExportSuccess += new ExportSuccess(M_objWriter_OnExportSuccess);
                        break;
                }
            }
            catch (Exception ex)
            {
                Common.MessageConst.m_ExceptionLogger.LogError("WritingManager", "CreateBackupFile", ex);
                return false;
            }
            finally
            {
                p_DllName = null;
                p_FactoryClassName = null;
            }
            return b_IshasAttachment;
        }

        /// <summary>
        /// this is writer event, when the export is successful
        /// </summary>
        /// <param name="p_objItemInfo">ObjectItemInfo object</param>
        private void M_objWriter_OnExportSuccess(ItemInfo p_objItemInfo)
        {
            // Writer-reported successes go through AddItemExportSuccess, the same path used by
            // locally counted successes, so onItemExportSuccess has a single source of calls.
            try
            {
                AddItemExportSuccess(p_objItemInfo);
            }
            catch (Exception ex)
            {
                Common.MessageConst.m_ExceptionLogger.LogError("WritingManager", " M_objWriter_OnExportSuccess ", ex);
            }
        }

        /// <summary>
        /// this is writer event, when the export is Failed
        /// </summary>
        /// <param name="p_objItemInfo">ObjectItemInfo object</param>
        private void M_objWriter_OnExportFailure(ItemInfo p_objItemInfo)
        {
            // Failures reported by the writer go straight to onItemExportFailure. Listener
            // exceptions are logged instead of being passed back to the writer.
            try
            {
                if (onItemExportFailure != null)
                {
                    onItemExportFailure(p_objItemInfo);
                }
            }
            catch (Exception ex)
            {
                Common.MessageConst.m_ExceptionLogger.LogError("WritingManager", " M_objWriter_OnExportFailure ", ex);
            }
        }

        /// <summary>
        /// Method used to get outlook version if rede dll exist
        /// </summary>
        /// <returns></returns>
        public int GetMaxPstSize()
        {
            // Returns the PST size limit in gigabytes that CreateWriterObject turns into bytes.
            // The Outlook version from GetOutlookVersion picks the limit: 2 for 2000 and 2002, 20
            // for 2003 and 2007, and 45 for 2010, 2013 and 2016. The value 18 is kept when the
            // version matches no case.
            int OutlookVersion = 0;
            int x64MaxSize = 18;
            try
            {
                OutlookVersion = GetOutlookVersion();

                switch (OutlookVersion)
                {
                    case 2000:
                        x64MaxSize = 2;
                        break;
                    case 2002:
                        x64MaxSize = 2;
                        break;
                    case 2003:
                        x64MaxSize = 20;
                        break;
                    case 2007:
                        x64MaxSize = 20;
                        break;
                    case 2010:
                        x64MaxSize = 45;
                        break;
                    case 2013:
                        x64MaxSize = 45;
                        break;
                    case 2016:
                        x64MaxSize = 45;
                        break;
                }
                return x64MaxSize;
            }
            catch (Exception ex)
            {
                Common.MessageConst.m_ExceptionLogger.LogError("WritingManager", "GetMaxPstSize", ex);
                // If anything throws, the limit is whatever value x64MaxSize held at that point.
                return x64MaxSize;
            }
            finally
            {

            }
        }

        /// <summary>
        /// Reads the default value of HKEY_CLASSES_ROOT\Outlook.Application\CurVer, such as
        /// "Outlook.Application.16", takes the text after the last dot and maps it to a year:
        /// 9→2000, 10→2002, 11→2003, 12→2007, 14→2010, 15→2013, 16→2016. A missing key, an
        /// unrecognised suffix or any exception gives 2000.
        /// </summary>
        internal Int32 GetOutlookVersion()
        {
            Microsoft.Win32.RegistryKey _officeKey = null;
            try
            {
                //ok see which verions of office we have here:
                _officeKey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(@"Outlook.Application\CurVer", false);
                if (_officeKey != null)
                {
                    // When CurVer has no default value, the fallback "Outlook.Application.9" is
                    // used, and it maps to 2000.
                    string outlookVersion = _officeKey.GetValue("", "Outlook.Application.9").ToString();
                    // The key is closed as soon as the value has been read, before any parsing.
                    _officeKey.Close();
                    int dotPosition = outlookVersion.LastIndexOf(".");
                    if (dotPosition >= 0)
                    {
                        // For "Outlook.Application.16" the last dot is at index 19, so Remove(0,
                        // 20) leaves "16", which returns 2016.
                        outlookVersion = outlookVersion.Remove(0, dotPosition + 1);
                        if (outlookVersion.Equals("9")) return 2000;
                        else if (outlookVersion.Equals("10")) return 2002;
                        else if (outlookVersion.Equals("11")) return 2003;
                        else if (outlookVersion.Equals("12")) return 2007;
                        else if (outlookVersion.Equals("14")) return 2010;
                        else if (outlookVersion.Equals("15")) return 2013;
                        else if (outlookVersion.Equals("16")) return 2016;
                    }
                }
            }
            catch (Exception ex)
            {
                if (_officeKey != null) _officeKey.Close();
                Common.MessageConst.m_ExceptionLogger.LogError("WritingManager", "GetOutlookVersion", ex);
            }
            return 2000;
        }

        /// <summary>
        /// this method is used to read writer dll's class name from xml file
        /// </summary>
        /// <param name="p_WriterName">Writer Name</param>
        /// <param name="p_FactoryClassName">Class Name</param>
        /// <param name="p_DllName">Namesapce</param>
        private void GetClassNameFromWriterXMLFile(string p_WriterName, out string p_FactoryClassName, out string p_DllName)
        {
            // Both outputs start empty. A missing file, an empty decryption result, a parse error
            // or no matching entry all leave CreateBackupFile with an empty DLL name. The path it
            // then builds is just the application directory plus a backslash, which File.Exists
            // rejects, so no writer is loaded.
            p_FactoryClassName = string.Empty;
            p_DllName = string.Empty;
            FileProtection objFileProtector = null;
            XmlDocument objXMLDoc = null;
            XmlNodeList objAllWritersNodeList = null;
            try
            {
                if (File.Exists(Common.Constants.WriterXmlFilePath))
                {
                    objFileProtector = new FileProtection();
                    // The writer list is stored encrypted. FileProtection.DecryptXMLFile returns
                    // its XML text, and null or empty text skips the search.
                    string strDecryptedContent = objFileProtector.DecryptXMLFile(Common.Constants.WriterXmlFilePath);
                    if (!string.IsNullOrEmpty(strDecryptedContent))
                    {
                        objXMLDoc = new XmlDocument();
                        objXMLDoc.LoadXml(strDecryptedContent);
                        // Every element with the configured tag is a candidate writer entry. An
                        // entry counts only if it carries all three attributes: name, DLL and
                        // class name.
                        objAllWritersNodeList = objXMLDoc.GetElementsByTagName(Common.Constants.WriterXMLTagName);
                        foreach (XmlNode objEachWriterNode in objAllWritersNodeList)
                        {
                            if (objEachWriterNode != null
                                && objEachWriterNode.Name.ToLower() == Common.Constants.WriterXMLTagName.ToLower()
                                && objEachWriterNode.Attributes[Common.Constants.RdrWriXMlAttributes.Name] != null
                                && objEachWriterNode.Attributes[Common.Constants.RdrWriXMlAttributes.Dll] != null
                                && objEachWriterNode.Attributes[Common.Constants.RdrWriXMlAttributes.ClassName] != null)
                            {
                                // Names are compared case-insensitively and the first matching
                                // entry wins; the break means any later entry with the same name
                                // is ignored.
                                if (objEachWriterNode.Attributes[Common.Constants.RdrWriXMlAttributes.Name].Value.ToLower() == p_WriterName.ToLower())
                                {
                                    p_FactoryClassName = objEachWriterNode.Attributes[Common.Constants.RdrWriXMlAttributes.ClassName].Value;
                                    p_DllName = objEachWriterNode.Attributes[Common.Constants.RdrWriXMlAttributes.Dll].Value;
                                    break;
                                }
                            }

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Common.MessageConst.m_ExceptionLogger.LogError("WritingManager", "GetClassNameFromWriterXMLFile", ex);
            }
            finally
            {
                objFileProtector = null;
                objXMLDoc = null;
                objAllWritersNodeList = null;
            }
        }

        /// <summary>
        /// this method is used to create writer object
        /// </summary>
        /// <param name="p_ExportType">Export File Type</param>
        /// <param name="p_strDllFullPathToLoad">File Name</param>
        /// <param name="p_strDestPath">File Folder</param>
        /// <returns></returns>
        private Object CreateWriterObject(Common.ExportType p_ExportType, string p_strDllFullPathToLoad, string p_strDestPath)
        {
            // Builds the single CreateWriterParams argument that the factory's CreateInstance
            // receives, then loads the DLL and returns whatever CreateInstance produced. Errors
            // are logged and give null.
            object[] arr = null;
            object ObjCreatedDll = null;
            try
            {
                // CreateInstance receives exactly one argument, so the method lookup in process is
                // keyed on that one runtime type.
                arr = new object[1];
                CreateWriterParams writerParams = new CreateWriterParams();
                // The resume flag decides whether the writer updates an existing output
                // (Mode.Update) or starts a new one (Mode.Create).
                if (m_isResume == true)
                    writerParams.objMode = Mode.Update;
                else
                    writerParams.objMode = Mode.Create;

                // When reached through InitializeWriter, this is the full output file for PST,
                // MBOX and PDF, the destination folder for MSG, and an empty string for VCF.
                writerParams.p_strPath = p_strDestPath;

                if (p_ExportType == Common.ExportType.PST)
                {


                    // MaxSize is a long, so the gigabyte-to-byte product below is computed in
                    // 64-bit arithmetic rather than int.
                    long MaxSize = GetMaxPstSize();

                    writerParams.SizeLimit = 19;
                    long bufferSize = 104857600;
                    // The byte limit is the size in GB minus a 100 MiB margin (104857600 bytes).
                    // For 45: 45 × 1073741824 = 48318382080, minus 104857600 = 48213524480. For 2:
                    // 2147483648 − 104857600 = 2042626048.
                    writerParams.SizeLimit = (MaxSize * 1024 * 1024 * 1024) - bufferSize; ;
                }

                arr[0] = writerParams;
                // This is null when the DLL file is missing or holds no matching factory type;
                // errors inside the load are logged and also give null.
                ObjCreatedDll = LoadDllFromPathUsingReflection(p_strDllFullPathToLoad, arr);
            }
            catch (Exception ex)
            {
                Common.MessageConst.m_ExceptionLogger.LogError("WritingManager", "CreateWriterObject", ex);
            }

            return ObjCreatedDll;
        }

        /// <summary>
        /// this method is used to laod writer object at run time
        /// </summary>
        /// <param name="p_strDLLFullPathToLoad">File Name</param>
        /// <param name="p_objParams">Function Paramneter</param>
        /// <returns></returns>
        private Object LoadDllFromPathUsingReflection(string p_strDLLFullPathToLoad, Object[] p_objParams)
        {
            // Loads the DLL at the given path and returns the result of CreateInstance on its
            // first suitable factory class, or null when there is no file, no such class or an
            // error.
            Assembly AssemblyObj = null;
            string ClassToCreate = string.Empty;
            Object ObjToReturn = null;
            try
            {
                // A missing file returns null before any load. This also covers the directory-only
                // path produced when the XML had no matching entry.
                if (!File.Exists(p_strDLLFullPathToLoad))
                {
                    return null;
                }
                // GetTypes throws ReflectionTypeLoadException if any type in the DLL cannot be
                // loaded; the catch logs it and the method returns null.
                AssemblyObj = Assembly.LoadFrom(p_strDLLFullPathToLoad);

                Type[] MyTypes = AssemblyObj.GetTypes();
                // The first concrete class whose ancestry reaches a base named IWriterFactory and
                // whose direct base is abstract is taken. The scan follows the order GetTypes
                // returns, which is not specified, so with several such classes this code does not
                // fix which one wins.
                foreach (Type t in MyTypes)
                {

                    if (!t.IsInterface && t.IsClass)
                    {
                        if (checkBaseType(t))
                        {
                            if (null != t.BaseType && t.BaseType.IsAbstract)
                            {
                                // The factory instance is created and CreateInstance is called on
                                // it with the writer parameters; the return value is the writer.
                                ObjToReturn = this.process(t, "CreateInstance", p_objParams);
                                return ObjToReturn;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Common.MessageConst.m_ExceptionLogger.LogError("WritingManager", "LoadDllFromPathUsingReflection", ex);
            }
            return ObjToReturn;
        }

        /// <summary>
        /// this method is used to process LoadDllFromPathUsingReflection
        /// </summary>
        /// <param name="p_Type">Type of Objet</param>
        /// <param name="p_MethodName">Method Name</param>
        /// <param name="p_ParameterForMethod">Parameter</param>
        /// <returns></returns>
        private object process(Type p_Type, string p_MethodName, object[] p_ParameterForMethod)
        {
            // Finds a public method by name whose parameters match the runtime types of the
            // supplied arguments, creates the type through its parameterless constructor and
            // invokes the method on that new object. Any failure is logged and gives null: no such
            // method, no parameterless constructor, or an exception from the invoked method.
            Type[] TypeArray = null;
            MethodInfo Method = null;
            ConstructorInfo constructor = null;
            Type _tobject = null;
            Object Result = null;
            Object LocalObject = null;
            int i = 0;
            try
            {
                _tobject = p_Type;

                // GetUpperBound(0) + 1 is the array length, which is 1 for the single
                // CreateWriterParams argument.
                TypeArray = new Type[p_ParameterForMethod.GetUpperBound(0) + 1];
                foreach (Object arg in p_ParameterForMethod)
                {
                    try
                    {
                        // A null argument leaves a null slot in TypeArray. GetMethod rejects a
                        // types array that contains null with ArgumentNullException, which the
                        // outer catch logs.
                        if (arg != null)
                            TypeArray[i] = arg.GetType();
                        i++;
                    }
                    catch (Exception ex)
                    {
                        Common.MessageConst.m_ExceptionLogger.LogError("WritingManager", "process", ex);
                    }
                }
                // GetMethod with a Type[] searches public methods only, both instance and static.
                Method = _tobject.GetMethod(p_MethodName, TypeArray);
                constructor = _tobject.GetConstructor(Type.EmptyTypes);
                // GetConstructor returns null for a type without a public parameterless
                // constructor, and the Invoke call then throws NullReferenceException into the
                // catch.
                LocalObject = constructor.Invoke(null);
                // An exception thrown inside CreateInstance arrives wrapped in
                // TargetInvocationException and is logged below.
                Result = Method.Invoke(LocalObject, p_ParameterForMethod);

            }
            catch (Exception ex)
            {
                Common.MessageConst.m_ExceptionLogger.LogError("WritingManager", "process", ex);
            }
            finally
            {
                Method = null;
                constructor = null;
                LocalObject = null;
                _tobject = null;
                TypeArray = null;
            }
            return Result;
        }

        /// <summary>
        /// this method is used to check base type of particular aobject
        /// </summary>
        /// <param name="p_type">Object Type</param>
        /// <returns></returns>
        private bool checkBaseType(System.Type p_type)
        {
            // Walks up the BaseType chain. It returns true when a base is named exactly
            // "IWriterFactory" (case-sensitive), and false at System.Object (compared
            // case-insensitively) or when a type has no base, such as an interface. For Foo :
            // FooBase : IWriterFactory, Foo's base FooBase does not match, the recursion checks
            // FooBase, and FooBase's base matches, giving true. Only the simple name is compared,
            // so a type of that name in any namespace matches.
            try
            {
                if (p_type != null)
                {
                    if (p_type.BaseType != null)
                    {
                        if (p_type.BaseType.Name.ToLower().CompareTo("object") != 0)
                        {
                            if (p_type.BaseType.Name.CompareTo("IWriterFactory") == 0)
                                return true;
                            else
                                return checkBaseType(p_type.BaseType);
                        }
                        else
                            return false;
                    }
                }
            }
            catch (Exception ex)
            {
                Common.MessageConst.m_ExceptionLogger.LogError("WritingManager", "checkBaseType", ex);
            }
            return false;
        }

        /// <summary>
        /// this method is used intialize writer object
        /// </summary>
        /// <param name="p_ExportType">Writer Type</param>
        /// <param name="p_strUserName">String User Name</param>
        /// <param name="p_strDestPath">Destination Path</param>
        internal void InitializeWriter(string p_strDestPathWithUser, Common.ExportType p_ExportType, string p_strUserName, string p_strDestPath)
        {
            string strNewPath = string.Empty;
            try
            {
                // AddItem's PDF branch points the writer's TempStorageFolderPath at this same
                // folder, so the folder must exist before items are added.
                string strTempFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Temp\\";

                if (!System.IO.Directory.Exists(strTempFolder))
                    System.IO.Directory.CreateDirectory(strTempFolder);

                try
                {
                    // The extension comes from the enum name in lower case, so PST becomes "pst"
                    // and MBOX becomes "mbox".
                    if (p_ExportType.Equals(Common.ExportType.PST))
                    {
                        strNewPath = p_strDestPathWithUser + "\\" + p_strUserName + "." + p_ExportType.ToString().ToLower();
                    }
                    if (p_ExportType.Equals(Common.ExportType.MBOX))
                        strNewPath = p_strDestPathWithUser + "\\" + p_strUserName + "." + p_ExportType.ToString().ToLower();
                    if (p_ExportType.Equals(Common.ExportType.PDF))
                        strNewPath = p_strDestPathWithUser + "\\" + p_strUserName + "." + p_ExportType.ToString().ToLower();
                    // MSG output is a folder tree of separate files, so the writer gets the base
                    // destination folder and no user file name.
                    if (p_ExportType.Equals(Common.ExportType.MSG))
                        strNewPath = p_strDestPath;

                    p_strDestPathWithUser = strNewPath;

                    // None skips writer creation, which leaves m_ExportType and m_objWriter as an
                    // earlier call set them.
                    if (p_ExportType != Common.ExportType.None)
                        CreateBackupFile(p_ExportType, strNewPath);
                }
                catch (Exception ex)
                {
                    Common.MessageConst.m_ExceptionLogger.LogError("WritingManager", "InitializeWriter", ex);
                }
            }
            catch (Exception ex)
            {
                Common.MessageConst.m_ExceptionLogger.LogError("WritingManager", "InitializeWriter", ex);
            }

        }


        /// <summary>
        /// this method is used to shorten the file path if it exceeds the maximum path length
        /// </summary>
        /// <param name="ShortFolderPath"></param>
        /// <param name="DestinationFilePath"></param>
        /// <returns></returns>
        internal string GetShortFilePathIfExceedsLongPath(string ShortFolderPath, string DestinationFilePath)
        {
            // Returns DestinationFilePath unchanged when it is at most 242 characters. A longer
            // path is rebuilt in ShortFolderPath\CDTPL (created if missing), or in the file's own
            // folder when ShortFolderPath is empty. The name is then cut one character at a time
            // until the path, without its extension, is at most 242 characters or only one
            // character of name remains. Finally the extension is re-added, a free "(n)" name is
            // chosen and eFileNameChanged is raised with the old and new names.
            bool bIsPathTooLong = false;
            string strDestinationFilePath = DestinationFilePath;
            string strDestinationFileName = null;
            string strDestinationFileExtension = null;
            try
            {
                if (!string.IsNullOrEmpty(strDestinationFilePath))
                {
                    // Name and extension are split at the last backslash and the last dot:
                    // "D:\B\Inbox\Report.v2.eml" gives the name "Report.v2" and the extension
                    // ".eml". A file name with no dot makes Substring(0, -1) throw; the catch logs
                    // it and the input is returned unchanged.
                    strDestinationFileName = DestinationFilePath.Substring(DestinationFilePath.LastIndexOf('\\') + 1);
                    strDestinationFileName = strDestinationFileName.Substring(0, strDestinationFileName.LastIndexOf('.'));
                    strDestinationFileExtension = DestinationFilePath.Substring(DestinationFilePath.LastIndexOf('.'));
                    if (DestinationFilePath.Length > 242)
                    {
                        bIsPathTooLong = true;
                    }
                    if (bIsPathTooLong)
                    {
                        ExportFileInfo objFileinfo = new ExportFileInfo();
                        objFileinfo.OriginalFileName = DestinationFilePath;
                        if (string.IsNullOrEmpty(ShortFolderPath))
                        {
                            // With no short folder given, the file stays in its own directory, and
                            // only its name is shortened.
                            ShortFolderPath = DestinationFilePath.Substring(0, DestinationFilePath.LastIndexOf('\\'));
                        }
                        else
                        {
                            // The CDTPL subfolder collects shortened files under the given root.
                            // It is created on first use, and ShortFolderPath points at it in both
                            // branches.
                            if (!Directory.Exists(ShortFolderPath.TrimEnd(new char[] { '\\' }) + @"\CDTPL"))
                            {
                                Directory.CreateDirectory(ShortFolderPath.TrimEnd(new char[] { '\\' }) + @"\CDTPL");
                                ShortFolderPath = ShortFolderPath.TrimEnd(new char[] { '\\' }) + @"\CDTPL";
                            }
                            else
                            {
                                ShortFolderPath = ShortFolderPath.TrimEnd(new char[] { '\\' }) + @"\CDTPL";
                            }
                        }
                        // The length test below leaves out the extension, so the final path can
                        // exceed 242 by the extension's length.
                        strDestinationFilePath = ShortFolderPath.TrimEnd(new char[] { '\\' }) + "\\" + strDestinationFileName;
                        int len = strDestinationFileName.Length;
                        if (strDestinationFilePath.Length > 242)
                        {
                            // Example: the folder "D:\B\CDTPL" (10 characters) and a 250-character
                            // name give 261. Each pass drops one more trailing character of the
                            // name, so after 19 passes the path is 242 and the loop stops. With a
                            // very long folder, the loop stops once the name is down to one
                            // character, even if the path is still too long.
                            while (strDestinationFilePath.Length > 242)
                            {
                                if (len == 1)
                                {
                                    break;
                                }
                                strDestinationFilePath = ShortFolderPath.TrimEnd(new char[] { '\\' }) + "\\" + strDestinationFileName.Substring(0, len - 1);
                                len--;
                            }
                        }
                        strDestinationFilePath = strDestinationFilePath + strDestinationFileExtension;
                        // getNewFileSequence appends "(1)", "(2)" and so on until no file or
                        // directory of that name exists.
                        strDestinationFilePath = getNewFileSequence(strDestinationFilePath);
                        objFileinfo.ChangedFileName = strDestinationFilePath;
                        if (eFileNameChanged != null)
                            eFileNameChanged(objFileinfo);
                    }
                    else
                    {
                        strDestinationFilePath = DestinationFilePath;
                    }
                }
            }
            catch (Exception ex)
            {
                Common.MessageConst.m_ExceptionLogger.LogError("WritingManager", "GetShortFilePathIfExceedsLongPath", ex);
            }
            return strDestinationFilePath;
        }

        /// <summary>
        /// this method is used to add Item to the writer's object
        /// </summary>
        /// <param name="p_ItemObj">Item Object</param>
        /// <param name="p_strDestPathWithUser">String Destination Path </param>
        internal void AddItem(Object p_ItemObj, string p_strDestPathWithUser)
        {
            // Exports one mail in the format held by m_ExportType. EML is written directly by
            // ConvertMailToEml. PST and MBOX first render a temporary EML through MailManipulator
            // and then hand the mail to the writer; MSG and PDF first build a destination name
            // from Common.Common.Naming_Convention. Each writer success increments
            // Constants.m_MailCount, reports success and raises onItemFound. Any exception is
            // logged and reported through AddFailureCount.
            string strShortFolderPath = string.Empty;
            try
            {
                // Only Mail items are handled; anything else throws InvalidCastException into the
                // outer catch.
                Mail mailItem = (Mail)p_ItemObj;
                CreateParams objCreateParams;

                // Removes the "\[Gmail]" segment, so "\[Gmail]\Sent Mail" becomes "\Sent Mail" and
                // that label does not add a level to the output folders built from this path.
                if (mailItem.m_strFolderPath.Contains("[Gmail]"))
                {
                    string sTemp = mailItem.m_strFolderPath.Replace(@"\[Gmail]", "");
                    sTemp.Trim(' ');
                    mailItem.m_strFolderPath = sTemp;
                }

                // Names are joined to folders with "\", so a backslash in the subject would create
                // an extra folder level; it becomes "_" instead.
                if (mailItem.Subject.Contains("\\"))
                {
                    mailItem.Subject = mailItem.Subject.Replace("\\", "_");
                }


                objCreateParams = null;
                // m_ExportType comes from the last CreateBackupFile call. A format with no case
                // here, such as VCF, does nothing in this method.
                switch (m_ExportType)
                {
                    case Common.ExportType.EML:
                        ConvertMailToEml(mailItem, p_strDestPathWithUser);
                        break;
                    case Common.ExportType.PST:

                        // Each temporary EML gets a GUID name under Common.Common.TempFolderPath,
                        // so separate items never share a file. The path is stored on the mail as
                        // m_strEMLFilePath.
                        string strID = Guid.NewGuid().ToString();
                        mailItem.m_strEMLFilePath = Common.Common.TempFolderPath + "\\" + strID + ".eml";

                        // If conversion fails, the mail is skipped: no writer call, no count
                        // change and no success or failure event.
                        bool PstEmlCreated = new MailManipulator().convertEmailItemToEml(ref mailItem, mailItem.m_strEMLFilePath, Common.Common.TempFolderPath);

                        if (PstEmlCreated)
                        {
                            MailBackup.Common.MessageConst.m_ExceptionLogger.LogError("WritingManager", "AddItem", "Inside if of success");
                            objCreateParams = new CreateParams();

                            objCreateParams.objGenericMsgItem = mailItem;
                            objCreateParams.DestinationFileNameWithoutExtension = mailItem.Subject;
                            objCreateParams.DestinationFolderPath = p_strDestPathWithUser + "\\" + mailItem.m_strFolderPath.TrimStart(new char[] { '\\' });
                            objCreateParams.ShortFolderPath = p_strDestPathWithUser;
                            // Set before every add, so the writer is told each time to carry on
                            // when the disk fills; the behaviour itself lives in the writer.
                            m_objWriter.DiskFullContinue = true;
                            // GetFolderItem looks up the mail's folder in m_LstFolders, and its
                            // result, which may be null, goes straight to the writer. A false
                            // return leaves the count unchanged and raises no event here.
                            if (m_objWriter.AddItem(GetFolderItem(mailItem.m_objMailID.m_objFolderID), objCreateParams))
                            {
                                // The shared counter is incremented before the success notice, so
                                // listeners of onItemFound get a total that already includes this
                                // mail.
                                Common.Constants.m_MailCount++;
                                AddSuccessCount(objCreateParams.DestinationFolderPath, mailItem);

                                if (onItemFound != null)
                                    onItemFound(Common.Constants.m_MailCount);
                            }
                            try
                            {
                                // The temporary EML is deleted whether or not the writer accepted
                                // the mail; a failed delete is ignored.
                                File.Delete(mailItem.m_strEMLFilePath);
                            }
                            catch
                            {
                            }
                        }
                        break;

                    // MBOX follows the same temporary-EML flow as PST, with a different GUID
                    // variable and no DiskFullContinue setting.
                    case Common.ExportType.MBOX:
                        string strEEmlID = Guid.NewGuid().ToString();
                        mailItem.m_strEMLFilePath = Common.Common.TempFolderPath + "\\" + strEEmlID + ".eml";

                        bool MboxEmlCreated = new MailManipulator().convertEmailItemToEml(ref mailItem, mailItem.m_strEMLFilePath, Common.Common.TempFolderPath);

                        if (MboxEmlCreated)
                        {
                            objCreateParams = new CreateParams();
                            objCreateParams.objGenericMsgItem = mailItem;
                            objCreateParams.DestinationFileNameWithoutExtension = mailItem.Subject;
                            objCreateParams.DestinationFolderPath = p_strDestPathWithUser + "\\" + mailItem.m_strFolderPath.TrimStart(new char[] { '\\' });
                            objCreateParams.ShortFolderPath = p_strDestPathWithUser;
                            // Unlike PST, MBOX writes the mail's folder path into the shared
                            // Folder object from m_LstFolders before adding. A null lookup throws
                            // here, and the outer catch reports it as a failure.
                            Folder objFolder = GetFolderItem(mailItem.m_objMailID.m_objFolderID);
                            objFolder.m_folderPath = mailItem.m_strFolderPath;
                            if (m_objWriter.AddItem(objFolder, objCreateParams))
                            {
                                Common.Constants.m_MailCount++;
                                AddSuccessCount(objCreateParams.DestinationFolderPath, mailItem);

                                if (onItemFound != null)
                                    onItemFound(Common.Constants.m_MailCount);
                            }

                            try
                            {
                                File.Delete(mailItem.m_strEMLFilePath);
                            }
                            catch
                            {
                            }
                        }


                        break;
                    case Common.ExportType.MSG:
                        // The MSG branch chooses a name by naming convention, creates the folder
                        // under the destination, writes the temporary EML and then passes the mail
                        // to the writer.
                        objCreateParams = new CreateParams();
                        m_objWriter.DiskFullContinue = true;
                        // With an empty subject, subject-based names would come out empty or start
                        // with "_", so "no subject" is used.
                        if (string.IsNullOrEmpty(mailItem.Subject))
                            mailItem.Subject = "no subject";
                        // Each segment of the folder path has its invalid file-name characters
                        // replaced with "_", and empty segments are dropped, so "\Inbox\A:B"
                        // becomes "Inbox\A_B".
                        string strFolderName = RemoveInvalidChar(mailItem.m_strFolderPath);


                        objCreateParams.objGenericMsgItem = mailItem;
                        // Conventions 1–12 join subject, sender and SentOn parts with "_". Numbers
                        // are not zero-padded, so a mail sent 2017-05-29 at 14:16:23 with subject
                        // "Report" gets "Report_29_5_2017" under convention 1 and
                        // "Report_29_5_2017_14_16_23" under convention 7.
                        if (Common.Common.Naming_Convention == 1)
                        {
                            objCreateParams.DestinationFileNameWithoutExtension = mailItem.Subject + "_" + mailItem.SentOn.Day.ToString() + "_" + mailItem.SentOn.Month.ToString() + "_" + mailItem.SentOn.Year.ToString();

                            string strDestinationFolderPath = p_strDestPathWithUser + "\\" + strFolderName.TrimStart(new char[] { '\\' }) + "\\" + objCreateParams.DestinationFileNameWithoutExtension + ".msg";
                            // If the full .msg path would reach 245 characters, the subject part
                            // is replaced by its first 8 characters plus "...", so "Quarterly
                            // results" becomes "Quarterl...". The other parts stay, so the result
                            // can still be long.
                            if (strDestinationFolderPath.Length >= 245)
                            {
                                String fileName = mailItem.Subject.Substring(0, Math.Min(8, mailItem.Subject.Length));
                                fileName += "...";
                                objCreateParams.DestinationFileNameWithoutExtension = fileName + "_" + mailItem.SentOn.Day.ToString() + "_" + mailItem.SentOn.Month.ToString() + "_" + mailItem.SentOn.Year.ToString();
                            }
                        }
                        else if (Common.Common.Naming_Convention == 2)
                        {
                            // Convention 2 puts the sender first and the date in year_month_day
                            // order after the subject.
                            objCreateParams.DestinationFileNameWithoutExtension = mailItem.SenderEmailAddress + "_" + mailItem.Subject + "_" + mailItem.SentOn.Year.ToString() + "_" + mailItem.SentOn.Month.ToString() + "_" + mailItem.SentOn.Day.ToString();

                            string strDestinationFolderPath = p_strDestPathWithUser + "\\" + strFolderName.TrimStart(new char[] { '\\' }) + "\\" + objCreateParams.DestinationFileNameWithoutExtension + ".msg";
                            if (strDestinationFolderPath.Length >= 245)
                            {
                                String fileName = mailItem.Subject.Substring(0, Math.Min(8, mailItem.Subject.Length));
                                fileName += "...";
                                objCreateParams.DestinationFileNameWithoutExtension = mailItem.SenderEmailAddress + "_" + fileName + "_" + mailItem.SentOn.Year.ToString() + "_" + mailItem.SentOn.Month.ToString() + "_" + mailItem.SentOn.Day.ToString();
                            }
                        }
                        else if (Common.Common.Naming_Convention == 3)
                        {
                            // Conventions 3 and 4 put no separator between the year and the
                            // sender, giving names like "29_5_2017<sender>_Report".
                            objCreateParams.DestinationFileNameWithoutExtension = mailItem.SentOn.Day.ToString() + "_" + mailItem.SentOn.Month.ToString() + "_" + mailItem.SentOn.Year.ToString() + mailItem.SenderEmailAddress + "_" + mailItem.Subject;

                            string strDestinationFolderPath = p_strDestPathWithUser + "\\" + strFolderName.TrimStart(new char[] { '\\' }) + "\\" + objCreateParams.DestinationFileNameWithoutExtension + ".msg";
                            if (strDestinationFolderPath.Length >= 245)
                            {
                                String fileName = mailItem.Subject.Substring(0, Math.Min(8, mailItem.Subject.Length));
                                fileName += "...";
                                objCreateParams.DestinationFileNameWithoutExtension = mailItem.SentOn.Day.ToString() + "_" + mailItem.SentOn.Month.ToString() + "_" + mailItem.SentOn.Year.ToString() + mailItem.SenderEmailAddress + "_" + fileName;
                            }
                        }
                        else if (Common.Common.Naming_Convention == 4)
                        {
                            objCreateParams.DestinationFileNameWithoutExtension = mailItem.SentOn.Year.ToString() + "_" + mailItem.SentOn.Month.ToString() + "_" + mailItem.SentOn.Day.ToString() + mailItem.SenderEmailAddress + "_" + mailItem.Subject;

                            string strDestinationFolderPath = p_strDestPathWithUser + "\\" + strFolderName.TrimStart(new char[] { '\\' }) + "\\" + objCreateParams.DestinationFileNameWithoutExtension + ".msg";
                            if (strDestinationFolderPath.Length >= 245)
                            {
                                String fileName = mailItem.Subject.Substring(0, Math.Min(8, mailItem.Subject.Length));
                                fileName += "...";
                                objCreateParams.DestinationFileNameWithoutExtension = mailItem.SentOn.Year.ToString() + "_" + mailItem.SentOn.Month.ToString() + "_" + mailItem.SentOn.Day.ToString() + mailItem.SenderEmailAddress + "_" + fileName;
                            }
                        }
                        else if (Common.Common.Naming_Convention == 5)
                        {
                            // Convention 5 uses month_day_year order and places the sender last.
                            objCreateParams.DestinationFileNameWithoutExtension = mailItem.SentOn.Month.ToString() + "_" + mailItem.SentOn.Day.ToString() + "_" + mailItem.SentOn.Year.ToString() + "_" + mailItem.Subject + "_" + mailItem.SenderEmailAddress;

                            string strDestinationFolderPath = p_strDestPathWithUser + "\\" + strFolderName.TrimStart(new char[] { '\\' }) + "\\" + objCreateParams.DestinationFileNameWithoutExtension + ".msg";
                            if (strDestinationFolderPath.Length >= 245)
                            {
                                String fileName = mailItem.Subject.Substring(0, Math.Min(8, mailItem.Subject.Length));
                                fileName += "...";
                                objCreateParams.DestinationFileNameWithoutExtension = mailItem.SentOn.Month.ToString() + "_" + mailItem.SentOn.Day.ToString() + "_" + mailItem.SentOn.Year.ToString() + "_" + fileName + "_" + mailItem.SenderEmailAddress;
                            }
                        }
                        else if (Common.Common.Naming_Convention == 6)
                        {
                            objCreateParams.DestinationFileNameWithoutExtension = mailItem.SentOn.Year.ToString() + "_" + mailItem.SentOn.Month.ToString() + "_" + mailItem.SentOn.Day.ToString() + "_" + mailItem.Subject;

                            string strDestinationFolderPath = p_strDestPathWithUser + "\\" + strFolderName.TrimStart(new char[] { '\\' }) + "\\" + objCreateParams.DestinationFileNameWithoutExtension + ".msg";
                            if (strDestinationFolderPath.Length >= 245)
                            {
                                String fileName = mailItem.Subject.Substring(0, Math.Min(8, mailItem.Subject.Length));
                                fileName += "...";
                                objCreateParams.DestinationFileNameWithoutExtension = mailItem.SentOn.Year.ToString() + "_" + mailItem.SentOn.Month.ToString() + "_" + mailItem.SentOn.Day.ToString() + "_" + fileName;
                            }
                        }
                        else if (Common.Common.Naming_Convention == 7)
                        {
                            // Conventions 7–12 add hour, minute and second to the date parts,
                            // which separates mails sent on the same day with the same subject.
                            objCreateParams.DestinationFileNameWithoutExtension = mailItem.Subject + "_" + mailItem.SentOn.Day.ToString() + "_" + mailItem.SentOn.Month.ToString() + "_" + mailItem.SentOn.Year.ToString() + "_" + mailItem.SentOn.Hour.ToString() + "_" + mailItem.SentOn.Minute.ToString() + "_" + mailItem.SentOn.Second.ToString();

                            string strDestinationFolderPath = p_strDestPathWithUser + "\\" + strFolderName.TrimStart(new char[] { '\\' }) + "\\" + objCreateParams.DestinationFileNameWithoutExtension + ".msg";
                            if (strDestinationFolderPath.Length >= 245)
                            {
                                String fileName = mailItem.Subject.Substring(0, Math.Min(8, mailItem.Subject.Length));
                                fileName += "...";
                                objCreateParams.DestinationFileNameWithoutExtension = fileName + "_" + mailItem.SentOn.Day.ToString() + "_" + mailItem.SentOn.Month.ToString() + "_" + mailItem.SentOn.Year.ToString() + "_" + mailItem.SentOn.Hour.ToString() + "_" + mailItem.SentOn.Minute.ToString() + "_" + mailItem.SentOn.Second.ToString();
                            }
                        }
                        else if (Common.Common.Naming_Convention == 8)
                        {
                            objCreateParams.DestinationFileNameWithoutExtension = mailItem.SenderEmailAddress + "_" + mailItem.Subject + "_" + mailItem.SentOn.Year.ToString() + "_" + mailItem.SentOn.Month.ToString() + "_" + mailItem.SentOn.Day.ToString() + "_" + mailItem.SentOn.Hour.ToString() + "_" + mailItem.SentOn.Minute.ToString() + "_" + mailItem.SentOn.Second.ToString();

                            string strDestinationFolderPath = p_strDestPathWithUser + "\\" + strFolderName.TrimStart(new char[] { '\\' }) + "\\" + objCreateParams.DestinationFileNameWithoutExtension + ".msg";
                            if (strDestinationFolderPath.Length >= 245)
                            {
                                String fileName = mailItem.Subject.Substring(0, Math.Min(8, mailItem.Subject.Length));
                                fileName += "...";
                                objCreateParams.DestinationFileNameWithoutExtension = mailItem.SenderEmailAddress + "_" + fileName + "_" + mailItem.SentOn.Year.ToString() + "_" + mailItem.SentOn.Month.ToString() + "_" + mailItem.SentOn.Day.ToString() + "_" + mailItem.SentOn.Hour.ToString() + "_" + mailItem.SentOn.Minute.ToString() + "_" + mailItem.SentOn.Second.ToString();
                            }
                        }
                        else if (Common.Common.Naming_Convention == 9)
                        {
                            objCreateParams.DestinationFileNameWithoutExtension = mailItem.SentOn.Day.ToString() + "_" + mailItem.SentOn.Month.ToString() + "_" + mailItem.SentOn.Year.ToString() + "_" + mailItem.SentOn.Hour.ToString() + "_" + mailItem.SentOn.Minute.ToString() + "_" + mailItem.SentOn.Second.ToString() + "_" + mailItem.SenderEmailAddress + "_" + mailItem.Subject;

                            string strDestinationFolderPath = p_strDestPathWithUser + "\\" + strFolderName.TrimStart(new char[] { '\\' }) + "\\" + objCreateParams.DestinationFileNameWithoutExtension + ".msg";
                            if (strDestinationFolderPath.Length >= 245)
                            {
                                String fileName = mailItem.Subject.Substring(0, Math.Min(8, mailItem.Subject.Length));
                                fileName += "...";
                                objCreateParams.DestinationFileNameWithoutExtension = mailItem.SentOn.Day.ToString() + "_" + mailItem.SentOn.Month.ToString() + "_" + mailItem.SentOn.Year.ToString() + "_" + mailItem.SentOn.Hour.ToString() + "_" + mailItem.SentOn.Minute.ToString() + "_" + mailItem.SentOn.Second.ToString() + "_" + mailItem.SenderEmailAddress + "_" + fileName;
                            }
                        }
                        else if (Common.Common.Naming_Convention == 10)
                        {
                            objCreateParams.DestinationFileNameWithoutExtension = mailItem.SentOn.Year.ToString() + "_" + mailItem.SentOn.Month.ToString() + "_" + mailItem.SentOn.Day.ToString() + "_" + mailItem.SentOn.Hour.ToString() + "_" + mailItem.SentOn.Minute.ToString() + "_" + mailItem.SentOn.Second.ToString() + "_" + mailItem.SenderEmailAddress + "_" + mailItem.Subject;

                            string strDestinationFolderPath = p_strDestPathWithUser + "\\" + strFolderName.TrimStart(new char[] { '\\' }) + "\\" + objCreateParams.DestinationFileNameWithoutExtension + ".msg";
                            if (strDestinationFolderPath.Length >= 245)
                            {
                                String fileName = mailItem.Subject.Substring(0, Math.Min(8, mailItem.Subject.Length));
                                fileName += "...";
                                objCreateParams.DestinationFileNameWithoutExtension = mailItem.SentOn.Year.ToString() + "_" + mailItem.SentOn.Month.ToString() + "_" + mailItem.SentOn.Day.ToString() + "_" + mailItem.SentOn.Hour.ToString() + "_" + mailItem.SentOn.Minute.ToString() + "_" + mailItem.SentOn.Second.ToString() + "_" + mailItem.SenderEmailAddress + "_" + fileName;
                            }
                        }
                        else if (Common.Common.Naming_Convention == 11)
                        {
                            objCreateParams.DestinationFileNameWithoutExtension = mailItem.SentOn.Month.ToString() + "_" + mailItem.SentOn.Day.ToString() + "_" + mailItem.SentOn.Year.ToString() + "_" + mailItem.SentOn.Hour.ToString() + "_" + mailItem.SentOn.Minute.ToString() + "_" + mailItem.SentOn.Second.ToString() + "_" + mailItem.Subject + "_" + mailItem.SenderEmailAddress;

                            string strDestinationFolderPath = p_strDestPathWithUser + "\\" + strFolderName.TrimStart(new char[] { '\\' }) + "\\" + objCreateParams.DestinationFileNameWithoutExtension + ".msg";
                            if (strDestinationFolderPath.Length >= 245)
                            {
                                String fileName = mailItem.Subject.Substring(0, Math.Min(8, mailItem.Subject.Length));
                                fileName += "...";
                                objCreateParams.DestinationFileNameWithoutExtension = mailItem.SentOn.Month.ToString() + "_" + mailItem.SentOn.Day.ToString() + "_" + mailItem.SentOn.Year.ToString() + "_" + mailItem.SentOn.Hour.ToString() + "_" + mailItem.SentOn.Minute.ToString() + "_" + mailItem.SentOn.Second.ToString() + "_" + fileName + "_" + mailItem.SenderEmailAddress;
                            }
                        }
                        else if (Common.Common.Naming_Convention == 12)
                        {
                            objCreateParams.DestinationFileNameWithoutExtension = mailItem.SentOn.Year.ToString() + "_" + mailItem.SentOn.Month.ToString() + "_" + mailItem.SentOn.Day.ToString() + "_" + mailItem.SentOn.Hour.ToString() + "_" + mailItem.SentOn.Minute.ToString() + "_" + mailItem.SentOn.Second.ToString() + "_" + mailItem.Subject;

                            string strDestinationFolderPath = p_strDestPathWithUser + "\\" + strFolderName.TrimStart(new char[] { '\\' }) + "\\" + objCreateParams.DestinationFileNameWithoutExtension + ".msg";
                            if (strDestinationFolderPath.Length >= 245)
                            {
                                String fileName = mailItem.Subject.Substring(0, Math.Min(8, mailItem.Subject.Length));
                                fileName += "...";
                                objCreateParams.DestinationFileNameWithoutExtension = mailItem.SentOn.Year.ToString() + "_" + mailItem.SentOn.Month.ToString() + "_" + mailItem.SentOn.Day.ToString() + "_" + mailItem.SentOn.Hour.ToString() + "_" + mailItem.SentOn.Minute.ToString() + "_" + mailItem.SentOn.Second.ToString() + "_" + fileName;
                            }
                        }
                        else if (Common.Common.Naming_Convention == 13)
                        {
                            // Convention 13 uses the mail's MD5 property when it is set. Otherwise
                            // it uses the MD5 of the UTF-8 subject: 16 bytes, each written by "x2"
                            // as two lowercase hex digits, 32 characters in all.
                            if (mailItem.MD5 == null || mailItem.MD5 == "")
                            {
                                byte[] data;
                                using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
                                {
                                    data = md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(mailItem.Subject));
                                }

                                var sBuilder = new System.Text.StringBuilder();

                                for (int i = 0; i < data.Length; i++)
                                {
                                    sBuilder.Append(data[i].ToString("x2"));
                                }

                                objCreateParams.DestinationFileNameWithoutExtension = sBuilder.ToString();
                            }
                            else
                            {
                                objCreateParams.DestinationFileNameWithoutExtension = mailItem.MD5;
                            }
                        }
                        else if (Common.Common.Naming_Convention == 14)
                        {
                            // Convention 14 names the file sender_To_CC. ":" and "\" in the
                            // recipient lists become "_", and RemoveInvalidChar turns any other
                            // invalid characters into "_". Subject and date are not used, so mails
                            // with the same sender and recipients get the same base name.
                            String TO = RemoveInvalidChar(mailItem.To.Replace(':', '_').Replace('\\', '_'));
                            String CC = RemoveInvalidChar(mailItem.CC.Replace(':', '_').Replace('\\', '_'));

                            objCreateParams.DestinationFileNameWithoutExtension = mailItem.SenderEmailAddress + "_" + TO + "_" + CC;

                            TO = null;
                            CC = null;
                        }
                        else if (Common.Common.Naming_Convention == 15)
                        {
                            // Convention 15 increments the shared Common.Common.AutoIncrement
                            // before using it, so the first mail is "1" and the next "2". The
                            // sequence carries on across every call in the process.
                            Common.Common.AutoIncrement++;
                            objCreateParams.DestinationFileNameWithoutExtension = Common.Common.AutoIncrement.ToString();
                        }
                        else
                        {
                            // Any other value, including 0, names the file by the subject alone.
                            objCreateParams.DestinationFileNameWithoutExtension = mailItem.Subject;
                        }

                        // This uses the same sanitized folder name as the 245-character estimates
                        // above, so those estimates describe the folder actually used.
                        objCreateParams.DestinationFolderPath = p_strDestPathWithUser + "\\" + strFolderName.TrimStart(new char[] { '\\' });

                        objCreateParams.ShortFolderPath = p_strDestPathWithUser;

                        try
                        {
                            // Errors while creating the directory are ignored here, and the writer
                            // call below still runs.
                            if (!Directory.Exists(objCreateParams.DestinationFolderPath))
                            {
                                Directory.CreateDirectory(objCreateParams.DestinationFolderPath);
                            }
                        }
                        catch
                        {
                        }

                        // The temporary EML is written to m_strEMLFilePath on the mail before the
                        // writer call and deleted after it, just as for PST and MBOX.
                        string strMsgID = Guid.NewGuid().ToString();

                        mailItem.m_strEMLFilePath = Common.Common.TempFolderPath + "\\" + strMsgID + ".eml";

                        bool MsgEmlCreated = new MailManipulator().convertEmailItemToEml(ref mailItem, mailItem.m_strEMLFilePath, Common.Common.TempFolderPath);

                        // A writer success here is counted and reported exactly as in the PST
                        // branch.
                        if (m_objWriter.AddItem(GetFolderItem(mailItem.m_objMailID.m_objFolderID), objCreateParams))
                        {
                            Common.Constants.m_MailCount++;
                            AddSuccessCount(objCreateParams.DestinationFolderPath, mailItem);
                            if (onItemFound != null)
                                onItemFound(Common.Constants.m_MailCount);
                        }
                        try
                        {
                            File.Delete(mailItem.m_strEMLFilePath);
                        }
                        catch
                        {
                        }

                        break;

                    // PDF uses the same naming conventions as MSG but with ".pdf", sets fixed page
                    // settings and can write attachments to disk beside the PDF.
                    case Common.ExportType.PDF:
                        objCreateParams = new CreateParams();
                        objCreateParams.objGenericMsgItem = mailItem;
                        // The parent directory of the destination. It appears only inside the
                        // 245-character estimates that follow.
                        string strFolderName2 = System.IO.Path.GetDirectoryName(p_strDestPathWithUser);

                        // The names match the MSG branch; here the numbers become text through
                        // implicit string concatenation instead of ToString().
                        if (Common.Common.Naming_Convention == 1)
                        {
                            objCreateParams.DestinationFileNameWithoutExtension = mailItem.Subject + "_" + mailItem.SentOn.Day + "_" + mailItem.SentOn.Month + "_" + mailItem.SentOn.Year;

                            string strDestinationFolderPath = p_strDestPathWithUser + "\\" + strFolderName2.TrimStart(new char[] { '\\' }) + "\\" + objCreateParams.DestinationFileNameWithoutExtension + ".pdf";
                            if (strDestinationFolderPath.Length >= 245)
                            {
                                String fileName = mailItem.Subject.Substring(0, Math.Min(8, mailItem.Subject.Length));
                                fileName += "...";
                                objCreateParams.DestinationFileNameWithoutExtension = fileName + "_" + mailItem.SentOn.Day + "_" + mailItem.SentOn.Month + "_" + mailItem.SentOn.Year;
                            }
                        }
                        else if (Common.Common.Naming_Convention == 2)
                        {
                            objCreateParams.DestinationFileNameWithoutExtension = mailItem.SenderEmailAddress + "_" + mailItem.Subject + "_" + mailItem.SentOn.Year + "_" + mailItem.SentOn.Month + "_" + mailItem.SentOn.Day;

                            string strDestinationFolderPath = p_strDestPathWithUser + "\\" + strFolderName2.TrimStart(new char[] { '\\' }) + "\\" + objCreateParams.DestinationFileNameWithoutExtension + ".pdf";
                            if (strDestinationFolderPath.Length >= 245)
                            {
                                String fileName = mailItem.Subject.Substring(0, Math.Min(8, mailItem.Subject.Length));
                                fileName += "...";
                                objCreateParams.DestinationFileNameWithoutExtension = mailItem.SenderEmailAddress + "_" + fileName + "_" + mailItem.SentOn.Year + "_" + mailItem.SentOn.Month + "_" + mailItem.SentOn.Day;
                            }
                        }
                        else if (Common.Common.Naming_Convention == 3)
                        {
                            objCreateParams.DestinationFileNameWithoutExtension = mailItem.SentOn.Day + "_" + mailItem.SentOn.Month + "_" + mailItem.SentOn.Year + mailItem.SenderEmailAddress + "_" + mailItem.Subject;

                            string strDestinationFolderPath = p_strDestPathWithUser + "\\" + strFolderName2.TrimStart(new char[] { '\\' }) + "\\" + objCreateParams.DestinationFileNameWithoutExtension + ".pdf";
                            if (strDestinationFolderPath.Length >= 245)
                            {
                                String fileName = mailItem.Subject.Substring(0, Math.Min(8, mailItem.Subject.Length));
                                fileName += "...";
                                objCreateParams.DestinationFileNameWithoutExtension = mailItem.SentOn.Day + "_" + mailItem.SentOn.Month + "_" + mailItem.SentOn.Year + mailItem.SenderEmailAddress + "_" + fileName;
                            }
                        }
                        else if (Common.Common.Naming_Convention == 4)
                        {
                            objCreateParams.DestinationFileNameWithoutExtension = mailItem.SentOn.Year + "_" + mailItem.SentOn.Month + "_" + mailItem.SentOn.Day + mailItem.SenderEmailAddress + "_" + mailItem.Subject;

                            string strDestinationFolderPath = p_strDestPathWithUser + "\\" + strFolderName2.TrimStart(new char[] { '\\' }) + "\\" + objCreateParams.DestinationFileNameWithoutExtension + ".pdf";
                            if (strDestinationFolderPath.Length >= 245)
                            {
                                String fileName = mailItem.Subject.Substring(0, Math.Min(8, mailItem.Subject.Length));
                                fileName += "...";
                                objCreateParams.DestinationFileNameWithoutExtension = mailItem.SentOn.Year + "_" + mailItem.SentOn.Month + "_" + mailItem.SentOn.Day + mailItem.SenderEmailAddress + "_" + fileName;
                            }
                        }
                        else if (Common.Common.Naming_Convention == 5)
                        {
                            objCreateParams.DestinationFileNameWithoutExtension = mailItem.SentOn.Month + "_" + mailItem.SentOn.Day + "_" + mailItem.SentOn.Year + "_" + mailItem.Subject + "_" + mailItem.SenderEmailAddress;

                            string strDestinationFolderPath = p_strDestPathWithUser + "\\" + strFolderName2.TrimStart(new char[] { '\\' }) + "\\" + objCreateParams.DestinationFileNameWithoutExtension + ".pdf";
                            if (strDestinationFolderPath.Length >= 245)
                            {
                                String fileName = mailItem.Subject.Substring(0, Math.Min(8, mailItem.Subject.Length));
                                fileName += "...";
                                objCreateParams.DestinationFileNameWithoutExtension = mailItem.SentOn.Month + "_" + mailItem.SentOn.Day + "_" + mailItem.SentOn.Year + "_" + fileName + "_" + mailItem.SenderEmailAddress;
                            }
                        }
                        else if (Common.Common.Naming_Convention == 6)
                        {
                            objCreateParams.DestinationFileNameWithoutExtension = mailItem.SentOn.Year + "_" + mailItem.SentOn.Month + "_" + mailItem.SentOn.Day + "_" + mailItem.Subject;

                            string strDestinationFolderPath = p_strDestPathWithUser + "\\" + strFolderName2.TrimStart(new char[] { '\\' }) + "\\" + objCreateParams.DestinationFileNameWithoutExtension + ".pdf";
                            if (strDestinationFolderPath.Length >= 245)
                            {
                                String fileName = mailItem.Subject.Substring(0, Math.Min(8, mailItem.Subject.Length));
                                fileName += "...";
                                objCreateParams.DestinationFileNameWithoutExtension = mailItem.SentOn.Year + "_" + mailItem.SentOn.Month + "_" + mailItem.SentOn.Day + "_" + fileName;
                            }
                        }
                        else if (Common.Common.Naming_Convention == 7)
                        {
                            objCreateParams.DestinationFileNameWithoutExtension = mailItem.Subject + "_" + mailItem.SentOn.Day + "_" + mailItem.SentOn.Month + "_" + mailItem.SentOn.Year + "_" + mailItem.SentOn.Hour + "_" + mailItem.SentOn.Minute + "_" + mailItem.SentOn.Second;

                            string strDestinationFolderPath = p_strDestPathWithUser + "\\" + strFolderName2.TrimStart(new char[] { '\\' }) + "\\" + objCreateParams.DestinationFileNameWithoutExtension + ".pdf";
                            if (strDestinationFolderPath.Length >= 245)
                            {
                                String fileName = mailItem.Subject.Substring(0, Math.Min(8, mailItem.Subject.Length));
                                fileName += "...";
                                objCreateParams.DestinationFileNameWithoutExtension = fileName + "_" + mailItem.SentOn.Day + "_" + mailItem.SentOn.Month + "_" + mailItem.SentOn.Year + "_" + mailItem.SentOn.Hour + "_" + mailItem.SentOn.Minute + "_" + mailItem.SentOn.Second;
                            }
                        }
                        else if (Common.Common.Naming_Convention == 8)
                        {
                            objCreateParams.DestinationFileNameWithoutExtension = mailItem.SenderEmailAddress + "_" + mailItem.Subject + "_" + mailItem.SentOn.Year + "_" + mailItem.SentOn.Month + "_" + mailItem.SentOn.Day + "_" + mailItem.SentOn.Hour + "_" + mailItem.SentOn.Minute + "_" + mailItem.SentOn.Second;

                            string strDestinationFolderPath = p_strDestPathWithUser + "\\" + strFolderName2.TrimStart(new char[] { '\\' }) + "\\" + objCreateParams.DestinationFileNameWithoutExtension + ".pdf";
                            if (strDestinationFolderPath.Length >= 245)
                            {
                                String fileName = mailItem.Subject.Substring(0, Math.Min(8, mailItem.Subject.Length));
                                fileName += "...";
                                objCreateParams.DestinationFileNameWithoutExtension = mailItem.SenderEmailAddress + "_" + fileName + "_" + mailItem.SentOn.Year + "_" + mailItem.SentOn.Month + "_" + mailItem.SentOn.Day + "_" + mailItem.SentOn.Hour + "_" + mailItem.SentOn.Minute + "_" + mailItem.SentOn.Second;
                            }
                        }
                        else if (Common.Common.Naming_Convention == 9)
                        {
                            objCreateParams.DestinationFileNameWithoutExtension = mailItem.SentOn.Day + "_" + mailItem.SentOn.Month + "_" + mailItem.SentOn.Year + "_" + mailItem.SentOn.Hour + "_" + mailItem.SentOn.Minute + "_" + mailItem.SentOn.Second + "_" + mailItem.SenderEmailAddress + "_" + mailItem.Subject;

                            string strDestinationFolderPath = p_strDestPathWithUser + "\\" + strFolderName2.TrimStart(new char[] { '\\' }) + "\\" + objCreateParams.DestinationFileNameWithoutExtension + ".pdf";
                            if (strDestinationFolderPath.Length >= 245)
                            {
                                String fileName = mailItem.Subject.Substring(0, Math.Min(8, mailItem.Subject.Length));
                                fileName += "...";
                                objCreateParams.DestinationFileNameWithoutExtension = mailItem.SentOn.Day + "_" + mailItem.SentOn.Month + "_" + mailItem.SentOn.Year + "_" + mailItem.SentOn.Hour + "_" + mailItem.SentOn.Minute + "_" + mailItem.SentOn.Second + "_" + mailItem.SenderEmailAddress + "_" + fileName;
                            }
                        }
                        else if (Common.Common.Naming_Convention == 10)
                        {
                            objCreateParams.DestinationFileNameWithoutExtension = mailItem.SentOn.Year + "_" + mailItem.SentOn.Month + "_" + mailItem.SentOn.Day + "_" + mailItem.SentOn.Hour + "_" + mailItem.SentOn.Minute + "_" + mailItem.SentOn.Second + "_" + mailItem.SenderEmailAddress + "_" + mailItem.Subject;

                            string strDestinationFolderPath = p_strDestPathWithUser + "\\" + strFolderName2.TrimStart(new char[] { '\\' }) + "\\" + objCreateParams.DestinationFileNameWithoutExtension + ".pdf";
                            if (strDestinationFolderPath.Length >= 245)
                            {
                                String fileName = mailItem.Subject.Substring(0, Math.Min(8, mailItem.Subject.Length));
                                fileName += "...";
                                objCreateParams.DestinationFileNameWithoutExtension = mailItem.SentOn.Year + "_" + mailItem.SentOn.Month + "_" + mailItem.SentOn.Day + "_" + mailItem.SentOn.Hour + "_" + mailItem.SentOn.Minute + "_" + mailItem.SentOn.Second + "_" + mailItem.SenderEmailAddress + "_" + fileName;
                            }
                        }
                        else if (Common.Common.Naming_Convention == 11)
                        {
                            objCreateParams.DestinationFileNameWithoutExtension = mailItem.SentOn.Month + "_" + mailItem.SentOn.Day + "_" + mailItem.SentOn.Year + "_" + mailItem.SentOn.Hour + "_" + mailItem.SentOn.Minute + "_" + mailItem.SentOn.Second + "_" + mailItem.Subject + "_" + mailItem.SenderEmailAddress;

                            string strDestinationFolderPath = p_strDestPathWithUser + "\\" + strFolderName2.TrimStart(new char[] { '\\' }) + "\\" + objCreateParams.DestinationFileNameWithoutExtension + ".pdf";
                            if (strDestinationFolderPath.Length >= 245)
                            {
                                String fileName = mailItem.Subject.Substring(0, Math.Min(8, mailItem.Subject.Length));
                                fileName += "...";
                                objCreateParams.DestinationFileNameWithoutExtension = mailItem.SentOn.Month + "_" + mailItem.SentOn.Day + "_" + mailItem.SentOn.Year + "_" + mailItem.SentOn.Hour + "_" + mailItem.SentOn.Minute + "_" + mailItem.SentOn.Second + "_" + fileName + "_" + mailItem.SenderEmailAddress;
                            }
                        }
                        else if (Common.Common.Naming_Convention == 12)
                        {
                            objCreateParams.DestinationFileNameWithoutExtension = mailItem.SentOn.Year + "_" + mailItem.SentOn.Month + "_" + mailItem.SentOn.Day + "_" + mailItem.SentOn.Hour + "_" + mailItem.SentOn.Minute + "_" + mailItem.SentOn.Second + "_" + mailItem.Subject;

                            string strDestinationFolderPath = p_strDestPathWithUser + "\\" + strFolderName2.TrimStart(new char[] { '\\' }) + "\\" + objCreateParams.DestinationFileNameWithoutExtension + ".pdf";
                            if (strDestinationFolderPath.Length >= 245)
                            {
                                String fileName = mailItem.Subject.Substring(0, Math.Min(8, mailItem.Subject.Length));
                                fileName += "...";
                                objCreateParams.DestinationFileNameWithoutExtension = mailItem.SentOn.Year + "_" + mailItem.SentOn.Month + "_" + mailItem.SentOn.Day + "_" + mailItem.SentOn.Hour + "_" + mailItem.SentOn.Minute + "_" + mailItem.SentOn.Second + "_" + fileName;
                            }
                        }
                        else if (Common.Common.Naming_Convention == 13)
                        {
                            if (mailItem.MD5 == null || mailItem.MD5 == "")
                            {
                                byte[] data;
                                using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
                                {
                                    data = md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(mailItem.Subject));
                                }

                                var sBuilder = new System.Text.StringBuilder();

                                for (int i = 0; i < data.Length; i++)
                                {
                                    sBuilder.Append(data[i].ToString("x2"));
                                }

                                objCreateParams.DestinationFileNameWithoutExtension = sBuilder.ToString();
                            }
                            else
                            {
                                objCreateParams.DestinationFileNameWithoutExtension = mailItem.MD5;
                            }
                        }
                        else if (Common.Common.Naming_Convention == 14)
                        {
                            String TO = RemoveInvalidChar(mailItem.To.Replace(':', '_').Replace('\\', '_'));
                            String CC = RemoveInvalidChar(mailItem.CC.Replace(':', '_').Replace('\\', '_'));
                            objCreateParams.DestinationFileNameWithoutExtension = mailItem.SenderEmailAddress + "_" + TO + "_" + CC;
                            TO = null;
                            CC = null;
                        }
                        else if (Common.Common.Naming_Convention == 15)
                        {
                            // AutoIncrement is advanced here too. The attachment-folder name
                            // further down reads it without advancing, so both use the same
                            // number.
                            Common.Common.AutoIncrement++;
                            objCreateParams.DestinationFileNameWithoutExtension = Common.Common.AutoIncrement.ToString();
                        }
                        else
                        {
                            objCreateParams.DestinationFileNameWithoutExtension = mailItem.Subject;
                        }

                        // The real output folder is the destination followed by the mail's own
                        // folder path, used as it stands.
                        objCreateParams.DestinationFolderPath = p_strDestPathWithUser + "\\" + mailItem.m_strFolderPath.TrimStart(new char[] { '\\' });
                        objCreateParams.ShortFolderPath = p_strDestPathWithUser;
                        // Every PDF gets Letter paper, margins of "2.0" on all four sides and
                        // landscape orientation; the writer decides how the margin values are
                        // read.
                        objCreateParams.pdfPageDetails = new PDFSettings();

                        objCreateParams.pdfPageDetails.Paper_Size = "Letter";
                        objCreateParams.pdfPageDetails.Top_Margin = "2.0";
                        objCreateParams.pdfPageDetails.Bottom_Margin = "2.0";
                        objCreateParams.pdfPageDetails.Left_Margin = "2.0";
                        objCreateParams.pdfPageDetails.Right_Margin = "2.0";
                        objCreateParams.pdfPageDetails.Paper_Orientation = "Landscape";
                        Folder objFolderToUse = GetFolderItem(mailItem.m_objMailID.m_objFolderID);
                        // As in MBOX, the shared Folder from m_LstFolders receives the mail's
                        // folder path. A null lookup throws and is reported as a failure.
                        objFolderToUse.m_folderPath = mailItem.m_strFolderPath;
                        // Points to the Temp folder that InitializeWriter creates beside the
                        // executable.
                        objCreateParams.TempStorageFolderPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\Temp\\";

                        string storageLocationDestination = (objCreateParams.DestinationFolderPath + "\\" + objCreateParams.DestinationFileNameWithoutExtension + ".pdf");

                        // When SaveAttachmentOnDisk is set, attachments are written as files to
                        // DestinationFolderPath\<email name>\ and then removed from the mail
                        // before the writer gets it.
                        if (Common.Common.SaveAttachmentOnDisk)
                        {
                            string storageLocation = objCreateParams.DestinationFolderPath;

                            string emailFileName;

                            // The email name repeats the naming convention without the
                            // 245-character shortening, so it can differ from the PDF file name
                            // when that shortening was applied.
                            if (Common.Common.Naming_Convention == 1)
                            {
                                emailFileName = mailItem.Subject + "_" + mailItem.SentOn.Day.ToString() + "_" + mailItem.SentOn.Month.ToString() + "_" + mailItem.SentOn.Year.ToString();
                            }
                            else if (Common.Common.Naming_Convention == 2)
                            {
                                emailFileName = mailItem.SenderEmailAddress + "_" + mailItem.Subject + "_" + mailItem.SentOn.Year.ToString() + "_" + mailItem.SentOn.Month.ToString() + "_" + mailItem.SentOn.Day.ToString();
                            }
                            else if (Common.Common.Naming_Convention == 3)
                            {
                                emailFileName = mailItem.SentOn.Day.ToString() + "_" + mailItem.SentOn.Month.ToString() + "_" + mailItem.SentOn.Year.ToString() + mailItem.SenderEmailAddress + "_" + mailItem.Subject;
                            }
                            else if (Common.Common.Naming_Convention == 4)
                            {
                                emailFileName = mailItem.SentOn.Year.ToString() + "_" + mailItem.SentOn.Month.ToString() + "_" + mailItem.SentOn.Day.ToString() + mailItem.SenderEmailAddress + "_" + mailItem.Subject;
                            }
                            else if (Common.Common.Naming_Convention == 5)
                            {
                                emailFileName = mailItem.SentOn.Month.ToString() + "_" + mailItem.SentOn.Day.ToString() + "_" + mailItem.SentOn.Year.ToString() + "_" + mailItem.Subject + "_" + mailItem.SenderEmailAddress;
                            }
                            else if (Common.Common.Naming_Convention == 6)
                            {
                                emailFileName = mailItem.SentOn.Year.ToString() + "_" + mailItem.SentOn.Month.ToString() + "_" + mailItem.SentOn.Day.ToString() + "_" + mailItem.Subject;
                            }
                            else if (Common.Common.Naming_Convention == 7)
                            {
                                emailFileName = mailItem.Subject + "_" + mailItem.SentOn.Day.ToString() + "_" + mailItem.SentOn.Month.ToString() + "_" + mailItem.SentOn.Year.ToString() + "_" + mailItem.SentOn.Hour.ToString() + "_" + mailItem.SentOn.Minute.ToString() + "_" + mailItem.SentOn.Second.ToString();
                            }
                            else if (Common.Common.Naming_Convention == 8)
                            {
                                emailFileName = mailItem.SenderEmailAddress + "_" + mailItem.Subject + "_" + mailItem.SentOn.Year + "_" + mailItem.SentOn.Month + "_" + mailItem.SentOn.Day + "_" + mailItem.SentOn.Hour + "_" + mailItem.SentOn.Minute + "_" + mailItem.SentOn.Second;
                            }
                            else if (Common.Common.Naming_Convention == 9)
                            {
                                emailFileName = mailItem.SentOn.Day + "_" + mailItem.SentOn.Month + "_" + mailItem.SentOn.Year + "_" + mailItem.SentOn.Hour + "_" + mailItem.SentOn.Minute + "_" + mailItem.SentOn.Second + "_" + mailItem.SenderEmailAddress + "_" + mailItem.Subject;
                            }
                            else if (Common.Common.Naming_Convention == 10)
                            {
                                emailFileName = mailItem.SentOn.Year + "_" + mailItem.SentOn.Month + "_" + mailItem.SentOn.Day + "_" + mailItem.SentOn.Hour + "_" + mailItem.SentOn.Minute + "_" + mailItem.SentOn.Second + "_" + mailItem.SenderEmailAddress + "_" + mailItem.Subject;
                            }
                            else if (Common.Common.Naming_Convention == 11)
                            {
                                emailFileName = mailItem.SentOn.Month + "_" + mailItem.SentOn.Day + "_" + mailItem.SentOn.Year + "_" + mailItem.SentOn.Hour + "_" + mailItem.SentOn.Minute + "_" + mailItem.SentOn.Second + "_" + mailItem.Subject + "_" + mailItem.SenderEmailAddress;
                            }
                            else if (Common.Common.Naming_Convention == 12)
                            {
                                emailFileName = mailItem.SentOn.Year + "_" + mailItem.SentOn.Month + "_" + mailItem.SentOn.Day + "_" + mailItem.SentOn.Hour + "_" + mailItem.SentOn.Minute + "_" + mailItem.SentOn.Second + "_" + mailItem.Subject;
                            }
                            else if (Common.Common.Naming_Convention == 13)
                            {
                                if (mailItem.MD5 == null || mailItem.MD5 == "")
                                {
                                    byte[] data;
                                    using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
                                    {
                                        data = md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(mailItem.Subject));
                                    }

                                    var sBuilder = new System.Text.StringBuilder();

                                    for (int i = 0; i < data.Length; i++)
                                    {
                                        sBuilder.Append(data[i].ToString("x2"));
                                    }

                                    emailFileName = sBuilder.ToString();
                                }
                                else
                                {
                                    emailFileName = mailItem.MD5;
                                }
                            }
                            else if (Common.Common.Naming_Convention == 14)
                            {
                                String TO = RemoveInvalidChar(mailItem.To.Replace(':', '_').Replace('\\', '_'));
                                String CC = RemoveInvalidChar(mailItem.CC.Replace(':', '_').Replace('\\', '_'));

                                emailFileName = mailItem.SenderEmailAddress + "_" + TO + "_" + CC;

                                TO = null;
                                CC = null;
                            }
                            else if (Common.Common.Naming_Convention == 15)
                            {
                                // AutoIncrement is read without being incremented, so this name
                                // matches the number just given to the PDF file.
                                emailFileName = Common.Common.AutoIncrement.ToString();
                            }
                            else
                            {
                                emailFileName = mailItem.Subject;
                            }

                            // ":" and "\" become "_", other invalid characters become "_", and
                            // trailing dots are removed, because a Windows folder name cannot end
                            // in a dot.
                            string MailsubjectFixForSignedEmail = RemoveInvalidChar(emailFileName.Replace(":", "_").Replace('\\', '_')).TrimEnd('.');

                            string AttachmentStorageLocation = storageLocation + "\\" + MailsubjectFixForSignedEmail;
                            string attachmentPath = "";

                            if (mailItem.Attachments != null)
                            {
                                // Folders are created only when there is at least one attachment.
                                // File.WriteAllBytes overwrites existing files, so of two
                                // attachments with the same file name only the later one remains.
                                foreach (Attachment attachment in mailItem.Attachments)
                                {
                                    if (!System.IO.Directory.Exists(storageLocation))
                                    {
                                        System.IO.Directory.CreateDirectory(storageLocation);
                                    }
                                    if (!System.IO.Directory.Exists(AttachmentStorageLocation))
                                    {
                                        System.IO.Directory.CreateDirectory(AttachmentStorageLocation);
                                    }
                                    // Path.GetFileName keeps only the last part of the
                                    // attachment's name, so a name with directory parts cannot
                                    // place the file outside AttachmentStorageLocation.
                                    attachmentPath = (AttachmentStorageLocation + "\\" + Path.GetFileName(attachment.FileName));
                                    File.WriteAllBytes(attachmentPath, attachment.AsArray);
                                }
                                // Cleared only when the list was non-null. The writer gets this
                                // same Mail object through objGenericMsgItem, so it sees no
                                // attachments.
                                mailItem.Attachments = null;
                            }
                        }

                        // As in the other branches, a writer success increments the shared count,
                        // reports success and raises onItemFound.
                        if (m_objWriter.AddItem(objFolderToUse, objCreateParams))
                        {
                            Common.Constants.m_MailCount++;
                            AddSuccessCount(objCreateParams.DestinationFolderPath, mailItem);
                            if (onItemFound != null)
                                onItemFound(Common.Constants.m_MailCount);
                        }
                        try
                        {

                        }
                        catch
                        {
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                Common.MessageConst.m_ExceptionLogger.LogError("WritingManager", "AddItem", ex);
                // The failure is reported with the user's destination folder as its path, because
                // the per-item path built inside the switch is not available here.
                AddFailureCount(p_strDestPathWithUser, p_ItemObj as Mail);
            }
            finally
            {
                p_ItemObj = null;
            }
        }

        /// <summary>
        /// method is used to reurn mail folder path
        /// </summary>
        /// <param name="path">Path</param>
        /// <param name="f_ObjMail">Mail Object</param>
        /// <returns></returns>
        private static string GetMailFolderPath(string path, Mail f_ObjMail)
        {
            // Drops the first segment of the mail's folder path and appends the rest to path:
            // "D:\B" with "\Mailbox\Inbox\Sub" gives "D:\B\Inbox\Sub". Empty segments from leading
            // or doubled backslashes are removed before the first segment is dropped.
            string[] arrFolpath = f_ObjMail.m_strFolderPath.Split(new String[] { "\\" }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 1; i < arrFolpath.Length; i++)
            {
                path = path + "\\" + arrFolpath[i];
            }


            return path;
        }

        /// <summary>
        /// method to get folder item from folder id
        /// </summary>
        /// <param name="f_ObjFolderId"></param>
        /// <returns></returns>
        private Folder GetFolderItem(FolderID f_ObjFolderId)
        {
            // Searches m_LstFolders one by one and compares m_strFolderID strings for equality.
            // Returns the first match, or null when the list is null, nothing matches, or the ID
            // is null (the NullReferenceException is logged).
            try
            {
                if (m_LstFolders == null)
                    Common.MessageConst.m_ExceptionLogger.LogInformation("WritingManager::GetFolderItem" + "m_LstFolders is null");
                else
                {
                    for (int i = 0; i < m_LstFolders.Count; i++)
                    {
                        if (f_ObjFolderId.m_strFolderID.Equals(m_LstFolders[i].m_objFolderID.m_strFolderID))
                        {
                            return m_LstFolders[i];
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Common.MessageConst.m_ExceptionLogger.LogError("WritingManager", "GetFolderItem", ex);
            }
            return null;
        }

        /// <summary>
        /// this method is used to change file name if the same file is exist in the destination path
        /// </summary>
        /// <param name="f_strSrcFilepath">srouce file path</param>
        /// <returns></returns>
        private string getNewFileSequence(string f_strSrcFilepath)
        {
            // Returns the path unchanged when nothing exists there. Otherwise it tries
            // "name(1).ext", "name(2).ext" and so on in the same folder, always built from the
            // original name: "a.eml" with "a.eml" and "a(1).eml" present gives "a(2).eml". An
            // existing directory of the same name counts as taken too.
            int iSequence = 1;
            string path = Path.GetDirectoryName(f_strSrcFilepath);
            string strNewFilePathName = f_strSrcFilepath;
            string strFileTitle = Path.GetFileName(f_strSrcFilepath);
            string strFileExtn = Path.GetExtension(f_strSrcFilepath);
            try
            {
                while (Directory.Exists(strNewFilePathName) || File.Exists(strNewFilePathName))
                {
                    strNewFilePathName = Path.GetFileNameWithoutExtension(f_strSrcFilepath);
                    strNewFilePathName = strNewFilePathName + "(" + iSequence.ToString() + ")";
                    strNewFilePathName = path + "\\" + strNewFilePathName + strFileExtn;
                    iSequence++;
                }
            }
            catch (Exception ex)
            {
                Common.MessageConst.m_ExceptionLogger.LogError("WritingManager", "getNewFileSequence", ex);
            }
            finally
            {
                f_strSrcFilepath = null;
                strFileExtn = null;
                strFileTitle = null;
            }
            return strNewFilePathName;
        }

        /// <summary>
        /// this method is used to conver from mail item to eml item
        /// </summary>
        /// <param name="ItemObj">item object</param>
        /// <param name="destpath">destination path</param>
        private void ConvertMailToEml(Mail p_ObjMail, string p_strDestPath)
        {
            // Writes one mail as an .eml file under p_strDestPath\<folder path>. The file name
            // follows Naming_Convention as in AddItem. Further steps keep the path within 248
            // characters: a long folder is replaced by BRASATRO, a long name is cut, or the file
            // moves to the destination root. Then a free "(n)" name is chosen and
            // GetShortFilePathIfExceedsLongPath applies its own 242-character rule. Success or
            // failure is reported per mail, and onItemFound is raised either way.
            try
            {
                // The sanitized folder path is stored back on the mail, so later uses of
                // m_strFolderPath in this method get it. ":" becomes "_" first, so "\Inbox\A:B\"
                // becomes "Inbox\A_B".
                p_ObjMail.m_strFolderPath = RemoveInvalidChar(p_ObjMail.m_strFolderPath.Trim(new char[] { '\\' }).Replace(':', '_'));
                string refpath = p_strDestPath + "\\" + p_ObjMail.m_strFolderPath.Trim(new char[] { '\\' });
                // A folder path over 248 characters is replaced by the single subfolder BRASATRO
                // under the destination.
                if (refpath.Length > 248)
                {
                    refpath = p_strDestPath + "\\" + "BRASATRO";
                }
                if (!Directory.Exists(refpath))
                    Directory.CreateDirectory(refpath);
                // Read but unused in this method; the output path is rebuilt from refpath below.
                string strFilePath = p_ObjMail.m_strEMLFilePath;
                if (string.IsNullOrEmpty(p_ObjMail.Subject) || p_ObjMail.Subject.Length == 0)
                    p_ObjMail.Subject = "no subject";
                // Both start as the sanitized subject. path is then overwritten by the chosen
                // convention, and fileName is the subject part placed inside it.
                string path = RemoveInvalidChar(p_ObjMail.Subject.Replace(':', '_').Replace('\\', '_'));
                string fileName = RemoveInvalidChar(p_ObjMail.Subject.Replace(':', '_').Replace('\\', '_'));

                if (Common.Common.Naming_Convention == 1)
                {
                    path = fileName + "_" + p_ObjMail.SentOn.Day.ToString() + "_" + p_ObjMail.SentOn.Month.ToString() + "_" + p_ObjMail.SentOn.Year.ToString();
                    string strSubjectValidation = refpath + "\\" + path + ".eml";
                    // Over 248 characters, the subject part is replaced by its first 8 characters
                    // plus "..."; the sender and date parts are kept.
                    if (strSubjectValidation.Length > 248)
                    {
                        String subStr = p_ObjMail.Subject.Substring(0, Math.Min(8, p_ObjMail.Subject.Length));
                        subStr += "...";
                        path = subStr + "_" + p_ObjMail.SentOn.Day.ToString() + "_" + p_ObjMail.SentOn.Month.ToString() + "_" + p_ObjMail.SentOn.Year.ToString();
                    }
                    // refpath becomes the full file path from here on: folder, backslash, name and
                    // ".eml".
                    refpath = refpath + "\\" + path + ".eml";
                }
                else if (Common.Common.Naming_Convention == 2)
                {
                    path = p_ObjMail.SenderEmailAddress + "_" + fileName + "_" + p_ObjMail.SentOn.Year.ToString() + "_" + p_ObjMail.SentOn.Month.ToString() + "_" + p_ObjMail.SentOn.Day.ToString();
                    string strSubjectValidation = refpath + "\\" + path + ".eml";
                    if (strSubjectValidation.Length > 248)
                    {
                        String subStr = p_ObjMail.Subject.Substring(0, Math.Min(8, p_ObjMail.Subject.Length));
                        subStr += "...";
                        path = p_ObjMail.SenderEmailAddress + "_" + subStr + "_" + p_ObjMail.SentOn.Year.ToString() + "_" + p_ObjMail.SentOn.Month.ToString() + "_" + p_ObjMail.SentOn.Day.ToString();
                    }
                    refpath = refpath + "\\" + path + ".eml";
                }
                else if (Common.Common.Naming_Convention == 3)
                {
                    path = p_ObjMail.SentOn.Day.ToString() + "_" + p_ObjMail.SentOn.Month.ToString() + "_" + p_ObjMail.SentOn.Year.ToString() + p_ObjMail.SenderEmailAddress + "_" + fileName;
                    string strSubjectValidation = refpath + "\\" + path + ".eml";
                    if (strSubjectValidation.Length > 248)
                    {
                        String subStr = p_ObjMail.Subject.Substring(0, Math.Min(8, p_ObjMail.Subject.Length));
                        subStr += "...";
                        path = p_ObjMail.SentOn.Day.ToString() + "_" + p_ObjMail.SentOn.Month.ToString() + "_" + p_ObjMail.SentOn.Year.ToString() + p_ObjMail.SenderEmailAddress + "_" + subStr;
                    }
                    refpath = refpath + "\\" + path + ".eml";
                }
                else if (Common.Common.Naming_Convention == 4)
                {
                    path = p_ObjMail.SentOn.Year.ToString() + "_" + p_ObjMail.SentOn.Month.ToString() + "_" + p_ObjMail.SentOn.Day.ToString() + p_ObjMail.SenderEmailAddress + "_" + fileName;
                    string strSubjectValidation = refpath + "\\" + path + ".eml";
                    if (strSubjectValidation.Length > 248)
                    {
                        String subStr = p_ObjMail.Subject.Substring(0, Math.Min(8, p_ObjMail.Subject.Length));
                        subStr += "...";
                        path = p_ObjMail.SentOn.Year.ToString() + "_" + p_ObjMail.SentOn.Month.ToString() + "_" + p_ObjMail.SentOn.Day.ToString() + p_ObjMail.SenderEmailAddress + "_" + subStr;
                    }
                    refpath = refpath + "\\" + path + ".eml";
                }
                else if (Common.Common.Naming_Convention == 5)
                {
                    path = p_ObjMail.SentOn.Month.ToString() + "_" + p_ObjMail.SentOn.Day.ToString() + "_" + p_ObjMail.SentOn.Year.ToString() + "_" + fileName + "_" + p_ObjMail.SenderEmailAddress;
                    string strSubjectValidation = refpath + "\\" + path + ".eml";
                    if (strSubjectValidation.Length > 248)
                    {
                        String subStr = p_ObjMail.Subject.Substring(0, Math.Min(8, p_ObjMail.Subject.Length));
                        subStr += "...";
                        path = p_ObjMail.SentOn.Month.ToString() + "_" + p_ObjMail.SentOn.Day.ToString() + "_" + p_ObjMail.SentOn.Year.ToString() + "_" + subStr + "_" + p_ObjMail.SenderEmailAddress;
                    }
                    refpath = refpath + "\\" + path + ".eml";
                }
                else if (Common.Common.Naming_Convention == 6)
                {
                    path = p_ObjMail.SentOn.Year.ToString() + "_" + p_ObjMail.SentOn.Month.ToString() + "_" + p_ObjMail.SentOn.Day.ToString() + "_" + fileName;
                    string strSubjectValidation = refpath + "\\" + path + ".eml";
                    if (strSubjectValidation.Length > 248)
                    {
                        String subStr = p_ObjMail.Subject.Substring(0, Math.Min(8, p_ObjMail.Subject.Length));
                        subStr += "...";
                        path = p_ObjMail.SentOn.Year.ToString() + "_" + p_ObjMail.SentOn.Month.ToString() + "_" + p_ObjMail.SentOn.Day.ToString() + "_" + subStr;
                    }
                    refpath = refpath + "\\" + path + ".eml";
                }
                else if (Common.Common.Naming_Convention == 7)
                {//subject_29_5_2017_14_16_23
                    path = fileName + "_" + p_ObjMail.SentOn.Day.ToString() + "_" + p_ObjMail.SentOn.Month.ToString() + "_" + p_ObjMail.SentOn.Year.ToString() + "_" + p_ObjMail.SentOn.Hour.ToString() + "_" + p_ObjMail.SentOn.Minute.ToString() + "_" + p_ObjMail.SentOn.Second.ToString();
                    string strSubjectValidation = refpath + "\\" + path + ".eml";
                    if (strSubjectValidation.Length > 248)
                    {
                        String subStr = p_ObjMail.Subject.Substring(0, Math.Min(8, p_ObjMail.Subject.Length));
                        subStr += "...";
                        path = subStr + "_" + p_ObjMail.SentOn.Day.ToString() + "_" + p_ObjMail.SentOn.Month.ToString() + "_" + p_ObjMail.SentOn.Year.ToString() + "_" + p_ObjMail.SentOn.Hour.ToString() + "_" + p_ObjMail.SentOn.Minute.ToString() + "_" + p_ObjMail.SentOn.Second.ToString();
                    }
                    refpath = refpath + "\\" + path + ".eml";
                }
                else if (Common.Common.Naming_Convention == 8)
                {
                    path = p_ObjMail.SenderEmailAddress + "_" + fileName + "_" + p_ObjMail.SentOn.Year.ToString() + "_" + p_ObjMail.SentOn.Month.ToString() + "_" + p_ObjMail.SentOn.Day.ToString() + "_" + p_ObjMail.SentOn.Hour.ToString() + "_" + p_ObjMail.SentOn.Minute.ToString() + "_" + p_ObjMail.SentOn.Second.ToString();
                    string strSubjectValidation = refpath + "\\" + path + ".eml";
                    if (strSubjectValidation.Length > 248)
                    {
                        String subStr = p_ObjMail.Subject.Substring(0, Math.Min(8, p_ObjMail.Subject.Length));
                        subStr += "...";
                        path = p_ObjMail.SenderEmailAddress + "_" + subStr + "_" + p_ObjMail.SentOn.Year.ToString() + "_" + p_ObjMail.SentOn.Month.ToString() + "_" + p_ObjMail.SentOn.Day.ToString() + "_" + p_ObjMail.SentOn.Hour.ToString() + "_" + p_ObjMail.SentOn.Minute.ToString() + "_" + p_ObjMail.SentOn.Second.ToString();
                    }
                    refpath = refpath + "\\" + path + ".eml";
                }
                else if (Common.Common.Naming_Convention == 9)
                {
                    path = p_ObjMail.SentOn.Day.ToString() + "_" + p_ObjMail.SentOn.Month.ToString() + "_" + p_ObjMail.SentOn.Year.ToString() + "_" + p_ObjMail.SentOn.Hour.ToString() + "_" + p_ObjMail.SentOn.Minute.ToString() + "_" + p_ObjMail.SentOn.Second.ToString() + "_" + p_ObjMail.SenderEmailAddress + "_" + fileName;
                    string strSubjectValidation = refpath + "\\" + path + ".eml";
                    if (strSubjectValidation.Length > 248)
                    {
                        String subStr = p_ObjMail.Subject.Substring(0, Math.Min(8, p_ObjMail.Subject.Length));
                        subStr += "...";
                        path = p_ObjMail.SentOn.Day.ToString() + "_" + p_ObjMail.SentOn.Month.ToString() + "_" + p_ObjMail.SentOn.Year.ToString() + "_" + p_ObjMail.SentOn.Hour.ToString() + "_" + p_ObjMail.SentOn.Minute.ToString() + "_" + p_ObjMail.SentOn.Second.ToString() + "_" + p_ObjMail.SenderEmailAddress + "_" + subStr;
                    }
                    refpath = refpath + "\\" + path + ".eml";
                }
                else if (Common.Common.Naming_Convention == 10)
                {
                    path = p_ObjMail.SentOn.Year.ToString() + "_" + p_ObjMail.SentOn.Month.ToString() + "_" + p_ObjMail.SentOn.Day.ToString() + "_" + p_ObjMail.SentOn.Hour.ToString() + "_" + p_ObjMail.SentOn.Minute.ToString() + "_" + p_ObjMail.SentOn.Second.ToString() + "_" + p_ObjMail.SenderEmailAddress + "_" + fileName;
                    string strSubjectValidation = refpath + "\\" + path + ".eml";
                    if (strSubjectValidation.Length > 248)
                    {
                        String subStr = p_ObjMail.Subject.Substring(0, Math.Min(8, p_ObjMail.Subject.Length));
                        subStr += "...";
                        path = p_ObjMail.SentOn.Year.ToString() + "_" + p_ObjMail.SentOn.Month.ToString() + "_" + p_ObjMail.SentOn.Day.ToString() + "_" + p_ObjMail.SentOn.Hour.ToString() + "_" + p_ObjMail.SentOn.Minute.ToString() + "_" + p_ObjMail.SentOn.Second.ToString() + "_" + p_ObjMail.SenderEmailAddress + "_" + subStr;
                    }
                    refpath = refpath + "\\" + path + ".eml";
                }
                else if (Common.Common.Naming_Convention == 11)
                {
                    path = p_ObjMail.SentOn.Month.ToString() + "_" + p_ObjMail.SentOn.Day.ToString() + "_" + p_ObjMail.SentOn.Year.ToString() + "_" + p_ObjMail.SentOn.Hour.ToString() + "_" + p_ObjMail.SentOn.Minute.ToString() + "_" + p_ObjMail.SentOn.Second.ToString() + "_" + fileName + "_" + p_ObjMail.SenderEmailAddress;
                    string strSubjectValidation = refpath + "\\" + path + ".eml";
                    if (strSubjectValidation.Length > 248)
                    {
                        String subStr = p_ObjMail.Subject.Substring(0, Math.Min(8, p_ObjMail.Subject.Length));
                        subStr += "...";
                        path = p_ObjMail.SentOn.Month.ToString() + "_" + p_ObjMail.SentOn.Day.ToString() + "_" + p_ObjMail.SentOn.Year.ToString() + "_" + p_ObjMail.SentOn.Hour.ToString() + "_" + p_ObjMail.SentOn.Minute.ToString() + "_" + p_ObjMail.SentOn.Second.ToString() + "_" + subStr + "_" + p_ObjMail.SenderEmailAddress;
                    }
                    refpath = refpath + "\\" + path + ".eml";
                }
                else if (Common.Common.Naming_Convention == 12)
                {
                    path = p_ObjMail.SentOn.Year.ToString() + "_" + p_ObjMail.SentOn.Month.ToString() + "_" + p_ObjMail.SentOn.Day.ToString() + "_" + p_ObjMail.SentOn.Hour.ToString() + "_" + p_ObjMail.SentOn.Minute.ToString() + "_" + p_ObjMail.SentOn.Second.ToString() + "_" + fileName;
                    string strSubjectValidation = refpath + "\\" + path + ".eml";
                    if (strSubjectValidation.Length > 248)
                    {
                        String subStr = p_ObjMail.Subject.Substring(0, Math.Min(8, p_ObjMail.Subject.Length));
                        subStr += "...";
                        path = p_ObjMail.SentOn.Year.ToString() + "_" + p_ObjMail.SentOn.Month.ToString() + "_" + p_ObjMail.SentOn.Day.ToString() + "_" + p_ObjMail.SentOn.Hour.ToString() + "_" + p_ObjMail.SentOn.Minute.ToString() + "_" + p_ObjMail.SentOn.Second.ToString() + "_" + subStr;
                    }
                    refpath = refpath + "\\" + path + ".eml";
                }
                else if (Common.Common.Naming_Convention == 13)
                {
                    if (p_ObjMail.MD5 == null || p_ObjMail.MD5 == "")
                    {
                        byte[] data;
                        using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
                        {
                            data = md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(p_ObjMail.Subject));
                        }

                        var sBuilder = new System.Text.StringBuilder();

                        for (int i = 0; i < data.Length; i++)
                        {
                            sBuilder.Append(data[i].ToString("x2"));
                        }

                        path = sBuilder.ToString();
                    }
                    else
                    {
                        path = p_ObjMail.MD5;
                    }

                    // Conventions 13, 14 and 15 have no length fallback of their own; the checks
                    // after this chain handle an overlong result.
                    refpath = refpath + "\\" + path + ".eml";
                }
                else if (Common.Common.Naming_Convention == 14)
                {
                    String TO = RemoveInvalidChar(p_ObjMail.To.Replace(':', '_').Replace('\\', '_'));
                    String CC = RemoveInvalidChar(p_ObjMail.CC.Replace(':', '_').Replace('\\', '_'));
                    path = p_ObjMail.SenderEmailAddress + "_" + TO + "_" + CC;
                    TO = null;
                    CC = null;

                    refpath = refpath + "\\" + path + ".eml";
                }
                else if (Common.Common.Naming_Convention == 15)
                {
                    Common.Common.AutoIncrement++;
                    path = Common.Common.AutoIncrement.ToString();
                    refpath = refpath + "\\" + path + ".eml";
                }
                else
                {
                    path = fileName;
                    refpath = refpath + "\\" + path + ".eml";
                }

                // Example: a 260-character refpath is 12 over 248, so a 40-character name is cut
                // to 28 and refpath is rebuilt from p_strDestPath and the mail's folder path, not
                // BRASATRO. If the name is no longer than the excess, cutting it cannot help. The
                // file then goes straight under p_strDestPath with a rename event, or, when
                // p_strDestPath itself is 248 or longer, refpath becomes p_strDestPath.
                if (refpath.Length > 248)
                {

                    #region /** It will check the remaining destination path capacity if its less than length of temp subject file name then it will trim the subject name according to remaining desinatioin path capacity **/

                    if (path.Length > (refpath.Length - 248))
                    {
                        path = path.Substring(0, path.Length - (refpath.Length - 248));
                        refpath = p_strDestPath + "\\" + p_ObjMail.m_strFolderPath.Trim(new char[] { '\\' }) + "\\" + path + ".eml";
                    }

                    #endregion

                    #region /** It will check the destination path length if it exceed 240 charecter it will move this file at root directory **/
                    else
                    {
                        if (p_strDestPath.Length < 248)
                        {
                            ExportFileInfo objFileinfo = new ExportFileInfo();
                            objFileinfo.OriginalFileName = refpath;
                            refpath = p_strDestPath + "\\" + path + ".eml";
                            objFileinfo.ChangedFileName = refpath;
                            if (eFileNameChanged != null)
                                eFileNameChanged(objFileinfo);
                        }
                        else
                        {
                            refpath = p_strDestPath;
                        }
                    }
                    #endregion
                }
                #region /** It will increment the file name if the file already exists in the directory **/
                try
                {
                    // A first de-duplication against the path as built so far, so an existing EML
                    // from an earlier run is not overwritten.
                    if (File.Exists(refpath))
                        refpath = getNewFileSequence(refpath);
                }
                catch (Exception ex)
                {
                    Common.MessageConst.m_ExceptionLogger.LogError("WritingManager", "ConvertMailToEml", ex);
                }
                #endregion

                #region /** It will convert the mail item to eml document **/
                try
                {
                    // p_strDestPath is passed as the short folder, so a path still over 242
                    // characters moves into p_strDestPath\CDTPL. The path may change here, so the
                    // existence check is repeated on the result.
                    refpath = GetShortFilePathIfExceedsLongPath(p_strDestPath, refpath);

                    if (File.Exists(refpath))
                    {
                        refpath = getNewFileSequence(refpath);
                    }

                    bool FileCreated = false;
                    // refpath is passed both as the storage folder and as the save path, so the
                    // EML is saved directly at refpath.
                    string CreatedFileName =
                    CreateTemporaryEmlFileWithHtmlBody(p_ObjMail.Body, p_ObjMail.Attachments, refpath, refpath, p_ObjMail.Subject, out FileCreated, p_ObjMail);

                    // A false save becomes an exception so that it goes through the catch, which
                    // reports the failure with the attempted path.
                    if (!FileCreated) throw new IOException("The EML file was not saved: " + refpath);
                    Common.Constants.m_MailCount++;
                    AddSuccessCount(refpath, p_ObjMail);
                }
                catch (Exception ex)
                {
                    Common.MessageConst.m_ExceptionLogger.LogError("WritingManager", "ConvertMailToEml", ex);
                    AddFailureCount(refpath, p_ObjMail);
                }

                // Raised after either outcome with the current total, which grew only if the save
                // succeeded.
                if (onItemFound != null)
                    onItemFound(Common.Constants.m_MailCount);
                #endregion
            }
            catch (Exception ex)
            {
                Common.MessageConst.m_ExceptionLogger.LogError("WritingManager", "ConvertMailToEml", ex);
            }
        }

        /// <summary>
        /// Method is used to create Eml file with body filename.eml
        /// </summary>
        /// <param name="HtmlString"></param>
        /// <param name="Attachments"></param>
        /// <param name="TempStorageFolderPath"></param>
        /// <param name="TemporaryEmlStorageFolderPath"></param>
        /// <param name="FileNameWithoutExtension"></param>
        /// <param name="FileCreated"></param>
        /// <returns></returns>
        internal string CreateTemporaryEmlFileWithHtmlBody(string HtmlString, ArrayList Attachments, string TempStorageFolderPath, string TemporaryEmlStorageFolderPath, string FileNameWithoutExtension, out bool FileCreated, TORTEZA.SysMessagingItems.Mail objMail)
        {
            // Builds an EML with Chilkat.Email from objMail: HTML body, subject, inline images as
            // related parts, To, From, Sender, date, CC and the remaining attachments. It then
            // saves the message to TemporaryEmlStorageFolderPath. It returns that path, and
            // FileCreated holds SaveEml's result. If an exception occurs before the path is
            // recorded, the result is null and FileCreated stays false.
            string TemporaryEmlSavedPath = null;

            Chilkat.Email objEmail = null;

            FileCreated = false;

            try
            {
                #region /** It will create email file using chilkat dll **/
                {
                    objEmail = new Chilkat.Email();

                    //Adding body of Eml file
                    objEmail.AddHtmlAlternativeBody(HtmlString);
                    objEmail.Subject = objMail.Subject;

                    if (objMail.Attachments != null)
                    {


                        foreach (Attachment item in objMail.Attachments)
                        {
                            // Attachments whose file name contains "Inline" are treated as inline
                            // images. The code drops the first six characters, the length of
                            // "Inline", so such names are expected to start with it:
                            // "Inlineimage1.png" becomes "image1.png".
                            if (item.FileName.Contains("Inline"))
                            {
                                string inlineName = Path.GetFileName(item.FileName.Remove(0, 6));
                                // The image is written into the folder of the target EML so
                                // Chilkat can read it from disk. It is linked under "cid:" plus
                                // its ContentID, the form that cid references in an HTML body use.
                                String newTempPath = TemporaryEmlStorageFolderPath.Substring(0, TemporaryEmlStorageFolderPath.LastIndexOf('\\') + 1);
                                File.WriteAllBytes(newTempPath + inlineName, item.AsArray);
                                String rePath = newTempPath + inlineName;
                                string cid = "cid:" + item.ContentID;
                                // The copy on disk is deleted only when Chilkat accepted it;
                                // otherwise the file stays beside the EML.
                                bool RelatedFileAdded = objEmail.AddRelatedFile2(rePath, cid);
                                if (!RelatedFileAdded) { }
                                else
                                {
                                    File.Delete(rePath);
                                    newTempPath = null;
                                    rePath = null;
                                    cid = null;
                                    inlineName = null;
                                }
                            }
                        }
                    }

                    // The To string is used as both the address and the display name.
                    objEmail.AddTo(objMail.To, objMail.To);
                    objEmail.From = objMail.SenderEmailAddress;
                    // The EML date comes from CreationTime, not from SentOn, which the file names
                    // use.
                    objEmail.EmailDate = objMail.CreationTime;
                    objEmail.Sender = objMail.SenderEmailAddress;

                    // CC entries come from Recipients when that list exists, each item's ToString
                    // serving as both address and name. The CC string is used only when Recipients
                    // is null.
                    if (objMail.Recipients != null)
                    {
                        foreach (object strText in objMail.Recipients)
                        {
                            objEmail.AddCC(strText.ToString(), strText.ToString());
                        }
                    }
                    else
                    {
                        objEmail.AddCC(objMail.CC, objMail.CC);
                    }

                    TemporaryEmlSavedPath = TemporaryEmlStorageFolderPath;

                    // Add attachments to save EML File
                    if (objMail.Attachments != null)
                    {
                        foreach (Attachment attachment in objMail.Attachments)
                        {
                            // Inline items were already added as related parts, so only the others
                            // become ordinary attachments, with their bytes taken from AsArray.
                            if (!attachment.FileName.Contains("Inline"))
                            {
                                objEmail.AddDataAttachment(attachment.FileName, attachment.AsArray);
                            }
                        }
                    }

                    // SaveEml returns true on success; ConvertMailToEml checks this result.
                    FileCreated = objEmail.SaveEml(TemporaryEmlSavedPath);
                }
                #endregion
            }
            catch (Exception ex)
            {
                Common.MessageConst.m_ExceptionLogger.LogError("WritingManager", "CreateTemporaryEmlFileWithHtmlBody", ex);
            }
            finally
            {
                if (objEmail != null)
                {
                    objEmail = null;
                }
                HtmlString = null;
                TemporaryEmlStorageFolderPath = null;
                FileNameWithoutExtension = null;
                Attachments = null;
            }
            return TemporaryEmlSavedPath;
        }

        /// <summary>
        /// this method is used to maintai fail count while exporting
        /// </summary>
        /// <param name="f_strDestPath">destination path</param>
        /// <param name="p_ObjMail">Mail Object</param>
        private void AddFailureCount(string f_strDestPath, Mail p_ObjMail)
        {
            // Builds an ItemInfo for a mail that could not be exported and raises
            // onItemExportFailure. The reader and entry IDs are read in their own try, so a mail
            // with a broken ID chain still produces the event, with those fields left unset.
            try
            {
                ItemInfo objItemInfo = new ItemInfo();
                objItemInfo.EmlPath = f_strDestPath;
                objItemInfo.FolderPath = p_ObjMail.FolderPath;
                objItemInfo.Subject = p_ObjMail.Subject;
                try
                {
                    objItemInfo.ReaderID = p_ObjMail.m_objMail_ID.m_objFolderID.m_objMailboxId.m_strReaderID;
                    objItemInfo.ExportedEntryID = p_ObjMail.m_objMailID.GetUniqueID();
                }
                catch (Exception)
                {

                }
                // Items built here are always marked as mail, since this class only exports Mail
                // objects.
                objItemInfo.Type = ItemType.Mail;
                if (onItemExportFailure != null)
                {
                    onItemExportFailure(objItemInfo);
                }
            }
            catch (Exception ex)
            {
                Common.MessageConst.m_ExceptionLogger.LogError("WritingManager", " AddFailureCount", ex);
            }
        }

        /// <summary>
        /// this method is used to count total success mail for exporting
        /// </summary>
        /// <param name="f_strDestPath">destination path</param>
        /// <param name="p_ObjMail">Mail Object</param>
        private void AddSuccessCount(string f_strDestPath, Mail p_ObjMail)
        {
            // Builds the same ItemInfo as AddFailureCount but sends it through
            // AddItemExportSuccess. Callers increment Constants.m_MailCount themselves before
            // calling this.
            try
            {
                ItemInfo objItemInfo = new ItemInfo();
                objItemInfo.EmlPath = f_strDestPath;
                objItemInfo.FolderPath = p_ObjMail.FolderPath;
                objItemInfo.Subject = p_ObjMail.Subject;
                try
                {
                    objItemInfo.ReaderID = p_ObjMail.m_objMail_ID.m_objFolderID.m_objMailboxId.m_strReaderID;
                    objItemInfo.ExportedEntryID = p_ObjMail.m_objMailID.GetUniqueID();
                }
                catch (Exception)
                {

                }
                objItemInfo.Type = ItemType.Mail;
                AddItemExportSuccess(objItemInfo);
            }
            catch (Exception ex)
            {
                Common.MessageConst.m_ExceptionLogger.LogError("WritingManager", " AddSuccessCount", ex);
            }
        }

        /// <summary>
        /// this method is used to add successfully export item to the form view
        /// </summary>
        /// <param name="p_ObjItemInfo">ObjectItemInfo </param>
        private void AddItemExportSuccess(ItemInfo p_ObjItemInfo)
        {
            // The single exit for success notices from both the writer and this class. Listener
            // exceptions are logged and not passed on.
            try
            {
                if (onItemExportSuccess != null)
                {
                    onItemExportSuccess(p_ObjItemInfo);
                }
            }
            catch (Exception ex)
            {
                Common.MessageConst.m_ExceptionLogger.LogError("WritingManager", " AddItemExportSuccess", ex);
            }
        }

        /// <summary>
        /// this method is used to add items to the writer's object
        /// </summary>
        /// <param name="p_CreateParams">CreateParams</param>
        /// <param name="p_ObjFolder">Folder Object</param>
        /// <returns></returns>
        internal bool AddItems(CreateParams p_CreateParams, Folder p_ObjFolder)
        {
            // Passes a prepared CreateParams straight to the writer, skipping AddItem's naming and
            // counting. Returns false when no writer is loaded or the call throws; nothing is
            // counted or reported here.
            try
            {
                if (m_objWriter != null)
                {
                    MailBackup.Common.MessageConst.m_ExceptionLogger.LogError("WritingManager", "AddItems", "Inside writer");
                    return m_objWriter.AddItem(p_ObjFolder, p_CreateParams);
                }
                else
                    Common.MessageConst.m_ExceptionLogger.LogError("WritingManager", "AddItems", "Writer object is null...");
            }
            catch (Exception ex)
            {
                Common.MessageConst.m_ExceptionLogger.LogError("WritingManager", "AddItems", ex);
                return false;
            }
            return false;
        }

        /// <summary>
        /// this method is used to add folder to the writer's object
        /// </summary>
        /// <param name="p_ObjFolder">Folder Object</param>
        internal void AddFolder(Folder p_ObjFolder)
        {
            // Forwards the folder to the writer. With no writer loaded, as for EML, the
            // NullReferenceException is logged and the folder is skipped.
            try
            {
                m_objWriter.AddFolder(p_ObjFolder);
            }
            catch (Exception ex)
            {
                Common.MessageConst.m_ExceptionLogger.LogError("WritingManager", "AddFolder", ex);
            }
        }

        /// <summary>
        /// this method is used to remove invalid charectoer from the string ex. :,*,?,\\,/,.\\,&..etc
        /// </summary>
        /// <param name="strString">String</param>
        /// <returns></returns>
        public static string RemoveInvalidChar(string strString)
        {
            // Treats the input as a backslash-separated path: splits on "\", skips empty segments,
            // replaces every character from Path.GetInvalidFileNameChars with "_" in each segment,
            // and rejoins with single backslashes and no leading one. For example, "\Inbox\\A:B?"
            // becomes "Inbox\A_B_". A null input throws inside the try, and an empty string is
            // returned.
            string methodname = "RemoveInvalidChar";
            string str = "";
            try
            {
                string[] arrStrings = strString.Split(new char[] { '\\' });
                for (int i = 0; i < arrStrings.Length; i++)
                {
                    if (!string.IsNullOrEmpty(arrStrings[i]))
                    {
                        foreach (char c in System.IO.Path.GetInvalidFileNameChars())
                        {
                            arrStrings[i] = arrStrings[i].Replace(c, '_');
                        }
                        // Each kept segment is prefixed with a backslash, and the leading one is
                        // trimmed on return, so the result never starts with "\".
                        str = str + "\\" + arrStrings[i];
                    }
                }
            }
            catch (Exception ex)
            {
                Common.MessageConst.m_ExceptionLogger.LogError("WritingManager", methodname, ex);
            }
            return str.TrimStart(new char[] { '\\' });
        }

        /// <summary>
        /// this method is used to release writer object
        /// </summary>
        internal void ReleaseWriter()
        {
            // Does nothing when no writer was created, as for EML exports.
            if (m_objWriter != null)
                m_objWriter.Release();
        }

    }
}
