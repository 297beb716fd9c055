namespace DbArchiveIndexMgr.Presentation
{
    /// <summary>
    /// What the display form is doing with the entry: nothing, editing its tags, copying or
    /// moving it to another document type.
    /// </summary>
    public enum STATUS { None, EditTag, Copy, Move }
}
