using System;
using WindowsHook;

namespace TordaLor.Native;

internal interface IHookStatusProvider
{
	IObservable<IKeyboardMouseEvents> System { get; }
	IObservable<IKeyboardMouseEvents> Application { get; }
	bool SystemHookIsActive { get; }
	bool AppHookIsActive { get; }
}
