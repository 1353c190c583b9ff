/*
 * Lists the inputs that can advance a dialogue line.
 */
namespace Evrino.MadDogs.GameParameters
{
    public enum DialogueSkipWith
    {
        Click,
        PressButton,
        EnterName,
        Arrow,
        Menu,
        DialogueScreen
    }
}
