namespace DbArchiveIndexMgr.Presentation
{
    /// <summary>
    /// Enter was pressed in a search panel's value box.
    /// </summary>
    public delegate void OnEnterKeyPressed();
}
