/*
 * Exit confirmation window whose center button quits the game.
 */
using Scripts.Utils;

public class ExitConfirmAlertBox : BaseAnimationWindow
{
	/// <summary>
	/// True while an instance is on stage; the stage events registered below set and clear it.
	/// </summary>
	public static bool IsShowing;

	public ExitConfirmAlertBox() : base("shezhi", "tuichu",true)
	{
		onAddedToStage.Add(() => { IsShowing = true; });
		onRemovedFromStage.Add(() => { IsShowing = false; });
	}

	protected override void OnInit()
	{
		base.OnInit();
		contentPane.GetChild("buttonCenter").onClick.Add(() =>
		{
			Util.ExitGame();
		});
	}
}
