/*
 * Keeps the application's version, identity, sign-in and update details as bindable properties.
 * Each setter writes its field and then reports the change through StoreBase's OnPropertyChanged.
 */
using System.Reflection;
using System.Security;
using Taltatia.RemoteAccess.App.Stores.Base;

namespace Taltatia.RemoteAccess.App.Stores;

internal class ApplicationInfoStore : StoreBase
{
    #region Private members

    /// <summary>
    /// Read once when the store is created, from the running assembly's version. It becomes an
    /// empty string when the assembly has no version, and it has no setter.
    /// </summary>
    private readonly string applicationVersion =
        Assembly.GetExecutingAssembly().GetName().Version?.ToString() ?? "";

    private string name = string.Empty;

    private string kswid = string.Empty;

    /// <summary>
    /// Starts true, so integrated sign-in is the default until it is set false.
    /// </summary>
    private bool integrated = true;

    private string username = string.Empty;

    /// <summary>
    /// Starts as an empty SecureString rather than null, so Password can be read before any
    /// assignment.
    /// </summary>
    private SecureString password = new();

    private bool canBeUpdated;

    private string downloadPath = string.Empty;

    #endregion

    #region Public members

    public string ApplicationVersion => applicationVersion;

    public string Name
    {
        get => name;
        set
        {
            name = value;
            // There is no equality check, so every assignment notifies listeners, even when the
            // value is unchanged.
            OnPropertyChanged(nameof (Name));
        }
    }

    public string KSWID
    {
        get => kswid;
        set
        {
            kswid = value;
            OnPropertyChanged(nameof (KSWID));
        }
    }

    public bool Integrated
    {
        get => integrated;
        set
        {
            integrated = value;
            OnPropertyChanged(nameof (Integrated));
        }
    }

    public string Username
    {
        get => username;
        set
        {
            username = value;
            OnPropertyChanged(nameof (Username));
        }
    }

    public SecureString Password
    {
        get => password;
        set
        {
            password = value;
            OnPropertyChanged(nameof (Password));
        }
    }

    public bool CanBeUpdated
    {
        get => canBeUpdated;
        set
        {
            canBeUpdated = value;
            OnPropertyChanged(nameof (CanBeUpdated));
        }
    }

    public string DownloadPath
    {
        get => downloadPath;
        set
        {
            downloadPath = value;
            OnPropertyChanged(nameof (DownloadPath));
        }
    }

    #endregion
}
