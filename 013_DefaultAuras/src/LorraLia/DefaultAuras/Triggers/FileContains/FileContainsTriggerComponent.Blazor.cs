namespace LorraLia.DefaultAuras.Triggers.FileContains;

[BlazorView(DataContextType = typeof(FileContainsTrigger))]
public partial class FileContainsTriggerComponent : BlazorReactiveComponent
{
}
