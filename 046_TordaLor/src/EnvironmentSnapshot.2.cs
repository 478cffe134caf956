/// <summary>
/// Immutable value holder: every field is set once in the constructor, and equality and hashing are
/// computed from all five values.
/// </summary>
internal sealed class EnvironmentSnapshot<TMachineName, TUserName, TWorkingSet, TSystemDirectory, TUserInteractive>
{
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly TMachineName ___MachineName;
    
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly TUserName ___UserName;
    
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly TWorkingSet ___WorkingSet;
    
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly TSystemDirectory ___SystemDirectory;
    
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly TUserInteractive ___UserInteractive;

    /// <summary>
    /// Gets a value indicating the machine name.
    /// </summary>
    public TMachineName MachineName => this.___MachineName;

    /// <summary>
    /// Gets a value indicating the user name.
    /// </summary>
    public TUserName UserName => this.___UserName;

    /// <summary>
    /// Gets a value indicating the working set.
    /// </summary>
    public TWorkingSet WorkingSet => this.___WorkingSet;

    /// <summary>
    /// Gets a value indicating the system directory.
    /// </summary>
    public TSystemDirectory SystemDirectory => this.___SystemDirectory;

    /// <summary>
    /// Gets a value indicating whether the process runs in interactive mode.
    /// </summary>
    public TUserInteractive UserInteractive => this.___UserInteractive;

    /// <summary>
    /// Initializes a new instance of the class.
    /// </summary>
    /// <param name="MachineName">The machine name.</param>
    /// <param name="UserName">The user name.</param>
    /// <param name="WorkingSet">The working set.</param>
    /// <param name="SystemDirectory">The system directory.</param>
    /// <param name="UserInteractive">Whether the process runs in interactive mode.</param>
    [global::System.Diagnostics.DebuggerHidden]
    public EnvironmentSnapshot(TMachineName MachineName, TUserName UserName, TWorkingSet WorkingSet, TSystemDirectory SystemDirectory, TUserInteractive UserInteractive)
    {
        // The constructor only stores the arguments as given. Nothing is checked, so null, empty
        // or default values are kept and later compared and printed as they are.
        this.___MachineName = MachineName;
        this.___UserName = UserName;
        this.___WorkingSet = WorkingSet;
        this.___SystemDirectory = SystemDirectory;
        this.___UserInteractive = UserInteractive;
    }

    /// <summary>
    /// Checks that two instances are equal
    /// </summary>
    /// <param name="obj">Another instance to compare to.</param>
    /// <returns>True if both instances are equal; false otherwise.</returns>
    [global::System.Diagnostics.DebuggerHidden]
    public override bool Equals(object obj)
    {
        // The "as" cast yields null for null or for any other type, including the same generic
        // class closed over different type arguments. Such objects are never equal to this one.
        var other = obj as EnvironmentSnapshot<TMachineName, TUserName, TWorkingSet, TSystemDirectory, TUserInteractive>;
        // The reference check comes first, so an instance always equals itself. The && chain stops
        // at the first member that differs, in declaration order. Each member is compared with
        // EqualityComparer<T>.Default, so two null members count as equal.
        if (!((object)this == (object)other || other != null && global::System.Collections.Generic.EqualityComparer<TMachineName>.Default.Equals(this.___MachineName, other.___MachineName)
                && global::System.Collections.Generic.EqualityComparer<TUserName>.Default.Equals(this.___UserName, other.___UserName)
                && global::System.Collections.Generic.EqualityComparer<TWorkingSet>.Default.Equals(this.___WorkingSet, other.___WorkingSet)
                && global::System.Collections.Generic.EqualityComparer<TSystemDirectory>.Default.Equals(this.___SystemDirectory, other.___SystemDirectory)
                && global::System.Collections.Generic.EqualityComparer<TUserInteractive>.Default.Equals(this.___UserInteractive, other.___UserInteractive)))
            return false;
        return true;
    }

    /// <summary>
    /// Calculates a HashCode value for current instance.
    /// </summary>
    /// <returns>HashCode for current instance.</returns>
    [global::System.Diagnostics.DebuggerHidden]
    public override int GetHashCode()
    {
        // Multiplying overflows int on almost every call. The unchecked block keeps it wrapping
        // instead of throwing when the project is built with overflow checking on.
        unchecked
        {
            // Each instance type starts from its own seed, so holders of different kinds with the
            // same values usually hash differently. Every member compared in Equals must also be
            // mixed in here. Otherwise equal instances could produce different hashes.
            int hash = 264883562;
            // Each step is hash = hash * -1521134295 + memberHash. The order matters, so swapping
            // two member values usually changes the result.
            hash = hash * -1521134295 + global::System.Collections.Generic.EqualityComparer<TMachineName>.Default.GetHashCode(this.___MachineName);
            hash = hash * -1521134295 + global::System.Collections.Generic.EqualityComparer<TUserName>.Default.GetHashCode(this.___UserName);
            hash = hash * -1521134295 + global::System.Collections.Generic.EqualityComparer<TWorkingSet>.Default.GetHashCode(this.___WorkingSet);
            hash = hash * -1521134295 + global::System.Collections.Generic.EqualityComparer<TSystemDirectory>.Default.GetHashCode(this.___SystemDirectory);
            hash = hash * -1521134295 + global::System.Collections.Generic.EqualityComparer<TUserInteractive>.Default.GetHashCode(this.___UserInteractive);
            return hash;
        }
    }

    /// <summary>
    /// Formats this instance as string
    /// </summary>
    /// <returns>Printable string with this instance contents.</returns>
    [global::System.Diagnostics.DebuggerHidden]
    public override string ToString()
    {
        // The format text comes from a resource, and members fill its placeholders in declaration
        // order, so it must accept five arguments. A null member is passed as a null string, and
        // string.Format prints that as nothing instead of throwing.
        return string.Format(null, StringResources.GetString(35154), this.___MachineName?.ToString(), this.___UserName?.ToString(), this.___WorkingSet?.ToString(), this.___SystemDirectory?.ToString(), this.___UserInteractive?.ToString());
    }
}
