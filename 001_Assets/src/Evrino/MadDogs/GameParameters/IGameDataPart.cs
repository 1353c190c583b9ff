/*
 * Lets an object built inline from JSON finish its setup against the owning GameData once its
 * fields are filled.
 */
namespace Evrino.MadDogs.GameParameters
{
    internal interface IGameDataPart
    {
        void Bind(GameData gameData);
    }
}
