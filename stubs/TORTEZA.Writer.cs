// Stand-in for the maker's writer contracts TORTEZA.Writer / .Writer.SysWriterCommon /
// .Export.WriterCommon (not served): what the program hands to a plug-in writer (PST, MBOX, MSG,
// PDF) and what a writer reports back.
// FileProtection.DecryptXMLFile DECODES NOTHING (owner's rule): the writer list it would open is a
// resource the program hides, so it returns null, WritingManager finds no writer in it, and those
// export formats stop there. EML export needs no writer.
using System;
using TORTEZA.SysMessagingItems;

namespace TORTEZA.Writer
{
    public class ExportFileInfo
    {
        public string OriginalFileName;
        public string ChangedFileName;
    }

    /// <summary>Mail and Email name the same item type: one value.</summary>
    public enum ItemType { Mail = 0, Email = Mail }

    public class ItemInfo
    {
        public string EmlPath;
        public string FolderPath;
        public string Subject;
        public string ReaderID;
        public string ExportedEntryID;
        public ItemType Type;
    }

    public class CreateParams
    {
        public GenericMessageItem objGenericMsgItem;
        public string DestinationFileNameWithoutExtension;
        public string DestinationFolderPath;
        public string ShortFolderPath;
        public string TempStorageFolderPath;
        public TORTEZA.Writer.SysWriterCommon.PDFSettings pdfPageDetails;
    }
}

namespace TORTEZA.Writer.SysWriterCommon
{
    public delegate void ExportFailure(ItemInfo p_objItemInfo);
    public delegate void ExportSuccess(ItemInfo p_objItemInfo);
    public delegate void ExportFileNameChanged(ExportFileInfo p_objExportFileInfo);

    public interface IWriter
    {
        bool DiskFullContinue { get; set; }
        bool AddItem(Folder p_objFolder, CreateParams p_objCreateParams);
        void AddFolder(Folder p_objFolder);
        void Release();
        event ExportFailure OnExportFailure;
        event ExportSuccess OnExportSuccess;
        event ExportFileNameChanged onExportFileNameChanged;
    }

    public enum Mode { Create, Update }

    public class CreateWriterParams
    {
        public Mode objMode;
        public string p_strPath;
        public long SizeLimit;
    }

    public class PDFSettings
    {
        public string Paper_Size;
        public string Top_Margin;
        public string Bottom_Margin;
        public string Left_Margin;
        public string Right_Margin;
        public string Paper_Orientation;
    }

    /// <summary>Decodes nothing (see the top of this file).</summary>
    public class FileProtection
    {
        public string DecryptXMLFile(string p_strFilePath)
        {
            return null;
        }
    }
}

namespace TORTEZA.Export.WriterCommon { internal static class NamespaceAnchor { } }
