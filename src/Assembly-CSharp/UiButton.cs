/*
 * Fits the button texture to the screen aspect at start through material tiling, then draws it as
 * a top-left GUI button that starts a Google login.
 */
using UnityEngine;

public class UiButton : MonoBehaviour {

    public Texture btnTexture;
    private int scaledHeight = 0;
    private int scaledWidth = 0;
    // Use this for initialization
    void Start () {	
		float screenRatio = (float)Screen.width / Screen.height;
		float imgRatio = (float)btnTexture.width / btnTexture.height;
		// A narrower image fills the screen height; for example, a 1.0 ratio on a 1920x1080 screen
		// gives 1080x1080.
		if (imgRatio<screenRatio) {
			scaledHeight = Screen.height;
			scaledWidth = (int)(Screen.height * imgRatio);
		} else {
			scaledWidth = Screen.width;
			scaledHeight = (int)(scaledWidth / imgRatio);
		}
		renderer.material.mainTextureScale = new Vector2((float)Screen.width / scaledWidth, (float)Screen.height / scaledHeight);
	}
	
	void OnGUI() {
        if (!btnTexture) {
			Debug.LogError("Please assign a texture on the inspector");
			return;
		}
        // Because of short-circuit order, the button is drawn only on the main menu with no popup
        // and no logged-in player, and internet is checked only after a click.
        if (Main.m_menuScene != null && Main.m_menuScene.m_stateMachine.getCurrentState() == Main.m_menuScene.state_mainMenu && !UiNotifications.popupOnScreen&&!GoogleServicesPlugin.playerLoggedIn && GUI.Button(new Rect(10,10,btnTexture.width,btnTexture.height),btnTexture)&&MSDKTracking.hasInternet()) {
            GoogleServicesPlugin.Instance.Login(false);
        }
	}
}
