/*
 * The solar systems menu state: a star map with a star counter, a header back button, a shop
 * button and, off TV devices, an ad-video button. Controller navigation works on string IDs loaded
 * for "SolarSystemsState". ControllerMapping.selectedButton holds the current ID. getMenuButton
 * turns an ID into a button, and "m_selectedSystem" stands for the star map's selected system.
 * Each frame, unless a popup is up, handleController sets release flags. execute then reads them
 * in order: back goes to the main menu, shop goes to the gear state, and the ad button offers a
 * video or reports no connection. Popups hide the menu elements through a callback and restore
 * them afterwards.
 */
using UnityEngine;


public class SolarSystemsState : State
{
	MenuScene m_scene;

    MenuHeaderBar m_headerBar;

    StarMap m_starMap;

	StarCounter m_starCounter;

    MenuButton m_shopButton;
    MenuButton m_adColonyButton;


	/// <summary>
    /// Called when coins have been credited.
    /// Shows a notification with the credited amount.
    /// </summary>
    public void CoinsAdded(int amount)
	{
        // For an amount of 50 the popup reads "+50 " followed by the localised coins label.
        displayUiNotification( "+" + amount + " " + Strings.get( StringID.SHOP_CATEGORY_COINS ) );
    }

     public void noVideoToAvailable()
     {
         displayUiNotification(Strings.get(StringID.ADCOLONY_NO_VIDEO_TEXT));
     }

    /// <summary>
    /// Shows a popup and hides the menu buttons while it is on screen.
    /// </summary>
    private void displayUiNotification(string _message)
    {
        // The callback hides the ad and shop buttons, the map and the back button when called with
        // true, and restores them when called with false. Controller shortcuts come back only if a
        // controller is still connected.
        UiNotifications.addPopupNotification(PopupType.Alert, null, _message, string.Empty, string.Empty, PopupAction.None, false, null, null,
            new Popup.CallbackDelegate((bool p_beforeDisplay) =>
            {
                if (p_beforeDisplay)
                {
                    m_adColonyButton.setVisibility(false);
                    m_shopButton.setVisibility(false);
                    m_starMap.showMapAndIndicator(false);
                    m_headerBar.m_backButton.setActive(false, false);
                    Main.ShowControllerShortcuts(false);
                }
                else
                {
                    m_adColonyButton.setVisibility(true);
                    m_shopButton.setVisibility(true);
                    m_starMap.showMapAndIndicator(true);
                    m_headerBar.m_backButton.setActive(true, true);
                    Main.ShowControllerShortcuts(ControllerMapping.isControllerConnected());
                }
            }), -1f, -1f, -1f, -1f);
    }

	// ------------------------------
	public SolarSystemsState()
	{
	}//constructor ends

    /// <summary>
    /// Key for the controller mapping table; it is used for loading, for the default selection and
    /// for neighbour lookups in handleKey.
    /// </summary>
    private static string                       controllerStateName = "SolarSystemsState";

	// ------------------------------
	public override void enter ( IStatedObject _parent )
    {

        // Mappings must be loaded before getDefaultButton below reads them.
        ControllerMapping.loadControllerMappings(controllerStateName);


        Main.m_shortCutSpriteEngine.clear();
        ControllerMapping.selectedButton = ControllerMapping.getDefaultButton(controllerStateName);

        m_scene = Main.m_menuScene;

		m_headerBar = new MenuHeaderBar(null, true, m_scene.m_uiEntityEngine, m_scene.m_uiSpriteEngine3, m_scene.m_fontEngineSmall);

        m_starMap = new StarMap(m_scene.m_uiEntityEngine, m_scene.m_uiSpriteEngine, m_scene.m_fontEngineBig);

		// Half the screen size minus a 30-unit inset scaled by m_globalSizeScale on each axis. At
		// 1920x1080 and scale 1 this gives (930, 510).
		m_starCounter = new StarCounter( new Vector2( Screen.width * 0.5f - 30f * Main.m_globalSizeScale, 
		                                Screen.height * 0.5f - 30f * Main.m_globalSizeScale ), 
		                                m_scene.m_uiEntityEngine, m_scene.m_uiSpriteEngine3, m_scene.m_fontEngineSmall );

        // The position works out to x = -width/2 + 50*scale and y = -height/2 - 38*scale +
        // 72*scale. At 1920x1080 and scale 1 that is (-910, -506).
        m_shopButton = new MenuButton(FrameData.get(SpriteFrame.MENU1_SHOP_BUTTON)
                                        ,new Vector2(0f, 72f) * Main.m_globalSizeScale + new Vector2(-Screen.width * 0.5f + 50f * Main.m_globalSizeScale, -Screen.height * 0.5f - 
                                         + 38f * Main.m_globalSizeScale)
                                        ,0.45f
                                        ,m_scene.m_uiEntityEngine
                                        ,m_scene.m_uiSpriteEngine
                                        ,FAlign.CENTER
                                        ,FAlign.CENTER
                                        ,false );


        // The highlighted frame is used as the pressed frame only when a controller is present at
        // entry.
        if(ControllerMapping.isControllerConnected())
        {
            m_shopButton.setPressedFrame(FrameData.get(SpriteFrame.SHOP_BUTTON_HIGHLIGHTED));
        }

        FFrame ffX = FrameData.get(SpriteFrame.CONTROLLER_BUTTON_X);

        // The X glyph is offset by a third of the button's touch size minus the glyph size, with y
        // negated. A 120x96 touch area and a 24x24 glyph give (16, -8).
        Vector2 posX = new Vector2(m_shopButton.touchSize.x / 3f - ffX.width, -(m_shopButton.touchSize.y / 3f - ffX.height));
        m_shopButton.addControllerShortCut(ffX, posX);

        // Slides the button from 500 units below its original position up to that position; 0.25
        // and 0 are the tween's timing arguments.
        m_scene.m_uiEntityEngine.addEntityTween(m_shopButton.m_entityId, TweenProperty.position, TweenStyle.ease_in_out_back, 
                                                m_shopButton.originalPosition + new Vector2(0f, -500f),
                                                m_shopButton.originalPosition, 0.25f, 0f);


		// The ad button exists only off TV; the execute and exit code keep the same condition.
		if ( MSDK.DeviceIsTV() == false )
		{
			m_adColonyButton = new MenuButton( FrameData.get(SpriteFrame.AD_FREE_COINS_BUTTON)
													, new Vector2( Screen.width/2f - 55f * Main.m_globalSizeScale, -Screen.height/2f + 35f * Main.m_globalSizeScale)
													, 0.45f
													, m_scene.m_uiEntityEngine
													, m_scene.m_adcolonySprite );

            m_adColonyButton.setPressedFrame(FrameData.get(SpriteFrame.AD_FREE_COINS_BUTTON_HIGHLIGHTED));
		}
	}//enter ends
	
    private void handleController()
    {
        // Up and down are always read, and at most one of them per frame because of the else.
        if(ControllerMapping.isKeyDown("dpad_up", true))
        {
            handleKey("up");
        }
        else if(ControllerMapping.isKeyDown("dpad_down", true))
        {
            handleKey("down");
        }

        // Left and right are ignored while the star map system is the selection.
        if(!ControllerMapping.selectedButton.Equals("m_selectedSystem"))
        {
            if(ControllerMapping.isKeyDown("dpad_right", true))
            {
                handleKey("right");
            }
            else if(ControllerMapping.isKeyDown("dpad_left", true))
            {
                handleKey("left");
            }
        }

        if(ControllerMapping.isKeyDown("buttonA", true))
        {
            Debug.Log("ControllerMapping.selectedButton " + ControllerMapping.selectedButton );
            // Setting the release flags here lets execute, which runs after handleController, act
            // on the same frame.
            if(ControllerMapping.selectedButton.Equals("m_selectedSystem"))
                m_starMap.systems[m_starMap.m_selectedSystem].wasReleased = true;
            else
            {
                MenuButton mb = getMenuButton(ControllerMapping.selectedButton);
                if(mb != null)
                {
                    mb.playSound(ControllerMapping.isKeyDown("buttonA", true));
                    mb.wasReleased = true;
                }
            }
        }
    }

    /// <summary>
    /// Moves the selection to the neighbour of the current ID in the given direction. An empty
    /// result means no neighbour, so nothing changes. Otherwise the new target is highlighted
    /// (buttons at scale 0.6), the old one is reset (scale 0.5) and the new ID is stored.
    /// </summary>
    private void handleKey(string direction)
    {
        MenuButton mb = null;
        string nextButton = ControllerMapping.getID(controllerStateName, ControllerMapping.selectedButton, direction);
        if(nextButton != string.Empty)
        {
            Main.m_soundEngine.playSound(AudioStorage.get(HSound.ITEM_UPGRADE_1), 1, false);
            mb = getMenuButton(nextButton);
            if(mb != null)
            {
                mb.setScale(0.6f);
                mb.setHighligtedBackground(true);
            }
            else if(nextButton.Equals("m_selectedSystem"))
            {
                m_starMap.systems[m_starMap.m_selectedSystem].setHighlightedWorld(true);
            }

            mb = getMenuButton(ControllerMapping.selectedButton);
            if(mb != null)
            {
                mb.setScale(0.5f);
                mb.setHighligtedBackground(false);
            }
            else if(ControllerMapping.selectedButton.Equals("m_selectedSystem"))
            {
                m_starMap.systems[m_starMap.m_selectedSystem].setHighlightedWorld(false);
            }

            ControllerMapping.selectedButton = nextButton;
            Debug.Log("mb " + ControllerMapping.selectedButton );
        }
    }

    /// <summary>
    /// IDs that are not buttons, including "m_selectedSystem", give null; callers handle the star
    /// map case separately.
    /// </summary>
    private MenuButton getMenuButton(string buttonName)
    {
        switch(buttonName)
        {
            case "m_adColonyButton": 
            return m_adColonyButton;
            case "m_shopButton": 
            return m_shopButton;
            case "m_backButton":
            return m_headerBar.m_backButton;
            default: 
            return null;
        }
    }

	// ------------------------------
	public override void execute()
	{
        // While a popup is up the whole frame is skipped, including the resetInput update at the
        // end.
        if (UiNotifications.popupOnScreen)
            return;

        handleController();

        // The else-if chain gives back priority over the shop, and the shop priority over the ad
        // button, within one frame.
        if( m_headerBar.m_backButton.wasReleased || (Main.BACK_KEY_PRESSED || ControllerMapping.isKeyDown("buttonB", true)))
        {
            Main.BACK_KEY_PRESSED = false;
            m_scene.m_stateMachine.changeState(m_scene.state_mainMenu);
        }
        else if(m_shopButton.wasReleased || (m_shopButton.isVisible && ControllerMapping.isKeyDown("buttonX", true)))
        {
            m_shopButton.playSound(ControllerMapping.isKeyDown("buttonX", true));

            m_scene.m_stateMachine.changeState(m_scene.state_menuGear);
        }
        else if(!MSDK.DeviceIsTV() && m_adColonyButton.wasReleased )
        {
            // Without internet, no video is requested and a notification explains why.
            if(MSDKTracking.hasInternet())
                AdcolonySettings.main.offerV4VC("SolarSystems");
            else
            {
                displayUiNotification(Strings.get(StringID.NEWS_NOCONNECTION_TITLE));
            }
        }

        // Cleared after each handled frame; exit sets it back to true.
        ControllerMapping.resetInput = false;
	}//execute ends
	
	// ------------------------------
	public override void exit()
	{
        ControllerMapping.resetInput = true;
		m_headerBar.destroy();

        m_starMap.destroy();

		m_starCounter.destroy();

        m_shopButton.destroy();

		// Same guard as at creation, because the ad button exists only off TV.
		if ( MSDK.DeviceIsTV() == false )
		{
			m_adColonyButton.destroy();
		}

        FTouchManager.flushTouches( );
        Input.ResetInputAxes();
        ControllerMapping.resetInput = true;
	}//exit ends
}
