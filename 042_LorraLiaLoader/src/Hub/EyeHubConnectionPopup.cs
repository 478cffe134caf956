using TordaLor.Scaffolding;

namespace LorraLia.Loader.Hub
{
    /// <summary>
    /// Whether the hub login popup is open; its two commands open and close it.
    /// </summary>
    public sealed class EyeHubConnectionPopup : DisposableReactiveObject, IEyeHubConnectionPopup
    {
        private bool loginIsOpen;

        public EyeHubConnectionPopup()
        {
            OpenPopupCommand = CommandWrapper.Create(() => LoginIsOpen = true);
            ClosePopupCommand = CommandWrapper.Create(() => LoginIsOpen = false);
        }

        public bool LoginIsOpen
        {
            get => loginIsOpen;
            private set => RaiseAndSetIfChanged(ref loginIsOpen, value);
        }

        public ICommandWrapper OpenPopupCommand { get; }

        public ICommandWrapper ClosePopupCommand { get; }
    }
}
