// A scene (menu or game) that Main runs; SceneManager swaps them at the start of a frame.
public interface IScene
{
	void load();
	void updateLogic();
	void updateVisuals();
	void destroy();
}

public class SceneManager
{
	public IScene m_currentScene = null;
	private IScene m_nextScene = null;

	public void changeScene(IScene _scene)
	{
		m_nextScene = _scene;
	}

	// Called by Main at the start of a frame
	public void update()
	{
		if (m_nextScene == null)
		{
			return;
		}
		if (m_currentScene != null)
		{
			m_currentScene.destroy();
		}
		m_currentScene = m_nextScene;
		m_nextScene = null;
		m_currentScene.load();
	}
}

public static class LoadingScreen
{
	public static bool is_ScreenOn = false;
	public static float Curr_Progress = 0f;
}
