/*
 * Two preview render modes, with Default as 0 and User as 1.
 */
namespace LorraLia.Web.Marketplace;

public enum SharePreviewRenderMode
{
    Default,
    User
}
