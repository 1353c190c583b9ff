/*
 * Holds two small buttons on a canvas that survives scene loads: one opens the UiCheats screen and
 * the other opens the UiContactSupport screen, each after a click sound.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Game.Attributes;
using Assets.Scripts.Game.UI;
using Assets.Scripts.Game.UI.Common.Canvas;
using Assets.Scripts.Game.Sound;

[UiResource("UiMiniButtons")]
public class UiMiniButtons : UiCanvas
{
    [SerializeField] private Button cheatButton;
    [SerializeField] private Button settingsButtons;
      
    public override void Initialize()
    {
        base.Initialize();

        cheatButton.onClick.AddListener(OnCheatButtonClicked);
        settingsButtons.onClick.AddListener(OnSettingsButtonClicked);

        // Marks this object to survive scene loads; this runs in Initialize, after the listeners
        // are attached.
        DontDestroyOnLoad(this);
    }
    
    private void OnCheatButtonClicked()
    {
        SoundManager.PlayUiSound(UiSound.MapMenuIconsClick);
        UiManager.UiScreenManager.RedirectTo(UiScreen.UiCheats);
    }

    private void OnSettingsButtonClicked()
    {
        SoundManager.PlayUiSound(UiSound.MapMenuIconsClick);
        UiManager.UiScreenManager.RedirectTo(UiScreen.UiContactSupport);
    }
}
