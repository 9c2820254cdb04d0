// Stand-in for the publisher's mobile SDK (MSDK), so the game's code runs without it.
// Social requests answer PROCESSING for a frame, then SUCCESS when the device was online at the call.
using System.Collections.Generic;
using UnityEngine;

public static class MSDK
{
	public enum msdk_NetworkId { FACEBOOK }
	public enum msdk_Status { NONE, PENDING, PROCESSING, SUCCESS, FAILED }
	public enum msdk_Result { NONE, SUCCESS, FAILURE }

	public class msdk_SocialInfo { public msdk_NetworkId network; }
	public class msdk_BaseMessage { public string text; public msdk_SocialInfo info; }

	// The device, as the example program sets it
	public static string deviceLanguage = "EN";
	public static string deviceCountry = "US";
	public static bool deviceIsTV = false;

	private struct Request { public int frame; public bool online; }
	private static Dictionary<msdk_NetworkId, Request> s_connects = new Dictionary<msdk_NetworkId, Request>();
	private static Dictionary<char, Request> s_publishes = new Dictionary<char, Request>();
	private static char s_nextRequestId = 'a';

	public static bool Init() { Debug.Log("MSDK started"); return true; }
	public static bool DeviceIsTV() { return deviceIsTV; }
	public static string DeviceLanguageCode() { return deviceLanguage; }
	public static string DeviceCountryCode() { return deviceCountry; }

	public static void Tracking_SendEvent(string _name, params string[] _keyValues)
	{
		string line = "MSDK event " + _name;
		for (int i = 0; i + 1 < _keyValues.Length; i += 2)
		{
			line += " " + _keyValues[i] + "=" + _keyValues[i + 1];
		}
		Debug.Log(line);
	}

	public static void SocialConnection_CallConnect(msdk_NetworkId _network) { s_connects[_network] = newRequest(); }
	public static msdk_Status SocialConnection_StatusConnect(msdk_NetworkId _network) { return s_connects.ContainsKey(_network) ? status(s_connects[_network]) : msdk_Status.NONE; }
	public static msdk_Result SocialConnection_ResultConnect(msdk_NetworkId _network) { return s_connects.ContainsKey(_network) ? result(s_connects[_network]) : msdk_Result.NONE; }
	public static void SocialConnection_ReleaseConnect(msdk_NetworkId _network) { s_connects.Remove(_network); }
	public static msdk_SocialInfo SocialConnection_GetInfo(msdk_NetworkId _network) { return new msdk_SocialInfo { network = _network }; }

	public static msdk_BaseMessage Message_Create(string _text, msdk_SocialInfo _info) { return new msdk_BaseMessage { text = _text, info = _info }; }

	public static char Wall_CallPublish(msdk_BaseMessage _message)
	{
		char id = s_nextRequestId++;
		s_publishes[id] = newRequest();
		Debug.Log("MSDK wall post: " + _message.text);
		return id;
	}
	public static msdk_Status Wall_StatusPublish(char _id) { return s_publishes.ContainsKey(_id) ? status(s_publishes[_id]) : msdk_Status.NONE; }
	public static msdk_Result Wall_ResultPublish(char _id) { return s_publishes.ContainsKey(_id) ? result(s_publishes[_id]) : msdk_Result.NONE; }
	public static void Wall_ReleasePublish(char _id) { s_publishes.Remove(_id); }

	private static Request newRequest()
	{
		return new Request { frame = Time.frameCount, online = Application.internetReachability != NetworkReachability.NotReachable };
	}

	private static msdk_Status status(Request _request)
	{
		if (Time.frameCount <= _request.frame + 1)
		{
			return msdk_Status.PROCESSING;
		}
		return _request.online ? msdk_Status.SUCCESS : msdk_Status.FAILED;
	}

	private static msdk_Result result(Request _request)
	{
		return status(_request) == msdk_Status.SUCCESS ? msdk_Result.SUCCESS : msdk_Result.FAILURE;
	}
}
