/*
 * Mail message for a clan invite that adds no fields to the base message.
 */
namespace Assets.Scripts.Game.UI.Canvases.Messages
{
    public class ClanInvite : Message
    {

    }
}
