/*
 * Plain class exposing a get-only RazorTestClass property.
 */
using System.Reactive.Linq;
using TordaLor.Scaffolding;

namespace LorraLia.Blazor.Controls;

public class RazorTestClassHolder
{
    public RazorTestClass RazorTestClass { get; }
}
