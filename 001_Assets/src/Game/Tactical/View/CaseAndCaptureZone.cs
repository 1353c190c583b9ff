/*
 * Marks a capture zone's state by showing one of four child objects. SetState first hides all
 * four, then activates the one mapped to the given state, so one of the four is active after each
 * call.
 */
using System.Collections.Generic;
using Assets.Scripts.Game.UI.Canvases.Battle;
using UnityEngine;

namespace Game.Tactical.View
{
  public class CaseAndCaptureZone : MonoBehaviour
  {
    public GameObject nobody_state;
    public GameObject beforWin_state;
    public GameObject willBeIncreased_state;
    public GameObject notIncreased_state;

    /// <summary>
    /// Any value outside the four named cases falls back to the same object as Inactive.
    /// </summary>
    public void SetState(CaseCaputeZoneState state)
    {
      HideAll();
      switch (state)
      {
        case CaseCaputeZoneState.Inactive:
          nobody_state.SetActive(true);
          break;
        case CaseCaputeZoneState.ReadyToWin:
          beforWin_state.SetActive(true);
          break;
        case CaseCaputeZoneState.WillBeCaptured:
          willBeIncreased_state.SetActive(true);
          break;
        case CaseCaputeZoneState.WillNotBeCaptured:
          notIncreased_state.SetActive(true);
          break;
        default:
          nobody_state.SetActive(true);
          break;
      }
    }

    /// <summary>
    /// Expects all four state objects to be assigned in the inspector.
    /// </summary>
    private void HideAll()
    {
      nobody_state.SetActive(false);
      beforWin_state.SetActive(false);
      willBeIncreased_state.SetActive(false);
      notIncreased_state.SetActive(false);
    }

    public void SetZone(HashSet<VisualGridData> zone)
    {
    }
  }
}
