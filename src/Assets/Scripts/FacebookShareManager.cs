/*
 * Connects to Facebook through MSDK and then posts a message to the wall, each step running as a
 * coroutine that polls once per frame. The Instance property creates the hosting component on
 * first use and reuses it after that. OnMsdkInitialized starts the connect step, which waits for
 * internet access and SDK initialization and sets m_connectedToFacebook only when both status and
 * result are SUCCESS. The publish coroutine waits for that flag, so a publish started earlier
 * holds until the connection succeeds.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using UnityEngine;

public class FacebookShareManager : MonoBehaviour
{
	private static FacebookShareManager s_instance = null;

	public static FacebookShareManager Instance
	{
		get
		{
			// On first access, instantiates the FacebookShareManager prefab from Resources; later
			// calls return the same component.
			if (s_instance == null)
			{
				s_instance = (UnityEngine.Object.Instantiate(Resources.Load("FacebookShareManager") as GameObject) as GameObject).GetComponent<FacebookShareManager>();
			}
			return s_instance;
		}
	}

	
	//==Members
	// Did we connect to FB?
	private bool m_connectedToFacebook = false;
	public bool ConnectedToFacebook { get { return m_connectedToFacebook; } }


	public void OnMsdkInitialized()
	{
		// Started by name, so this string must match the coroutine method's name.
		StartCoroutine("ConnectToFacebookCoroutine");
	}

	private IEnumerator ConnectToFacebookCoroutine()
	{
        GC.Collect();
		while (!MSDKTracking.hasInternet())
		{
			yield return null;
		}
		
		// wait for MSDK initialization
		while (!Config.mobileSDKInitialized)
		{
			yield return null;
		}
		
		MSDK.SocialConnection_CallConnect(MSDK.msdk_NetworkId.FACEBOOK);
		
		// Any status other than PROCESSING or PENDING ends the wait.
		while (MSDK.SocialConnection_StatusConnect(MSDK.msdk_NetworkId.FACEBOOK) == MSDK.msdk_Status.PROCESSING ||
		       MSDK.SocialConnection_StatusConnect(MSDK.msdk_NetworkId.FACEBOOK) == MSDK.msdk_Status.PENDING)
		{
			yield return null;
		}
		
		// Success?
		if (MSDK.SocialConnection_StatusConnect(MSDK.msdk_NetworkId.FACEBOOK) != MSDK.msdk_Status.SUCCESS ||
		    MSDK.SocialConnection_ResultConnect(MSDK.msdk_NetworkId.FACEBOOK) != MSDK.msdk_Result.SUCCESS)
		{
			// If auth failed, it means we do not have a valid session
                                Debug.Log("Facebook connection failure: request returned " +
		          MSDK.SocialConnection_StatusConnect(MSDK.msdk_NetworkId.FACEBOOK) + 
		          " with result " + 
		          MSDK.SocialConnection_ResultConnect(MSDK.msdk_NetworkId.FACEBOOK));
		}
		else
		{
			// This is the only place the flag is set; nothing in this class sets it back to false.
			m_connectedToFacebook = true;
		}

        GC.Collect();

		MSDK.SocialConnection_ReleaseConnect(MSDK.msdk_NetworkId.FACEBOOK);

	}

	public void publishOnFacebookWall(string message, string imagePath)
	{
		StartCoroutine(publishOnFacebookWallCoroutine(message, imagePath));
	}

	private IEnumerator publishOnFacebookWallCoroutine(string message, string imagePath)
	{
		// Waits for internet and a successful connection together.
		while (!MSDKTracking.hasInternet() || !m_connectedToFacebook)
		{
			yield return null;
		}
		
		// wait for MSDK initialization
		while (!Config.mobileSDKInitialized)
		{
			yield return null;
		}

        MSDK.msdk_BaseMessage baseMessage = MSDK.Message_Create(message,MSDK.SocialConnection_GetInfo(MSDK.msdk_NetworkId.FACEBOOK));
        // requestId keys every status, result and release call below.
        char requestId = MSDK.Wall_CallPublish(baseMessage);
		
		Debug.Log("Facebook publish requestId " + requestId);
		
		while (MSDK.Wall_StatusPublish(requestId) == MSDK.msdk_Status.PROCESSING ||
		       MSDK.Wall_StatusPublish(requestId) == MSDK.msdk_Status.PENDING)
		{
			yield return null;
		}
		
		// Success?
		if (MSDK.Wall_StatusPublish(requestId) != MSDK.msdk_Status.SUCCESS ||
		    MSDK.Wall_ResultPublish(requestId) != MSDK.msdk_Result.SUCCESS)
		{
			Debug.Log("Facebook publish failure: request returned " +
		          MSDK.Wall_StatusPublish(requestId) +
		          " with result " +
		          MSDK.Wall_ResultPublish(requestId));
		}
		
		// Released whether the publish succeeded or failed.
		MSDK.Wall_ReleasePublish(requestId);
	}
}
