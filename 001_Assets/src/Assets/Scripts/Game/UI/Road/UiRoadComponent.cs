/*
 * Sets this object's sprite from a road image chosen by the static RoadType, which all instances
 * share, so once one component has picked a road every later one shows the same image.
 */
using Assets.Scripts.Game.Managers.Data;
using Assets.Scripts.Game.UI.Canvases;
using Assets.Scripts.Game.UI.Helpers;
using Game.UI;
using UnityEngine;

namespace Assets.Scripts.Game.UI.Road
{
    public class UiRoadComponent : MonoBehaviour
    {
        [SerializeField]
        private UiRoadType roadType;

        public static UiRoadType RoadType = UiRoadType.NotDefine;

        static UiRoadComponent()
        {
        }

        public void Start()
        {
            UpdateSprite();
        }

        private void UpdateSprite()
        {
            // The integer Random.Range excludes its upper bound, so this picks 1, 2 or 3.
            if (RoadType == UiRoadType.NotDefine)
                RoadType = (UiRoadType)Random.Range(1, 4);

            GetComponent<SpriteRenderer>().sprite =
                UiResourcesHelper.Load<Sprite>("UiGraphics/Road/" + RoadType);
        }

    }
}
