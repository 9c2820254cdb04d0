/*
 * Provides one shared GameCircleManager component, created on first access to Instance by
 * instantiating a prefab loaded from Resources, and exposes a read-only connection flag.
 */
using System;
using UnityEngine;

public class GameCircleManager : MonoBehaviour {
	private bool m_connectedToGameCircle = false;
	
	//******************************************Create a single instance of the Manager on Game Object*******************************************
	private static GameCircleManager s_instance = null;
	public static GameCircleManager Instance
	{
		get
		{
			// The first access creates the instance; later accesses return the cached component
			// without loading the prefab again.
			if(s_instance == null)
			{
				GameObject prefab = Resources.Load("GameCircleManager") as GameObject;
				s_instance = ((GameObject)Instantiate(prefab)).GetComponent< GameCircleManager >();
			}
			return s_instance;
		}
	}
	
	public bool ConnectedToGameCircle
	{
		get { return m_connectedToGameCircle; }
	}
	
	public void OnMsdkInitialized()
	{
	}
}
