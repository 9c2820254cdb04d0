/*
 * Loads every text once, in the static constructor of StringTable, which runs on the class's first
 * use. The resource is split into lines and each line into tab-separated columns. The first column
 * is parsed into a StringID by EnumUtils.Str2Enum, and the next ten columns fill one dictionary
 * per Language, in enum order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public enum Language { En, Fr, It, Ge, Sp, Br, CHI, JPN, KOR, RUS }

// Texts; the solar system names keep 109..120.
public enum StringID
{
	ADCOLONY_NO_VIDEO_TEXT, EXIT, EXIT_CONFIRMATION_TEXT, GGS_GOOGLE_SIGNIN, NEWS_NOCONNECTION_TITLE, OK, RESUME,
	SHOP_CATEGORY_COINS, UNLOCK_TITLE_NEW_SYSTEM, CANCEL, PARENTAL_GATE_TEXT, SHOP_NOT_ENOUGH_COINS, SHOP_BOUGHT,
	SHOP_TITLE, GEAR_ROCKET, GEAR_BAT, GEAR_HAT, LEVEL, CREDITS_TITLE,
	TAP_TO_LAUNCH, PAUSED, MISSION_COMPLETE, MISSION_FAILED, DISTANCE, TAP_TO_CONTINUE,
	SYSTEM_0 = 109, SYSTEM_1, SYSTEM_2, SYSTEM_3, SYSTEM_4, SYSTEM_5, SYSTEM_6, SYSTEM_7, SYSTEM_8, SYSTEM_9, SYSTEM_10, SYSTEM_11,
}

// All texts in all languages, from Resources "Localization/Strings" (ID, then one text a language, tab-separated).
public static class StringTable
{
	public static Dictionary<Language, Dictionary<StringID, string>> strings = new Dictionary<Language, Dictionary<StringID, string>>();

	static StringTable()
	{
		// One dictionary for each of the ten languages, En (0) through RUS (9). This relies on
		// Language values running without gaps from zero.
		for (int l = 0; l <= (int)Language.RUS; l++)
			strings[(Language)l] = new Dictionary<StringID, string>();
		TextAsset asset = Resources.Load("Localization/Strings") as TextAsset;
		foreach (string line in asset.text.Split('\n'))
		{
			string[] cols = line.TrimEnd('\r').Split('\t');
			// A row needs at least eleven columns, the ID plus ten texts, so blank or short lines
			// are skipped and any extra columns are ignored. A repeated ID overwrites the earlier
			// row's texts.
			if (cols.Length <= (int)Language.RUS + 1) continue;
			// Enum.Parse throws on a name missing from StringID, so a single unknown ID makes the
			// static constructor fail.
			StringID id = EnumUtils.Str2Enum<StringID>(cols[0]);
			for (int l = 0; l <= (int)Language.RUS; l++)
				strings[(Language)l][id] = cols[l + 1];
		}
	}
}

public static class EnumUtils
{
	public static T Str2Enum<T>(string p_name)
	{
		return (T)Enum.Parse(typeof(T), p_name);
	}
}
