/*
 * Offers diamonds for watching a rewarded video; when the ad completes it runs the optional
 * callback, adds 10 diamonds and closes the box.
 */
using FairyGUI;

public class DiamondAlertBox : BaseAnimationWindow
{
    private System.Action callback;
	public DiamondAlertBox(System.Action callback = null) : base("common", "zuanshitongyogn", true)
	{
        this.callback = callback;
	}

	protected override void OnInit()
	{
		base.OnInit();
		contentPane.GetChild("buttonCenter").asButton.onClick.Add(OnClickButtonHandler);
	}

	private void OnClickButtonHandler()
	{
		sdkManager.Instance.showVideoAd("diamond_enough_pop",() => {
			callback?.Invoke();
			Player.GetInstance().updateDiamond(10);
			Hide();
		});
	}
}
