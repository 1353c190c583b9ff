/*
 * Shows how many talents the playcard in its data owner has. When there is no playcard or the
 * count is zero, it hides the parent's Image and clears the text.
 */
using UnityEngine;
using UnityEngine.UI;

using Assets.Scripts.Game.UI.DataOwner;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Evrino.MadDogs.Game.Components.Strategy;

public class UiPlaycardTalantsCountComponent : UiDataOwnerComponent {

	private Text talentsLabel;

	public override void Start()
	{
		base.Start();
	
		this.talentsLabel = GetComponent<Text>();
	}

	public override void OnDataUpdated()
	{
		// Also fetches the label here, in case data arrives before Start has run.
		if (this.talentsLabel == null)
			this.talentsLabel = GetComponent<Text>();


		UiPlaycardDataOwner playcardDataOwner = this.DataOwner as UiPlaycardDataOwner;

		// The parent object must carry an Image, since both the hide and the show paths reach it
		// through GetComponent.
		if(playcardDataOwner == null || playcardDataOwner.PlaycardComponent == null || playcardDataOwner.Entity == null)
		{
			this.gameObject.transform.parent.gameObject.GetComponent<Image>().enabled = false;
			talentsLabel.text = string.Empty;
			return;
		}

		// The count comes from the playcard looked up by entity; the owner's PlaycardComponent
		// only serves as a presence check.
		PlaycardComponent playcardComponent = GameWorld.Strategy.Items.GetPlaycard(playcardDataOwner.Entity);
		int talentsCount = 0;
		if (playcardComponent != null)
		{
			talentsCount = playcardComponent.TalentTemplateIds.Count;
		}

		if (talentsCount <= 0)
		{
			this.gameObject.transform.parent.gameObject.GetComponent<Image>().enabled = false;
			talentsLabel.text = string.Empty;
		}
		else
		{
			this.gameObject.transform.parent.gameObject.GetComponent<Image>().enabled = true;
			talentsLabel.text = talentsCount.ToString();
		}
	}

}
