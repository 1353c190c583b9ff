/*
 * Base for battle canvas elements, giving the owning canvas as UiBattle and the manager's tactical
 * view.
 */
using Game.Tactical.View;
using Assets.Scripts.Game.UI.Common;

namespace Assets.Scripts.Game.UI.Canvases.Battle
{
	public class UiBattleCanvasElement : UiCanvasElement
	{
		public UiBattle UiBattle
		{
			get { return UiCanvas as UiBattle; }
		}

		public TacticalViewInstance TacticalViewInstance
		{
			get
			{
				return UiCanvas.UiManager.TacticalViewInstance;
			}
		}
	}
}
