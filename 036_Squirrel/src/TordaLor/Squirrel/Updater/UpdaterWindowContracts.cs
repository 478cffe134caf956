namespace TordaLor.Squirrel.Updater
{
    /// <summary>
    /// Shows the updater window.
    /// </summary>
    internal interface IUpdaterWindowDisplayer
    {
        void Show(UpdaterWindowArgs args);
    }

    /// <summary>
    /// View model of the updater window.
    /// </summary>
    internal interface IUpdaterWindowViewModel
    {
    }

    /// <summary>
    /// What the updater window is opened with.
    /// </summary>
    internal sealed record UpdaterWindowArgs;
}
