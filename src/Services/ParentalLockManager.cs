/*
 * Gates actions behind a question popup while the stored lock is on, and lets the lock be toggled.
 * AssertPlayerIsAdult approves at once when the lock is off; otherwise the answer comes back when
 * the popup closes. Toggling on needs no check, and toggling off goes through the same gate.
 * setLock stores the state and refreshes the main menu's toggle button if it exists.
 */
using UnityEngine;

// Asks an adult before the game leads out of it (web pages, news) or the lock is switched off.
public class ParentalLockManager
{
	public delegate void ParentalCheckCallbackDelegate(bool p_approved);

	private static ParentalLockManager s_instance = new ParentalLockManager();
	public static ParentalLockManager Instance { get { return s_instance; } }

	public bool ParentalCheckEnabled { get { return true; } }

	public void AssertPlayerIsAdult(ParentalCheckCallbackDelegate p_callback)
	{
		if (!Options.ParentalLock)
		{
			// p_callback is invoked here without a null check, so callers of AssertPlayerIsAdult
			// must pass one.
			p_callback(true);
			return;
		}
		UiNotifications.addPopupNotification(PopupType.Question, string.Empty, Strings.get(StringID.PARENTAL_GATE_TEXT), Strings.get(StringID.CANCEL), Strings.get(StringID.OK),
			PopupAction.None, false, null, null, (bool p_beforeDisplay) =>
			{
				if (!p_beforeDisplay)
				{
					// Approved only when the second button was clicked, which is the one given the
					// OK label.
					p_callback(UiNotifications.ClickedButton2);
				}
			});
	}

	// Switching the lock on is immediate; switching it off asks an adult first
	public void OnToggleParentalLockRequested(ParentalCheckCallbackDelegate p_callback)
	{
		if (!Options.ParentalLock)
		{
			setLock(true, p_callback);
			return;
		}
		AssertPlayerIsAdult((bool p_approved) =>
		{
			if (p_approved)
			{
				setLock(false, p_callback);
			}
			else if (p_callback != null)
			{
				p_callback(false);
			}
		});
	}

	private void setLock(bool _on, ParentalCheckCallbackDelegate p_callback)
	{
		Options.ParentalLock = _on;
		TitleScreenSubmenu.TitleScreenSubmenuButton toggle = ((MainMenuState)Main.m_menuScene.state_mainMenu).ParentalLockToggleButton;
		if (toggle != null)
		{
			toggle.setState(_on, FrameData.get(SpriteFrame.TS_OFF), new Vector2(0, -5f * Main.m_globalSizeScale));
		}
		if (p_callback != null)
		{
			p_callback(true);
		}
	}
}
