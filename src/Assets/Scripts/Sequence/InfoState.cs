/*
 * Runs the menu's info screen. On entry it builds a header bar and a credits scroller, starts
 * music and, unless the set-top-box flag is set, a button that slides into place. Each execute
 * turns a press of that button or of R1 into an adult check, and opens a country and language
 * dependent URL only when approved. The back button, the global back flag or the controller back
 * key returns to the main menu state. exit destroys what enter built, so enter must run first.
 */
using UnityEngine;

public class InfoState : State
{
    private MenuScene m_scene;
    private MenuHeaderBar m_headerBar;
    private CreditScroller m_creditsScroller;
    private MenuButton m_policyButton;
    private Vector2 m_policyButtonStartPos;
    private Vector2 m_policyButtonEndPos;
    public int m_policyButtonSymbol;

    public InfoState()
    {
    }

    public override void enter(IStatedObject _parent)
    {
        m_scene = Main.m_menuScene;
        m_headerBar = new MenuHeaderBar(null, true, m_scene.m_uiEntityEngine, m_scene.m_uiSpriteEngine3, Main.m_fontEngineSmall);
        m_creditsScroller = new CreditScroller(m_scene.m_bgEntityEngine);
        AudioStorage.playMusic(HSound.BIGBANG_MAIN_FULLMIX, 1f, "firstMusic", false);
        float scale = 0.5f;
        FFrame buttonFrame = FrameData.get(SpriteFrame.PAUSE_BOX);
        FFrame pressedFrame = FrameData.get(SpriteFrame.PAUSE_BUTTON_HIGHLIGHTED);
        buttonFrame.flipX = true;
        pressedFrame.flipX = true;
        // Both button positions share this row. Example: height 1080, global scale 1 gives 540 -
        // 24.5 = 515.5.
        float posY = Screen.height * 0.5f - 49f * scale * Main.m_globalSizeScale;
        // The start sits one scaled frame width right of centre and the end 10% of a width left of
        // it. Example: width 200 and global scale 1 give centre+100 and centre-10, and the tween
        // below moves between them in 0.25 seconds.
        m_policyButtonStartPos = new Vector2(Screen.width * 0.5f + buttonFrame.width * scale * Main.m_globalSizeScale, posY);
        m_policyButtonEndPos = new Vector2(Screen.width * 0.5f - buttonFrame.width * 0.1f * scale * Main.m_globalSizeScale, posY);
        // Leaving m_policyButton null here is what the null checks in execute and exit rely on.
        if (Main.isAmazonSetTopBox)
            return;
        m_policyButton = new MenuButton(buttonFrame, m_policyButtonStartPos, 0.5f, m_scene.m_uiEntityEngine, m_scene.m_uiSpriteEngine, FAlign.CENTER, FAlign.CENTER, false);
        m_policyButton.setPressedFrame(pressedFrame);
        m_policyButtonSymbol = m_policyButton.addImage(FrameData.get(SpriteFrame.SYMBOL_PRIVACY_POLICY), Vector2.zero);
        FFrame ffR1 = FrameData.get(SpriteFrame.CONTROLLER_BUTTON_R1_SHORT);
        Vector2 posR1 = new Vector2(m_policyButton.touchSize.x / 16f - ffR1.width * 2f, -(m_policyButton.touchSize.y / 2f - ffR1.height));
        m_policyButton.addControllerShortCut(ffR1, posR1, -1f);
        m_policyButton.m_entityEngine.addEntityTween(m_policyButton.m_entityId, TweenProperty.position, TweenStyle.ease_in_out_back, m_policyButtonStartPos, m_policyButtonEndPos, 0.25f, 0f);
        m_scene.m_uiSpriteEngine.setSpriteOrder(m_policyButtonSymbol, 200, false);
        // This comes after the R1 icon is placed, so the icon offset uses the unscaled touch size.
        m_policyButton.scaleTouchAreaBy(1.5f);
    }

    private string getPrivacyPolicyURL()
    {
        string str = "http://links.example/?a=PrivacyPolicyDEFAULT";
        // Listed codes append the country code to the default base. BE and CA pick by device
        // language, and any other language keeps the default; for example, BE with DE falls back.
        switch (MSDKTracking.Country)
        {
            case "AU":
            case "CN":
            case "DE":
            case "DK":
            case "ES":
            case "FI":
            case "FR":
            case "IRL":
            case "IT":
            case "JPN":
            case "NL":
            case "NO":
            case "PL":
            case "SE":
            case "US":
            case "UK":
                str = "http://links.example/?a=PrivacyPolicy" + MSDKTracking.Country;
                break;
            case "BE":
                if (MSDK.DeviceLanguageCode() == "NL")
                {
                    str = "http://links.example/?a=PrivacyPolicyNLBE";
                    break;
                }
                if (MSDK.DeviceLanguageCode() == "FR")
                {
                    str = "http://links.example/?a=PrivacyPolicyFRBE";
                    break;
                }
                break;
            case "CA":
                if (MSDK.DeviceLanguageCode() == "EN")
                {
                    str = "http://links.example/?a=PrivacyPolicyENCA";
                    break;
                }
                if (MSDK.DeviceLanguageCode() == "FR")
                {
                    str = "http://links.example/?a=PrivacyPolicyFRCA";
                    break;
                }
                break;
        }
        return str;
    }

    public override void execute()
    {
        // The callback can run after this frame, and it opens the URL only when approval is given.
        if (!Main.isAmazonSetTopBox && m_policyButton != null && (m_policyButton.wasReleased || ControllerMapping.isKeyDown("buttonR1", true)))
            ParentalLockManager.Instance.AssertPlayerIsAdult((bool p_approved) =>
          {
              if (!p_approved)
                  return;
              Application.OpenURL(getPrivacyPolicyURL());
          });
        if (!m_headerBar.m_backButton.wasReleased && !Main.BACK_KEY_PRESSED && !ControllerMapping.isControllerBackKeyPressed)
            return;
        // The global flag is cleared so the next state does not see the same back press.
        Main.BACK_KEY_PRESSED = false;
        m_scene.m_stateMachine.changeState(m_scene.state_mainMenu);
    }

    public override void exit()
    {
        if (m_policyButton != null)
            m_policyButton.destroy();
        m_policyButton = null;
        // This is not null-checked, unlike the other members.
        m_headerBar.destroy();
        if (m_creditsScroller != null)
            m_creditsScroller.destroy();
        FTouchManager.flushTouches();
    }
}
