/*
 * Lazily creates one manager from the "GameCenterManager" prefab in Resources on the first
 * Instance access, and exposes a read-only Game Center connection flag.
 */
using UnityEngine;

public class GameCenterManager : MonoBehaviour
{
	#region static
	private static GameCenterManager s_instance = null;
	#endregion

	#region accessors
	public static GameCenterManager Instance {
		get {
			if (s_instance == null) {
				// This runs only while nothing is cached, and it needs that prefab to exist under
				// a Resources folder.
				s_instance = (Instantiate(Resources.Load("GameCenterManager") as GameObject) as GameObject).GetComponent<GameCenterManager>();
			}
			return s_instance;
		}
	}

	public bool ConnectedToGameCenter {
		get { return m_connectedToGameCenter; }
	}
	#endregion

	#region methods
	public void OnMsdkInitialized()
	{
	}
	#endregion

	#region members
	private bool m_connectedToGameCenter;
	#endregion
}
