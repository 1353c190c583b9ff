/*
 * Gives a tab MonoBehaviour a settable link to its UiTabPanel; the constraint requires T to be
 * that same tab type.
 */
namespace Assets.Scripts.Utility.UI
{
    using Assets.Scripts.Game.UI;
    using Assets.Scripts.Game.UI.Common.Tabs;
    using UnityEngine;

    public interface IUiTab<T> where T : MonoBehaviour, IUiTab<T>, IUiSelectable, IUiDataAccepter
    {
        UiTabPanel<T> TabPanel { get; set; }
    }
}
