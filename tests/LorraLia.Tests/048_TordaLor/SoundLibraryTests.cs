using TordaLor.Resources.Notifications;
using Xunit;

namespace LorraLia.Tests.TordaLorNative;

public class SoundLibraryTests
{
    [Fact]
    public void UnknownSoundIsNotFound()
    {
        var library = new EmbeddedSoundLibrarySource();

        Assert.False(library.TryToLoadSourceByName("no-such-sound", out var data));
        Assert.Null(data);
    }
}
