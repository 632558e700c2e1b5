/*
 * Base for alert windows with either one center button or a left/right pair; each button is a
 * loader whose icon comes from the common package. The constructor stores icon names and
 * callbacks. OnInit finds the buttons, routes all clicks to one handler and applies the icons,
 * unless isDelayUpdateButton leaves the UpdateButton call to a subclass. A click identifies its
 * button from the event sender, runs that button's callback, then hides the window.
 */
using System;
using FairyGUI;

public class BaseAlertBox : BaseAnimationWindow
{
	protected GLoader buttonLeft;
	protected GLoader buttonCenter;
	protected GLoader buttonRight;

	protected Action callbackLeft;
	protected Action callbackCenter;
	protected Action callbackRight;
	protected Action callbackClose;
	protected string buttonComponentLeft;
	protected string buttonComponentCenter;
	protected string buttonComponentRight;
	protected bool isDelayUpdateButton;
	protected Controller controller;
	protected EventDispatcher sender;

	public BaseAlertBox(string buttonCenter = "", string buttonLeft = "", string buttonRight = "",
		Action center = null, Action left = null, Action right = null, Action close = null,
		bool isDelayUpdateButton = false) : base("common", "tanchuang", true)
	{
		this.buttonComponentCenter = buttonCenter;
		this.buttonComponentLeft = buttonLeft;
		this.buttonComponentRight = buttonRight;
		this.callbackCenter = center;
		this.callbackLeft = left;
		this.callbackRight = right;
		this.callbackClose = close;
		this.isDelayUpdateButton = isDelayUpdateButton;
	}

	protected override void OnInit()
	{
		base.OnInit();
		controller = contentPane.GetController("zhuangtai");
		buttonLeft = contentPane.GetChild("buttonLeft").asLoader;
		// Each button is optional in the layout, hence the null checks here and wherever icons are
		// applied.
		if (buttonLeft != null)
		{
			buttonLeft.onClick.Add(OnClickButtonHandler);
		}

		buttonRight = contentPane.GetChild("buttonRight").asLoader;
		if (buttonRight != null)
		{
			buttonRight.onClick.Add(OnClickButtonHandler);
		}

		buttonCenter = contentPane.GetChild("buttonCenter").asLoader;
		if (buttonCenter != null)
		{
			buttonCenter.onClick.Add(OnClickButtonHandler);
		}

		if (isDelayUpdateButton)
		{
			return;
		}

		UpdateButton();
	}

	/// <summary>
	/// 修改按钮组件
	/// </summary>
	protected void SetButtonComponent(string buttonCenter = "", string buttonLeft = "", string buttonRight = "")
	{
		this.buttonComponentCenter = buttonCenter;
		this.buttonComponentLeft = buttonLeft;
		this.buttonComponentRight = buttonRight;
		// This calls replaceButton directly, so with all three names empty it picks the left/right
		// mode whatever callbacks exist; OnInit must already have set controller.
		replaceButton();
	}

	protected void UpdateButton()
	{
		if (string.IsNullOrEmpty(buttonComponentCenter) && string.IsNullOrEmpty(buttonComponentLeft) &&
		    string.IsNullOrEmpty(buttonComponentRight))
		{
			// With no icon names, the mode depends only on whether a center callback was given.
			switchMode(callbackCenter != null);
			return;
		}

		replaceButton();
	}

	protected virtual void OnClickButtonHandler(EventContext context)
	{
		// Kept in a field so an override of this handler can set sender itself and still call
		// handleCallback.
		this.sender = context.sender;
		handleCallback();
	}

	/// <summary>
	/// 处理按钮回调
	/// </summary>
	protected void handleCallback()
	{
		if (sender == buttonCenter)
		{
			callbackCenter?.Invoke();
			UnityEngine.Debug.Log("handleCallback => buttonCenter");
		}
		else if (sender == buttonLeft)
		{
			callbackLeft?.Invoke();
			UnityEngine.Debug.Log("handleCallback => buttonLeft");
		}
		else if (sender == buttonRight)
		{
			callbackRight?.Invoke();
			UnityEngine.Debug.Log("handleCallback => buttonRight");
		}

		// Hide runs after every click, even when the sender matched no button.
		Hide();
	}

	/// <summary>
	/// 更换按钮
	/// </summary>
	private void replaceButton()
	{
		if (!string.IsNullOrEmpty(buttonComponentCenter))
		{
			if (buttonCenter != null)
			{
				buttonCenter.icon = UIPackage.GetItemURL("common", buttonComponentCenter);
			}

			switchMode(true);
			return;
		}

		if (!string.IsNullOrEmpty(buttonComponentLeft))
		{
			if (buttonLeft != null)
			{
				buttonLeft.icon = UIPackage.GetItemURL("common", buttonComponentLeft);
			}
		}

		if (!string.IsNullOrEmpty(buttonComponentRight))
		{
			if (buttonRight != null)
			{
				buttonRight.icon = UIPackage.GetItemURL("common", buttonComponentRight);
			}
		}

		switchMode(false);
	}

	/// <summary>
	/// 切换显示模式
	/// </summary>
	private void switchMode(bool isCenter)
	{
		// Controller page 0 is the single-center layout, page 1 the left/right layout.
		controller.selectedIndex = isCenter ? 0 : 1;
	}
}
