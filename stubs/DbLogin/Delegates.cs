// Stand-in for the DbLogin client library (DbLoginLib): its delegates.

/// <summary>
/// Status text from the sign-in service. Outside any namespace, so that callers importing
/// System.Data get this one rather than System.Data.UpdateStatus.
/// </summary>
public delegate void UpdateStatus(string message);

namespace DbLoginLib.Util
{
    public delegate void ChangeEnvironment(string envName);

    public delegate void ChangeLanguage(string cultureName);
}
