using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using LorraLia.Shared.Actions;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using Telegram.Bot;
using Telegram.Bot.Types;
using Telegram.Bot.Types.Enums;
using TordaLor.Native;
using TordaLor.Scaffolding;

namespace LorraLia.AdvancedAuras.Actions.SendToTelegram;

/// <summary>
/// Sends Text to ChatId through the bot that Token names (through Proxy when one is given), formatted by ParseMode;
/// with AttachScreenshot, a screenshot of the window TargetWindow matches goes with it, Text as its caption.
/// </summary>
public sealed class SendToTelegramAction : AuraActionBase<SendToTelegramActionProperties>, ISendToTelegramAction
{
    private readonly IWindowSelector windowSelector;

    public SendToTelegramAction(IWindowSelector windowSelector)
    {
        this.windowSelector = windowSelector.AddTo(Anchors);
    }

    [AuraProperty]
    public WindowMatchExpression TargetWindow
    {
        get => windowSelector.TargetWindow;
        set => windowSelector.TargetWindow = value;
    }

    [AuraProperty]
    public string Text { get; set; }

    [AuraProperty]
    public bool AttachScreenshot { get; set; }

    [AuraProperty]
    public string Token { get; set; }

    [AuraProperty]
    public string ChatId { get; set; }

    [AuraProperty]
    public string Proxy { get; set; }

    [AuraProperty]
    public ParseMode ParseMode { get; set; }

    protected override void VisitLoad(SendToTelegramActionProperties source)
    {
        base.VisitLoad(source);
        Text = source.Text;
        Token = source.Token;
        ChatId = source.ChatId;
        Proxy = source.Proxy;
        ParseMode = Enum.TryParse<ParseMode>(source.ParseMode, ignoreCase: true, out var parseMode) ? parseMode : default;
        TargetWindow = source.TargetWindow;
        AttachScreenshot = source.AttachScreenshot;
    }

    protected override void VisitSave(SendToTelegramActionProperties target)
    {
        base.VisitSave(target);
        target.Text = Text;
        target.Token = Token;
        target.ChatId = ChatId;
        target.Proxy = Proxy;
        target.ParseMode = ParseMode.ToString();
        target.TargetWindow = TargetWindow;
        target.AttachScreenshot = AttachScreenshot;
    }

    protected override async Task ExecuteInternal(CancellationToken cancellationToken)
    {
        using var httpClient = string.IsNullOrEmpty(Proxy)
            ? new HttpClient()
            : new HttpClient(new HttpClientHandler { Proxy = new WebProxy(Proxy), UseProxy = true });
        var bot = new TelegramBotClient(Token, httpClient, cancellationToken);
        var window = AttachScreenshot ? windowSelector.ActiveWindow : null;
        if (window == null)
        {
            await bot.SendMessage(ChatId, Text, parseMode: ParseMode, cancellationToken: cancellationToken);
            return;
        }

        using var screenshot = UnsafeNative.GetWindowImageViaCopyFromScreen(window.Handle, Rectangle.Empty);
        using var image = new MemoryStream();
        screenshot.Save(image, ImageFormat.Png);
        image.Position = 0;
        await bot.SendPhoto(ChatId, InputFile.FromStream(image, "screenshot.png"), caption: Text, parseMode: ParseMode, cancellationToken: cancellationToken);
    }
}
