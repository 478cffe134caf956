using System.Windows.Controls;

namespace TordaLor.UI;

/// <summary>
/// Base of the templated controls whose state lives in dependency properties.
/// </summary>
public abstract class ReactiveControl : Control
{
}
