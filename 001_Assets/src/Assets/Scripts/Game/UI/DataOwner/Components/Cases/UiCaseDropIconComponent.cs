/*
 * Requires an Image on the object and overrides the data update with an empty body, so data
 * changes never touch it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Cases
{
    [RequireComponent(typeof(Image))]
    public class UiCaseDropIconComponent : UiDataOwnerComponent
    {

        

        public override void OnDataUpdated()
        {
        }
    }
}
