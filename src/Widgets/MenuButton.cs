/*
 * Builds menu widgets out of entities in an FEntityEngine, with sprites in an FSpriteEngine. Each
 * MenuButton creates one entity, registers itself as that entity's logic, and in update() turns
 * this frame's FTouchManager touches into a wasReleased flag that lasts one update. A static list
 * of buttons lets only the nearest button containing a press claim it. Texts added through
 * MenuText and extra images are attached to a button's or panel's entity so they move and hide
 * with it, and destroy() removes the entities each class created.
 */
using System.Collections.Generic;
using UnityEngine;

// Touch button: an entity carrying a frame's sprite; a touch begun and ended inside sets wasReleased until the next update.
public class MenuButton : UiEntityBase
{
	public bool wasReleased;
	public bool active = true;
	public bool isVisible = true;
	public Vector2 touchSize, originalPosition, finalPosition;
	public FFrame activeFrame;
	public FSpriteEngine m_spriteEngine;
	protected int m_spriteId;
	protected bool m_clickSound = true;
	/// <summary>
	/// m_scale is the button's own scale before the global size scale. m_touchScale is the last
	/// factor passed to scaleTouchAreaBy, and setScale applies it again.
	/// </summary>
	private float m_scale, m_touchScale = 1f;
	private FFrame m_pressedFrame;
	private bool m_hasPressedFrame, m_touchInside;
	private Vector2 m_alignOffset;

	// Live buttons: of overlapping ones, a touch goes to the one whose centre is nearest
	private static List<MenuButton> s_buttons = new List<MenuButton>();

	public int entityId { get { return m_entityId; } }

	public MenuButton(FFrame frame, Vector2 pos, float scale, FEntityEngine entityEngine, FSpriteEngine spriteEngine, FAlign h, FAlign v, bool p_flipX)
	{
		m_entityEngine = entityEngine;
		m_spriteEngine = spriteEngine;
		if (p_flipX)
			frame.flipX = !frame.flipX;
		activeFrame = frame;
		originalPosition = finalPosition = pos;
		// the sprite's offset (frame pixels) for a non-centred alignment
		m_alignOffset = new Vector2((h == FAlign.LEFT ? 0.5f : h == FAlign.RIGHT ? -0.5f : 0f) * frame.width, (v == FAlign.BOTTOM ? 0.5f : v == FAlign.TOP ? -0.5f : 0f) * frame.height);
		m_entityId = entityEngine.addEntity(EntityType.UiElement, pos);
		entityEngine.initEntityLogic(m_entityId, this);
		// The sprite sits at m_alignOffset in entity-local pixels. Example: FAlign.LEFT with a
		// 100-pixel-wide frame gives (50,0), so pos marks the button's left edge.
		m_spriteId = entityEngine.createEntitySprite(m_entityId, spriteEngine, m_alignOffset, frame);
		// setScale must come after the entity exists because it scales that entity. It also
		// computes touchSize, with m_touchScale still 1.
		setScale(scale);
		// The button stays in this list after destroy() until nearestAt prunes it.
		s_buttons.Add(this);
	}

	public MenuButton(FFrame frame, Vector2 pos, float scale, FEntityEngine entityEngine, FSpriteEngine spriteEngine)
		: this(frame, pos, scale, entityEngine, spriteEngine, FAlign.CENTER, FAlign.CENTER, false)
	{
	}

	public override void update()
	{
		wasReleased = false;
		if (!active || !isVisible)
		{
			// A button that is disabled or hidden while pressed forgets the press, so it cannot
			// fire when re-enabled.
			m_touchInside = false;
			return;
		}
		int id = FTouchManager.getFirstTouchId(TouchPhase.Began);
		if (id >= 0)
			m_touchInside = nearestAt(FTouchManager.getTouch(id).position) == this;
		id = FTouchManager.getFirstTouchId(TouchPhase.Ended);
		if (id >= 0 && m_touchInside)
		{
			m_touchInside = false;
			// The release counts only if the ending touch is still inside the area, so sliding off
			// cancels it. The click sound plays only on a counted release.
			wasReleased = isInside(FTouchManager.getTouch(id).position);
			playSound(wasReleased && m_clickSound);
		}
	}

	private Vector2 center()
	{
		// Example: align offset (50,0), m_scale 0.5 and global scale 2 put the centre 50 pixels
		// right of the entity position.
		return (Vector2)m_entityEngine.m_entities[m_entityId].position + m_alignOffset * (m_scale * Main.m_globalSizeScale);
	}

	public bool isInside(Vector2 p)
	{
		Vector2 c = center();
		// The touch area is an axis-aligned rectangle of touchSize around center(), with its edges
		// included.
		return Mathf.Abs(p.x - c.x) <= touchSize.x * 0.5f && Mathf.Abs(p.y - c.y) <= touchSize.y * 0.5f;
	}

	private static MenuButton nearestAt(Vector2 p)
	{
		// Drops buttons whose engine GameObject is destroyed (Unity's null test), that were
		// destroyed (id -1), whose entity is inactive, or whose entity slot now has another logic.
		// The id < 0 test comes before the m_entities lookups that need a valid index.
		s_buttons.RemoveAll(b => !b.m_spriteEngine.spriteEngineGameObject || b.m_entityId < 0 || !b.m_entityEngine.m_entities[b.m_entityId].active || b.m_entityEngine.m_entities[b.m_entityId].logic != b);
		MenuButton best = null;
		foreach (MenuButton b in s_buttons)
		{
			// The strict < keeps the earlier-listed button on a tie.
			if (b.active && b.isVisible && b.isInside(p) && (best == null || (b.center() - p).magnitude < (best.center() - p).magnitude))
				best = b;
		}
		return best;
	}

	// p_setVisibility: show or hide it with its activity too
	public void setActive(bool p_active, bool p_setVisibility)
	{
		active = p_active;
		if (p_setVisibility)
			setVisibility(p_active);
	}

	public void setVisibility(bool p_visible)
	{
		isVisible = p_visible;
		m_entityEngine.setEntityVisibility(m_entityId, p_visible);
	}

	public void setPressedFrame(FFrame frame)
	{
		m_pressedFrame = frame;
		m_hasPressedFrame = true;
	}

	public void setHighligtedBackground(bool p_on)
	{
		// Without setPressedFrame, highlighting changes nothing.
		if (m_hasPressedFrame)
			m_spriteEngine.setSpriteFrame(m_spriteId, p_on ? m_pressedFrame : activeFrame);
	}

	public void setScale(float scale)
	{
		m_scale = scale;
		m_entityEngine.setEntityPhysicalScale(m_entityId, scale * Main.m_globalSizeScale);
		scaleTouchAreaBy(m_touchScale);
	}

	public void scaleTouchAreaBy(float factor)
	{
		m_touchScale = factor;
		// Example: a 100x60 frame with scale 0.5, global scale 2 and factor 1.2 gives touchSize
		// (120,72).
		touchSize = new Vector2(activeFrame.width, activeFrame.height) * (m_scale * Main.m_globalSizeScale * factor);
	}

	public void setTouchArea(Vector2 size)
	{
		// The size set here holds only until setScale or scaleTouchAreaBy recomputes touchSize
		// from the frame.
		touchSize = size;
	}

	public void setOrder(int order)
	{
		m_entityEngine.setEntityOrder(m_entityId, order);
	}

	// offset in screen pixels from the button's centre
	public int addImage(FFrame frame, Vector2 offset)
	{
		// The offset is divided by the current scale so it stays in screen pixels. Example: (30,0)
		// at scale 0.5 with global scale 1.5 becomes local (40,0).
		return m_entityEngine.createEntitySprite(m_entityId, m_spriteEngine, toLocal(offset), frame);
	}

	public void addControllerShortCut(FFrame frame, Vector3 offset, float order = 0f)
	{
		int id = m_entityEngine.createEntitySprite(m_entityId, Main.m_shortCutSpriteEngine, toLocal(offset), frame);
		// The order is added to the sprite's current order.
		Main.m_shortCutSpriteEngine.setSpriteOrder(id, order, true);
		// The shortcut icon is shown only if a controller is connected when it is created.
		Main.m_shortCutSpriteEngine.setSpriteVisibility(id, ControllerMapping.isControllerConnected());
	}

	private Vector3 toLocal(Vector3 offset)
	{
		return offset / (m_scale * Main.m_globalSizeScale);
	}

	public void playSound(bool p_play)
	{
		if (p_play)
			Main.m_soundEngine.playSound(AudioStorage.get(HSound.BUTTON_CLICK), 1f, false);
	}

	public void destroy()
	{
		// A second destroy() returns here, so the entity is removed only once.
		if (m_entityId < 0)
			return;
		active = false;
		m_entityEngine.removeEntity(m_entityId);
		m_entityId = -1;
	}
}

// Adds a text carried by an entity (it moves and hides with it).
static class MenuText
{
	public static int add(FEntityEngine e, int entityId, FFontEngine f, string text, Vector2 pos, float scale, FAlign h)
	{
		// The text scale includes the global size scale, and the text is always centred
		// vertically.
		int id = f.createString(text, pos, scale * Main.m_globalSizeScale, h, FAlign.CENTER);
		e.addEntitySprite(entityId, id, f.m_spriteEngine, true);
		return id;
	}
}

// A mission's button: shows its won stars, and a lock when locked.
public class SelectMissionButton : MenuButton
{
	public bool isLocked;

	public SelectMissionButton(FFrame frame, Vector2 pos, float scale, FEntityEngine e, FSpriteEngine s, bool p_flipX, int wonStars)
		: base(frame, pos, scale, e, s, FAlign.CENTER, FAlign.CENTER, p_flipX)
	{
		m_clickSound = false;
		for (int k = 0; k < 3; k++)
			addImage(FrameData.get(k < wonStars ? SpriteFrame.STAR_FULL : SpriteFrame.STAR_EMPTY), new Vector2((k - 1) * touchSize.x / 3f, -touchSize.y / 2f));
	}

	public void setLocked()
	{
		isLocked = true;
		// The lock is centred, and each call adds another lock image.
		addImage(FrameData.get(SpriteFrame.LOCK_ICON), Vector2.zero);
	}

	// p_keep: the frame also becomes its active frame
	public void setFrame(FFrame frame, bool p_keep)
	{
		m_spriteEngine.setSpriteFrame(m_spriteId, frame);
		if (p_keep)
			activeFrame = frame;
	}
}

// The missions' buttons: a 5x3 grid, row by row from its position, each numbered.
public class MenuSelectMission
{
	private Vector2 m_pos;
	private int m_order;
	private FEntityEngine m_entityEngine;
	private FSpriteEngine m_spriteEngine;
	private FFontEngine m_fontEngine;
	private List<SelectMissionButton> m_buttons = new List<SelectMissionButton>();

	public MenuSelectMission(Vector2 pos, int p_order, FEntityEngine e, FSpriteEngine s, FFontEngine f)
	{
		m_pos = pos;
		m_order = p_order;
		m_entityEngine = e;
		m_spriteEngine = s;
		m_fontEngine = f;
	}

	public SelectMissionButton addBasicButton(Vector2 p_offset, float p_spacing, float p_scale, bool p_flipX, int p_order, SpriteFrame p_frame, int p_wonStars, bool p_unlocked)
	{
		int k = m_buttons.Count;
		// Fifteen buttons at most: five columns by three rows. Any further call returns null.
		if (k >= 15)
			return null;
		float step = 60f * p_spacing * Main.m_globalSizeScale;
		// Example: k = 7 with step 60 is column 2, row 1, so (+120, -60) from m_pos plus p_offset.
		Vector2 pos = m_pos + p_offset + new Vector2(k % 5 * step, -(k / 5) * step);
		// Mission buttons are drawn at half the scale that is passed in.
		SelectMissionButton b = new SelectMissionButton(FrameData.get(p_frame), pos, p_scale * 0.5f, m_entityEngine, m_spriteEngine, p_flipX, p_wonStars);
		b.setOrder(m_order + p_order);
		if (p_unlocked)
			MenuText.add(m_entityEngine, b.m_entityId, m_fontEngine, (k + 1).ToString(), pos, 0.6f, FAlign.CENTER);
		m_buttons.Add(b);
		return b;
	}

	public void destroy()
	{
		foreach (SelectMissionButton b in m_buttons)
			b.destroy();
		m_buttons.Clear();
	}
}

// The mission screen's header, the solar system's name and its won stars.
public class MissionSelection
{
	public MenuHeaderBar m_headerBar;
	private FEntityEngine m_entityEngine;
	private int m_entityId;

	public MissionSelection(FEntityEngine e, FSpriteEngine s, bool p_showBar, Vector2 starsShift)
	{
		float gs = Main.m_globalSizeScale;
		int system = Main.selectedSolarSystem;
		m_entityEngine = e;
		m_headerBar = new MenuHeaderBar(null, p_showBar, e, s, Main.m_fontEngineSmall);
		int stars = 0;
		for (int k = 0; k < Missions.missionCount; k++)
			stars += Missions.GetWonStars(system, k);
		// The star sits in the top right corner, 50 and 25 reference pixels in from the edges,
		// moved by starsShift.
		Vector2 pos = new Vector2(Screen.width * 0.5f - 50f * gs, Screen.height * 0.5f - 25f * gs) + starsShift;
		m_entityId = e.addEntity(EntityType.UiElement, pos);
		e.createEntitySprite(m_entityId, s, Vector3.zero, FrameData.get(SpriteFrame.STAR_FULL));
		e.setEntityPhysicalScale(m_entityId, 0.5f * gs);
		MenuText.add(e, m_entityId, Main.m_fontEngineSmall, stars + "/" + Missions.missionCount * 3, pos + new Vector2(15f * gs, 0f), 0.6f, FAlign.LEFT);
		// The system's name is picked by counting from SYSTEM_0, so system 3 reads SYSTEM_3.
		MenuText.add(e, m_entityId, Main.m_fontEngineSmall, Strings.get(StringID.SYSTEM_0 + system), new Vector2(0f, Screen.height * 0.5f - 25f * gs), 0.8f, FAlign.CENTER);
	}

	public void destroy()
	{
		m_headerBar.destroy();
		m_entityEngine.removeEntity(m_entityId);
	}
}

// Never set in this version: only destroy() is called.
public class MenuPanelHoriz
{
	public void destroy()
	{
	}
}

// A header's description; only used as a type.
public class HeaderBar
{
}

// The bar on top of a menu screen with its back button (top left).
public class MenuHeaderBar
{
	public MenuButton m_backButton;
	private FEntityEngine m_entityEngine;
	private int m_entityId;

	public MenuHeaderBar(HeaderBar p_bar, bool p_showBar, FEntityEngine e, FSpriteEngine s, FFontEngine f)
	{
		float gs = Main.m_globalSizeScale;
		m_entityEngine = e;
		// The bar entity is centred horizontally, 25 reference pixels below the top edge. It
		// exists even without p_showBar, so destroy() can always remove it.
		m_entityId = e.addEntity(EntityType.UiElement, new Vector2(0f, Screen.height * 0.5f - 25f * gs));
		if (p_showBar)
			e.createEntitySprite(m_entityId, s, Vector3.zero, FrameData.get(SpriteFrame.HEADER_BAR));
		e.setEntityPhysicalScale(m_entityId, 0.5f * gs);
		// The back button sits 35 reference pixels from the left edge and 30 from the top, at half
		// scale.
		m_backButton = new MenuButton(FrameData.get(SpriteFrame.BACK_BUTTON), new Vector2(-Screen.width * 0.5f + 35f * gs, Screen.height * 0.5f - 30f * gs), 0.5f, e, s);
		m_backButton.setPressedFrame(FrameData.get(SpriteFrame.BACK_BUTTON_HIGHLIGHTED));
		// The controller B hint sits a third of the button's touch area to the right and below its
		// centre.
		m_backButton.addControllerShortCut(FrameData.get(SpriteFrame.CONTROLLER_BUTTON_B), new Vector2(m_backButton.touchSize.x / 3f, -m_backButton.touchSize.y / 3f));
	}

	public void destroy()
	{
		m_backButton.destroy();
		m_entityEngine.removeEntity(m_entityId);
	}
}
