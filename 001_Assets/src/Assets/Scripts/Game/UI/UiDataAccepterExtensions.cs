/*
 * Adds ManualUpdate to any IUiDataAccepter by looking up a public parameterless ManualUpdate
 * method on its runtime type through reflection and invoking it; types without one are silently
 * skipped.
 */
namespace Assets.Scripts.Game.UI
{
    using System;

    public static class UiDataAccepterExtensions
    {
        public static void ManualUpdate(this IUiDataAccepter accepter)
        {
            var method = accepter.GetType().GetMethod("ManualUpdate", Type.EmptyTypes);
            if (method != null)
            {
                method.Invoke(accepter, null);
            }
        }
    }
}
