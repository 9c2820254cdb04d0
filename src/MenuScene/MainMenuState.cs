/*
 * Builds and runs the title menu as a state. enter creates the bottom-row buttons, two pop-up
 * submenus (options and misc), the tweened logo, a background planet and a title character, then
 * starts the music. Controller focus is kept as a string ID in ControllerMapping.selectedButton:
 * ControllerMapping.getID maps an ID plus a direction to the next ID, and getMenuButton and
 * getSubMenuButton turn IDs back into this class's fields. execute runs once per frame: it moves
 * focus from the d-pad, turns button A into a wasReleased flag, handles back and B, hides the menu
 * while a popup is up, and then acts on each released button. exit destroys what enter created, so
 * enter must run before execute and exit.
 */
using UnityEngine;
using System;

/// <summary>
/// Menu state; the buttons can switch m_scene.m_stateMachine to the solar-system select, info or
/// controller-help states.
/// </summary>
public class MainMenuState : State 
{
	/// <summary>
	/// Set from Main.m_menuScene in enter; supplies the sprite and entity engines and the state
	/// machine.
	/// </summary>
	private MenuScene m_scene = null;
	
	/// <summary>
	/// Null until enter runs; after that it is the title-screen engine that enter and exit both
	/// clear.
	/// </summary>
	public FSpriteEngine SpriteEngine{
			get{ 
			return m_spriteEngine;}
	}

	/// <summary>
	/// Opened by the TV button only after the adult check in execute approves.
	/// </summary>
	private string m_tvURL = "http://www.tvchannel.example";
	
	private TitleScreenRabbid m_rabbid = null;
	
	private FEntityEngine		m_entityEngine		= null;
	private FSpriteEngine		m_spriteEngine		= null;
	/// <summary>
	/// Draws the sign-in and misc buttons; unlike m_spriteEngine, enter and exit never clear it.
	/// </summary>
	private FSpriteEngine       m_GoogleSpriteEngine;
	/// <summary>
	/// Submenu rows. The parental lock and controller help rows are built only when their
	/// conditions hold in enter, so they may be null and later code checks them.
	/// </summary>
	private TitleScreenSubmenu.TitleScreenSubmenuButton	m_musicToggleButton	= null;
	private TitleScreenSubmenu.TitleScreenSubmenuButton	m_sfxToggleButton	= null;
		private TitleScreenSubmenu.TitleScreenSubmenuButton	m_parentalLockToggleButton	= null;
	private TitleScreenSubmenu.TitleScreenSubmenuButton m_controllerHelpButton = null;
	private TitleScreenSubmenu.TitleScreenSubmenuButton	m_infoButton		= null;
	private TitleScreenSubmenu.TitleScreenSubmenuButton m_achievementButton	= null;
	private TitleScreenSubmenu.TitleScreenSubmenuButton m_leaderboardButton= null;
	
	private MenuButton	m_optionButton		= null;
	private MenuButton	m_tvButton			= null;
	private MenuButton	m_newsButton		= null;
	private MenuButton	m_playButton		= null;
	private MenuButton	m_miscButton		= null;
	private MenuButton  m_googleServices    = null;
	private int		m_optionsEntityId	= 0;
	
	private TitleScreenSubmenu m_optionsSubmenu = null;
	private TitleScreenSubmenu m_miscSubmenu    = null;
	
	/// <summary>
	/// Sprite ID of the logo; the options and misc toggles rotate it with tweens.
	/// </summary>
	private int m_logoSpriteId = 0;
	
	/// <summary>
	/// Static sprite ID of the single highlight overlay drawn on a focused submenu row. Only one is
	/// tracked at a time, and 0 means none.
	/// </summary>
	private static int offImageId = 0; 
	
	/// <summary>
	/// Null whenever the parental check was disabled during enter.
	/// </summary>
	public TitleScreenSubmenu.TitleScreenSubmenuButton ParentalLockToggleButton{
		get { return m_parentalLockToggleButton; }
	}
	/// <summary>
	/// Title of the screen
	/// </summary>
	public int					LogoSpriteId				{ get { return m_logoSpriteId; } }
	
	private Planet m_planet = null;
	
	///<summary>
	///Prepares the menu screen for first use.
	///</summary>
	public override void enter(IStatedObject _parent)
	{
		//Shortcut sprite engine will stay alive no matter what
		Main.m_shortCutSpriteEngine.clear();
	
		// The state name loaded here is the key this class later passes to getID for main-menu
		// navigation.
		ControllerMapping.loadControllerMappings("MainMenuState");
		ControllerMapping.selectedButton = ControllerMapping.getDefaultButton("MainMenuState");
		

		
		m_scene = Main.m_menuScene;
		
		
		m_spriteEngine		= m_scene.m_titleScreenSpriteEngine;
		// Clearing first means the sprites added below start from an empty engine.
		m_spriteEngine.clear();
		m_GoogleSpriteEngine = m_scene.m_googleServicesSpriteEngine;
		
		m_entityEngine		= m_scene.m_uiEntityEngine;

		// Option button
		FFrame buttonFrame = FrameData.get(SpriteFrame.TS_OPTIONS);
		// Positions are measured from the screen centre, so -Screen.width/2 is the left edge.
		// Example: 800x480 at scale 1 puts the option button at (-360, -212).
		m_optionButton = new MenuButton( buttonFrame, new Vector2(-Screen.width/2f+40*Main.m_globalSizeScale,-Screen.height/2f+28*Main.m_globalSizeScale), 0.5f, m_entityEngine, m_spriteEngine, FAlign.CENTER, FAlign.CENTER, false );
		m_optionButton.setOrder( 200 );
		m_optionButton.setPressedFrame(FrameData.get(SpriteFrame.OPTION_BUTTON_HIGHLIGHTED));

		// TV button

       if(!Main.isAmazonSetTopBox && !MSDK.DeviceIsTV())
		{
			buttonFrame = FrameData.get(SpriteFrame.TS_TV);
			// Placed 70 scaled units to the right of the option button. The TV and news buttons
			// exist only when neither the set-top-box flag nor the TV check is set, and every
			// later use repeats that test.
			m_tvButton = new MenuButton( buttonFrame, new Vector2(m_optionButton.originalPosition.x+
			                                                      70f*Main.m_globalSizeScale,
				                                                  -Screen.height/2f+21*Main.m_globalSizeScale), 0.5f, m_entityEngine, m_spriteEngine, FAlign.CENTER, FAlign.CENTER, false );
			m_tvButton.setPressedFrame(FrameData.get(SpriteFrame.TV_BUTTON_HIGHLIGHTED));
		}

       if(!Main.isAmazonSetTopBox && !MSDK.DeviceIsTV())
		{
			buttonFrame = FrameData.get(SpriteFrame.TS_NEWS_BUTTON);
			// Placed relative to m_tvButton, so it must be built after it and under the same
			// condition.
			m_newsButton = new MenuButton( buttonFrame, new Vector2(
				m_tvButton.originalPosition.x+64f*Main.m_globalSizeScale, -Screen.height/2f+21*Main.m_globalSizeScale), 0.5f, m_entityEngine, m_spriteEngine, FAlign.CENTER, FAlign.CENTER, false );
			m_newsButton.setPressedFrame(FrameData.get(SpriteFrame.NEWS_BUTTON_HIGHLIGHTED));
		}
		
		// Play button
		buttonFrame = FrameData.get(SpriteFrame.MENU1_PLAY_BUTTON);
		// On a set-top box the button sits 105 scaled units in from the right edge; otherwise it
		// sits 40 units right of centre. It draws on m_scene.m_uiSpriteEngine, not the cleared
		// title engine.
		m_playButton = new MenuButton(buttonFrame, new Vector2(Main.isAmazonSetTopBox ? Screen.width/2f - 105* Main.m_globalSizeScale : 40*Main.m_globalSizeScale,-Screen.height/2f+57*Main.m_globalSizeScale), 0.50f, m_entityEngine, m_scene.m_uiSpriteEngine, FAlign.CENTER, FAlign.CENTER, false );
		m_playButton.setPressedFrame(FrameData.get(SpriteFrame.PLAY_BUTTON_HIGHLIGHTED));

		//Google service button
		buttonFrame = FrameData.get(SpriteFrame.GGS_GOOGLE_SIGNIN);
		// Top-left corner.
		m_googleServices = new MenuButton(buttonFrame, new Vector2(-Screen.width/2f+28*Main.m_globalSizeScale,Screen.height/2f-28*Main.m_globalSizeScale), 0.50f, m_entityEngine, m_GoogleSpriteEngine, FAlign.CENTER, FAlign.CENTER, false );
		m_googleServices.setPressedFrame(FrameData.get(SpriteFrame.GGS_GOOGLE_SIGNIN_HIGHLIGHTED));
		//Misc menu button
		buttonFrame = FrameData.get(SpriteFrame.GGS_MISC_GOOGLE);
		// Bottom-right corner; the misc submenu opens from here.
		m_miscButton = new MenuButton( buttonFrame, new Vector2(Screen.width/2f-35*Main.m_globalSizeScale,-Screen.height/2f+27*Main.m_globalSizeScale), 0.5f, m_entityEngine, m_GoogleSpriteEngine, FAlign.CENTER, FAlign.CENTER, false );
		m_miscButton.setPressedFrame(FrameData.get(SpriteFrame.GGS_MISC_GOOGLE_HIGHLIGHTED));

		
		FSpriteEngine UIbgSpriteEngine = Main.m_menuScene.m_UIBackgroundSpriteEngine;
		
		// Setup the options submenu
		m_optionsSubmenu = new TitleScreenSubmenu(m_entityEngine, m_spriteEngine, UIbgSpriteEngine, m_optionButton.finalPosition );
		// Background frame repeated behind each options row.
		FFrame element = FrameData.get(SpriteFrame.UIBG_OPTIONS_BACKGROUND);
		
		FFrame offFrame = FrameData.get(SpriteFrame.TS_OFF);
		// SFX toggle
		FFrame frame = FrameData.get(SpriteFrame.TS_SFX);
		// First row offset is a quarter of (option frame height minus 5), scaled. Example: height
		// 100 at scale 1 gives 22.5 units up. Each later row adds the previous row's RealHeight,
		// so rows stack upward.
		Vector2 contentOffset = Vector2.up * ((m_optionButton.activeFrame.height/2f - 5f) * Main.m_globalSizeScale) / 2f;
		m_sfxToggleButton = m_optionsSubmenu.addButton(frame, contentOffset);
		m_sfxToggleButton.addBackground(element, UIbgSpriteEngine, 20f, 0);
		// Shows the current sound preference, with the off frame placed 5 scaled units below.
		m_sfxToggleButton.setState(Options.pref_soundsOn, offFrame, new Vector2(0, -5f * Main.m_globalSizeScale));
		
		// Music toggle
		frame = FrameData.get(SpriteFrame.TS_SOUND);
		// Moves past the row just added so the music row sits above the sfx row.
		contentOffset += new Vector2(0, m_sfxToggleButton.RealHeight);
		m_musicToggleButton = m_optionsSubmenu.addButton(frame, contentOffset);
		m_musicToggleButton.addBackground(element, UIbgSpriteEngine, 0, 0);
		m_musicToggleButton.setState(Options.pref_musicOn, offFrame, new Vector2(0, -5f * Main.m_globalSizeScale));
		
		// Parental lock toggle
		if (ParentalLockManager.Instance.ParentalCheckEnabled)
		{
			frame = FrameData.get(SpriteFrame.TS_LOCK_BUTTON);
			contentOffset += new Vector2(0, m_musicToggleButton.RealHeight);
			m_parentalLockToggleButton = m_optionsSubmenu.addButton(frame, contentOffset);
			m_parentalLockToggleButton.addBackground(element, UIbgSpriteEngine, 0, 0);
			m_parentalLockToggleButton.setState(Options.ParentalLock, offFrame,new Vector2(0, -5f * Main.m_globalSizeScale));
		}
		
		// Rabbid info button
		frame = FrameData.get(SpriteFrame.TS_INFO);
		// Steps over whichever row was added last: the parental lock row if it was built,
		// otherwise the music row.
		contentOffset += new Vector2(0, ParentalLockManager.Instance.ParentalCheckEnabled? m_parentalLockToggleButton.RealHeight : m_musicToggleButton.RealHeight);
		m_infoButton = m_optionsSubmenu.addButton(frame, contentOffset);
		m_infoButton.addBackground(element, UIbgSpriteEngine, 0, 10f);
		
		//Controller help button
		if(ControllerMapping.isControllerConnected()){
            frame = FrameData.get(SpriteFrame.TS_CONTR_HELP);
            // Only reached with a controller connected, so the info row is the one to step over.
            contentOffset += new Vector2(0, m_infoButton.RealHeight);
            m_controllerHelpButton = m_optionsSubmenu.addButton(frame, contentOffset);
            m_controllerHelpButton.addBackground(element, UIbgSpriteEngine, 0, 10f);
		}

		// Option submenu top
		element = FrameData.get(SpriteFrame.UIBG_OPTIONS_TOP);
        // The top cap goes above the last row: controller help if connected, otherwise info.
        contentOffset += new Vector2(0, ControllerMapping.isControllerConnected() ? m_controllerHelpButton.RealHeight : m_infoButton.RealHeight);
		m_optionsSubmenu.addTop(element, contentOffset);

		// Hidden until the option button is released in execute.
		m_optionsSubmenu.setVisibility(false);
		
		// Setup the Misc submenu
		
		m_miscSubmenu = new TitleScreenSubmenu(m_entityEngine, m_spriteEngine, UIbgSpriteEngine, m_miscButton.originalPosition );
		// The misc submenu is anchored at the misc button's originalPosition, while the options
		// submenu uses finalPosition.
		element = FrameData.get(SpriteFrame.UIBG_MISC_BACKGROUND);
		
		// acheievement toggle
		frame = FrameData.get(SpriteFrame.TS_ACHIEVEMENT);
		// Restarts the stacking offset for the misc submenu, with the same quarter-height rule as
		// the options submenu.
		contentOffset = Vector2.up * ((m_miscButton.activeFrame.height/2f - 5f)*Main.m_globalSizeScale) / 2f;
        m_achievementButton = m_miscSubmenu.addButton(frame, contentOffset);
        m_achievementButton.addBackground(element, UIbgSpriteEngine, 20f, 0);

        // LeaderBoard toggle
        frame = FrameData.get(SpriteFrame.TS_LEADERBOARD);
        contentOffset += new Vector2(0, m_achievementButton.RealHeight);
        m_leaderboardButton = m_miscSubmenu.addButton(frame, contentOffset);
        m_leaderboardButton.addBackground(element, UIbgSpriteEngine, 0, 10f);

		// Misc submenu top
		element = FrameData.get(SpriteFrame.UIBG_MISC_TOP);
        // The misc top cap sits above the leaderboard row, the last misc row.
        contentOffset += new Vector2(0, m_leaderboardButton.RealHeight);
		m_miscSubmenu.addTop(element, contentOffset);
		
		m_miscSubmenu.setVisibility(false);

		// Rabbid
		m_rabbid = new TitleScreenRabbid(Main.m_mainCamTransform.position + new Vector3(180f, 150f, 375f));

		// m_rabbid is then advanced each frame at the end of execute.
		m_rabbid.playAnimation();
		Main.m_soundEngine.playSound(AudioStorage.get(HSound.PANEL_MOVE), 1, false);
		// Picks the French or Chinese logo for those languages, and the default logo for any
		// other.
		FFrame logoelement = Strings.currentLanguage == Language.Fr ? FrameData.get(SpriteFrame.TS_LOGO_FR) : Strings.currentLanguage == Language.CHI ? FrameData.get(SpriteFrame.TS_LOGO_CH) : FrameData.get(SpriteFrame.TS_LOGO);
		// The scale tween lasts 0.6 s; the rotation and position tweens each last 0.125 s.
		float targetScale = 0.233f * Main.m_globalSizeScale;
		float scaleToSeconds = 0.6f;
		float rotToSeconds = 0.125f;
		float offsetToSeconds = rotToSeconds;
		// The logo starts one screen height below centre and flies to (-55, 47.5) times the scale,
		// which is half of (-110, 95).
		Vector3 posFrom = new Vector3(0, -Screen.height, 0);
		Vector3 posIn = new Vector2(-110, 95)*0.5f*Main.m_globalSizeScale;

		m_logoSpriteId = m_spriteEngine.addSprite( posFrom, logoelement);
		m_spriteEngine.setSpriteScale(m_logoSpriteId, targetScale);
		// Rotates from 0 to 10 degrees on z. Every later logo tween starts or ends at 10, so 10 is
		// the resting angle.
		m_spriteEngine.addTweenToSprite(m_logoSpriteId, TweenProperty.local_rot, TweenStyle.out_elastic, new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 10f), offsetToSeconds, 0f);
		m_spriteEngine.addTweenToSprite(m_logoSpriteId, TweenProperty.scale, TweenStyle.out_bounce, new Vector3(0,0,0), new Vector3(targetScale, targetScale, targetScale), scaleToSeconds, 0);
		m_spriteEngine.addTweenToSprite(m_logoSpriteId, TweenProperty.position, TweenStyle.out_quad, posFrom, posIn, rotToSeconds, 0);
		// Order -2 keeps the logo under the other UI sprites.
		m_spriteEngine.setSpriteOrder(m_logoSpriteId, -2, true); // Lowest order in ui scene



		// Add a Planet
		m_planet = new Planet(string.Empty, string.Empty, Vector2.zero, string.Empty, m_scene.m_bgEntityEngine, 0, 0, 50, false, false, 0, 0, 0, Vector2.zero, 0);
		// The planet entity is placed in the background entity engine after it is constructed.
		m_scene.m_bgEntityEngine.setEntityPosition(m_planet.m_entityId, new Vector3( 157f, 539f, 589f ));
		
		//Music
		if(!Main.CameFromGameEnd)
		{
			// Skipped when returning from game end. Otherwise the first track plays, and the
			// looping track is queued after it at volume 0.2.
			AudioStorage.playMusic(HSound.BIGBANG_MAIN_FULLMIX, 1f, "firstMusic", false);
			AudioStorage.enqueueMusic(HSound.CHILI_WITHOUTVOCALS_01, 0.2f , "loopMusic", true);
		}

		// With a controller, the default button is shown focused. Focused buttons use scale 0.6
		// and others 0.5 throughout this class.
		if(ControllerMapping.isControllerConnected()){
			getMenuButton(ControllerMapping.selectedButton).setScale(0.6f);
			getMenuButton(ControllerMapping.selectedButton).setHighligtedBackground(true);
		}
		// Loads the popup table so that handleExitConfirmation's getID("UiNotifications", ...) can
		// resolve.
		ControllerMapping.loadControllerMappings("UiNotifications");
	} // enter
		
	/// <summary>
	/// Maps a focus ID to its MenuButton. Each "Active" ID, used while that button's submenu is
	/// open, maps to the same button. The TV and news IDs resolve only where those buttons exist,
	/// "button1" and "button2" are the popup's buttons, and any other ID returns null.
	/// </summary>
	private MenuButton getMenuButton( string button )
	{
		if( button == "m_playButton" )
		{
			return m_playButton;
		}
		if(!Main.isAmazonSetTopBox && !MSDK.DeviceIsTV() && button == "m_newsButton")
		{
			return m_newsButton;
		}
		if( button == "m_optionButton" || button == "m_optionButtonActive")
		{
			return m_optionButton;
		}
		if( button == "m_miscButton" || button == "m_miscButtonActive")
		{
			return m_miscButton;
		}
		if(!Main.isAmazonSetTopBox && !MSDK.DeviceIsTV() && button == "m_tvButton")
		{
			return m_tvButton;
		}
		if( button == "m_googleServices")
		{
			return m_googleServices;
		}
		if(button.Equals("button1")){
			return UiNotifications.button1;
		} else if(button.Equals("button2")){
			return UiNotifications.button2;
		}
		return null;
	}
	
	/// <summary>
	/// Moves focus to the given ID. The old button loses its highlight and shrinks to 0.5 unless a
	/// key went down this frame. The new button is highlighted only with a controller, and any row
	/// overlay is removed.
	/// </summary>
	private void setSelectedButton(string selectedButton){
		if(getMenuButton(ControllerMapping.selectedButton) != null){
			getMenuButton(ControllerMapping.selectedButton).setHighligtedBackground(false);
			if(!Input.anyKeyDown){
				getMenuButton(ControllerMapping.selectedButton).setScale(0.5f);
			}
		}
		ControllerMapping.selectedButton = selectedButton;
		getMenuButton(selectedButton).setHighligtedBackground(ControllerMapping.isControllerConnected());
		// Hiding removes the sprite stored in offImageId; the info row only supplies the sprite
		// engine to remove it from.
		setOverlay(m_infoButton, false, FrameData.get(SpriteFrame.INFO_HIGHLIGHTED), Vector2.zero);

		// Submenus collapse only when no key went down this frame.
		if(!Input.anyKeyDown){
			setSubmenu();
		}

	}
	
	/// <summary>
	/// Closes each open submenu unless its own toggle was released this frame, since execute will
	/// then flip it itself. Closing the options submenu also swings the logo from -40 back to 10.
	/// </summary>
	private void setSubmenu(){
		if(m_optionsSubmenu.IsVisible && !m_optionButton.wasReleased){
			m_optionsSubmenu.setVisibility(false);
			m_optionButton.setHighligtedBackground(false);
			m_spriteEngine.addTweenToSprite(m_logoSpriteId, TweenProperty.local_rot, TweenStyle.out_elastic, new Vector3(0f, 0f, -40), new Vector3(0f, 0f, 10), 0.2f, 0f);
		}
		if(m_miscSubmenu.IsVisible && !m_miscButton.wasReleased){
			m_miscButton.setHighligtedBackground(false);
			m_miscSubmenu.setVisibility(false);
		}
	}
	
	/// <summary>
	/// Maps a submenu row ID to its row, and returns null for main-menu IDs or unknown IDs.
	/// </summary>
	private TitleScreenSubmenu.TitleScreenSubmenuButton getSubMenuButton( string button )
	{
		if( button == "m_sfxToggleButton" )
		{
			return m_sfxToggleButton;
		}
		if( button ==  "m_musicToggleButton")
		{
			return m_musicToggleButton;
		}
		if( button ==  "m_infoButton")
		{
			return m_infoButton;
		}
		if( button ==  "m_controllerHelpButton")
		{
			return m_controllerHelpButton;
		}
		if( button ==  "m_achievementButton"){
			return m_achievementButton;
		}
		if(button == "m_leaderboardButton")
			return m_leaderboardButton;
		return null;
	}
	
	/// <summary>
	/// Highlight frame for each submenu row ID; any other ID gets the EMPTY frame.
	/// </summary>
	private FFrame getHightlightButtonFrame( string button){
		if( button == "m_sfxToggleButton" )
		{
			return FrameData.get(SpriteFrame.SFX_HIGHLIGHTED);
		}
		if( button ==  "m_musicToggleButton")
		{
			return FrameData.get(SpriteFrame.MUSIC_HIGHLIGHTED);
		}
		if( button ==  "m_infoButton")
		{
			return FrameData.get(SpriteFrame.INFO_HIGHLIGHTED);
		}
		if( button ==  "m_controllerHelpButton")
		{
			return FrameData.get(SpriteFrame.CONTROLLER_HELP_HIGHLIGHTED);
		}
		if( button ==  "m_achievementButton"){
			return FrameData.get(SpriteFrame.ACH_HIGHLIGHTED);
		}
		if(button == "m_leaderboardButton")
			return FrameData.get(SpriteFrame.LEADERBOARD_HIGHLIGHTED);
		return FrameData.get(SpriteFrame.EMPTY);
	}
	
	/// <summary>
	/// Does nothing without a controller. Showing adds the frame to the row at order 50 and stores
	/// its ID. Hiding removes the stored ID, so the current overlay must be hidden before the next
	/// one is shown.
	/// </summary>
	private void setOverlay(TitleScreenSubmenu.TitleScreenSubmenuButton button, bool visible ,FFrame offFrame, Vector2 offset){
		if(!ControllerMapping.isControllerConnected())
			return;
		
		if(visible){
			offImageId = button.m_button.addImage( offFrame, offset );
			button.m_button.m_spriteEngine.setSpriteOrder(offImageId, 50, false);
		}else{
			button.m_button.m_spriteEngine.removeSprite(offImageId);
			offImageId = 0;
		}
	}
	
	private void checkSubmenuOverlay(string dir){
		// The next ID is looked up from the current focus, not from the row the overlay is on.
		string nextButton = ControllerMapping.getID("MainMenuState", ControllerMapping.selectedButton, dir);
		TitleScreenSubmenu.TitleScreenSubmenuButton nextbutton = getSubMenuButton(nextButton);
		Debug.Log("Dana "+ nextButton + " is null "+ (nextbutton == null));
		// The overlay moves only onto a submenu row: it is hidden on the current row first, when
		// that is a row, then shown on the next. Any other target leaves it where it is.
		if(nextbutton != null){
			if(getSubMenuButton(ControllerMapping.selectedButton) != null){
				setOverlay(getSubMenuButton(ControllerMapping.selectedButton), false, getHightlightButtonFrame(ControllerMapping.selectedButton), Vector2.zero);
			}
			setOverlay(nextbutton , true, getHightlightButtonFrame(nextButton),Vector2.zero);
		}
	}
	
	/// <summary>
	/// Handles one d-pad step. While a popup is up, only the exit confirmation popup takes
	/// navigation, and no other focus change happens. An empty ID from getID means there is no
	/// neighbour in that direction, so nothing happens, not even a sound.
	/// </summary>
	private void updateButtonSelection(string selectedButton, string direction){
		
		if(UiNotifications.popupOnScreen){

			if(UiNotifications.popupType == PopupType.ExitConfirmation){
				handleExitConfirmation("UiNotifications", direction);
			}
			return;
		}
		
		string nextButton = ControllerMapping.getID("MainMenuState", selectedButton, direction);
        MenuButton nextb;
		if(nextButton != string.Empty){
			Main.m_soundEngine.playSound(AudioStorage.get(HSound.ITEM_UPGRADE_1), 1f, false);
			
			// Inside an open submenu only the overlay moves, and the main buttons keep their
			// scale.
			if(selectedButton.Equals("m_optionButtonActive") || selectedButton.Equals("m_miscButtonActive") || getSubMenuButton(selectedButton) != null){
				checkSubmenuOverlay(direction);
			}else{
                nextb = getMenuButton(nextButton);
				// The scale and highlight swap only onto an active, visible button, so hidden
				// buttons are skipped visually.
				if(nextb.active && nextb.isVisible){
					getMenuButton(selectedButton).setScale(0.5f);
					getMenuButton(selectedButton).setHighligtedBackground(false);
				
					nextb.setScale(0.6f);
					nextb.setHighligtedBackground(true);
				}
				
				// Moving sideways off a toggle collapses any open submenu.
				if("left" == direction || "right" == direction){
					setSubmenu();
				}
			}
			// set selectedbutton public if the next button is submenu or menubtn and
			// that button is active
			if((getSubMenuButton(nextButton) != null && getSubMenuButton(nextButton).m_button.active && getSubMenuButton(nextButton).m_button.isVisible ) ||
				(getMenuButton(nextButton) != null && getMenuButton(nextButton).active && getMenuButton(nextButton).isVisible))
			{
				// Focus is committed only when the target resolves to an active, visible button or
				// row; otherwise the old ID stays.
				ControllerMapping.selectedButton = nextButton;
			}
		}
	}
	
	/// <summary>
	/// The four checks are independent, so two directions pressed in one frame both step focus, in
	/// the order left, right, up, down.
	/// </summary>
	private void handleController(){
		if(ControllerMapping.isKeyDown("dpad_left", true)){
			updateButtonSelection(ControllerMapping.selectedButton, "left");
		}
		if(ControllerMapping.isKeyDown("dpad_right", true)){
			updateButtonSelection(ControllerMapping.selectedButton, "right");
		}
		if(ControllerMapping.isKeyDown("dpad_up", true)){
			updateButtonSelection(ControllerMapping.selectedButton, "up");
		}
		if(ControllerMapping.isKeyDown("dpad_down", true)){
			updateButtonSelection(ControllerMapping.selectedButton, "down");
		}
	}
	
	/// <summary>
	/// Moves focus between the popup's buttons using the named mapping table. Both IDs resolve
	/// through getMenuButton to UiNotifications.button1 or button2.
	/// </summary>
	private void handleExitConfirmation(string state, string key){

		string current = ControllerMapping.selectedButton;
		string next = ControllerMapping.getID(state, current, key);
		
		Debug.Log("Uinotification controller  selectedButton "+current + " nextButton "+ next);
		
		if(next != string.Empty){
			MenuButton cur = getMenuButton(current);
			cur.setScale(0.5f);
			cur.setHighligtedBackground(false);
			
			cur = getMenuButton(next);
			cur.setScale(0.6f);
			cur.setHighligtedBackground(true);
			
			ControllerMapping.selectedButton = next;
		}
		
	}
	
	/// <summary>
	/// Runs once per frame. The order matters: navigation, then A and B input turned into
	/// wasReleased flags, then visibility, then the released-button actions, so a press acts in the
	/// same frame.
	/// </summary>
	public override void execute()
	{
		handleController();
		// Once a submenu has closed, its "Active" ID falls back to the plain ID, so navigation
		// uses the closed-menu neighbours.
		if(!m_optionsSubmenu.IsVisible && ControllerMapping.selectedButton.Equals("m_optionButtonActive")){
			ControllerMapping.selectedButton = "m_optionButton";
		}
		if(!m_miscSubmenu.IsVisible && ControllerMapping.selectedButton.Equals("m_miscButtonActive")){
			ControllerMapping.selectedButton = "m_miscButton";
		}
		
		// Button A fakes a release on the focused control. A submenu row takes precedence unless a
		// popup is up. For the exit popup, button2 is OK and button1 is cancel.
		if(ControllerMapping.isKeyDown("buttonA", true)){
			if(getSubMenuButton(ControllerMapping.selectedButton)!=null && !UiNotifications.popupOnScreen){
				getSubMenuButton(ControllerMapping.selectedButton).m_button.wasReleased = true;
				getSubMenuButton(ControllerMapping.selectedButton).m_button.playSound(true);
			}else if(getMenuButton(ControllerMapping.selectedButton) != null){
				if(UiNotifications.popupOnScreen && UiNotifications.popupType == PopupType.ExitConfirmation){
					if(ControllerMapping.selectedButton.Equals("button2")){
						UiNotifications.isOkPRessed = true;
					}else if(ControllerMapping.selectedButton.Equals("button1")){
						UiNotifications.isCancelPRessed = true;
					}
				}else if(!UiNotifications.popupOnScreen){
					getMenuButton(ControllerMapping.selectedButton).wasReleased = true;
				}
				getMenuButton(ControllerMapping.selectedButton).playSound(true);
			}
		}
		
		// Trace: in frame N, A on the option button sets wasReleased and the submenu opens further
		// down. In frame N+1 this check renames the focus to "m_optionButtonActive".
		if(m_optionsSubmenu.IsVisible && ControllerMapping.selectedButton.Equals("m_optionButton")){
			ControllerMapping.selectedButton = "m_optionButtonActive";
		}else if(m_miscSubmenu.IsVisible && ControllerMapping.selectedButton.Equals("m_miscButton")){
			ControllerMapping.selectedButton = "m_miscButtonActive";
		}
		
		// Back or B with a submenu open fakes a release of its toggle, and the toggle handler
		// below then closes it. The back flag is consumed and the row overlay is removed.
		if(m_optionsSubmenu.IsVisible || m_miscSubmenu.IsVisible){
			if(Main.BACK_KEY_PRESSED || ControllerMapping.isKeyDown("buttonB", true)){
				if(m_optionsSubmenu.IsVisible){
					ControllerMapping.selectedButton = "m_optionButton";
					m_optionButton.wasReleased = true;
				}
				if(m_miscSubmenu.IsVisible){
					ControllerMapping.selectedButton = "m_miscButton";
					m_miscButton.wasReleased = true;
				}
				getMenuButton(ControllerMapping.selectedButton).setScale(0.6f);
				Main.BACK_KEY_PRESSED = false;
				setOverlay(m_infoButton, false, FrameData.get(SpriteFrame.INFO_HIGHLIGHTED), Vector2.zero);
				
			}
		}else{
			// With no submenu open, back cancels an exit popup. Otherwise it refocuses play and
			// opens the exit confirmation popup.
			if(Main.BACK_KEY_PRESSED || ControllerMapping.isKeyDown("buttonB", true)){
				if(UiNotifications.popupOnScreen){
					if(UiNotifications.popupType == PopupType.ExitConfirmation){
						UiNotifications.isCancelPRessed = true;
					}	
				}else{
					Main.BACK_KEY_PRESSED = false;
					getMenuButton(ControllerMapping.selectedButton).setHighligtedBackground(false);
					setSelectedButton("m_playButton");
					if(!UiNotifications.popupOnScreen){
						UiNotifications.addPopupNotification(PopupType.ExitConfirmation, 
						                                     null, 
						                                     Strings.get(StringID.EXIT_CONFIRMATION_TEXT), 
						                                     Strings.get(StringID.EXIT), 
						                                     Strings.get(StringID.RESUME), 
						                                     PopupAction.None, false, null, null, null,
						                                     -1,-1,-1,-1);
					}
				}
			}
		}

		// While any popup is up, focus held inside a submenu falls back to that submenu's toggle.
		// All main buttons and the logo are hidden, and any open submenu is closed.
		if(UiNotifications.popupOnScreen){
			if(ControllerMapping.selectedButton.Equals("m_achievementButton")
				|| ControllerMapping.selectedButton.Equals("m_leaderboardButton") || ControllerMapping.selectedButton.Equals("m_miscButton")){
				ControllerMapping.selectedButton = "m_miscButton";
			}
			
			if(ControllerMapping.selectedButton.Equals("m_sfxToggleButton") || ControllerMapping.selectedButton.Equals("m_musicToggleButton")
				|| ControllerMapping.selectedButton.Equals("m_optionButton") || ControllerMapping.selectedButton.Equals("m_infoButton")){
				ControllerMapping.selectedButton = "m_optionButton";
			}			
			
			getMenuButton(ControllerMapping.selectedButton).setScale(0.6f);
			
			m_playButton.setVisibility(false);
			m_optionButton.setVisibility(false);
			m_miscButton.setVisibility(false);
			if(!Main.isAmazonSetTopBox && !MSDK.DeviceIsTV()){
				m_tvButton.setVisibility(false);		
			}
			if(!Main.isAmazonSetTopBox && !MSDK.DeviceIsTV()){
				m_newsButton.setVisibility(false);		
			}
			m_googleServices.setVisibility(false);	
			m_spriteEngine.setSpriteVisibility(m_logoSpriteId, false);	

			
			if(m_optionsSubmenu.IsVisible){
				// Swings the logo from -60 when an extra options row exists and from -42
				// otherwise, matching the angle used when the submenu opened.
				m_spriteEngine.addTweenToSprite(m_logoSpriteId, TweenProperty.local_rot, TweenStyle.out_elastic, new Vector3(0f, 0f, (m_parentalLockToggleButton!=null || m_controllerHelpButton != null)?-60:-42), new Vector3(0f, 0f, 10), 0.2f, 0f);
				m_optionsSubmenu.setVisibility(false);
			}
			if(m_miscSubmenu.IsVisible){
				m_miscSubmenu.setVisibility(false);
			}
		}else{
			m_playButton.setVisibility(true);
			m_optionButton.setVisibility(true);
			m_miscButton.setVisibility(true);
			if(!Main.isAmazonSetTopBox && !MSDK.DeviceIsTV()){
				m_tvButton.setVisibility(true);
			}
			if(!Main.isAmazonSetTopBox && !MSDK.DeviceIsTV()){
				m_newsButton.setVisibility(true);
			}
			// The sign-in button shows only while the player is not logged in.
			m_googleServices.setVisibility(!GoogleServicesPlugin.playerLoggedIn);

			m_spriteEngine.setSpriteVisibility(m_logoSpriteId, true);	
		}

		
		// Play leaves for the solar-system select state.
		if( m_playButton.wasReleased )
		{
			m_scene.m_stateMachine.changeState( m_scene.state_solarSystemSelect );
		}
		
        if (!Main.isAmazonSetTopBox && !MSDK.DeviceIsTV() && m_tvButton.wasReleased)
		{
			setSelectedButton( "m_tvButton" );
			// The URL opens and the tracking event is logged only if the adult check approves,
			// inside the callback.
			ParentalLockManager.Instance.AssertPlayerIsAdult((bool p_approved) => {
				if (p_approved)
				{
					MSDKTracking.sharingMedia = "Rabbids TV";
					MSDKTracking.sharingAction = "Launching Rabbids On TV";
					MSDKTracking.logEvent_VIRALITY();
					Application.OpenURL(m_tvURL);
				}
			});
		}
		
        if (!Main.isAmazonSetTopBox && !MSDK.DeviceIsTV() && m_newsButton.wasReleased )
		{
			setSelectedButton( "m_newsButton" );
			ParentalLockManager.Instance.AssertPlayerIsAdult((bool p_approved) => {
				if (p_approved)
				{
					CrossPromotionAndroid.showWebNews();
				}
			});
		}
		
		// Ignored while a popup is up. Without internet a toast is shown; with internet the
		// sign-in popup opens. Either way focus returns to play.
		if( m_googleServices.wasReleased  && !UiNotifications.popupOnScreen)
		{
			setSelectedButton("m_googleServices");

			if(!MSDKTracking.hasInternet()){
				GoogleServicesPlugin.Instance.makeToast(Strings.get(StringID.NEWS_NOCONNECTION_TITLE));
			}else{
				getMenuButton(ControllerMapping.selectedButton).setHighligtedBackground(false);
			}
			setSelectedButton("m_playButton");

			if(MSDKTracking.hasInternet())
		    UiNotifications.addPopupNotification(PopupType.GoogleServicesSignIn, 
		                                     null, 
		                                     Strings.get(StringID.GGS_GOOGLE_SIGNIN), 
		                                     Strings.get(StringID.EXIT), 
		                                     Strings.get(StringID.RESUME), 
		                                     PopupAction.None, false, null, null, null,
		                                     -1,-1,-1,-1);
		}
		
		// Toggles the options submenu and rotates the logo out of its way. The angle is 60 when
		// the parental lock or controller help row exists, since the submenu is taller, and 42
		// otherwise. Example: opening with the lock row tweens the logo from 10 to -60.
		if( m_optionButton.wasReleased )
		{
			setSelectedButton("m_optionButton");
			float baseRotAngle;
			if(m_parentalLockToggleButton != null || m_controllerHelpButton != null)
				baseRotAngle = 60f;
			else
				baseRotAngle = 42f;
			if( m_optionsSubmenu.IsVisible )
			{
				m_spriteEngine.addTweenToSprite(m_logoSpriteId, TweenProperty.local_rot, TweenStyle.out_elastic, new Vector3(0f, 0f, -baseRotAngle), new Vector3(0f, 0f, 10), 0.2f, 0f);
				m_optionsSubmenu.setVisibility(false);
			} 
			else 
			{
				Debug.Log("dana m_logoSpriteId " + m_logoSpriteId);
				m_spriteEngine.addTweenToSprite(m_logoSpriteId, TweenProperty.local_rot, TweenStyle.out_elastic, new Vector3(0f, 0f, 10), new Vector3(0f, 0f, -baseRotAngle), 0.2f, 0f);
				m_optionsSubmenu.setVisibility(true);
			}
		}
		
		
		if( m_miscButton.wasReleased )
		{
            // The logo rotates for the misc submenu only in this set-top-box, non-TV case;
            // elsewhere the misc submenu opens without moving the logo.
            if(Main.isAmazonSetTopBox && !MSDK.DeviceIsTV())
			{
				float tempBaseRotAngle;
				if(m_parentalLockToggleButton != null || m_controllerHelpButton != null)
					tempBaseRotAngle = 60f;
				else
					tempBaseRotAngle = 42f;
				m_spriteEngine.addTweenToSprite(m_logoSpriteId, TweenProperty.local_rot, TweenStyle.out_elastic, new Vector3(0f, 0f, (m_miscSubmenu.IsVisible)?-tempBaseRotAngle:0f), new Vector3(0f, 0f, (m_miscSubmenu.IsVisible)?10:-tempBaseRotAngle), 0.2f, 0f);
			}

			setSelectedButton("m_miscButton");
			if( m_miscSubmenu.IsVisible )
			{
				m_miscSubmenu.setVisibility(false);
			} 
			else 
			{
				m_miscSubmenu.setVisibility(true);
			}
		}
		
		
		// After toggling, the row refreshes from Options.pref_musicOn so the off frame matches the
		// new preference.
		if( m_musicToggleButton.m_button.wasReleased )
		{
			Main.toggleMusic( false );
			m_musicToggleButton.setState(Options.pref_musicOn, FrameData.get(SpriteFrame.TS_OFF), new Vector2(0, -5f * Main.m_globalSizeScale));
		}
		
		// The lock row exists only when the parental check was enabled in enter.
		if( m_parentalLockToggleButton !=null && m_parentalLockToggleButton.m_button.wasReleased  )
		{
			ParentalLockManager.Instance.OnToggleParentalLockRequested(null);
		}
	
	
		if( m_sfxToggleButton.m_button.wasReleased )
		{
			Main.toggleSounds();
			m_sfxToggleButton.setState(Options.pref_soundsOn, FrameData.get(SpriteFrame.TS_OFF), new Vector2(0, -5f * Main.m_globalSizeScale));
		}
		
		if( m_infoButton.m_button.wasReleased )
		{
			m_scene.m_stateMachine.changeState( m_scene.state_info );
		}
		
		// The help row exists only if a controller was connected during enter.
		if(m_controllerHelpButton != null && m_controllerHelpButton.m_button.wasReleased)	
		{
			m_scene.m_stateMachine.changeState( m_scene.state_controllerHelp );
		}
		
		if( m_achievementButton.m_button.wasReleased )
		{	
			AchievementManager.Instance.OpenAchievementsPanel();
		}
		if( m_leaderboardButton.m_button.wasReleased )
		{	
			LeaderBoardManager.Instance.OpenLeaderBoardsPanel();
		}
		m_rabbid.update();				
	} // execute
	
	/// <summary>
	/// Tears down everything enter built, with the same guards for the TV and news buttons.
	/// </summary>
	public override void exit()
	{
		// Resets the static overlay ID, so a later hide cannot remove a sprite by an ID left from
		// this visit.
		offImageId = 0;

		m_optionButton.destroy();
		if(!Main.isAmazonSetTopBox && !MSDK.DeviceIsTV())
		{
			m_tvButton.destroy();
		}
		if(!Main.isAmazonSetTopBox && !MSDK.DeviceIsTV())
		{
			m_newsButton.destroy();
		}
		m_playButton.destroy();
		m_miscButton.destroy();
		m_googleServices.destroy();
		m_optionsSubmenu.destroy();
		m_miscSubmenu.destroy();
		
		m_musicToggleButton	= null;
		m_sfxToggleButton	= null;
		m_infoButton			= null;
		m_controllerHelpButton = null;
		m_rabbid.destroy();
		
		Main.m_fontEngineSmall.clear();
		FTouchManager.flushTouches();
		m_spriteEngine.clear();
		m_planet.destroy();
		// Unity's ResetInputAxes zeroes all axes and buttons for a frame, so the keypress that
		// left the menu is not read again by the next state.
		Input.ResetInputAxes();
	} // exit

} // MainMenuState
