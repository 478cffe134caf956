/*
 * Popup contract: a LoginIsOpen flag plus commands that open and close it.
 */
using TordaLor.Scaffolding;

namespace LorraLia.Loader.Hub
{
    public interface IEyeHubConnectionPopup
    {
        bool LoginIsOpen { get; }

        ICommandWrapper OpenPopupCommand { get; }

        ICommandWrapper ClosePopupCommand { get; }
    }
}
