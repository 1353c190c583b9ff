/*
 * Wraps a Toggle, forwarding each value change to OnValueChanged with itself as sender, and holds
 * an AccountInfo; its IUiDataAccepter members do nothing.
 */
namespace Assets.Scripts.Game.UI.Common
{
	using Assets.Scripts.Game.Account;

	using JetBrains.Annotations;

	using System;

	using UnityEngine;
	using UnityEngine.UI;

	public class UiTabToggle : MonoBehaviour, IUiDataAccepter
	{
		public Toggle Toggle;

		public Text Text;

		public Action<UiTabToggle, bool> OnValueChanged;

		public bool IsSelected;

		public AccountInfo AccountInfo { get; set; }

	    public IUiData Data { get; private set; }

	    public void Start()
        {
            // OnValueChanged must be assigned before the toggle changes. The listener is added
            // before isOn is set, so an initially selected toggle that was off reports its
            // selection.
            Toggle.onValueChanged.AddListener(value => OnValueChanged(this, value));
            if (IsSelected)
            {
                Toggle.isOn = true;
            }
        }
	    public void SetInfo([CanBeNull] AccountInfo info)
		{
			this.AccountInfo = info;
		}

        public void SetData(IUiData data)
        {
        }

        public void ManualUpdate()
        {
        }
    }
}
