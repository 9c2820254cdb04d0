/*
 * Builds the menu screens' parts from entities, sprites and MenuButtons, all sized by
 * Main.m_globalSizeScale. Each class creates its entities and sprites in its constructor and
 * removes them in destroy(). The classes that extend UiEntityBase register themselves as an
 * entity's logic through initEntityLogic and override update(). StarMap reads its system buttons'
 * wasReleased flags and dpad keys; on an unlocked choice it sets Main.selectedSolarSystem and asks
 * the menu's state machine for the mission selection state.
 */
using System.Collections.Generic;
using UnityEngine;

// A column of buttons on backgrounds, opened above a title screen button (options, misc).
public class TitleScreenSubmenu
{
	/// <summary>
	/// One scale shared by the submenu's buttons, backgrounds and top piece, so their sizes line
	/// up.
	/// </summary>
	const float SCALE = 0.5f;

	public class TitleScreenSubmenuButton
	{
		public MenuButton m_button;
		public FSpriteEngine m_bgEngine;
		public int m_bgId = -1;
		private int m_offId = -1;
		private float m_extraTop;

		public TitleScreenSubmenuButton(FFrame frame, Vector2 pos, FEntityEngine e, FSpriteEngine s)
		{
			m_button = new MenuButton(frame, pos, SCALE, e, s);
		}

		// Height it takes in the column (screen pixels)
		public float RealHeight { get { return (m_button.activeFrame.height * SCALE + m_extraTop) * Main.m_globalSizeScale; } }

		// A background stretched p_bottom below and p_top above the button (reference pixels)
		public void addBackground(FFrame frame, FSpriteEngine engine, float p_bottom, float p_top)
		{
			float gs = Main.m_globalSizeScale;
			m_bgEngine = engine;
			m_extraTop = p_top;
			// The background's centre moves up by half of (top - bottom). Example: bottom 10, top
			// 30 and global scale 1 raise it by 10.
			m_bgId = engine.addSprite(m_button.originalPosition + new Vector2(0f, (p_top - p_bottom) * 0.5f * gs), frame);
			engine.setSpriteScale(m_bgId, SCALE * gs);
			// The height is in frame pixels because the sprite is drawn at SCALE. Example: an
			// 80-pixel button frame with bottom 10 and top 30 gives 80 + 40/0.5 = 160, shown as
			// 80: 40 for the button plus 10 and 30.
			engine.setSpriteDimensions(m_bgId, frame.width, m_button.activeFrame.height + (p_bottom + p_top) / SCALE);
			// A background added while the button is hidden starts hidden too.
			engine.setSpriteVisibility(m_bgId, m_button.isVisible);
		}

		// Off: the OFF image over the button; on: without it
		public void setState(bool p_on, FFrame offFrame, Vector2 offset)
		{
			// m_offId is -1 when no OFF image exists, so repeating the same state does nothing.
			if (p_on && m_offId >= 0)
			{
				// The image is removed from the button's sprite engine because addImage created it
				// there.
				m_button.m_spriteEngine.removeSprite(m_offId);
				m_offId = -1;
			}
			else if (!p_on && m_offId < 0)
			{
				m_offId = m_button.addImage(offFrame, offset);
			}
		}
	}

	private FEntityEngine m_entityEngine;
	private FSpriteEngine m_spriteEngine, m_bgEngine;
	private Vector2 m_anchor;
	private List<TitleScreenSubmenuButton> m_buttons = new List<TitleScreenSubmenuButton>();
	private int m_topId = -1;
	private bool m_visible = true;

	public bool IsVisible { get { return m_visible; } }

	public TitleScreenSubmenu(FEntityEngine e, FSpriteEngine s, FSpriteEngine bgEngine, Vector2 anchor)
	{
		m_entityEngine = e;
		m_spriteEngine = s;
		m_bgEngine = bgEngine;
		m_anchor = anchor;
	}

	public TitleScreenSubmenuButton addButton(FFrame frame, Vector2 offset)
	{
		TitleScreenSubmenuButton b = new TitleScreenSubmenuButton(frame, m_anchor + offset, m_entityEngine, m_spriteEngine);
		m_buttons.Add(b);
		return b;
	}

	public void addTop(FFrame frame, Vector2 offset)
	{
		float s = SCALE * Main.m_globalSizeScale;
		// Raising the centre by half the scaled height puts the top piece's bottom edge at anchor
		// plus offset.
		m_topId = m_bgEngine.addSprite(m_anchor + offset + new Vector2(0f, frame.height * 0.5f * s), frame);
		m_bgEngine.setSpriteScale(m_topId, s);
		m_bgEngine.setSpriteVisibility(m_topId, m_visible);
	}

	public void setVisibility(bool p_visible)
	{
		m_visible = p_visible;
		foreach (TitleScreenSubmenuButton b in m_buttons)
		{
			b.m_button.setVisibility(p_visible);
			// Only buttons given a background have m_bgId set.
			if (b.m_bgId >= 0)
				b.m_bgEngine.setSpriteVisibility(b.m_bgId, p_visible);
		}
		if (m_topId >= 0)
			m_bgEngine.setSpriteVisibility(m_topId, p_visible);
	}

	public void destroy()
	{
		foreach (TitleScreenSubmenuButton b in m_buttons)
		{
			b.m_button.destroy();
			if (b.m_bgId >= 0)
				b.m_bgEngine.removeSprite(b.m_bgId);
		}
		m_buttons.Clear();
		if (m_topId >= 0)
			m_bgEngine.removeSprite(m_topId);
		// Resetting the id keeps a later setVisibility from touching a slot that may have been
		// reused.
		m_topId = -1;
	}
}

// The solar systems: one planet button each; choosing an unlocked one opens its missions.
public class StarMap : UiEntityBase
{
	public class SystemButton : MenuButton
	{
		public SystemButton(FFrame frame, Vector2 pos, FEntityEngine e, FSpriteEngine s) : base(frame, pos, 0.3f, e, s)
		{
			m_clickSound = false;
		}

		public void setHighlightedWorld(bool p_on)
		{
			// Highlighting enlarges the planet from 0.3 to 0.35. The touch area follows, because
			// setScale recomputes it.
			setScale(p_on ? 0.35f : 0.3f);
		}
	}

	public SystemButton[] systems = new SystemButton[SolarSystems.systems.Length];
	public int m_selectedSystem;
	private FSpriteEngine m_spriteEngine;
	private FFontEngine m_fontEngine;
	private int m_indicatorId, m_nameId;

	public StarMap(FEntityEngine e, FSpriteEngine s, FFontEngine f)
	{
		float gs = Main.m_globalSizeScale;
		m_entityEngine = e;
		m_spriteEngine = s;
		m_fontEngine = f;
		// created before the systems' buttons: its update reads their wasReleased before they reset it
		m_entityId = e.addEntity(EntityType.UiElement, Vector3.zero);
		e.initEntityLogic(m_entityId, this);
		for (int i = 0; i < systems.Length; i++)
		{
			// Six planets per row: x = (i % 6 - 2.5) * 70 runs from -175 to 175, and the first six
			// sit at y 35, the rest at -45.
			systems[i] = new SystemButton(FrameData.get(SpriteFrame.HUD_PLANET_0 + i), new Vector2((i % 6 - 2.5f) * 70f, i < 6 ? 35f : -45f) * gs, e, s);
			if (!isUnlocked(i))
				systems[i].addImage(FrameData.get(SpriteFrame.LOCK_ICON), Vector2.zero);
		}
		m_indicatorId = s.addSprite(Vector3.zero, FrameData.get(SpriteFrame.MAP_SELECTOR));
		s.setSpriteScale(m_indicatorId, 0.22f * gs);
		// The name text is created empty and filled by select().
		m_nameId = MenuText.add(e, m_entityId, f, string.Empty, new Vector2(0f, -100f * gs), 0.8f, FAlign.CENTER);
		// The selection is highlighted only when a controller is connected and the map has the
		// controller focus.
		select(Main.selectedSolarSystem, ControllerMapping.isControllerConnected() && ControllerMapping.selectedButton == "m_selectedSystem");
	}

	private static bool isUnlocked(int i)
	{
		// System 0 is always open. Any other system needs its PlayerPrefs flag equal to 1.
		return i == 0 || PlayerPrefs.GetInt("SolarSystemUnlocked" + i) == 1;
	}

	private void select(int i, bool p_highlight)
	{
		// m_selectedSystem starts at 0, so the first call un-highlights system 0 before moving on.
		systems[m_selectedSystem].setHighlightedWorld(false);
		m_selectedSystem = i;
		systems[i].setHighlightedWorld(p_highlight);
		m_spriteEngine.setSpritePosition(m_indicatorId, systems[i].originalPosition);
		// This rewrites the existing string id rather than adding a new text.
		m_fontEngine.createString(m_nameId, Strings.get(StringID.SYSTEM_0 + i), 0.8f * Main.m_globalSizeScale, FAlign.CENTER, FAlign.CENTER);
	}

	public override void update()
	{
		// While a popup is on screen the map ignores both touches and dpad.
		if (UiNotifications.popupOnScreen)
			return;
		for (int i = 0; i < systems.Length; i++)
		{
			// Only the first released button in index order is handled. The return below also
			// skips dpad input for that frame.
			if (!systems[i].wasReleased)
				continue;
			if (isUnlocked(i))
			{
				Main.m_soundEngine.playSound(AudioStorage.get(HSound.BUTTON_SELECT_GALAXY), 1f, false);
				Main.selectedSolarSystem = i;
				// The state change takes effect at the state machine's next update.
				Main.m_menuScene.m_stateMachine.changeState(Main.m_menuScene.state_missionSelect);
			}
			else
			{
				Main.m_soundEngine.playSound(AudioStorage.get(HSound.UI_INVALID_01), 1f, false);
			}
			return;
		}
		if (ControllerMapping.selectedButton == "m_selectedSystem")
		{
			// If both are down, left wins.
			int d = ControllerMapping.isKeyDown("dpad_left", true) ? -1 : ControllerMapping.isKeyDown("dpad_right", true) ? 1 : 0;
			if (d != 0)
			{
				Main.m_soundEngine.playSound(AudioStorage.get(HSound.ITEM_UPGRADE_1), 1f, false);
				// Selection wraps around: with 12 systems, left from 0 gives getRolledValue(-1, 0,
				// 11) = 11.
				select(ToolBox.getRolledValue(m_selectedSystem + d, 0, systems.Length - 1), true);
			}
		}
	}

	public void showMapAndIndicator(bool p_show)
	{
		foreach (SystemButton b in systems)
			b.setVisibility(p_show);
		m_entityEngine.setEntityVisibility(m_entityId, p_show);
		m_spriteEngine.setSpriteVisibility(m_indicatorId, p_show);
	}

	public void destroy()
	{
		foreach (SystemButton b in systems)
			b.destroy();
		m_spriteEngine.removeSprite(m_indicatorId);
		m_entityEngine.removeEntity(m_entityId);
	}
}

// The player's star count (Options.stat_starCount).
public class StarCounter
{
	private FEntityEngine m_entityEngine;
	private int m_entityId;

	public StarCounter(Vector2 pos, FEntityEngine e, FSpriteEngine s, FFontEngine f)
	{
		float gs = Main.m_globalSizeScale;
		m_entityEngine = e;
		m_entityId = e.addEntity(EntityType.UiElement, pos);
		e.createEntitySprite(m_entityId, s, Vector3.zero, FrameData.get(SpriteFrame.STAR_COUNTER_BG));
		// The star sits 20 entity-local pixels right of the background's centre, so it scales with
		// the entity.
		e.createEntitySprite(m_entityId, s, new Vector3(20f, 0f), FrameData.get(SpriteFrame.STAR_FULL));
		e.setEntityPhysicalScale(m_entityId, 0.5f * gs);
		// The count is right-aligned, ending 8 reference pixels left of pos.
		MenuText.add(e, m_entityId, f, Options.stat_starCount.ToString(), pos - new Vector2(8f * gs, 0f), 0.6f, FAlign.RIGHT);
	}

	public void destroy()
	{
		m_entityEngine.removeEntity(m_entityId);
	}
}

// The credits text (Resources "Credits"), scrolling upward over and over.
public class CreditScroller : UiEntityBase
{
	private float m_height;

	public CreditScroller(FEntityEngine bgEntityEngine)
	{
		float gs = Main.m_globalSizeScale;
		Vector2 start = new Vector2(0f, -Screen.height * 0.5f);
		TextAsset credits = Resources.Load("Credits") as TextAsset;
		string text = Strings.get(StringID.CREDITS_TITLE) + "\n\n" + (credits != null ? credits.text : string.Empty);
		// The height is estimated as 16 reference pixels per line. Example: 40 lines at global
		// scale 1 gives 640.
		m_height = text.Split('\n').Length * 16f * gs;
		m_entityEngine = bgEntityEngine;
		m_entityId = bgEntityEngine.addEntity(EntityType.UiElement, start);
		bgEntityEngine.initEntityLogic(m_entityId, this);
		FFontEngine f = Main.m_fontEngineSmall;
		int id = f.createTextBox(text, start, 0.5f * gs, FAlign.CENTER, FAlign.TOP, Screen.width * 0.8f);
		bgEntityEngine.addEntitySprite(m_entityId, id, f.m_spriteEngine, true);
	}

	public override void update()
	{
		Vector3 p = m_entityEngine.m_entities[m_entityId].position;
		p.y += 25f * Main.m_globalSizeScale * Time.deltaTime;
		// The text hangs below the entity (TOP alignment), so it restarts from the bottom once its
		// estimated height has passed the top edge. Example: screen height 720 and height 640
		// reset at y 1000 back to -360, a loop of 54.4 seconds at 25 pixels a second.
		if (p.y > Screen.height * 0.5f + m_height)
			p.y = -Screen.height * 0.5f;
		m_entityEngine.setEntityPosition(m_entityId, p);
	}

	public void destroy()
	{
		m_entityEngine.removeEntity(m_entityId);
	}
}

// A planet behind the title screen (size p_size; the other arguments are its look in the full game).
public class Planet
{
	public int m_entityId;
	private FEntityEngine m_entityEngine;

	public Planet(string p_name, string p_model, Vector2 p_pos, string p_texture, FEntityEngine p_entityEngine, float p_rotX, float p_rotY, float p_size,
		bool p_hasRing, bool p_hasMoon, float p_r, float p_g, float p_b, Vector2 p_moonPos, float p_moonSize)
	{
		FFrame frame = FrameData.get(SpriteFrame.PLANET);
		m_entityEngine = p_entityEngine;
		m_entityId = p_entityEngine.addEntity(EntityType.UiElement, p_pos);
		p_entityEngine.createEntitySprite(m_entityId, Main.m_menuScene.m_planetSpriteEngine, Vector3.zero, frame);
		// This scale makes the sprite p_size wide. Example: a 256-pixel frame with p_size 128
		// gives 0.5.
		p_entityEngine.setEntityPhysicalScale(m_entityId, p_size / frame.width);
	}

	public void destroy()
	{
		m_entityEngine.removeEntity(m_entityId);
	}
}

// The title screen's rabbid model (when its prefab loads), bobbing once its animation plays.
public class TitleScreenRabbid
{
	private GameObject m_rabbid;
	private Vector3 m_pos;
	/// <summary>
	/// -1 means the animation has not started, so the model stays still until playAnimation().
	/// </summary>
	private float m_time = -1f;

	public TitleScreenRabbid(Vector3 pos)
	{
		m_pos = pos;
		GameObject prefab = Main.m_menuScene.prefab_titleScreenRabbid;
		if (prefab != null)
		{
			m_rabbid = Object.Instantiate(prefab) as GameObject;
			m_rabbid.transform.position = pos;
		}
	}

	public void playAnimation()
	{
		m_time = 0f;
	}

	public void update()
	{
		// Without the prefab there is no model, and update() and destroy() do nothing.
		if (m_rabbid == null || m_time < 0f)
			return;
		m_time += Time.deltaTime;
		// The model bobs 10 units up and down around its start position, once every π seconds (sin
		// of 2t).
		m_rabbid.transform.position = m_pos + new Vector3(0f, Mathf.Sin(m_time * 2f) * 10f, 0f);
	}

	public void destroy()
	{
		if (m_rabbid != null)
			Object.Destroy(m_rabbid);
		m_rabbid = null;
	}
}

// A rabbid flying across the menu background.
public class TitleScreenFlyingRabbid
{
	private FSpriteEngine m_engine;
	private int m_spriteId;

	public TitleScreenFlyingRabbid(Vector2 pos)
	{
		float gs = Main.m_globalSizeScale;
		m_engine = Main.m_menuScene.m_flyingRabbidSpriteEngine;
		m_spriteId = m_engine.addSprite(pos, FrameData.get(SpriteFrame.FLYING_RABBID));
		m_engine.setSpriteScale(m_spriteId, 0.5f * gs);
		// Over 8 seconds with no delay, the sprite moves from one screen width left of pos and 40
		// reference pixels lower to one screen width right and 40 higher.
		m_engine.addTweenToSprite(m_spriteId, TweenProperty.position, TweenStyle.linear, pos + new Vector2(-Screen.width, -40f * gs), pos + new Vector2(Screen.width, 40f * gs), 8f, 0f);
	}

	public void hide()
	{
		m_engine.setSpriteVisibility(m_spriteId, false);
	}

	public void show()
	{
		m_engine.setSpriteVisibility(m_spriteId, true);
	}

	public void destroy()
	{
		m_engine.removeSprite(m_spriteId);
	}
}
