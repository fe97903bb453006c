namespace SetVistaPermissions
{
    /// <summary>
    /// What automation mode does, as chosen by AutomateApp.Initialize from its argument.
    /// </summary>
    public enum AutomateAction
    {
        None,
        Default,
        FromFile
    }
}
