using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Mission grid for the selected solar system, usable by touch or controller. Controller focus is
/// tracked as a string id that keys into buttonDict.
/// </summary>
public class MenuMissionsSelectState : State
{
	MenuScene m_scene;
    MenuPanelHoriz m_panel;
    /// <summary>
    /// Slots at or beyond Missions.missionCount stay null, and execute skips them.
    /// </summary>
    const int MAX_BUTTONS   = 15;
    SelectMissionButton[] m_missionButtons    = new SelectMissionButton[MAX_BUTTONS];
    MissionSelection m_missionSelectionScreen;    	
    MenuSelectMission m_centerMenu;
    MenuButton m_shopButton;

    /// <summary>
    /// Controller ids are one-based: "m_missionButtons[1]" holds m_missionButtons[0].
    /// </summary>
    public Dictionary<string, object> buttonDict = new Dictionary<string, object>();
    private bool m_adminMode;
    private bool m_demoMode;


	// ------------------------------
	public MenuMissionsSelectState()
    {
	}//constructor ends
	
	// ------------------------------
	public override void enter ( IStatedObject _parent ) {

        ControllerMapping.loadControllerMappings("MenuMissionsSelectState");

        //highlight the selected mission at start
        ControllerMapping.selectedButton = "m_missionButtons[" + (Main.selectedMission + 1) + "]";


        Main.m_shortCutSpriteEngine.clear();

        m_scene = Main.m_menuScene;
        Missions.load( Main.selectedSolarSystem );

        // Figure out once
        m_demoMode = Main.IsDemoModeEnabled();

		Vector2 localStarsShift = new Vector2(-30f, 0f) * Main.m_globalSizeScale;

        m_centerMenu = new MenuSelectMission(new Vector2(-125f * Main.m_globalSizeScale, Screen.height/2 - 95f * Main.m_globalSizeScale),
                                    14, m_scene.m_uiEntityEngine, m_scene.m_uiSpriteEngine3, Main.m_fontEngineSmall);

		for ( int k = 0; k < Missions.missionCount; k++ )
		{
            int wonStars = Missions.GetWonStars(Main.selectedSolarSystem, k);
			// A mission is locked only when it and the one before it both have zero stars. The
			// first mission and demo mode are never locked. Example: stars 3,0,0 leaves missions 0
			// and 1 open and mission 2 locked.
			if ( k > 0 && wonStars <= 0 && Missions.GetWonStars( Main.selectedSolarSystem, k-1 ) == 0 && m_demoMode == false)
            {
                m_missionButtons[k] = m_centerMenu.addBasicButton(Vector2.zero * Main.m_globalSizeScale, 1.05f, 0.8f, false, 0, SpriteFrame.MISSION_SELECTION_BG_LOCKED, wonStars, false);
                m_missionButtons[k].setLocked();
            }
            else
            {
                m_missionButtons[k] = m_centerMenu.addBasicButton(Vector2.zero * Main.m_globalSizeScale, 1.05f, 0.8f, false, 0, SpriteFrame.MISSION_SELECTION_BG, wonStars, true);
            }
       }

        m_missionSelectionScreen = new MissionSelection(m_scene.m_uiEntityEngine, m_scene.m_uiSpriteEngine3, true, localStarsShift);

        m_shopButton = new MenuButton(FrameData.get(SpriteFrame.MENU1_SHOP_BUTTON)
                                        ,new Vector2(0f, 72f) * Main.m_globalSizeScale + new Vector2(-Screen.width * 0.5f + 50f * Main.m_globalSizeScale, -Screen.height * 0.5f - 
                                         + 38f * Main.m_globalSizeScale)
                                        ,0.45f
                                        ,m_scene.m_uiEntityEngine
                                        ,m_scene.m_uiSpriteEngine
                                        ,FAlign.CENTER
                                        ,FAlign.CENTER
                                        ,false );

        if(ControllerMapping.isControllerConnected())
        {
            m_shopButton.setPressedFrame(FrameData.get(SpriteFrame.SHOP_BUTTON_HIGHLIGHTED));
        }

        FFrame ffX = FrameData.get(SpriteFrame.CONTROLLER_BUTTON_X);

        Vector2 posX = new Vector2(m_shopButton.touchSize.x / 3f - ffX.width, -(m_shopButton.touchSize.y / 3f - ffX.height));
        m_shopButton.addControllerShortCut(ffX, posX);

        m_adminMode = ((Main)Object.FindObjectOfType(typeof(Main))).AdminMode;

        createButtonDictionay();
        // If the remembered mission is locked, focus falls back to index 0, id
        // "m_missionButtons[1]".
        if(!m_missionButtons[Main.selectedMission].isLocked)
            setLevelSelectionBackground(m_missionButtons[Main.selectedMission], true);
        else
        {
            ControllerMapping.selectedButton = "m_missionButtons[" + 1 + "]";
            setLevelSelectionBackground(m_missionButtons[0], true);
        }
	}//enter ends
	
    /// <summary>
    /// This function creats a dictionary for controller.The button name is the key,
    /// and the button object is the value
    /// </summary>
    private void createButtonDictionay()
    {
        Debug.Log("Creating Dict...");
        // All 15 slots are added, so ids past missionCount map to null. Add throws on a repeated
        // key, which is why exit clears the dictionary before the next enter.
        buttonDict.Add("m_missionButtons[1]", m_missionButtons[0]);
        buttonDict.Add("m_missionButtons[2]", m_missionButtons[1]);
        buttonDict.Add("m_missionButtons[3]", m_missionButtons[2]);
        buttonDict.Add("m_missionButtons[4]", m_missionButtons[3]);
        buttonDict.Add("m_missionButtons[5]", m_missionButtons[4]);
        buttonDict.Add("m_missionButtons[6]", m_missionButtons[5]);
        buttonDict.Add("m_missionButtons[7]", m_missionButtons[6]);
        buttonDict.Add("m_missionButtons[8]", m_missionButtons[7]);
        buttonDict.Add("m_missionButtons[9]", m_missionButtons[8]);
        buttonDict.Add("m_missionButtons[10]", m_missionButtons[9]);
        buttonDict.Add("m_missionButtons[11]", m_missionButtons[10]);
        buttonDict.Add("m_missionButtons[12]", m_missionButtons[11]);
        buttonDict.Add("m_missionButtons[13]", m_missionButtons[12]);
        buttonDict.Add("m_missionButtons[14]", m_missionButtons[13]);
        buttonDict.Add("m_missionButtons[15]", m_missionButtons[14]);

        buttonDict.Add("m_backButton", m_missionSelectionScreen.m_headerBar.m_backButton);
        buttonDict.Add("m_shopButton", m_shopButton);
    }

    /// <summary>
    /// Controller input
    /// </summary>
    private void handleController()
    {
        if(ControllerMapping.isKeyDown("dpad_up", true))
        {
            handlekeys("up");
        }

        if(ControllerMapping.isKeyDown("dpad_down", true))
        {
            handlekeys("down");
        }

        if(ControllerMapping.isKeyDown("dpad_left", true))
        {
            handlekeys("left");
        }

        if(ControllerMapping.isKeyDown("dpad_right", true))
        {
            handlekeys("right");
        }

        if(ControllerMapping.isKeyDown("buttonA", true))
        {
            handlekeys("confirm");
        }
    }

    /// <summary>
    /// Sets a background in diffrent colour: if highlighted true else false
    /// </summary>
    /// <param name="sm"></param>
    /// <param name="set"></param>
    private void setLevelSelectionBackground(SelectMissionButton sm, bool set)
    {
        // Highlight frames change only while a controller is connected; with touch alone this does
        // nothing.
        if(ControllerMapping.isControllerConnected())
        {
            if(sm.isLocked  && set)
                sm.setFrame(FrameData.get(SpriteFrame.LEVEL_LOCK_BUTTON_HIGHLIGHTED), false);
            else if(!sm.isLocked
                    && set)
                    sm.setFrame(FrameData.get(SpriteFrame.LEVELSELECTION_BUTTON_HIGHLIGHTED), false);
            else if(!sm.isLocked && !set)
                    sm.setFrame(FrameData.get(SpriteFrame.MISSION_SELECTION_BG), false);
            else if(sm.isLocked && !set)
                    sm.setFrame(FrameData.get(SpriteFrame.MISSION_SELECTION_BG_LOCKED), false);
        }
    }

    /// <summary>
    /// Controll dependece for all keys
    /// </summary>
    /// <param name="key"></param>
    private void handlekeys(string key)
    {
        // An empty id means there is no neighbour for that key, so focus stays where it is.
        if(ControllerMapping.getID("MenuMissionsSelectState", ControllerMapping.selectedButton, key) != string.Empty)
        {
            Main.m_soundEngine.playSound(AudioStorage.get(HSound.ITEM_UPGRADE_1), 1, false);
            //if the highlight button is MenuButton
            if((buttonDict[ControllerMapping.selectedButton].GetType().ToString()).Equals("MenuButton"))
            {
                MenuButton mb = (MenuButton)buttonDict[ControllerMapping.selectedButton];
                mb.setScale(0.5f);
                mb.setHighligtedBackground(false);

                //check the type of the next highlighted button
                if((buttonDict[ControllerMapping.getID("MenuMissionsSelectState", ControllerMapping.selectedButton, key)].GetType().ToString()).Equals("SelectMissionButton"))
                {
                    SelectMissionButton sm = (SelectMissionButton)buttonDict[ControllerMapping.getID("MenuMissionsSelectState", ControllerMapping.selectedButton, key)];
                    setLevelSelectionBackground(sm, true);
                }
                else
                {
                    mb = (MenuButton)buttonDict[ControllerMapping.getID("MenuMissionsSelectState", ControllerMapping.selectedButton, key)];
                    mb.setScale(0.6f);
                    mb.setHighligtedBackground(true);
                } 
            }
            else // if the highlight button is SelectMissionButton
            {
                SelectMissionButton smbt =  (SelectMissionButton)buttonDict[ControllerMapping.selectedButton];
                setLevelSelectionBackground(smbt, false);
                if((buttonDict[ControllerMapping.getID("MenuMissionsSelectState", ControllerMapping.selectedButton, key)].GetType().ToString()).Equals("SelectMissionButton"))
                {
                    smbt = (SelectMissionButton)buttonDict[ControllerMapping.getID("MenuMissionsSelectState", ControllerMapping.selectedButton, key)];
                    setLevelSelectionBackground(smbt, true);
                }
                else
                {
                    // the next button is a MenuButton
                    MenuButton mb = (MenuButton)buttonDict[ControllerMapping.getID("MenuMissionsSelectState", ControllerMapping.selectedButton, key)];
                    mb.setScale(0.6f);
                    mb.setHighligtedBackground(true);
                } 
            }

            //update the selectedButton to the new button id
            ControllerMapping.selectedButton = ControllerMapping.getID("MenuMissionsSelectState", ControllerMapping.selectedButton, key);
        }

        // Confirm only sets wasReleased. The transition itself happens in execute during the same
        // frame, since handleController runs first.
        if(key.Equals("confirm"))
        {
            if(ControllerMapping.selectedButton.Contains("m_missionButtons"))
            {
                SelectMissionButton selMBT = (SelectMissionButton)buttonDict[ControllerMapping.selectedButton];
                selMBT.wasReleased = true;
            }

            if(ControllerMapping.selectedButton.Contains("m_backButton"))
            {
                m_missionSelectionScreen.m_headerBar.m_backButton.wasReleased = true;
            }

            if(ControllerMapping.selectedButton.Contains("m_shopButton"))
            {
                m_shopButton.playSound(true);
                m_shopButton.wasReleased = true;
            }
        }
    }//handleController

    
	// ------------------------------
	public override void execute()
	{
        //Controller handling
        handleController();


        // Back is checked before the shop, so pressing both in one frame goes back.
        if (m_missionSelectionScreen.m_headerBar.m_backButton.wasReleased || Main.BACK_KEY_PRESSED || ControllerMapping.isKeyDown("buttonB", true))
        {
            m_scene.m_stateMachine.changeState(m_scene.state_solarSystemSelect);
        }

        else if(m_shopButton.wasReleased || ControllerMapping.isKeyDown("buttonX", true))
        {
            m_shopButton.playSound(ControllerMapping.isKeyDown("buttonX", true));

            m_scene.m_stateMachine.changeState(m_scene.state_menuGear);
        }

		for ( int k = 0; k < m_missionButtons.Length; k++ )
		{
			if ( m_missionButtons[ k ] != null && m_missionButtons[ k ].wasReleased )
            {
                // A locked mission plays the invalid sound. Only admin mode then launches it
                // anyway.
                if (m_missionButtons[k].isLocked && m_demoMode == false)
                {
                    Main.m_soundEngine.playSound(AudioStorage.get(HSound.UI_INVALID_01), 1, false);
                    if (m_adminMode == true)
                    {
                        Main.selectedMission = k;
                        Main.m_sceneManager.changeScene( Main.m_gameScene );
                    }
                }
                else
                {
                    Main.m_soundEngine.playSound(AudioStorage.get(HSound.BUTTON_SELECT_GALAXY), 1, false);
                    Main.selectedMission = k;
                    Main.m_sceneManager.changeScene( Main.m_gameScene );
                }
            }
		}
        // Cleared at the end of every frame. The help state's exit sets it back to true.
        ControllerMapping.resetInput = false;
	}//execute ends
	
	// ------------------------------
	public override void exit()
    {
        if(m_panel != null)
        {
            m_panel.destroy();
            m_panel = null;
        }

        m_centerMenu.destroy();
        m_missionSelectionScreen.destroy();
        m_shopButton.destroy();
        FTouchManager.flushTouches( );
        Input.ResetInputAxes();
        // This keeps createButtonDictionay's Add calls from hitting existing keys on the next
        // enter.
        buttonDict.Clear();
	}//exit ends
}
