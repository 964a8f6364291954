namespace MailBackup.Common
{
    /// <summary>
    /// Identifies which item type is being downloaded. NONE (0) means no type is set, and the other
    /// values match the six selectable item types kept in History.
    /// </summary>
    public enum DOWNLOAD_TYPE
    {
        ///<summary>
        ///NONE
        ///</summary>
        NONE = 0,
        ///<summary>
        ///EMAIL
        ///</summary>
        EMAIL = 1,
        ///<summary>
        ///CALENDER
        ///</summary>
        CALENDER = 2,
        ///<summary>
        ///CONTACT
        ///</summary>
        CONTACT = 3,
        ///<summary>
        ///DOCUMENT
        ///</summary>
        DOCUMENT = 4,
        ///<summary>
        ///TASK
        ///</summary>
        TASK = 5,
        ///<summary>
        ///NOTES
        ///</summary>
        NOTES = 6
    }
}
