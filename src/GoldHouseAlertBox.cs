/*
 * Shows a gold-house prize amount with chapter coin icons; confirming opens a gold PrizeAlert for
 * the same amount and closes this box.
 */
using Scripts.Utils;
using UnityEngine;

public class GoldHouseAlertBox : BaseAnimationWindow
{
    private double _prize;
	public GoldHouseAlertBox(double prize) : base("common", "jinbixiaowujiangli",true)
	{
        _prize = prize;
	}

	protected override void OnInit()
	{
		base.OnInit();
		contentPane.GetChild("buttonCenter").onClick.Add(() => {
			// The PrizeAlert is created before Hide so the amount carries straight into the next
			// window.
			new PrizeAlert(PrizeAlert.PrizeType.GOLD, _prize).Show();
			Hide();
		});
        contentPane.GetChild("text").asTextField.text = _prize.FormatMoney();
        PrizeManager.Instance.RegisterChapterCoinLoader(contentPane.GetChild("icon").asLoader);
        PrizeManager.Instance.RegisterTransitionChapterCoinLoader(contentPane.GetChild("coin_big").asCom.GetChild("icon").asLoader);
	}
}
