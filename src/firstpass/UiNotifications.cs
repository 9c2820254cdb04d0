/*
 * Shows one popup at a time, taken from a ten-slot ring queue. The add methods fill the next slot
 * and return its index. Once no popup is shown and a short countdown has run out, updateLogic
 * takes the oldest pending entry and passes it to showPopupNotification, which builds the popup's
 * sprites, text and buttons in shared engines. While a popup is up, updateLogic polls its buttons,
 * the controller keys and the back key on every call, and decides by popup type when to call
 * removePopupNotification. That method tears everything down and restarts the countdown.
 * initAndLoadResources and setEntityEngine must run before the first popup is shown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class UiNotifications
{
	/// <summary>
	/// True from the end of a successful showPopupNotification until removePopupNotification. It
	/// switches updateLogic between polling the current popup and draining the queue.
	/// </summary>
	public static bool popupOnScreen;
	/// <summary>
	/// Entity engine that owns every popup entity and button. It is set through setEntityEngine and
	/// must be set before any popup is shown.
	/// </summary>
	private static FEntityEngine m_entityEngine;
	private static FSpriteEngine m_popupSpriteEngine;
	public static FFontEngine m_fontEngine;
	public static FFontEngine m_notificationFontEngine;
	public static FSpriteEngine m_googleServicesSpriteEngine;
	private static FSpriteEngine tutorialPopupSpriteEngine;
	private static Material tutPopupMaterial;
	private static int tutorialAnimSpriteId;
	/// <summary>
	/// The popup now on screen. updateLogic and removePopupNotification read its action, pulse
	/// lists, pause flag and callback.
	/// </summary>
	private static Popup s_currentPopup;
	private static int tutorialAnimFrame;
	/// <summary>
	/// Root entity of the current popup, or -1 when there is none. The plain-text
	/// TextWhileActionNotCompleted popup also leaves it at -1.
	/// </summary>
	private static int popupEntityId = -1;
	/// <summary>
	/// Ring buffer of pending popups. Entries are written in place, and a full buffer makes
	/// addPopupNotification return -1.
	/// </summary>
	private static Popup[] popupQueue = new Popup[10];
	/// <summary>
	/// Slot that the next addPopupNotification writes. The oldest pending entry sits
	/// popupQueueItems slots behind it.
	/// </summary>
	private static int popupQueuePos = 0;
	public static int popupQueueItems = 0;
	/// <summary>
	/// Counted down once per updateLogic call while no popup is shown. removePopupNotification sets
	/// it to 10, so the next queued popup waits that many calls.
	/// </summary>
	public static int nextPopupTimer = 0;
	public static PopupType popupType;
	/// <summary>
	/// String id of a plain-text TextWhileActionNotCompleted message, or -1. updateLogic toggles
	/// its visibility by game state.
	/// </summary>
	private static int s_textId = -1;
	/// <summary>
	/// Parallel to the current popup's m_pulseEntityIds. It holds each entity's scale from before
	/// pulsing, so the pulse multiplies it and removal restores it.
	/// </summary>
	private static List<float> s_pulsingSpriteOriginalScales = new List<float>();
	/// <summary>
	/// The pulse runs between these two factors at this angular speed. With 1, 1.4 and 5, the scale
	/// cycles about every 1.26 seconds.
	/// </summary>
	private static float s_spritePulseMinimumScale = 1f;
	private static float s_spritePulseMaximumScale = 1.4f;
	private static float s_spritePulseSpeed = 5f;
	private static Color s_texteWhileActionNotCompletedColor = Color.black; 
	private static bool s_clickedButton1 = false;
	private static bool s_clickedButton2 = false;
	public static MenuButton s_closeButton;
	/// <summary>
	/// Read only by the ExitConfirmation case: an OK press quits the application. isCancelPRessed
	/// is cleared when it dismisses the popup.
	/// </summary>
	public static bool isOkPRessed=false;
	public static bool isCancelPRessed=false;
	/// <summary>
	/// Set by updateLogic when button1, B or back is pressed during a popup. It is cleared only
	/// when the next popup is shown, so it can still be read after dismissal and inside the removal
	/// callback.
	/// </summary>
	public static bool ClickedButton1
	{
		get
		{
			return s_clickedButton1;
		}
	}
	/// <summary>
	/// Set when button2 or A is pressed during a popup. Like ClickedButton1, it is reset only by
	/// the next showPopupNotification.
	/// </summary>
	public static bool ClickedButton2
	{
		get
		{
			return s_clickedButton2;
		}
	}
	/// <summary>
	/// Scale saved by hideCurrentPopup for showCurrentPopup to restore. It starts at 0, so
	/// showCurrentPopup is meant to follow a hide.
	/// </summary>
	private static float s_popupScale = 0.0f;

	public static MenuButton button1;

	public static MenuButton button2;

	/// <summary>
	/// Creates the two font engines and the two popup sprite engines, all drawn with the UI camera,
	/// and marks no popup as shown. The font global scale of 0.6 set here is the value that
	/// removePopupNotification restores.
	/// </summary>
	public static void initAndLoadResources()
	{
		m_fontEngine = new FFontEngine(ResourcesDataBank.Instance.BillyFontMaterial, 1000, Main.m_uiCam, 8, true, new FCrop(0, 0, 0, 0), ResourcesDataBank.Instance.BillyFontProperties, null, true, 1.1f);
		m_fontEngine.m_charSpacingScale = 1f;
		m_fontEngine.setGlobalScale(0.6f);
		m_notificationFontEngine = new FFontEngine(ResourcesDataBank.Instance.NotificationFontMaterial, 200, Main.m_uiCam, 8, false, new FCrop(0, 0, 0, 0), ResourcesDataBank.Instance.NotificationFontProperties, Shader.Find("NotificationFont"), true, 1f);
		m_notificationFontEngine.m_charSpacingScale = 1f;
		m_notificationFontEngine.setGlobalScale(0.75f);
		m_popupSpriteEngine = new FSpriteEngine(ResourcesDataBank.Instance.MenuSheet3Material, Main.m_uiCam, 8, 100, 2048, 2048, true, true, new Vector3(0f, 0f, -0.1f));
		popupOnScreen = false;
		m_googleServicesSpriteEngine = new FSpriteEngine(ResourcesDataBank.Instance.GoogleServicesMaterial, Main.m_uiCam, 8, 400, 1024, 1024, true, true);
		m_googleServicesSpriteEngine.spriteEngineGameObject.transform.position = new Vector3(0f, 0f, -0.1f);
	}

	public static void setEntityEngine(FEntityEngine entityEngine)
	{
		m_entityEngine = entityEngine;
	}

	/// <summary>
	/// Updates each engine that has been created. Engines still null before initAndLoadResources
	/// are skipped.
	/// </summary>
	public static void updateVisuals()
	{
		if (m_fontEngine != null)
		{
			m_fontEngine.update();
		}
		if (m_notificationFontEngine != null)
		{
			m_notificationFontEngine.update();
		}
		if (m_googleServicesSpriteEngine != null)
		{
			m_googleServicesSpriteEngine.update();
		}
		if (m_popupSpriteEngine != null)
		{
			m_popupSpriteEngine.update();
		}
	}

	/// <summary>
	/// Decides whether the action that a TextWhileActionNotCompleted popup waits for is done,
	/// checking one condition per PopupAction. Touch counts any new touch or the A key. An OpenShop
	/// popup also counts as done on the X key, and that key switches the game to the gear state as
	/// a side effect. Any action without a case returns false, so such a popup stays until removed
	/// from elsewhere.
	/// </summary>
	private static bool HasActionPopupToBeRemoved(Popup p_popup)
	{
		if (p_popup.m_action == PopupAction.LaunchFlyingRabbit && Main.m_gameScene.m_flyingRabbid.m_hasBeenLaunched)
		{
			return true;
		}
		if (p_popup.m_action == PopupAction.Touch && (FTouchManager.getFirstTouchId(TouchPhase.Began) >= 0 || ControllerMapping.isKeyDown("buttonA", true)))
		{
			return true;
		}
		if (p_popup.m_action == PopupAction.RefillFuel && Main.m_gameScene.m_flyingRabbid.m_fuel > 0f)
		{
			return true;
		}
		if (p_popup.m_action == PopupAction.OpenShop && (Main.m_gameScene.m_stateMachine.getCurrentState() == Main.m_gameScene.state_inGameGear || ControllerMapping.isKeyDown("buttonX", true)))
		{
			if (ControllerMapping.isKeyDown("buttonX", true))
			{
				Main.m_gameScene.m_stateMachine.changeState(Main.m_gameScene.state_inGameGear);
			}
			return true;
		}
		if (p_popup.m_action == PopupAction.UpgradeBat && Options.stat_powerLevel > 1)
		{
			return true;
		}
		if (p_popup.m_action == PopupAction.OpenInGameShop && ((GameState)Main.m_gameScene.state_game).m_boostPanel != null && ((GameState)Main.m_gameScene.state_game).m_boostPanel.IsShown)
		{
			return true;
		}
		if (p_popup.m_action == PopupAction.BuyBoost && Options.tracking_shop_boughtBoostCount > 0)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Called once per frame. While a popup is shown, it records button choices, then dismisses the
	/// popup by its type's rules, updates the plain-text visibility and animates pulsing sprites.
	/// Otherwise it waits out nextPopupTimer and then shows the oldest queued popup.
	/// </summary>
	public static void updateLogic()
	{
		// The click flags are set before the type switch so that a button which dismisses the
		// popup in this same call is already recorded when removePopupNotification runs the
		// callback.
		if (popupOnScreen)
		{
			if (button1 != null && (button1.wasReleased || ControllerMapping.isKeyDown("buttonB", true) || Main.BACK_KEY_PRESSED))
			{
				// The controller back flag is cleared here so the press that chose button1 is
				// consumed.
				ControllerMapping.isControllerBackKeyPressed = false;
				s_clickedButton1 = true;
			}
			if (button2 != null && (button2.wasReleased || ControllerMapping.isKeyDown("buttonA", true)))
			{
				s_clickedButton2 = true;
			}
			switch (popupType)
			{
				case PopupType.InAppPurchaseProcessing:	
				case PopupType.LevelUnlock:
				case PopupType.Alert:
					// Info popups close on their single button, the A key, or the close button, B
					// or back. Input is reset first so the closing press does not reach the screen
					// underneath.
					if (button1.wasReleased || ControllerMapping.isKeyDown("buttonA", true) || (s_closeButton != null && (s_closeButton.wasReleased || ControllerMapping.isKeyDown("buttonB", true) || Main.BACK_KEY_PRESSED)))
					{
						ControllerMapping.resetInput = true;
						removePopupNotification();
					}
					break;

				case PopupType.ExitConfirmation:
					
					// In the exit prompt, button2 is the OK button placed on the left, and it
					// quits the application.
					if (button2.wasReleased || isOkPRessed)
					{
						Application.Quit();
					}
					
					// Cancelling through the close button, button1 or back dismisses the prompt
					// and hands controller focus back to the play button.
					if (s_closeButton != null && (s_closeButton.wasReleased || Main.BACK_KEY_PRESSED) || (button1 != null && (button1.wasReleased || Main.BACK_KEY_PRESSED ) || isCancelPRessed))
				   {
						ControllerMapping.selectedButton="m_playButton";
						isCancelPRessed=false;
						removePopupNotification();
				   }
					break;

				// The sign-in button or A starts the plugin login and closes the popup. The close
				// button, B or back closes it without logging in.
				case PopupType.GoogleServicesSignIn:
					if (button1.wasReleased || ControllerMapping.isKeyDown("buttonA", true))
					{
						GoogleServicesPlugin.Instance.Login(false);
						removePopupNotification();
					}
					if ((s_closeButton != null && s_closeButton.wasReleased) || ControllerMapping.isKeyDown("buttonB", true) || Main.BACK_KEY_PRESSED)
					{
						removePopupNotification();
					}
					break;
					
				// These popups close only through button1 or A. For GreetingImage, button1 is an
				// invisible button with a huge touch area, so a tap anywhere counts.
				case PopupType.GearShopConfirmBuy:
				case PopupType.GreetingImage:
					if (button1.wasReleased || ControllerMapping.isKeyDown("buttonA", true))
					{
						removePopupNotification();
					}
					break;
					
				// This popup has no buttons and stays until its action's condition holds.
				case PopupType.TextWhileActionNotCompleted:
					if (HasActionPopupToBeRemoved(s_currentPopup))
					{
						removePopupNotification();
					}
					break;
					
				// Any of the three buttons or their keys closes the question popup. Callers learn
				// which one was chosen from ClickedButton1 and ClickedButton2.
				case PopupType.Question:
					if ((s_closeButton != null && (s_closeButton.wasReleased || ControllerMapping.isKeyDown("buttonB", true) || Main.BACK_KEY_PRESSED)) || 
						(button1 != null && (button1.wasReleased || ControllerMapping.isKeyDown("buttonB", true) || Main.BACK_KEY_PRESSED)) ||
					    (button2 != null && (button2.wasReleased || ControllerMapping.isKeyDown("buttonA", true))))
					{
						removePopupNotification();
					}
					break;
			}
			
			// The plain-text message is shown only in the in-game and tutorial-image states, or in
			// the gear state when the popup waits for a bat upgrade. In every other state it is
			// hidden but stays alive.
			if (s_textId != -1)
			{
				if (Main.m_gameScene.m_stateMachine.getCurrentState() != Main.m_gameScene.state_game && Main.m_gameScene.m_stateMachine.getCurrentState() != Main.m_gameScene.state_tutImage && (Main.m_gameScene.m_stateMachine.getCurrentState() != Main.m_gameScene.state_inGameGear || s_currentPopup.m_action != PopupAction.UpgradeBat))
				{
					m_fontEngine.setStringVisibility(s_textId, false);
				}
				else
				{
					m_fontEngine.setStringVisibility(s_textId, true);
				}
			}

			// The loop rechecks popupOnScreen because the switch above may already have removed
			// the popup, and by then the pulse scales have been restored.
			for (int i = 0; popupOnScreen && i < s_currentPopup.m_pulseEntityIds.Count; i++)
			{
				// Maps sin into 0..1 and lerps between the min and max factors. At sin = 0, the
				// factor is 1.2 times the entity's original scale.
				float pulseScale = Mathf.Lerp(s_spritePulseMinimumScale, s_spritePulseMaximumScale, (Mathf.Sin (Time.realtimeSinceStartup * s_spritePulseSpeed) + 1f) / 2f);
				s_currentPopup.m_pulseEntityEngines[i].setEntityPhysicalScale(s_currentPopup.m_pulseEntityIds[i], pulseScale * s_pulsingSpriteOriginalScales[i]);
			}
			// The back key flag is consumed once per frame while a popup is shown, so one press
			// cannot dismiss two popups.
			Main.BACK_KEY_PRESSED = false;
		}
		else if (nextPopupTimer <= 0)
		{
			if (popupQueueItems > 0)
			{
				// The oldest entry lies popupQueueItems slots behind the write position. The
				// difference is rolled into 0..Length-1 the same way the write position is
				// advanced. Example: position 3 with 2 items reads slot 1.
				int queueIndex = ToolBox.getRolledValue(popupQueuePos - popupQueueItems, 0, popupQueue.Length - 1);
				popupQueueItems--;
				showPopupNotification(popupQueue[queueIndex]);
			}
		}
		else
		{
			nextPopupTimer--;
		}
	}

	/// <summary>
	/// Queues a LevelUnlock popup with an OK button. The level id is stored in val, and
	/// showPopupNotification adds it to HUD_PLANET_0 and SYSTEM_0, so level 2 picks the third
	/// planet frame and name. Nothing happens if the queue is full.
	/// </summary>
	public static void addLevelUnlockNotification(string title, int levelId)
	{
		int queueIndex = addPopupNotification(PopupType.LevelUnlock, title, string.Empty, Strings.get(StringID.OK), null);
		if (queueIndex >= 0)
		{
			popupQueue[queueIndex].val = levelId;
		}
	}
	
	/// <summary>
	/// Queues a GreetingImage popup. The file name is later given to Resources.Load, so it must
	/// name a Texture2D resource. Nothing happens if the queue is full.
	/// </summary>
	public static void addGreeting(string imageFilename)
	{
		int queueIndex = addPopupNotification(PopupType.GreetingImage, null, string.Empty, string.Empty, null);
		if (queueIndex >= 0)
		{
			popupQueue[queueIndex].imageFilename = imageFilename;
		}
	}
	
	/// <summary>
	/// Queues a buttonless popup that stays until p_action's condition holds. Box values below zero
	/// give plain centred text, and a width and height of 0 or more give a framed box of that size.
	/// </summary>
	public static void AddTextUntilActionCompleted(string p_text, PopupAction p_action, bool p_pauseGame = false, List<int> p_pulseSpriteIds = null, List<FEntityEngine> p_pulseSpriteEngines = null, Popup.CallbackDelegate p_callback = null, float p_boxPositionX = -1, float p_boxPositionY = -1, float p_boxWidth = -1, float p_boxHeight = -1)
	{
		addPopupNotification(PopupType.TextWhileActionNotCompleted, string.Empty, p_text, string.Empty, string.Empty, p_action, p_pauseGame, p_pulseSpriteIds, p_pulseSpriteEngines, p_callback, p_boxPositionX, p_boxPositionY, p_boxWidth, p_boxHeight);
	}
	
	/// <summary>
	/// Fills the slot at the write position and advances that position. It returns the slot index,
	/// or -1 when all ten slots are pending. Input is reset even when the queue is full. Null pulse
	/// lists are replaced by empty ones, so later loops can always read Count. Lists that are
	/// passed in are stored as the same list objects and are not copied.
	/// </summary>
	public static int addPopupNotification(PopupType type, string title, string text, string button1Text, string button2Text, PopupAction p_action = PopupAction.None, bool p_pauseGame = false, List<int> p_pulseSpriteIds = null, List<FEntityEngine> p_pulseSpriteEngines = null, Popup.CallbackDelegate p_callback = null, float p_boxPositionX = -1, float p_boxPositionY = -1, float p_boxWidth = -1, float p_boxHeight = -1)
	{
		ControllerMapping.resetInput = true;
		if (popupQueueItems >= popupQueue.Length)
		{
			return -1;
		}
		int index = popupQueuePos;
		popupQueue[index].type = type;
		popupQueue[index].text = text;
		popupQueue[index].title = title;
		popupQueue[index].button1Text = button1Text;
		popupQueue[index].button2Text = button2Text;
		popupQueue[index].imageFilename = null;
		popupQueue[index].val = 0;
		popupQueue[index].m_action = p_action;
		popupQueue[index].m_pauseGameWhileDisplayed = p_pauseGame;
		popupQueue[index].m_boxPositionX = p_boxPositionX;
		popupQueue[index].m_boxPositionY = p_boxPositionY;
		popupQueue[index].m_boxWidth = p_boxWidth;
		popupQueue[index].m_boxHeight = p_boxHeight;
		if (p_pulseSpriteIds != null)
		{
			popupQueue[index].m_pulseEntityIds = p_pulseSpriteIds;
		}
		else
		{
			popupQueue[index].m_pulseEntityIds = new List<int>();
		}
		if (p_pulseSpriteEngines != null)
		{
			popupQueue[index].m_pulseEntityEngines = p_pulseSpriteEngines;
		}
		else
		{
			popupQueue[index].m_pulseEntityEngines = new List<FEntityEngine>();
		}
		popupQueue[index].m_callback = p_callback;
		popupQueuePos = ToolBox.getRolledValue(popupQueuePos + 1, 0, popupQueue.Length - 1);
		popupQueueItems++;
		return index;
	}

	/// <summary>
	/// Builds the visuals for one dequeued popup, but only if none is shown. If the branch returns
	/// early, the popup was already taken off the queue and is dropped without being shown. That
	/// happens for an unhandled type, a missing background engine, or an action that is already
	/// done. On success it plays a sound, records the popup as current, pauses the game if asked,
	/// saves pulse scales and calls the callback with true.
	/// </summary>
	private static void showPopupNotification(Popup p_popup)
	{
		if (!popupOnScreen)
		{
			// The click flags are reset only here, so they carry the previous popup's choice until
			// a new popup appears.
			s_clickedButton1 = false;
			s_clickedButton2 = false;
			PopupType type = p_popup.type;
			string title = p_popup.title;
			string text = p_popup.text;
			string button1Text = p_popup.button1Text;
			string button2Text = p_popup.button2Text;
			string imageFilename = p_popup.imageFilename;
			int val = p_popup.val;
			Vector2 origin = Vector2.zero;
			s_textId = -1;
			if (type == PopupType.GreetingImage)
			{
				// A placeholder entity is added and then replaced by the one built from a
				// temporary sprite engine. The texture is assigned to the shared tutorial
				// material, so this changes it for anything else using that material.
				popupEntityId = m_entityEngine.addEntity(EntityType.UiElement, origin);
				Texture2D texture = Resources.Load(imageFilename) as Texture2D;
				Material tutorialMaterial = ResourcesDataBank.Instance.TutorialMaterial;
				tutorialMaterial.mainTexture = texture;
				FSpriteEngine imageSpriteEngine = new FSpriteEngine(tutorialMaterial, Main.m_uiCam, 8, 10, texture.width, texture.height, true, false);
				imageSpriteEngine.addSprite(Vector2.zero, new FFrame(0f, 0f, texture.width, texture.height));
				m_entityEngine.removeEntity(popupEntityId);
				popupEntityId = imageSpriteEngine.createEntityFromEngineAndClear(m_entityEngine, Vector2.zero);
				imageSpriteEngine.destroy();
				button1 = new MenuButton(new FFrame(0f, 0f, 0f, 0f), origin, 0.5f, m_entityEngine, m_popupSpriteEngine, FAlign.CENTER, FAlign.CENTER, false);
				// The frame is empty and the touch area is huge, so this acts as an invisible
				// full-screen button for dismissing the image.
				button1.setTouchArea(new Vector2(9999f, 9999f));
				button1.setOrder(1000);
				m_entityEngine.setEntityTouchRect(popupEntityId, new Vector2(Screen.width * 5, Screen.height * 5), true);
				m_entityEngine.setEntityOrder(popupEntityId, 500f);
				m_entityEngine.setEntityPhysicalScale(popupEntityId, 0.5f * Main.m_globalSizeScale);
				m_entityEngine.setEntityVisualScale(popupEntityId, 0f);
				// Over 0.5 seconds the image grows from scale 0 to full size while spinning two
				// full turns (720 degrees).
				m_entityEngine.addEntityTween(popupEntityId, TweenProperty.scale, TweenStyle.in_quad, new Vector2(0f, 0f), new Vector2(1f, 0f), 0.5f, 0f);
				m_entityEngine.addEntityTween(popupEntityId, TweenProperty.local_rot, TweenStyle.linear, new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 720f), 0.5f, 0f);
			}
			else if (type == PopupType.TextWhileActionNotCompleted)
			{
				// If the action is already done, nothing is shown and the popup is discarded.
				if (HasActionPopupToBeRemoved(p_popup))
				{
					return;
				}
				// A negative width or height means no box. The text goes 100 units below centre in
				// a fixed colour and needs no entity.
				if (p_popup.m_boxWidth < 0.0f || p_popup.m_boxHeight < 0.0f)
				{
					s_textId = m_fontEngine.createString(text, new Vector2(0f, -100f * Main.m_realGlobalScale), 1.1f * Main.m_globalSizeScale * 0.5f, FAlign.CENTER, FAlign.CENTER);
					popupEntityId = -1;
					m_fontEngine.setStringColor(s_textId, s_texteWhileActionNotCompletedColor);
				}
				else
				{
					FFrame topFrame = FrameData.get(SpriteFrame.UIBG_NOTICE_POPUP_TOP);
					FFrame middleFrame = FrameData.get(SpriteFrame.UIBG_NOTICE_POPUP_BACKGROUND);
					popupEntityId = m_entityEngine.addEntity(EntityType.UiElement, new Vector2(p_popup.m_boxPositionX, p_popup.m_boxPositionY));
					// The frames are scaled uniformly so that the cap piece spans the requested
					// width. Sprite offsets below are in the entity's unscaled units, which is why
					// they are divided by boxScale.
					float boxScale = p_popup.m_boxWidth / topFrame.width;
					m_entityEngine.setEntityPhysicalScale(popupEntityId, boxScale);
					IScene currentScene = Main.m_sceneManager.m_currentScene;
					FSpriteEngine backgroundSpriteEngine;
					if (currentScene == Main.m_gameScene)
					{
						backgroundSpriteEngine = Main.m_gameScene.m_UIBackgroundSpriteEngine;
					}
					else if (currentScene == Main.m_menuScene)
					{
						backgroundSpriteEngine = Main.m_menuScene.m_UIBackgroundSpriteEngine;
					}
					else
					{
						Debug.LogError("No sprite engine retrieved in current scene!");
						return;
					}
					// Starts with the top and bottom caps and adds middle pieces until the
					// requested height is reached. Example: caps 40 high, middle 20, boxScale 2
					// and height 250 give 160, then 200, 240 and 280, so middleCount is 3.
					float totalHeight = (topFrame.height * 2f) * boxScale;
					int middleCount = 0;
					while (totalHeight < p_popup.m_boxHeight)
					{
						totalHeight += middleFrame.height * boxScale;
						middleCount++;
					}
					// Stacks the pieces from the top down around the centre. With the example
					// above, posY starts at 70, and the pieces sit at 50, 20, 0, -20 and -50.
					float posY = totalHeight / 2f / boxScale;
					m_entityEngine.createEntitySprite(popupEntityId, backgroundSpriteEngine, new Vector2(0f, posY - topFrame.height / 2f), topFrame);
					posY -= topFrame.height;
					for (int i = 0; i < middleCount; i++)
					{
						m_entityEngine.createEntitySprite(popupEntityId, backgroundSpriteEngine, new Vector2(0f, posY - middleFrame.height / 2f), middleFrame);
						posY -= middleFrame.height;
					}
					// The bottom cap reuses the top frame flipped vertically.
					topFrame.flipY = true;
					m_entityEngine.createEntitySprite(popupEntityId, backgroundSpriteEngine, new Vector2(0f, posY - topFrame.height / 2f), topFrame);
					posY -= topFrame.height;
					// The text scale and margin are divided by boxScale so that they keep their
					// intended size after the entity scale is applied. The wrap width is the box
					// width minus a margin on each side.
					float textScale = 0.5f / boxScale * Main.m_globalSizeScale;
					float textMargin = 10f / boxScale * Main.m_globalSizeScale;
					int textId = m_fontEngine.createTextBox(p_popup.text, new Vector2(p_popup.m_boxPositionX, p_popup.m_boxPositionY), textScale, FAlign.CENTER, FAlign.CENTER, p_popup.m_boxWidth / boxScale - textMargin * 2f);
					m_entityEngine.addEntitySprite(popupEntityId, textId, m_fontEngine.m_spriteEngine, true);
				}
			}
			else if (type == PopupType.Alert || type == PopupType.GearShopConfirmBuy)
			{
				// An entity id below zero means the engine could not add one, and then nothing is
				// built. The popup is still marked as shown below.
				popupEntityId = m_entityEngine.addEntity(EntityType.UiElement, origin);
				if (popupEntityId >= 0)
				{
					FFrame overlayFrame = FrameData.get(SpriteFrame.POPUP_BLACK_OVERLAY);
					int overlaySpriteId = m_entityEngine.createEntitySprite(popupEntityId, m_popupSpriteEngine, Vector2.zero, overlayFrame);
					// The overlay is stretched to five times the screen so that it covers the
					// whole view at any position during the slide.
					m_popupSpriteEngine.setSpriteDimensions(overlaySpriteId, Screen.width * 5, Screen.height * 5);
					m_popupSpriteEngine.setSpriteColor(overlaySpriteId, new Color(0f, 0f, 0f, 0.7f));
					FFrame backgroundFrame = FrameData.get(SpriteFrame.POPUP_BACKGROUND);
					float scale = Main.m_globalSizeScale * 0.5f;
					// The background starts half its scaled height above Screen.height * 0.5. The
					// slide offset moves it down by its full scaled height.
					Vector2 backgroundPos = new Vector2(0f, backgroundFrame.height * 0.5f * scale + Screen.height * 0.5f);
					int backgroundSpriteId = m_entityEngine.createEntitySprite(popupEntityId, m_popupSpriteEngine, backgroundPos, backgroundFrame);
					m_popupSpriteEngine.setSpriteScale(backgroundSpriteId, scale);
					Vector2 slideOffset = new Vector2(0f, -backgroundFrame.height * scale);
					Vector2 startPos = m_popupSpriteEngine.m_sprites[backgroundSpriteId].globalPos;
					Vector2 endPos = m_popupSpriteEngine.m_sprites[backgroundSpriteId].globalPos + slideOffset;
					// The close button is offset from the background centre in the background's
					// unscaled units, so it follows the background at any global size.
					Vector2 closeButtonPos = new Vector2(258f, 155f) * scale + backgroundPos;
					s_closeButton = new MenuButton(FrameData.get(SpriteFrame.POPUP_CLOSE), origin + closeButtonPos, 0.5f, m_entityEngine, m_popupSpriteEngine, FAlign.CENTER, FAlign.CENTER, false);
					float textScale = 1.1f * scale;
					Vector2 textPos = new Vector2(0f, backgroundPos.y - 65f * scale);
					// The same text is drawn three times: black offset up-left, white offset
					// down-right, then the main colour centred. Together they give a shadow and
					// highlight around it.
					int shadowTextId = m_fontEngine.createTextBox(text, textPos + new Vector2(-1f, 1f), textScale, FAlign.CENTER, FAlign.CENTER, 490f * scale);
					m_entityEngine.addEntitySprite(popupEntityId, shadowTextId, m_fontEngine.m_spriteEngine, true);
					m_fontEngine.setStringColor(shadowTextId, Color.black);
					int highlightTextId = m_fontEngine.createTextBox(text, textPos + new Vector2(1f, -1f), textScale, FAlign.CENTER, FAlign.CENTER, 490f * scale);
					m_entityEngine.addEntitySprite(popupEntityId, highlightTextId, m_fontEngine.m_spriteEngine, true);
					m_fontEngine.setStringColor(highlightTextId, Color.white);
					int mainTextId = m_fontEngine.createTextBox(text, textPos, textScale, FAlign.CENTER, FAlign.CENTER, 490f * scale);
					m_entityEngine.addEntitySprite(popupEntityId, mainTextId, m_fontEngine.m_spriteEngine, true);
					m_fontEngine.setStringColor(mainTextId, ToolBox.getDoubleColor(108, 0, 117, 255));
					if (button1Text != null)
					{
						Vector2 button1Pos = backgroundPos + new Vector2(0f, -248f) * scale;
						button1 = new MenuButton(FrameData.get(SpriteFrame.POPUP_NEXT), origin + button1Pos, 0.5f, m_entityEngine, m_popupSpriteEngine, FAlign.CENTER, FAlign.CENTER, false);
						button1.scaleTouchAreaBy(1.5f);
					}
					// Buttons are separate entities, so each gets its own tween with the same
					// offset, duration and 0.125-second delay to move in step with the panel.
					m_entityEngine.setEntityPosition(popupEntityId, startPos);
					m_entityEngine.addEntityTween(popupEntityId, TweenProperty.position, TweenStyle.ease_out_back, startPos, endPos, 0.25f, 0.125f);
					m_entityEngine.setEntityPosition(s_closeButton.entityId, s_closeButton.originalPosition);
					m_entityEngine.addEntityTween(s_closeButton.entityId, TweenProperty.position, TweenStyle.ease_out_back, s_closeButton.originalPosition, s_closeButton.originalPosition + slideOffset, 0.25f, 0.125f);
					m_entityEngine.setEntityPosition(button1.entityId, button1.originalPosition);
					m_entityEngine.addEntityTween(button1.entityId, TweenProperty.position, TweenStyle.ease_out_back, button1.originalPosition, button1.originalPosition + slideOffset, 0.25f, 0.125f);
				}
			}
			else if (type == PopupType.LevelUnlock)
			{
				popupEntityId = m_entityEngine.addEntity(EntityType.UiElement, origin);
				if (popupEntityId >= 0)
				{
					FFrame overlayFrame = FrameData.get(SpriteFrame.POPUP_BLACK_OVERLAY);
					int overlaySpriteId = m_entityEngine.createEntitySprite(popupEntityId, m_popupSpriteEngine, Vector2.zero, overlayFrame);
					m_popupSpriteEngine.setSpriteDimensions(overlaySpriteId, Screen.width * 5, Screen.height * 5);
					m_popupSpriteEngine.setSpriteColor(overlaySpriteId, new Color(0f, 0f, 0f, 0.7f));
					FFrame backgroundFrame = FrameData.get(SpriteFrame.POPUP_BACKGROUND);
					float scale = Main.m_globalSizeScale * 0.5f;
					Vector2 backgroundPos = new Vector2(0f, backgroundFrame.height * 0.5f * scale + Screen.height * 0.5f);
					int backgroundSpriteId = m_entityEngine.createEntitySprite(popupEntityId, m_popupSpriteEngine, backgroundPos, backgroundFrame);
					m_popupSpriteEngine.setSpriteScale(backgroundSpriteId, scale);
					Vector2 slideOffset = new Vector2(0f, -backgroundFrame.height * scale);
					Vector2 startPos = m_popupSpriteEngine.m_sprites[backgroundSpriteId].globalPos;
					Vector2 endPos = m_popupSpriteEngine.m_sprites[backgroundSpriteId].globalPos + slideOffset;
					Vector2 closeButtonPos = new Vector2(258f, 155f) * scale + backgroundPos;
					s_closeButton = new MenuButton(FrameData.get(SpriteFrame.POPUP_CLOSE), origin + closeButtonPos, 0.5f, m_entityEngine, m_popupSpriteEngine, FAlign.CENTER, FAlign.CENTER, false);
					float textScale = 1.1f * scale;
					// The title is used as the heading here, placed above the centre. The planet
					// and level name come from val.
					Vector2 textPos = new Vector2(0f, backgroundPos.y + 100f * scale);
					int shadowTextId = m_fontEngine.createTextBox(title, textPos + new Vector2(-1f, 1f), textScale, FAlign.CENTER, FAlign.CENTER, 600f * scale);
					m_entityEngine.addEntitySprite(popupEntityId, shadowTextId, m_fontEngine.m_spriteEngine, true);
					m_fontEngine.setStringColor(shadowTextId, Color.black);
					int highlightTextId = m_fontEngine.createTextBox(title, textPos + new Vector2(1f, -1f), textScale, FAlign.CENTER, FAlign.CENTER, 600f * scale);
					m_entityEngine.addEntitySprite(popupEntityId, highlightTextId, m_fontEngine.m_spriteEngine, true);
					m_fontEngine.setStringColor(highlightTextId, ToolBox.getDoubleColor(255, 161, 255, 255));
					int mainTextId = m_fontEngine.createTextBox(title, textPos, textScale, FAlign.CENTER, FAlign.CENTER, 600f * scale);
					m_entityEngine.addEntitySprite(popupEntityId, mainTextId, m_fontEngine.m_spriteEngine, true);
					m_fontEngine.setStringColor(mainTextId, ToolBox.getDoubleColor(108, 0, 117, 255));
					FSpriteEngine hudPlanetsSpriteEngine = Main.m_gameScene.m_hudPlanetsSpriteEngine;
					int unlockBgSpriteId = m_entityEngine.createEntitySprite(popupEntityId, m_popupSpriteEngine, backgroundPos + new Vector2(0f, -50f) * scale, FrameData.get(SpriteFrame.POPUP_LEVEL_UNLOCK_BG));
					// The unlock backdrop is ordered behind the planet sprite, which comes from
					// the HUD planets engine in the game scene.
					m_popupSpriteEngine.setSpriteOrder(unlockBgSpriteId, -10);
					m_popupSpriteEngine.setSpriteScale(unlockBgSpriteId, 1.2f * scale);
					int planetSpriteId = m_entityEngine.createEntitySprite(popupEntityId, hudPlanetsSpriteEngine, backgroundPos + new Vector2(0f, -50f) * scale, FrameData.get(SpriteFrame.HUD_PLANET_0 + val));
					hudPlanetsSpriteEngine.setSpriteScale(planetSpriteId, scale);
					string levelName = Strings.get(StringID.SYSTEM_0 + val);
					int levelNameId = m_notificationFontEngine.createDropShadowString(levelName.ToUpper(), backgroundPos + new Vector2(4f, -164f) * scale, 1.1f * scale, Color.white, FAlign.CENTER, FAlign.CENTER);
					// The level name is drawn with a drop shadow in the notification font and
					// tilted 5 degrees.
					m_notificationFontEngine.rotateString(levelNameId, 5f);
					m_entityEngine.addEntitySprite(popupEntityId, levelNameId, m_notificationFontEngine.m_spriteEngine, false);
					if (button1Text != null)
					{
						Vector2 button1Pos = backgroundPos + new Vector2(0f, -248f) * scale;
						button1 = new MenuButton(FrameData.get(SpriteFrame.POPUP_OK), origin + button1Pos, 0.5f, m_entityEngine, m_popupSpriteEngine, FAlign.CENTER, FAlign.CENTER, false);
						button1.scaleTouchAreaBy(1.5f);
					}
					m_entityEngine.setEntityPosition(popupEntityId, startPos);
					m_entityEngine.addEntityTween(popupEntityId, TweenProperty.position, TweenStyle.ease_out_back, startPos, endPos, 0.25f, 0.125f);
					m_entityEngine.setEntityPosition(s_closeButton.entityId, s_closeButton.originalPosition);
					m_entityEngine.addEntityTween(s_closeButton.entityId, TweenProperty.position, TweenStyle.ease_out_back, s_closeButton.originalPosition, s_closeButton.originalPosition + slideOffset, 0.25f, 0.125f);
					m_entityEngine.setEntityPosition(button1.entityId, button1.originalPosition);
					m_entityEngine.addEntityTween(button1.entityId, TweenProperty.position, TweenStyle.ease_out_back, button1.originalPosition, button1.originalPosition + slideOffset, 0.25f, 0.125f);
				}
			}
			else if (type == PopupType.ExitConfirmation)
			{
				popupEntityId = m_entityEngine.addEntity(EntityType.UiElement, origin);
				if (popupEntityId >= 0)
				{
					FFrame overlayFrame = FrameData.get(SpriteFrame.POPUP_BLACK_OVERLAY);
					int overlaySpriteId = m_entityEngine.createEntitySprite(popupEntityId, m_popupSpriteEngine, Vector2.zero, overlayFrame);
					m_popupSpriteEngine.setSpriteDimensions(overlaySpriteId, Screen.width * 5, Screen.height * 5);
					m_popupSpriteEngine.setSpriteColor(overlaySpriteId, new Color(0f, 0f, 0f, 0.7f));
					FFrame backgroundFrame = FrameData.get(SpriteFrame.POPUP_BACKGROUND);
					float scale = Main.m_globalSizeScale * 0.5f;
					Vector2 backgroundPos = new Vector2(0f, backgroundFrame.height * 0.5f * scale + Screen.height * 0.5f);
					int backgroundSpriteId = m_entityEngine.createEntitySprite(popupEntityId, m_popupSpriteEngine, backgroundPos, backgroundFrame);
					m_popupSpriteEngine.setSpriteScale(backgroundSpriteId, scale);
					Vector2 slideOffset = new Vector2(0f, -backgroundFrame.height * scale);
					Vector2 startPos = m_popupSpriteEngine.m_sprites[backgroundSpriteId].globalPos;
					Vector2 endPos = m_popupSpriteEngine.m_sprites[backgroundSpriteId].globalPos + slideOffset;
					Vector2 closeButtonPos = new Vector2(258f, 155f) * scale + backgroundPos;
					s_closeButton = new MenuButton(FrameData.get(SpriteFrame.POPUP_CLOSE), origin + closeButtonPos, 0.5f, m_entityEngine, m_popupSpriteEngine, FAlign.CENTER, FAlign.CENTER, false);
					float textScale = 1.1f * scale;
					Vector2 textPos = new Vector2(0f, backgroundPos.y - 65f * scale);
					int shadowTextId = m_fontEngine.createTextBox(text, textPos + new Vector2(-1f, 1f), textScale, FAlign.CENTER, FAlign.CENTER, 490f * scale);
					m_entityEngine.addEntitySprite(popupEntityId, shadowTextId, m_fontEngine.m_spriteEngine, true);
					m_fontEngine.setStringColor(shadowTextId, Color.black);
					int highlightTextId = m_fontEngine.createTextBox(text, textPos + new Vector2(1f, -1f), textScale, FAlign.CENTER, FAlign.CENTER, 490f * scale);
					m_entityEngine.addEntitySprite(popupEntityId, highlightTextId, m_fontEngine.m_spriteEngine, true);
					m_fontEngine.setStringColor(highlightTextId, Color.white);
					int mainTextId = m_fontEngine.createTextBox(text, textPos, textScale, FAlign.CENTER, FAlign.CENTER, 490f * scale);
					m_entityEngine.addEntitySprite(popupEntityId, mainTextId, m_fontEngine.m_spriteEngine, true);
					m_fontEngine.setStringColor(mainTextId, ToolBox.getDoubleColor(108, 0, 117, 255));
					if (button1Text != null)
					{
						// Cancel button
						#region
						Vector2 button1Pos = backgroundPos + new Vector2(120f, -248f) * scale;
						// Cancel sits on the right and OK on the left. With a controller
						// connected, each gets a highlighted pressed frame.
						button1 = new MenuButton(FrameData.get(SpriteFrame.POPUP_CANCEL), origin + button1Pos, 0.5f, m_entityEngine, m_popupSpriteEngine, FAlign.CENTER, FAlign.CENTER, false);
						button1.scaleTouchAreaBy(1f);
						if (ControllerMapping.isControllerConnected())
						{
							button1.setPressedFrame(FrameData.get(SpriteFrame.CANCEL_BUTTON_HIGHLIGHTED));
						}
						#endregion
					}
					if (button2Text != null)
					{
						// Ok button
						#region
						Vector2 button2Pos = backgroundPos + new Vector2(-110f, -248f) * scale;
						button2 = new MenuButton(FrameData.get(SpriteFrame.POPUP_OK), origin + button2Pos, 0.5f, m_entityEngine, m_popupSpriteEngine, FAlign.CENTER, FAlign.CENTER, false);
						if (ControllerMapping.isControllerConnected())
						{
							button2.setPressedFrame(FrameData.get(SpriteFrame.OK_BUTTON_HIGHLIGHTED));
						}
						button2.scaleTouchAreaBy(1f);
						#endregion
					}
					m_entityEngine.setEntityPosition(popupEntityId, startPos);
					m_entityEngine.addEntityTween(popupEntityId, TweenProperty.position, TweenStyle.ease_out_back, startPos, endPos, 0.25f, 0.125f);
					m_entityEngine.setEntityPosition(s_closeButton.entityId, s_closeButton.originalPosition);
					m_entityEngine.addEntityTween(s_closeButton.entityId, TweenProperty.position, TweenStyle.ease_out_back, s_closeButton.originalPosition, s_closeButton.originalPosition + slideOffset, 0.25f, 0.125f);
					m_entityEngine.setEntityPosition(button1.entityId, button1.originalPosition);
					m_entityEngine.addEntityTween(button1.entityId, TweenProperty.position, TweenStyle.ease_out_back, button1.originalPosition, button1.originalPosition + slideOffset, 0.25f, 0.125f);
					m_entityEngine.setEntityPosition(button2.entityId, button2.originalPosition);
					m_entityEngine.addEntityTween(button2.entityId, TweenProperty.position, TweenStyle.ease_out_back, button2.originalPosition, button2.originalPosition + slideOffset, 0.25f, 0.125f);
					// With a controller connected, the OK button is enlarged, highlighted and
					// given controller focus, so a confirm press quits.
					if (ControllerMapping.isControllerConnected())
					{
						button2.setScale(0.6f);
						button2.setHighligtedBackground(true);
						ControllerMapping.selectedButton = "button2";
					}
				}
			}
			else if (type == PopupType.GoogleServicesSignIn)
			{
				popupEntityId = m_entityEngine.addEntity(EntityType.UiElement, origin);
				if (popupEntityId >= 0)
				{
					FFrame overlayFrame = FrameData.get(SpriteFrame.POPUP_BLACK_OVERLAY);
					int overlaySpriteId = m_entityEngine.createEntitySprite(popupEntityId, m_popupSpriteEngine, Vector2.zero, overlayFrame);
					m_popupSpriteEngine.setSpriteDimensions(overlaySpriteId, Screen.width * 5, Screen.height * 5);
					m_popupSpriteEngine.setSpriteColor(overlaySpriteId, new Color(0f, 0f, 0f, 0.7f));
					FFrame backgroundFrame = FrameData.get(SpriteFrame.GGS_BACKGROUND);
					float scale = Main.m_globalSizeScale * 0.5f;
					// The sign-in panel uses its own sprite engine and starts 40 units lower than
					// the standard panels.
					Vector2 backgroundPos = new Vector2(0f, backgroundFrame.height * 0.5f * scale + Screen.height * 0.5f - 40f);
					int backgroundSpriteId = m_entityEngine.createEntitySprite(popupEntityId, m_googleServicesSpriteEngine, backgroundPos, backgroundFrame);
					m_googleServicesSpriteEngine.setSpriteScale(backgroundSpriteId, scale);
					Vector2 slideOffset = new Vector2(0f, -backgroundFrame.height * scale);
					Vector2 startPos = m_googleServicesSpriteEngine.m_sprites[backgroundSpriteId].globalPos;
					Vector2 endPos = m_googleServicesSpriteEngine.m_sprites[backgroundSpriteId].globalPos + slideOffset;
					Vector2 closeButtonPos = new Vector2(341f, 255f) * scale + backgroundPos;
					s_closeButton = new MenuButton(FrameData.get(SpriteFrame.GGS_CLOSE_BUTTON), origin + closeButtonPos, 0.5f, m_entityEngine, m_googleServicesSpriteEngine, FAlign.CENTER, FAlign.CENTER, false);
					s_closeButton.scaleTouchAreaBy(2f);

					float textScale = 1.1f * scale;
					Vector2 textPos = backgroundPos + new Vector2(100f, 55f) * scale;

					// The shared font scale is lowered for this popup only.
					// removePopupNotification sets it back to 0.6.
					m_fontEngine.setGlobalScale(0.4f);
					int shadowTextId = m_fontEngine.createTextBox(text, origin + textPos + new Vector2(-1f, 1f), textScale, FAlign.CENTER, FAlign.CENTER, 400f * scale);
					m_entityEngine.addEntitySprite(popupEntityId, shadowTextId, m_fontEngine.m_spriteEngine, true);
					m_fontEngine.setStringColor(shadowTextId, Color.black);
					int highlightTextId = m_fontEngine.createTextBox(text, textPos + new Vector2(1f, -1f), textScale, FAlign.CENTER, FAlign.CENTER, 400f * scale);
					m_entityEngine.addEntitySprite(popupEntityId, highlightTextId, m_fontEngine.m_spriteEngine, true);
					m_fontEngine.setStringColor(highlightTextId, Color.white);

					if (button1Text != null)
					{
						Vector2 button1Pos = backgroundPos + new Vector2(0f, -218f) * scale;
						button1 = new MenuButton(FrameData.get(SpriteFrame.GGS_SIGNIN_BUTTON), origin + button1Pos, 0.5f, m_entityEngine, m_googleServicesSpriteEngine, FAlign.CENTER, FAlign.CENTER, false);
						button1.scaleTouchAreaBy(1.5f);

						if (ControllerMapping.isControllerConnected())
						{
							button1.setPressedFrame(FrameData.get(SpriteFrame.GGS_SIGNIN_BUTTON_HIGHLIGHTED));
							button1.setHighligtedBackground(true);
						}

					}

					m_entityEngine.setEntityPosition(popupEntityId, startPos);
					m_entityEngine.addEntityTween(popupEntityId, TweenProperty.position, TweenStyle.ease_out_back, startPos, endPos, 0.25f, 0.125f);
					m_entityEngine.setEntityPosition(s_closeButton.entityId, s_closeButton.originalPosition);
					m_entityEngine.addEntityTween(s_closeButton.entityId, TweenProperty.position, TweenStyle.ease_out_back, s_closeButton.originalPosition, s_closeButton.originalPosition + slideOffset, 0.25f, 0.125f);
					m_entityEngine.setEntityPosition(button1.entityId, button1.originalPosition);
					m_entityEngine.addEntityTween(button1.entityId, TweenProperty.position, TweenStyle.ease_out_back, button1.originalPosition, button1.originalPosition + slideOffset, 0.25f, 0.125f);
				}
			}
			else if (type == PopupType.Question)
			{
				popupEntityId = m_entityEngine.addEntity(EntityType.UiElement, origin);
				if (popupEntityId >= 0)
				{
					FFrame overlayFrame = FrameData.get(SpriteFrame.POPUP_BLACK_OVERLAY);
					int overlaySpriteId = m_entityEngine.createEntitySprite(popupEntityId, m_popupSpriteEngine, Vector2.zero, overlayFrame);
					m_popupSpriteEngine.setSpriteDimensions(overlaySpriteId, Screen.width * 5, Screen.height * 5);
					m_popupSpriteEngine.setSpriteColor(overlaySpriteId, new Color(0f, 0f, 0f, 0.7f));

					FFrame backgroundFrame = FrameData.get(SpriteFrame.POPUP_BACKGROUND);
					float scale = Main.m_globalSizeScale * 0.5f;
					Vector2 backgroundPos = new Vector2(0f, backgroundFrame.height * 0.5f * scale + Screen.height * 0.5f);
					int backgroundSpriteId = m_entityEngine.createEntitySprite(popupEntityId, m_popupSpriteEngine, backgroundPos, backgroundFrame);
					m_popupSpriteEngine.setSpriteScale(backgroundSpriteId, scale);
					Vector2 slideOffset = new Vector2(0f, -backgroundFrame.height * scale);
					Vector2 startPos = m_popupSpriteEngine.m_sprites[backgroundSpriteId].globalPos;
					Vector2 endPos = m_popupSpriteEngine.m_sprites[backgroundSpriteId].globalPos + slideOffset;
					Vector2 closeButtonPos = new Vector2(258f, 155f) * scale + backgroundPos;
					s_closeButton = new MenuButton(FrameData.get(SpriteFrame.POPUP_CLOSE), origin + closeButtonPos, 0.5f, m_entityEngine, m_popupSpriteEngine, FAlign.CENTER, FAlign.CENTER, false);
			

					// A non-empty title is placed above the text, separated by a blank line.
					if (title != String.Empty)
						text = title +"\n\n"+ text;

					float textScale = 0.8f * scale;
					Vector2 textPos = new Vector2(0f, backgroundPos.y - 50f * scale);
					int shadowTextId = m_fontEngine.createTextBox(text, textPos + new Vector2(-1f, 1f), textScale, FAlign.CENTER, FAlign.CENTER, 500f * scale);
					m_entityEngine.addEntitySprite(popupEntityId, shadowTextId, m_fontEngine.m_spriteEngine, true);
					m_fontEngine.setStringColor(shadowTextId, Color.black);
					int highlightTextId = m_fontEngine.createTextBox(text, textPos + new Vector2(1f, -1f), textScale, FAlign.CENTER, FAlign.CENTER, 500f * scale);
					m_entityEngine.addEntitySprite(popupEntityId, highlightTextId, m_fontEngine.m_spriteEngine, true);
					m_fontEngine.setStringColor(highlightTextId, Color.white);
					int mainTextId = m_fontEngine.createTextBox(text, textPos, textScale, FAlign.CENTER, FAlign.CENTER, 500f * scale);
					m_entityEngine.addEntitySprite(popupEntityId, mainTextId, m_fontEngine.m_spriteEngine, true);
					m_fontEngine.setStringColor(mainTextId, ToolBox.getDoubleColor(108, 0, 117, 255));
					if (button1Text != null)
					{
						Vector2 button1Pos = backgroundPos + new Vector2(120f, -248f) * scale;
						button1 = new MenuButton(FrameData.get(SpriteFrame.POPUP_CANCEL), origin + button1Pos, 0.5f, m_entityEngine, m_popupSpriteEngine, FAlign.CENTER, FAlign.CENTER, false);
						button1.scaleTouchAreaBy(1.5f);
					}
					if (button2Text != null)
					{
						Vector2 button2Pos = backgroundPos + new Vector2(-110f, -248f) * scale;
						button2 = new MenuButton(FrameData.get(SpriteFrame.POPUP_OK), origin + button2Pos, 0.5f, m_entityEngine, m_popupSpriteEngine, FAlign.CENTER, FAlign.CENTER, false);
						button2.scaleTouchAreaBy(1.5f);
					}
					m_entityEngine.setEntityPosition(popupEntityId, startPos);
					m_entityEngine.addEntityTween(popupEntityId, TweenProperty.position, TweenStyle.ease_out_back, startPos, endPos, 0.25f, 0.125f);
					m_entityEngine.setEntityPosition(s_closeButton.entityId, s_closeButton.originalPosition);
					m_entityEngine.addEntityTween(s_closeButton.entityId, TweenProperty.position, TweenStyle.ease_out_back, s_closeButton.originalPosition, s_closeButton.originalPosition + slideOffset, 0.25f, 0.125f);
					m_entityEngine.setEntityPosition(button1.entityId, button1.originalPosition);
					m_entityEngine.addEntityTween(button1.entityId, TweenProperty.position, TweenStyle.ease_out_back, button1.originalPosition, button1.originalPosition + slideOffset, 0.25f, 0.125f);
					m_entityEngine.setEntityPosition(button2.entityId, button2.originalPosition);
					m_entityEngine.addEntityTween(button2.entityId, TweenProperty.position, TweenStyle.ease_out_back, button2.originalPosition, button2.originalPosition + slideOffset, 0.25f, 0.125f);
				}
			}
			else
			{
				Debug.LogError("Type not handled: " + type);
				return;
			}
			// Greeting and level-unlock popups have their own sounds. Every other type plays the
			// generic popup sound.
			if (type == PopupType.GreetingImage)
			{
				Main.m_soundEngine.playSound(AudioStorage.get(HSound.CAT_FLY01), 1f, false, 50000f, "Laugh");
			}
			else if (type == PopupType.LevelUnlock)
			{
				Main.m_soundEngine.playSound(AudioStorage.get(HSound.UI_NEWMISSION_01), 1f, false);
			}
			else
			{
				Main.m_soundEngine.playSound(AudioStorage.get(HSound.SFX_POPUP), 1f, false);
			}
			popupType = type;
			popupOnScreen = true;
			s_currentPopup = p_popup;
			// Pausing also hides and disables the in-game pause and reset buttons.
			// removePopupNotification restores them only for popups that set this flag.
			if (s_currentPopup.m_pauseGameWhileDisplayed)
			{
				Main.m_gameScene.pauseGame();
				GameState gameState = (GameState)Main.m_gameScene.state_game;
				gameState.m_pauseButton.setVisibility(false);
				gameState.m_pauseButton.setActive(false, false);
				gameState.m_resetButton.setVisibility(false);
				gameState.m_resetButton.setActive(false, false);
			}
			// The original scales are recorded in the same order as m_pulseEntityIds. updateLogic
			// and removal index the two lists together.
			s_pulsingSpriteOriginalScales.Clear();
			for (int k = 0; k < s_currentPopup.m_pulseEntityIds.Count; k++)
			{
				s_pulsingSpriteOriginalScales.Add(s_currentPopup.m_pulseEntityEngines[k].m_entities[p_popup.m_pulseEntityIds[k]].scale);
			}
			GameScene gameScene = Main.m_gameScene;
			// The game clock is hidden while an action prompt is shown. It is shown again on
			// removal only if the game is still in its play state.
			if (s_currentPopup.type == PopupType.TextWhileActionNotCompleted && gameScene.GameChrono != null)
			{
				gameScene.GameChrono.hide();
			}
			if (s_currentPopup.m_callback != null)
			{
				// The callback receives true on show and false on removal.
				s_currentPopup.m_callback(true);
			}
		}
	}

	/// <summary>
	/// Removes the shown popup only when it has the given type. Queued popups of that type are left
	/// in the queue.
	/// </summary>
	public static void removePopupNotificationOfType(PopupType type)
	{
		if (popupOnScreen && popupType == type)
		{
			removePopupNotification();
		}
	}

	/// <summary>
	/// Hides the popup by setting its root entity's scale to 0 and saving the old scale. Plain-text
	/// popups with no entity are unaffected.
	/// </summary>
	public static void hideCurrentPopup()
	{
		if (popupOnScreen && popupEntityId != -1)
		{
			s_popupScale = m_entityEngine.m_entities[popupEntityId].scale;
			m_entityEngine.setEntityPhysicalScale(popupEntityId, 0f);
		}
	}

	/// <summary>
	/// Restores the scale saved by hideCurrentPopup.
	/// </summary>
	public static void showCurrentPopup()
	{
		if (popupOnScreen && popupEntityId != -1)
		{
			m_entityEngine.setEntityPhysicalScale(popupEntityId, s_popupScale);
		}
	}

	/// <summary>
	/// Tears down the shown popup in a fixed order. It undoes pause and pulse effects, restores the
	/// clock, calls the callback with false, then removes the entity, buttons and text. The button
	/// fields are set to null so that updateLogic's checks and the next build start fresh. It also
	/// starts the 10-call delay before the next queued popup and resets the shared font scale.
	/// </summary>
	public static void removePopupNotification()
	{
		if (popupOnScreen)
		{
			if (s_currentPopup.m_pauseGameWhileDisplayed)
			{
				Main.m_gameScene.resumeGame();
				GameState gameState = (GameState)Main.m_gameScene.state_game;
				// The pause button's visibility is restored from a platform flag in Main, while
				// the reset button is always shown again.
				gameState.m_pauseButton.setVisibility(!Main.isAmazonSetTopBox);
				gameState.m_pauseButton.setActive(true, false);
				gameState.m_resetButton.setVisibility(true);
				gameState.m_resetButton.setActive(true, false);
			}
			else
			{
				ControllerMapping.resetInput = true;
			}
			for (int i = 0; i < s_currentPopup.m_pulseEntityIds.Count; i++)
			{
				s_currentPopup.m_pulseEntityEngines[i].setEntityPhysicalScale(s_currentPopup.m_pulseEntityIds[i], s_pulsingSpriteOriginalScales[i]);
			}
			GameScene gameScene = Main.m_gameScene;
			if (s_currentPopup.type == PopupType.TextWhileActionNotCompleted && gameScene.GameChrono != null && Main.m_gameScene.m_stateMachine.getCurrentState() == Main.m_gameScene.state_game)
			{
				gameScene.GameChrono.show();
			}
			ControllerMapping.resetInput = true;
			// The callback runs before the entity and buttons are destroyed, so it still sees the
			// popup and the click flags.
			if (s_currentPopup.m_callback != null)
			{
				s_currentPopup.m_callback(false);
			}
			if (popupEntityId != -1)
			{
				m_entityEngine.removeEntity(popupEntityId);
			}
			if (button1 != null)
			{
				button1.destroy();
			}
			if (button2 != null)
			{
				button2.destroy();
			}
			if (s_closeButton != null)
			{
				s_closeButton.destroy();
			}
			button1 = null;
			button2 = null;
			s_closeButton = null;
			popupOnScreen = false;
			nextPopupTimer = 10;
			// Clearing the font engines removes every string the popup created, including the
			// plain-text message. s_textId is reset so updateLogic stops touching it.
			m_fontEngine.setGlobalScale(0.6f);
			m_fontEngine.clear();
			m_notificationFontEngine.clear();
			s_textId = -1;
			popupEntityId = -1;
		}
	}
}
