/*
 * Keeps a fixed pool of sprite records per engine and works out where each one would appear,
 * without drawing anything. Callers get a slot index from addSprite and pass it to the setters.
 * Each sprite's place() derives globalPos and visible from the engine offset, the sprite's own
 * position and shown flag and, when it is attached, the entity's position, scale and visibility.
 * Tweens are keyed by slot index, and update() writes their values back and re-places the sprite.
 */
using UnityEngine;

// A sprite as data (nothing is drawn); globalPos and visible follow its engine and the entity carrying it.
public class FSprite
{
	/// <summary>
	/// active marks a slot in use. visible is never set directly: place() computes it from active,
	/// m_shown and the carrying entity's visibility.
	/// </summary>
	public bool active, visible;
	public Vector3 position;
	public Vector2 globalPos;
	public FFrame frame;
	public float width, height, scale = 1f, order, rotation;
	public Color color = Color.white;
	public string text;
	internal FSpriteEngine m_engine;
	internal int m_id;
	internal FEntity m_entity;
	internal bool m_shown;

	internal void place()
	{
		Vector3 pos = m_engine != null ? m_engine.m_offset : Vector3.zero;
		// A removed sprite (active false) stays invisible even if it was last shown.
		bool shown = active && m_shown;
		if (m_entity != null)
		{
			// Example: no engine offset, entity at (100,50), position (10,0), entity scale 2 and
			// visualScale 1 give globalPos (120,50). The z component is dropped when assigning to
			// the Vector2.
			pos += m_entity.position + position * (m_entity.scale * m_entity.visualScale);
			shown &= m_entity.visible;
		}
		else
			pos += position;
		globalPos = pos;
		visible = shown;
	}

	internal FSprite copy()
	{
		// MemberwiseClone is a shallow copy: frame and text references are shared, and m_engine
		// and m_entity are copied too, which is why the caller resets them.
		return (FSprite)MemberwiseClone();
	}
}

// The sprites of one sheet, in m_sprites; update() advances their tweens.
public class FSpriteEngine
{
	public FSprite[] m_sprites;
	public GameObject spriteEngineGameObject;
	internal Vector3 m_offset;
	Material m_material;
	FTweens m_tweens = new FTweens();

	public FSpriteEngine(Material material, Camera camera, int layer, int maxSprites, int sheetWidth, int sheetHeight, bool allowScaling, bool usePixelPerfectCoordinateConversion, Vector3 offset = default(Vector3), Shader _shader = null)
	{
		m_offset = offset;
		m_material = material;
		m_sprites = new FSprite[maxSprites];
		for (int i = 0; i < maxSprites; i++)
			m_sprites[i] = new FSprite();
		spriteEngineGameObject = new GameObject("FSpriteEngine");
		spriteEngineGameObject.transform.position = offset;
	}

	internal FSprite at(int id)
	{
		// An out-of-range id, such as the -1 returned by a full pool, gets a throwaway sprite, so
		// the setters change nothing that is kept.
		return id >= 0 && id < m_sprites.Length ? m_sprites[id] : new FSprite();
	}

	public int addSprite(Vector3 pos, FFrame frame)
	{
		for (int i = 0; i < m_sprites.Length; i++)
		{
			// First fit: the lowest inactive slot is reused. A new FSprite replaces the old
			// object, so scale, colour, order and entity link from the previous use do not carry
			// over.
			if (!m_sprites[i].active)
			{
				FSprite s = m_sprites[i] = new FSprite { active = true, m_shown = true, position = pos, frame = frame, width = frame.width, height = frame.height, m_engine = this, m_id = i };
				s.place();
				return i;
			}
		}
		// -1 means all maxSprites slots are in use.
		return -1;
	}

	public void setSpriteFrame(int id, FFrame frame)
	{
		FSprite s = at(id);
		s.frame = frame;
		s.width = frame.width;
		s.height = frame.height;
	}

	public void setSpritePosition(int id, Vector3 pos)
	{
		FSprite s = at(id);
		s.position = pos;
		// place() reads only position, the shown flags and the entity, so only position and
		// visibility changes need to re-place. Scale, colour and order setters skip it.
		s.place();
	}

	public void setSpriteDimensions(int id, float width, float height)
	{
		at(id).width = width;
		at(id).height = height;
	}

	public void setSpriteColor(int id, Color color)
	{
		at(id).color = color;
	}

	public void setSpriteScale(int id, float scale)
	{
		at(id).scale = scale;
	}

	public void setSpriteOrder(int id, float order, bool p_relative = false)
	{
		FSprite s = at(id);
		// Example: order 3 with p_relative and an argument of 2 gives 5.
		s.order = p_relative ? s.order + order : order;
	}

	// p_forced: kept for the callers; a hidden sprite stays hidden until shown again anyway
	public void setSpriteVisibility(int id, bool visible, bool p_forced = false)
	{
		FSprite s = at(id);
		s.m_shown = visible;
		s.place();
	}

	public void removeSprite(int id)
	{
		FSprite s = at(id);
		s.active = false;
		s.place();
		// Dropping the slot's tweens keeps a later sprite in the same slot from being moved by
		// them.
		m_tweens.remove(id);
	}

	public void addTweenToSprite(int id, TweenProperty property, TweenStyle style, Vector3 from, Vector3 to, float seconds, float delay)
	{
		m_tweens.add(id, property, style, from, to, seconds, delay);
	}

	public GameObject cloneAsGameObject()
	{
		GameObject go = new GameObject("FSpriteEngine clone");
		go.transform.position = m_offset;
		go.AddComponent<MeshRenderer>().material = m_material;
		return go;
	}

	// A new entity at pos carrying copies of all sprites; this engine is then emptied
	public int createEntityFromEngineAndClear(FEntityEngine entityEngine, Vector3 pos)
	{
		// If no entity can be added (negative id), no copies are made, yet the engine is still
		// cleared below.
		int id = entityEngine.addEntity(EntityType.UiElement, pos);
		if (id >= 0)
		{
			foreach (FSprite s in m_sprites)
			{
				if (s.active)
				{
					FSprite c = s.copy();
					c.m_engine = null;
					c.m_entity = null;
					entityEngine.attach(entityEngine.m_entities[id], c);
				}
			}
		}
		clear();
		return id;
	}

	public void clear()
	{
		for (int i = 0; i < m_sprites.Length; i++)
			removeSprite(i);
	}

	public void update()
	{
		m_tweens.update((id, prop, v) =>
		{
			// A tween's vector is applied by property: position uses all of it, scale its x, and
			// rotation its z.
			FSprite s = m_sprites[id];
			if (prop == TweenProperty.position)
				s.position = v;
			else if (prop == TweenProperty.scale)
				s.scale = v.x;
			else
				s.rotation = v.z;
			s.place();
		});
	}

	public void destroy()
	{
		clear();
		Object.Destroy(spriteEngineGameObject);
	}
}
