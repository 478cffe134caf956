/*
 * Holds sixteen values, named for environment settings such as directories, modes, startup
 * arguments and the executable path, in one immutable object whose field types are each a separate
 * generic parameter. The constructor is the only place the values are set; the getters only read
 * them back. Equals and GetHashCode walk all sixteen fields in the same order through
 * EqualityComparer<T>.Default, so two instances with equal field values compare equal and hash
 * alike, as a dictionary or hash set needs. ToString passes the same fields, in the same order, to
 * a format string fetched from ResourceStrings by numeric key.
 */
using System.Collections.Generic;
using System.Diagnostics;

/// <summary>
/// Each field has its own type parameter, so the caller chooses every type at construction.
/// Equality only holds between instances with the exact same sixteen type arguments, because the
/// cast in Equals targets this closed generic type.
/// </summary>
internal sealed class AppEnvironment<TAppName, TProfile, TIsAutostart, TAutostartFlag, TAppSupportMail, TAppDomainDirectory, TRoamingAppDataDirectory, TLocalAppDataDirectory, TAppDataDirectory, TTempDirectory, TShowUpdater, TStartupArgs, TIsSafeMode, TIsAdminMode, TApplicationExecutablePath, TApplicationExecutableName>
{
    /// <summary>
    /// Each backing field is hidden from the debugger's variable view, so only the matching public
    /// property is shown and no value appears twice.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TAppName appName;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TProfile profile;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TIsAutostart isAutostart;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TAutostartFlag autostartFlag;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TAppSupportMail appSupportMail;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TAppDomainDirectory appDomainDirectory;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TRoamingAppDataDirectory roamingAppDataDirectory;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TLocalAppDataDirectory localAppDataDirectory;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TAppDataDirectory appDataDirectory;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TTempDirectory tempDirectory;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TShowUpdater showUpdater;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TStartupArgs startupArgs;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TIsSafeMode isSafeMode;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TIsAdminMode isAdminMode;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TApplicationExecutablePath applicationExecutablePath;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TApplicationExecutableName applicationExecutableName;
    /// <summary>
    /// Every property has only a getter over a readonly field, so an instance cannot change after
    /// construction and its hash code stays stable while it is held in a hash-based collection.
    /// </summary>
    public TAppName AppName
    {
        get
        {
            return appName;
        }
    }

    public TProfile Profile
    {
        get
        {
            return profile;
        }
    }

    public TIsAutostart IsAutostart
    {
        get
        {
            return isAutostart;
        }
    }

    public TAutostartFlag AutostartFlag
    {
        get
        {
            return autostartFlag;
        }
    }

    public TAppSupportMail AppSupportMail
    {
        get
        {
            return appSupportMail;
        }
    }

    public TAppDomainDirectory AppDomainDirectory
    {
        get
        {
            return appDomainDirectory;
        }
    }

    public TRoamingAppDataDirectory RoamingAppDataDirectory
    {
        get
        {
            return roamingAppDataDirectory;
        }
    }

    public TLocalAppDataDirectory LocalAppDataDirectory
    {
        get
        {
            return localAppDataDirectory;
        }
    }

    public TAppDataDirectory AppDataDirectory
    {
        get
        {
            return appDataDirectory;
        }
    }

    public TTempDirectory TempDirectory
    {
        get
        {
            return tempDirectory;
        }
    }

    public TShowUpdater ShowUpdater
    {
        get
        {
            return showUpdater;
        }
    }

    public TStartupArgs StartupArgs
    {
        get
        {
            return startupArgs;
        }
    }

    public TIsSafeMode IsSafeMode
    {
        get
        {
            return isSafeMode;
        }
    }

    public TIsAdminMode IsAdminMode
    {
        get
        {
            return isAdminMode;
        }
    }

    public TApplicationExecutablePath ApplicationExecutablePath
    {
        get
        {
            return applicationExecutablePath;
        }
    }

    public TApplicationExecutableName ApplicationExecutableName
    {
        get
        {
            return applicationExecutableName;
        }
    }

    /// <summary>
    /// The debugger does not step into this constructor. It stores each argument as given, without
    /// checks, so null values are kept and are later handled by Equals, GetHashCode and ToString.
    /// </summary>
    [DebuggerHidden]
    public AppEnvironment(TAppName appName, TProfile profile, TIsAutostart isAutostart, TAutostartFlag autostartFlag, TAppSupportMail appSupportMail, TAppDomainDirectory appDomainDirectory, TRoamingAppDataDirectory roamingAppDataDirectory, TLocalAppDataDirectory localAppDataDirectory, TAppDataDirectory appDataDirectory, TTempDirectory tempDirectory, TShowUpdater showUpdater, TStartupArgs startupArgs, TIsSafeMode isSafeMode, TIsAdminMode isAdminMode, TApplicationExecutablePath applicationExecutablePath, TApplicationExecutableName applicationExecutableName)
    {
        this.appName = appName;
        this.profile = profile;
        this.isAutostart = isAutostart;
        this.autostartFlag = autostartFlag;
        this.appSupportMail = appSupportMail;
        this.appDomainDirectory = appDomainDirectory;
        this.roamingAppDataDirectory = roamingAppDataDirectory;
        this.localAppDataDirectory = localAppDataDirectory;
        this.appDataDirectory = appDataDirectory;
        this.tempDirectory = tempDirectory;
        this.showUpdater = showUpdater;
        this.startupArgs = startupArgs;
        this.isSafeMode = isSafeMode;
        this.isAdminMode = isAdminMode;
        this.applicationExecutablePath = applicationExecutablePath;
        this.applicationExecutableName = applicationExecutableName;
    }

    [DebuggerHidden]
    public override bool Equals(object obj)
    {
        // The as cast yields null when obj is null, of another class, or of this class with
        // different type arguments, and each of those cases ends in false below.
        AppEnvironment<TAppName, TProfile, TIsAutostart, TAutostartFlag, TAppSupportMail, TAppDomainDirectory, TRoamingAppDataDirectory, TLocalAppDataDirectory, TAppDataDirectory, TTempDirectory, TShowUpdater, TStartupArgs, TIsSafeMode, TIsAdminMode, TApplicationExecutablePath, TApplicationExecutableName> other = obj as AppEnvironment<TAppName, TProfile, TIsAutostart, TAutostartFlag, TAppSupportMail, TAppDomainDirectory, TRoamingAppDataDirectory, TLocalAppDataDirectory, TAppDataDirectory, TTempDirectory, TShowUpdater, TStartupArgs, TIsSafeMode, TIsAdminMode, TApplicationExecutablePath, TApplicationExecutableName>;
        // With no == overload on this class, this is a reference comparison. Passing the same
        // instance returns true at once without comparing fields.
        if (this == other)
        {
            return true;
        }

        // Fields are compared in declaration order and the && chain stops at the first mismatch.
        // The default comparer treats two nulls as equal and a null against a non-null as unequal,
        // so null fields need no separate check.
        if (other != null && EqualityComparer<TAppName>.Default.Equals(appName, other.appName) && EqualityComparer<TProfile>.Default.Equals(profile, other.profile) && EqualityComparer<TIsAutostart>.Default.Equals(isAutostart, other.isAutostart) && EqualityComparer<TAutostartFlag>.Default.Equals(autostartFlag, other.autostartFlag) && EqualityComparer<TAppSupportMail>.Default.Equals(appSupportMail, other.appSupportMail) && EqualityComparer<TAppDomainDirectory>.Default.Equals(appDomainDirectory, other.appDomainDirectory) && EqualityComparer<TRoamingAppDataDirectory>.Default.Equals(roamingAppDataDirectory, other.roamingAppDataDirectory) && EqualityComparer<TLocalAppDataDirectory>.Default.Equals(localAppDataDirectory, other.localAppDataDirectory) && EqualityComparer<TAppDataDirectory>.Default.Equals(appDataDirectory, other.appDataDirectory) && EqualityComparer<TTempDirectory>.Default.Equals(tempDirectory, other.tempDirectory) && EqualityComparer<TShowUpdater>.Default.Equals(showUpdater, other.showUpdater) && EqualityComparer<TStartupArgs>.Default.Equals(startupArgs, other.startupArgs) && EqualityComparer<TIsSafeMode>.Default.Equals(isSafeMode, other.isSafeMode) && EqualityComparer<TIsAdminMode>.Default.Equals(isAdminMode, other.isAdminMode) && EqualityComparer<TApplicationExecutablePath>.Default.Equals(applicationExecutablePath, other.applicationExecutablePath))
        {
            // The last field decides the result once all fifteen earlier fields have matched.
            return EqualityComparer<TApplicationExecutableName>.Default.Equals(applicationExecutableName, other.applicationExecutableName);
        }

        return false;
    }

    [DebuggerHidden]
    public override int GetHashCode()
    {
        // Starting from the seed times the multiplier, each field's hash is added and the total is
        // multiplied again before the next field. With two fields this would be (seed*M + h1)*M +
        // h2, and the same pattern runs through all sixteen. As a result, swapping two field
        // values usually changes the hash, and a null field adds 0 from the default comparer.
        return (((((((((((((((unchecked(-1988631483 * -1521134295) + EqualityComparer<TAppName>.Default.GetHashCode(appName)) * -1521134295 + EqualityComparer<TProfile>.Default.GetHashCode(profile)) * -1521134295 + EqualityComparer<TIsAutostart>.Default.GetHashCode(isAutostart)) * -1521134295 + EqualityComparer<TAutostartFlag>.Default.GetHashCode(autostartFlag)) * -1521134295 + EqualityComparer<TAppSupportMail>.Default.GetHashCode(appSupportMail)) * -1521134295 + EqualityComparer<TAppDomainDirectory>.Default.GetHashCode(appDomainDirectory)) * -1521134295 + EqualityComparer<TRoamingAppDataDirectory>.Default.GetHashCode(roamingAppDataDirectory)) * -1521134295 + EqualityComparer<TLocalAppDataDirectory>.Default.GetHashCode(localAppDataDirectory)) * -1521134295 + EqualityComparer<TAppDataDirectory>.Default.GetHashCode(appDataDirectory)) * -1521134295 + EqualityComparer<TTempDirectory>.Default.GetHashCode(tempDirectory)) * -1521134295 + EqualityComparer<TShowUpdater>.Default.GetHashCode(showUpdater)) * -1521134295 + EqualityComparer<TStartupArgs>.Default.GetHashCode(startupArgs)) * -1521134295 + EqualityComparer<TIsSafeMode>.Default.GetHashCode(isSafeMode)) * -1521134295 + EqualityComparer<TIsAdminMode>.Default.GetHashCode(isAdminMode)) * -1521134295 + EqualityComparer<TApplicationExecutablePath>.Default.GetHashCode(applicationExecutablePath)) * -1521134295 + EqualityComparer<TApplicationExecutableName>.Default.GetHashCode(applicationExecutableName);
    }

    [DebuggerHidden]
    public override string ToString()
    {
        string result = ResourceStrings.GetString(29695);
        // Each field is turned into text only when it is non-null, which avoids a
        // NullReferenceException. A null field is passed on as null.
        object[] args = new object[16]
        {
            appName != null ? appName.ToString() : null,
            profile != null ? profile.ToString() : null,
            isAutostart != null ? isAutostart.ToString() : null,
            autostartFlag != null ? autostartFlag.ToString() : null,
            appSupportMail != null ? appSupportMail.ToString() : null,
            appDomainDirectory != null ? appDomainDirectory.ToString() : null,
            roamingAppDataDirectory != null ? roamingAppDataDirectory.ToString() : null,
            localAppDataDirectory != null ? localAppDataDirectory.ToString() : null,
            appDataDirectory != null ? appDataDirectory.ToString() : null,
            tempDirectory != null ? tempDirectory.ToString() : null,
            showUpdater != null ? showUpdater.ToString() : null,
            startupArgs != null ? startupArgs.ToString() : null,
            isSafeMode != null ? isSafeMode.ToString() : null,
            isAdminMode != null ? isAdminMode.ToString() : null,
            applicationExecutablePath != null ? applicationExecutablePath.ToString() : null,
            applicationExecutableName != null ? applicationExecutableName.ToString() : null
        };
        // A null provider makes string.Format use the current culture, and null arguments are
        // written as empty text in their placeholders.
        return string.Format(null, result, args);
    }
}
