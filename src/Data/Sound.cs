/*
 * SoundEngine only logs what starts and keeps a list of tags; AudioStorage caches clips and
 * remembers which music each tag last started, so playMusic can skip restarting the same track.
 */
using System.Collections.Generic;
using UnityEngine;

public enum HSound
{
	BIGBANG_MAIN_FULLMIX, BUTTON_SELECT_GALAXY, CAT_FLY01, CHILI_WITHOUTVOCALS_01, ITEM_UPGRADE_1, PANEL_MOVE, SFX_POPUP,
	UI_INVALID_01, UI_NEWMISSION_01, VOIX_OH_01, VOIX_YAY_01, VOIX_YAY_02, BUTTON_CLICK, SHOP_BUY, ROCKET_LAUNCH, GAME_MUSIC,
}

// Plays sounds and music (nothing is heard: each start is logged); keeps the tags of what loops.
public class SoundEngine
{
	List<string> m_playing = new List<string>();

	public void playSound(AudioClip clip, float vol, bool loop, float range = 0f, string tag = null)
	{
		if (!Options.pref_soundsOn || !clip) return;
		Debug.Log("Sound: " + clip.name);
		// Only looped sounds leave a tag; a one-shot sound is forgotten once logged.
		if (loop) m_playing.Add(tag);
	}

	public void playMusic(AudioClip clip, float vol, bool loop, string tag)
	{
		if (!Options.pref_musicOn || !clip) return;
		Debug.Log("Music: " + clip.name);
		// Music records its tag even when it does not loop, and the list may hold a tag more than
		// once; removeAllSoundsWithTag drops every copy.
		m_playing.Add(tag);
	}

	public bool isPlayingTag(string tag) { return m_playing.Contains(tag); }
	public void removeAllSounds() { m_playing.Clear(); }
	public void removeAllSoundsWithTag(string tag) { m_playing.RemoveAll(t => t == tag); }
}

// Sound clips from Resources "Sounds/<NAME>", and the menu music.
public static class AudioStorage
{
	static Dictionary<HSound, AudioClip> s_clips = new Dictionary<HSound, AudioClip>();
	static Dictionary<string, HSound> s_music = new Dictionary<string, HSound>();

	public static AudioClip get(HSound p_sound)
	{
		AudioClip clip;
		// The Unity null test also catches a cached clip that has since been destroyed, which is
		// then loaded again.
		if (!s_clips.TryGetValue(p_sound, out clip) || !clip)
			s_clips[p_sound] = clip = Resources.Load("Sounds/" + p_sound) as AudioClip;
		return clip;
	}

	public static void playMusic(HSound p_sound, float vol, string tag, bool loop)
	{
		HSound current;
		// If the same sound is already under this tag, nothing restarts; otherwise the tag is
		// cleared first, so the new track replaces the old one.
		if (Main.m_soundEngine.isPlayingTag(tag) && s_music.TryGetValue(tag, out current) && current == p_sound) return;
		Main.m_soundEngine.removeAllSoundsWithTag(tag);
		s_music[tag] = p_sound;
		Main.m_soundEngine.playMusic(get(p_sound), vol, loop, tag);
	}

	// The first music never ends here, so what comes after it starts at once.
	public static void enqueueMusic(HSound p_sound, float vol, string tag, bool loop)
	{
		playMusic(p_sound, vol, tag, loop);
	}

	public static void playFirstMusic(HSound first, HSound loop, float vol, string tag)
	{
		// Returning early while the tag plays means repeated calls keep the first music.
		if (Main.m_soundEngine.isPlayingTag(tag)) return;
		playMusic(first, vol, tag, false);
		enqueueMusic(loop, vol, "loopMusic", true);
	}

	public static void stopMusic()
	{
		Main.m_soundEngine.removeAllSoundsWithTag("firstMusic");
		Main.m_soundEngine.removeAllSoundsWithTag("loopMusic");
	}
}
