using UnityEngine;

public class InfoState : State
{
    private MenuScene m_scene;
    private MenuHeaderBar m_headerBar;
    private CreditScroller m_creditsScroller;
    private MenuButton m_policyButton;
    private Vector2 bbSPos;
    private Vector2 bbEPos;
    public int m_policyButtonSymbol;

    public InfoState()
    {
    }

    public override void enter(IStatedObject _parent)
    {
        this.m_scene = Main.m_menuScene;
        this.m_headerBar = new MenuHeaderBar((HeaderBar) null, true, this.m_scene.m_uiEntityEngine, this.m_scene.m_uiSpriteEngine3, Main.m_fontEngineSmall);
        this.m_creditsScroller = new CreditScroller(this.m_scene.m_bgEntityEngine);
        AudioStorage.playMusic(HSound.BIGBANG_MAIN_FULLMIX, 1f, "firstMusic", false);
        float num1 = 0.5f;
        FFrame frame1 = FrameData.get(SpriteFrame.PAUSE_BOX);
        FFrame frame2 = FrameData.get(SpriteFrame.PAUSE_BUTTON_HIGHLIGHTED);
        frame1.flipX = true;
        frame2.flipX = true;
        float num2 = (float) ((double) Screen.height * 0.5 + -49.0 * (double) num1 * (double) Main.m_globalSizeScale);
        this.bbSPos = new Vector2((float) ((double) Screen.width * 0.5 + (double) frame1.width * 1.0 * (double) num1 * (double) Main.m_globalSizeScale), num2);
        this.bbEPos = new Vector2((float) ((double) Screen.width * 0.5 - (double) frame1.width * 0.100000001490116 * (double) num1 * (double) Main.m_globalSizeScale), num2);
        if (Main.isAmazonSetTopBox)
            return;
        this.m_policyButton = new MenuButton(frame1, this.bbSPos, 0.5f, this.m_scene.m_uiEntityEngine, this.m_scene.m_uiSpriteEngine, FAlign.CENTER, FAlign.CENTER, false);
        this.m_policyButton.setPressedFrame(frame2);
        this.m_policyButtonSymbol = this.m_policyButton.addImage(FrameData.get(SpriteFrame.SYMBOL_PRIVACY_POLICY), Vector2.zero);
        FFrame frame3 = FrameData.get(SpriteFrame.CONTROLLER_BUTTON_R1_SHORT);
        Vector2 pos3 = new Vector2((float) ((double) this.m_policyButton.touchSize.x / 16.0 - (double) frame3.width * 2.0), -(this.m_policyButton.touchSize.y / 2f - frame3.height));
        this.m_policyButton.addControllerShortCut(frame3, (Vector3) pos3, -1f);
        this.m_policyButton.m_entityEngine.addEntityTween(this.m_policyButton.m_entityId, TweenProperty.position, TweenStyle.ease_in_out_back, new Vector3(this.bbSPos.x, this.bbSPos.y, 0.0f), new Vector3(this.bbEPos.x, this.bbEPos.y, 0.0f), 0.25f, 0.0f);
        this.m_scene.m_uiSpriteEngine.setSpriteOrder(this.m_policyButtonSymbol, 200, false);
        this.m_policyButton.scaleTouchAreaBy(1.5f);
    }

    private string getPrivacyPolicyURL()
    {
        string str = "http://links.example/?a=PrivacyPolicyDEFAULT";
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
        if (!Main.isAmazonSetTopBox && this.m_policyButton != null && (this.m_policyButton.wasReleased || ControllerMapping.isKeyDown("buttonR1", true)))
            ParentalLockManager.Instance.AssertPlayerIsAdult((ParentalLockManager.ParentalCheckCallbackDelegate) (p_approved =>
          {
              if (!p_approved)
                  return;
              Application.OpenURL(this.getPrivacyPolicyURL());
          }));
        if (!this.m_headerBar.m_backButton.wasReleased && !Main.BACK_KEY_PRESSED && !ControllerMapping.isControllerBackKeyPressed)
            return;
        Main.BACK_KEY_PRESSED = false;
        this.m_scene.m_stateMachine.changeState((IState) this.m_scene.state_mainMenu);
    }

    public override void exit()
    {
        if (this.m_policyButton != null)
            this.m_policyButton.destroy();
        this.m_policyButton = (MenuButton) null;
        this.m_headerBar.destroy();
        if (this.m_creditsScroller != null)
            this.m_creditsScroller.destroy();
        FTouchManager.flushTouches();
    }
}
