namespace Evrino.MadDogs.GameParameters
{
    public enum PlaycardTemplateVisibility
    {
        Default,
        Visible,
        Hidden,
        Invisible,
        Secret,
        CanEquip
    }
}
