namespace TordaLor.Squirrel.Updater
{
    /// <summary>
    /// Handles the events the updater starts the application with; created once at start-up.
    /// </summary>
    internal interface ISquirrelEventsHandler
    {
    }
}
