namespace MailBackup.Model
{
    /// <summary>
    /// PST is 0 here while it is 2 in ExportType, so a number from one enum cannot be cast directly
    /// to the other.
    /// </summary>
    public enum WriterType
    {
        ///<summary>
        ///PST
        ///</summary>
        PST = 0,
        ///<summary>
        ///EML
        ///</summary>
        EML,
        ///<summary>
        ///MSG
        ///</summary>
        MSG,
        ///<summary>
        ///MBOX
        ///</summary>
        MBOX,
        ///<summary>
        ///PDF
        ///</summary>
        PDF,
    }
}
