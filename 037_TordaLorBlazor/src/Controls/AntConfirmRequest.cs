namespace TordaLor.Blazor.Controls;

/// <summary>
/// A confirmation a view model asks the view to show.
/// </summary>
public sealed record AntConfirmRequest;
