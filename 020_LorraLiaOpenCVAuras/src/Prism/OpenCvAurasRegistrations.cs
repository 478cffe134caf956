using LorraLia.OpenCVAuras.Nodes.ColorCheck;
using LorraLia.OpenCVAuras.Nodes.ImageSearch;
using LorraLia.OpenCVAuras.Nodes.MLFindClass;
using LorraLia.OpenCVAuras.Nodes.MLSearch;
using LorraLia.OpenCVAuras.Services;
using LorraLia.OpenCVAuras.Triggers.ColorSearch;
using LorraLia.OpenCVAuras.Triggers.ImageSearch;
using LorraLia.OpenCVAuras.Triggers.MLSearch;
using LorraLia.OpenCVAuras.Triggers.TextSearch;
using LorraLia.OpenCVAuras.Triggers.WindowCapture;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using Unity;
using Unity.Extension;

namespace LorraLia.OpenCVAuras.Prism;

/// <summary>
/// Registers the window capture, the text recognition engines and the computer-vision triggers and nodes, so they
/// are created from their stored properties.
/// </summary>
public class OpenCvAurasRegistrations : UnityContainerExtension
{
    protected override void Initialize()
    {
        Container.RegisterSingleton<IWindowImageCapture, DesktopDuplicationWindowCapture>();
        Container.RegisterSingleton<IRecognitionEngineProvider, RecognitionEngineProvider>();
        // Built by factories: the triggers' WPF-typed members (colours, images) stay unread until a caller uses them.
        Container
            .RegisterFactory<WindowCaptureTrigger>(x => new WindowCaptureTrigger(x.Resolve<IWindowSelector>(), x.Resolve<IWindowImageCapture>(), x.Resolve<IComplexPositionModel>()))
            .RegisterFactory<ColorSearchTrigger>(x => new ColorSearchTrigger(x.Resolve<IWindowSelector>(), x.Resolve<IWindowImageCapture>(), x.Resolve<IComplexPositionModel>()))
            .RegisterFactory<ImageSearchTrigger>(x => new ImageSearchTrigger(x.Resolve<IWindowSelector>(), x.Resolve<IWindowImageCapture>(), x.Resolve<IComplexPositionModel>()))
            .RegisterFactory<MLSearchTrigger>(x => new MLSearchTrigger(x.Resolve<IWindowSelector>(), x.Resolve<IWindowImageCapture>(), x.Resolve<IComplexPositionModel>()))
            .RegisterFactory<TextSearchTrigger>(x => new TextSearchTrigger(x.Resolve<IWindowSelector>(), x.Resolve<IWindowImageCapture>(), x.Resolve<IComplexPositionModel>(), x.Resolve<IRecognitionEngineProvider>()));

        var registrator = Container.Resolve<IAuraRegistrator>();
        registrator.Register<WindowCaptureTrigger>();
        registrator.Register<ColorSearchTrigger>();
        registrator.Register<ImageSearchTrigger>();
        registrator.Register<TextSearchTrigger>();
        registrator.Register<MLSearchTrigger>();
        registrator.Register<ColorCheckNode>();
        registrator.Register<ImageSearchNode>();
        registrator.Register<MLSearchNode>();
        registrator.Register<MLFindClassNode>();
    }
}
