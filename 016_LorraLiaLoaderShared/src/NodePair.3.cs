/*
 * Holds two Node references, First and Second, with no behavior.
 */
#nullable disable
internal sealed class NodePair
{
  internal Node First;
  internal Node Second;
}
