/*
 * Component exposing one parameter, ShowOnlyDifference, that parent markup can set.
 */
using Microsoft.AspNetCore.Components;

namespace LorraLia.Blazor.Shared;

public class FeatureMatrix : ComponentBase
{
    [Parameter]
    public bool ShowOnlyDifference { get; set; }
}
