using UnityEngine;

public class UiButton : MonoBehaviour {

    public Texture btnTexture;
    private int scaledHeight = 0;
    private int scaledWidth = 0;
    // Use this for initialization
    void Start () {	
		int const1 = btnTexture.height;
		int const2 = btnTexture.width;
		int defaultH = Screen.height;
		int defaultW = Screen.width;
		float imgRatio = (float)defaultW / defaultH;
		float imgRatio2 = (float)const2 / const1;
		if (imgRatio2<imgRatio) {
			scaledHeight = defaultH;
			scaledWidth = (int)(defaultH * imgRatio2);
		} else {
			scaledWidth = defaultW;
			scaledHeight = (int)(scaledWidth / imgRatio2);
		}
		renderer.material.mainTextureScale = new Vector2(scaledWidth, scaledHeight);
	}
	
	void OnGUI() {
        if (!btnTexture) {
			Debug.LogError("Please assign a texture on the inspector");
			return;
		}
        if (Main.m_menuScene != null && Main.m_menuScene.m_stateMachine.getCurrentState() == Main.m_menuScene.state_mainMenu && !UiNotifications.popupOnScreen&&!GoogleServicesPlugin.playerLoggedIn && GUI.Button(new Rect(10,10,btnTexture.width,btnTexture.height),btnTexture)&&MSDKTracking.hasInternet()) {
            GoogleServicesPlugin.Instance.Login(false);
        }
	}
}
