/*
 * Reads the "ControllerMappings" text resource into s_map, one row per state and button, so getID
 * can give the button to move to for a d-pad direction and getDefaultButton the one selected
 * first; isKeyDown maps button names to pad keys with keyboard fallbacks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// Game pad keys and the d-pad navigation between the buttons of a screen (Resources "ControllerMappings").
public static class ControllerMapping
{
	public static string selectedButton = string.Empty;
	public static bool resetInput, isControllerBackKeyPressed, backControllReleased;
	// "state button" -> state, button, default, up, down, left, right
	static Dictionary<string, string[]> s_map = new Dictionary<string, string[]>();
	static readonly string[] s_dirs = { "up", "down", "left", "right" };

	public static void loadControllerMappings(string state)
	{
		TextAsset asset = Resources.Load("ControllerMappings") as TextAsset;
		// on a TV or a set-top box the lines of "<state>:TV" replace the phone's (they skip the buttons only phones have)
		string tvState = MSDK.DeviceIsTV() || Main.isAmazonSetTopBox ? state + ":TV" : null;
		foreach (string line in asset.text.Split('\n'))
		{
			string[] cols = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			// Only lines of exactly seven columns for this state or its ":TV" name are kept, and
			// the TV name is rewritten to the plain state so lookups never see ":TV"; for the same
			// button, a later matching line overwrites an earlier one.
			if (cols.Length != 7 || (cols[0] != state && cols[0] != tvState)) continue;
			cols[0] = state;
			// Rows from earlier loads stay in s_map; the state in the key keeps states apart.
			s_map[state + " " + cols[1]] = cols;
		}
	}

	public static string getDefaultButton(string state)
	{
		// If several rows of the state are flagged "1", which one is returned depends on
		// dictionary enumeration order.
		foreach (string[] cols in s_map.Values)
			if (cols[0] == state && cols[2] == "1") return cols[1];
		return string.Empty;
	}

	public static string getID(string state, string button, string direction)
	{
		string[] cols;
		int d = Array.IndexOf(s_dirs, direction);
		// The column is 3 plus the direction's index: up 3, down 4, left 5, right 6; an unknown
		// direction, a missing row or "-" gives an empty string.
		if (d < 0 || !s_map.TryGetValue(state + " " + button, out cols) || cols[3 + d] == "-") return string.Empty;
		return cols[3 + d];
	}

	public static bool isKeyDown(string name, bool p_ignoreWhenReset)
	{
		if (p_ignoreWhenReset && resetInput) return false;
		switch (name)
		{
			case "dpad_up": return Input.GetKeyDown(KeyCode.UpArrow);
			case "dpad_down": return Input.GetKeyDown(KeyCode.DownArrow);
			case "dpad_left": return Input.GetKeyDown(KeyCode.LeftArrow);
			case "dpad_right": return Input.GetKeyDown(KeyCode.RightArrow);
			case "buttonA": return Input.GetKeyDown(KeyCode.JoystickButton0) || Input.GetKeyDown(KeyCode.Return);
			case "buttonB": return Input.GetKeyDown(KeyCode.JoystickButton1) || Input.GetKeyDown(KeyCode.Backspace);
			case "buttonX": return Input.GetKeyDown(KeyCode.JoystickButton2) || Input.GetKeyDown(KeyCode.X);
			case "buttonR1": return Input.GetKeyDown(KeyCode.JoystickButton5) || Input.GetKeyDown(KeyCode.R);
		}
		return false;
	}

	public static bool isControllerConnected()
	{
		foreach (string name in Input.GetJoystickNames())
			if (!string.IsNullOrEmpty(name)) return true;
		return false;
	}
}
