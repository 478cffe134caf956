/*
 * Forms the base for sound library sources, which list source names and load resource bytes by
 * name. It also provides helpers that build candidate file names from a set of default sound
 * extensions.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using TordaLor.Scaffolding;
namespace TordaLor.Audio.Services;

internal abstract class SoundLibrarySourceBase : global::TordaLor.Scaffolding.DisposableReactiveObject, global::TordaLor.Audio.Services.ISoundLibrarySource
{
	public abstract global::System.Collections.ObjectModel.ReadOnlyObservableCollection<global::System.String> SourceName
	{
		get;
	}

	public abstract global::System.Boolean TryToLoadSourceByName(global::System.String name, out global::System.Byte[] resourceData);

	protected global::System.Collections.Generic.ISet<global::System.String> GetDefaultSoundExtensions()
	{
		// A new set is built on every call, so a caller can change it without affecting other
		// callers.
		return new HashSet<string>(new global::System.String[2]
		{
			global::ResourceStrings.whexncvimy(23041),
			global::ResourceStrings.whexncvimy(23050)
		});
	}

	protected global::System.Collections.Generic.ISet<global::System.String> GetNamesWithExtensions(global::System.String baseFileName)
	{
		// Path.ChangeExtension swaps out any existing extension, so "alert.old" becomes "alert"
		// with each default extension; the result holds at most two names.
		return new HashSet<string>(GetDefaultSoundExtensions().Select(extension => Path.ChangeExtension(baseFileName, extension)));
	}
}
