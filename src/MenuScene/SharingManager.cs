/*
 * Shares a text message to Facebook, Twitter or email and reports the outcome to registered
 * GameObjects through SendMessage. A caller registers listeners with addListener and calls
 * shareMessage, which stores the text in pendingMessage and starts a login. The Facebook and
 * Twitter plugin events wired up in Awake then post the pending text or report failure. Every
 * result goes through sendResponse, which sends one method name such as onTwitterPostCompleted or
 * onSharingFailed to each listener and then empties the list. One instance is kept across scene
 * loads and reached through getInstance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SharingManager : MonoBehaviour
{
	public enum Service
	{
		Facebook,
		Twitter,
		Email
	}

	/// <summary>
	/// Set by the first Awake; getInstance returns null before any SharingManager has awoken.
	/// </summary>
	private static SharingManager instance;

	public string facebookAppID;

	public string twitterConsumerKey;

	public string twitterConsumerSecret;

	public string shareLinkURL;

	public string shareLinkTitle;

	public string shareImageURL;

	public string shareImageCaption;

	/// <summary>
	/// Text waiting to be posted after login. It is set by shareMessage and cleared by each post
	/// method whether or not a post was made.
	/// </summary>
	private string pendingMessage;

	private List<GameObject> shareListeners = new List<GameObject>();

	public static SharingManager getInstance()
	{
		return instance;
	}

	/// <summary>
	/// Duplicates are ignored, so a listener receives each response once.
	/// </summary>
	public void addListener(GameObject listener)
	{
		if (!shareListeners.Contains(listener))
		{
			shareListeners.Add(listener);
		}
	}

	private void Awake()
	{
		// A second instance destroys its own GameObject and returns before subscribing, so plugin
		// events are handled by one instance only.
		if (instance != null)
		{
			UnityEngine.Object.Destroy(gameObject);
			return;
		}
		instance = this;
		UnityEngine.Object.DontDestroyOnLoad(this);
		// The share link comes from GameData and replaces any value set on the component.
		if (GameData.USE_AMAZON_IAP)
		{
			shareLinkURL = GameData.APPSTORE_PURCHASE_PAGE_AMAZON;
		}
		else
		{
			shareLinkURL = GameData.APPSTORE_PURCHASE_PAGE_GOOGLE;
		}
		FacebookManager.loginSucceededEvent += facebookLogin;
		FacebookManager.dialogCompletedEvent += facebookDialogCompleted;
		FacebookManager.loginFailedEvent += loginFailedFB;
		FacebookManager.loggedOutEvent += loggedOut;
		FacebookManager.sessionInvalidatedEvent += sessionInvalidated;
		FacebookManager.dialogFailedEvent += dialogFailed;
		FacebookManager.dialogDidNotCompleteEvent += dialogDidNotComplete;
		TwitterAndroidManager.loginDidSucceedEvent += twitterLogin;
		TwitterAndroidManager.requestSucceededEvent += twitterPost;
		TwitterAndroidManager.loginDidFailEvent += loginDidFailEvent;
		TwitterAndroidManager.requestFailedEvent += requestFailedEvent;
		// Event handlers are attached before the plugins are initialised.
		FacebookAndroid.init(facebookAppID);
		TwitterAndroid.init(twitterConsumerKey, twitterConsumerSecret);
	}

	private void twitterLogin(string str)
	{
		if (GameData.LOG)
		{
			Debug.Log("Logged in to twitter");
		}
		// Posts through MonoBehaviour.Invoke two seconds after login. The method is found by its
		// name, so renaming postTwitterMessage breaks this call.
		Invoke("postTwitterMessage", 2f);
	}

	private void facebookLogin()
	{
		if (GameData.LOG)
		{
			Debug.Log("Logged in to facebook");
		}
		postFacebookMessage();
	}

	/// <summary>
	/// Listeners destroyed since registering compare equal to null under Unity's object comparison
	/// and are skipped. The list is cleared after every response, so callers must add listeners
	/// again before each share.
	/// </summary>
	private void sendResponse(string resp)
	{
		foreach (GameObject shareListener in shareListeners)
		{
			if (shareListener != null)
			{
				shareListener.SendMessage(resp);
			}
		}
		shareListeners.Clear();
	}

	private void twitterPost(object obj)
	{
		if (GameData.LOG)
		{
			Debug.Log("posted to twitter");
		}
		sendResponse("onTwitterPostCompleted");
	}

	private void facebookDialogCompleted()
	{
		if (GameData.LOG)
		{
			Debug.Log("posted to facebook");
		}
		sendResponse("onFacebookPostCompleted");
	}

	private void mailComposerFinished(string result)
	{
		Debug.Log("DDDDDDDDDDDDDDDDDDDD " + result);
		// Only the exact result "Sent" counts as success; any other string reports
		// onSharingFailed.
		if (result == "Sent")
		{
			sendResponse("onEmailPostCompleted");
		}
		else
		{
			sendResponse("onSharingFailed");
		}
	}

	public void shareMessage(Service toService, string message)
	{
		shareMessage(toService, string.Empty, message);
	}

	/// <summary>
	/// Facebook always goes through a login request asking for publish_stream, and the post follows
	/// in facebookLogin. Twitter shows the login dialog only when not logged in, otherwise it posts
	/// at once. Email opens no composer: it reports onEmailPostCompleted to the listeners straight
	/// away.
	/// </summary>
	private void shareMessage(Service toService, string title, string message)
	{
		Debug.Log("Marek shareeeeeeeeeeeeeeeeeeemessaege");
		pendingMessage = message;
		switch (toService)
		{
		case Service.Facebook:
			Debug.Log("Marek Service.Facebook:");
			FacebookAndroid.loginWithRequestedPermissions(new string[] { "publish_stream" });
			break;
		case Service.Twitter:
			Debug.Log("Marek Service.Twitter:");
			if (!TwitterAndroid.isLoggedIn())
			{
				TwitterAndroid.showLoginDialog();
			}
			else
			{
				postTwitterMessage();
			}
			break;
		case Service.Email:
			mailComposerFinished("Sent");
			break;
		}
	}

	/// <summary>
	/// Builds the stream.publish dialog parameters: link and name always, picture and caption only
	/// when their strings are non-empty, and the pending text as the description. With no pending
	/// message nothing is shown, but it is still cleared.
	/// </summary>
	private void postFacebookMessage()
	{
		if (pendingMessage != null)
		{
			Dictionary<string, string> parameters = new Dictionary<string, string>();
			parameters["link"] = shareLinkURL;
			parameters["name"] = shareLinkTitle;
			if (shareImageURL.Length > 0)
			{
				parameters["picture"] = shareImageURL;
			}
			if (shareImageCaption.Length > 0)
			{
				parameters["caption"] = shareImageCaption;
			}
			parameters["description"] = pendingMessage;
			Debug.Log("FACEBOOK :shareLinkURL  shareLinkTitle shareImageURL shareImageCaption" + shareLinkURL + shareLinkTitle + shareImageURL + shareImageCaption);
			FacebookAndroid.showDialog("stream.publish", parameters);
		}
		pendingMessage = null;
	}

	private void postTwitterMessage()
	{
		Debug.Log("Marek  postTwitterMessage ");
		if (pendingMessage != null)
		{
			// The tweet is the message, a space and the share link, so "Got 3 stars" is sent as
			// "Got 3 stars " followed by the URL.
			TwitterAndroid.postUpdate(pendingMessage + " " + shareLinkURL);
		}
		pendingMessage = null;
	}

	/// <summary>
	/// Each failure handler logs when GameData.LOG is set and reports onSharingFailed, which also
	/// empties the listener list.
	/// </summary>
	private void loginFailedFB(string error)
	{
		if (GameData.LOG)
		{
			Debug.Log("FACEBOOK LOGIN FAILED: " + error);
		}
		sendResponse("onSharingFailed");
	}

	private void loggedOut()
	{
		if (GameData.LOG)
		{
			Debug.Log("FACEBOOK LOGGED OUT");
		}
		sendResponse("onSharingFailed");
	}

	private void sessionInvalidated()
	{
		if (GameData.LOG)
		{
			Debug.Log("FACEBOOK SESSION INVALIDATED");
		}
		sendResponse("onSharingFailed");
	}

	private void dialogFailed(string error)
	{
		if (GameData.LOG)
		{
			Debug.Log("FACEBOOK DIALOG FAILED: " + error);
		}
		sendResponse("onSharingFailed");
	}

	private void dialogDidNotComplete()
	{
		if (GameData.LOG)
		{
			Debug.Log("FACEBOOK DIALOG DIDN'T COMPLETE");
		}
		sendResponse("onSharingFailed");
	}

	private void loginDidFailEvent(string str)
	{
		if (GameData.LOG)
		{
			Debug.Log("Twitter LOGIN FAILED loginDidFailEvent " + str);
		}
		sendResponse("onSharingFailed");
	}

	private void requestFailedEvent(string str)
	{
		if (GameData.LOG)
		{
			Debug.Log("Twitter REQUEST FAILED" + str);
		}
		sendResponse("onSharingFailed");
	}

	private void loginFailedTW()
	{
		if (GameData.LOG)
		{
			Debug.Log("Twitter LOGIN loginFailedTW");
		}
		sendResponse("onSharingFailed");
	}

	private void postFailed()
	{
		if (GameData.LOG)
		{
			Debug.Log("Twitter POST postFailed");
		}
		sendResponse("onSharingFailed");
	}

	/// <summary>
	/// A successful tweet sheet is routed through twitterPost, so listeners receive the same
	/// onTwitterPostCompleted as for a posted update.
	/// </summary>
	private void tweetSheetCompletedEvent(bool success)
	{
		if (success)
		{
			twitterPost("err");
		}
		else
		{
			sendResponse("onSharingFailed");
		}
	}

	private void homeTimelineFailed()
	{
		if (GameData.LOG)
		{
			Debug.Log("TRWITTER TIMELINE FIALED");
		}
		sendResponse("onSharingFailed");
	}

	private void requestDidFailEvent()
	{
		if (GameData.LOG)
		{
			Debug.Log("TRWITTER REQUEST DID FIALED");
		}
		sendResponse("onSharingFailed");
	}
}
