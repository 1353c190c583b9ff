/*
 * One row of the mail list. SetData stores the message and fills in the sender, time, theme and
 * unread icon. A click hides the unread icon and opens the popup that matches the message's type,
 * and the delete button only hides the row's object.
 */
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Canvas;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.Canvases.Messages
{
	public class UiMessage : MonoBehaviour, IUiDataAccepter
	{
		[SerializeField]
		private UiCanvas canvas;

		[SerializeField]
		private Button button;

		[SerializeField]
		private Button deleteButton;

		[SerializeField]
		private Text senderNameText;

		[SerializeField]
		private Text timeText;

		[SerializeField]
		private Text themeText;

		[SerializeField]
		private Image unreadIcon;

		protected void Start()
		{
			button.onClick.AddListener(OnButtonClicked);
			deleteButton.onClick.AddListener(OnDeleteButtonClicked);
		}

		private void OnDeleteButtonClicked()
		{
			gameObject.Disable();
		}

		private void OnButtonClicked()
		{
			unreadIcon.gameObject.Disable();
			// All five message classes derive directly from Message, so at most one of these
			// checks matches.
			if (Data is UpdateMessage)
			{
				canvas.UiCanvasManager.GetOrCreatePopup<UiMessageUpdate>().SetData((UpdateMessage)Data);
			}
			if (Data is CardGivenMessage)
			{
				canvas.UiCanvasManager.GetOrCreatePopup<UiMessageCardGiven>().SetData((CardGivenMessage)Data);
			}
			if (Data is BattleInviteMessage)
			{
				canvas.UiCanvasManager.GetOrCreatePopup<UiMessageBattleInvite>().SetData((BattleInviteMessage)Data);
			}
			if (Data is BossInviteMessage)
			{
				canvas.UiCanvasManager.GetOrCreatePopup<UiMessageBossInvite>().SetData((BossInviteMessage)Data);
			}
			if (Data is ClanInvite)
			{
				canvas.UiCanvasManager.GetOrCreatePopup<UiMessageClanInvite>().SetData((ClanInvite)Data);
			}
		}

		public IUiData Data { get; private set; }

		public void SetData(IUiData data)
		{
			Data = data;
			OnDataUpdated();
		}

		public void ManualUpdate()
		{
		}

		private void OnDataUpdated()
		{
			// Data must be a Message, or the cast throws.
			var msg = (Message)Data;
			senderNameText.text = msg.SenderName;
			var time = new System.DateTime(msg.Time);
			// Fields print as plain numbers in day, month, year, hour, minute order with no zero
			// padding, so 9:05 shows as 9:5.
			timeText.text = string.Format("{0} {1}, {2} {3}:{4}", time.Day, time.Month, time.Year, time.Hour, time.Minute);
			themeText.text = msg.Theme;
			unreadIcon.gameObject.SetActiveFast(msg.IsUnread);
		}
	}
}
