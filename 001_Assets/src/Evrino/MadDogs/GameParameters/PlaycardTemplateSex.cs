/*
 * Sex of a playcard character; Male is the zero value.
 */
namespace Evrino.MadDogs.GameParameters
{
    public enum PlaycardTemplateSex
    {
        Male,
        Female
    }
}
