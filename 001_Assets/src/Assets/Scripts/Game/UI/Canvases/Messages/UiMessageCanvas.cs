/*
 * Base for mail message windows: after Initialize, its yes, no and close buttons each destroy the
 * window, and subclasses add content or replace the yes handler.
 */
using Assets.Scripts.Game.UI.Common.Canvas;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.Canvases.Messages
{
    public class UiMessageCanvas : UiCanvas
    {
        [SerializeField]
        protected Button yesButton;
        [SerializeField]
        protected Button noButton;
        [SerializeField]
        protected Button closeButton;

        public override void Initialize()
        {
            base.Initialize();
            yesButton.onClick.AddListener(Destroy);
            noButton.onClick.AddListener(Destroy);
            closeButton.onClick.AddListener(Destroy);
        }
    }
}
