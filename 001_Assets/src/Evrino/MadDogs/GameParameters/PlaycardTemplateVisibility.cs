/*
 * Only two values: Visible, Invisible and CanEquip all equal Default, and Secret equals Hidden.
 */
namespace Evrino.MadDogs.GameParameters
{
    public enum PlaycardTemplateVisibility
    {
        Default,
        Hidden,
        Visible = Default,
        Invisible = Default,
        CanEquip = Default,
        Secret = Hidden
    }
}
