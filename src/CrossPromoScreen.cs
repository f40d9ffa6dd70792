/*
 * Shows the image of the campaign from CrossPromo on a phone or tablet layout, and reports
 * display, dismissal and acceptance through Analytics. Call Setup before Show: it hides both
 * views, then turns on the matching one only when the campaign's image loads, and returns whether
 * anything is there to show.
 */
using UnityEngine;

public class CrossPromoScreen : UIScreen
{
	[SerializeField] private UITexture _iphoneTexture;
	[SerializeField] private UITexture _ipadTexture;

	[SerializeField] private GameObject _iphoneView;
	[SerializeField] private GameObject _ipadView;
	[SerializeField] private GameObject _closeButton;

	private CrossPromo.Campaign _campaign;
	
	public bool Setup()
	{
		var campaign = App.CrossPromo.GetCampaign();
		
		_ipadView.SetActive(false);
		_iphoneView.SetActive(false);
		
		if (campaign != null && !campaign.HasShown)
		{
			// Stored before the texture check, so it stays set when Setup returns false. A null
			// campaign leaves the previous value unchanged.
			_campaign = campaign;
		
			var texture = campaign.Texture;
		
			if (texture != null)
			{
				if (App.CrossPromo.IsTablet)
				{
					_ipadTexture.mainTexture = texture;
					_ipadView.SetActive(true);
				}
				else
				{
					_iphoneTexture.mainTexture = texture;
					_iphoneView.SetActive(true);
				}
				
				return true;
			}
		}
		
		return false;
	}
	
	public override void Show()
	{
		base.Show();
		
		if (_campaign != null)
		{
			Analytics.CrossPromoDisplay(_campaign);
		}
	}
	
	public void Close()
	{
		if(_campaign != null)
		{
			Analytics.CrossPromoDismiss(_campaign);
			// Marking it shown keeps GetCampaign and Setup from offering this campaign again.
			_campaign.MarkAsShown();
		}
		
		base.Hide();
	}
	
	public void ShowApp()
	{
		if (_campaign != null)
		{
			Application.OpenURL(_campaign.AppUrl);
			
			// Accepting marks it shown too, so the store link is offered only once per campaign
			// id.
			_campaign.MarkAsShown();
			
			Analytics.CrossPromoAccept(_campaign);
		}
		
		base.Hide();
	}
}
