/*
 * Builds and shows the updater window, binding it to a view model made from the factories passed
 * to the constructor.
 */
using TordaLor.Native;
using TordaLor.Prism;

namespace TordaLor.Squirrel.Updater
{
    internal sealed partial class UpdaterWindowDisplayer : IUpdaterWindowDisplayer
    {
        /// <summary>
        /// Takes the window's controller and the updater arguments, and produces the view model.
        /// </summary>
        private readonly IFactory<IUpdaterWindowViewModel, IWindowViewController, UpdaterWindowArgs> viewModelFactory;
        private readonly IFactory<UpdaterWindow> updaterWindowFactory;

        public UpdaterWindowDisplayer(
            IFactory<IUpdaterWindowViewModel, IWindowViewController, UpdaterWindowArgs> viewModelFactory,
            IFactory<UpdaterWindow> updaterWindowFactory)
        {
            this.viewModelFactory = viewModelFactory;
            this.updaterWindowFactory = updaterWindowFactory;
        }

        /// <summary>
        /// A new updater window, its view model created over the window (its controller) and the arguments.
        /// </summary>
        public void Show(UpdaterWindowArgs args)
        {
            var window = updaterWindowFactory.Create();
            // The window is passed as its own controller, so the view model acts on the same
            // window it is bound to. DataContext is set before Show, so the bindings resolve on
            // first display.
            window.DataContext = viewModelFactory.Create(window, args);
            window.Show();
        }
    }
}
