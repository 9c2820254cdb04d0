/*
 * Holds a fixed pool of UI entities, each carrying sprites from any FSpriteEngine; the setters
 * change an entity and call place() so its sprites follow at once, and update() applies the
 * tweens, runs each active entity's logic, then places every active entity again.
 */
using System.Collections.Generic;
using UnityEngine;

// A UI element; the sprites it carries (of any engines) move, scale and hide with it.
public class FEntity
{
	public bool active, visible;
	public Vector3 position;
	public float scale = 1f, visualScale = 1f, order;
	public Vector2 touchSize;
	public UiEntityBase logic;
	public List<FSprite> sprites = new List<FSprite>();

	internal void place()
	{
		// Sprites already removed from their engine are dropped here before the rest are placed.
		sprites.RemoveAll(s => !s.active);
		foreach (FSprite s in sprites)
			s.place();
	}
}

// The entities, in m_entities; update() runs their tweens, then their logic.
public class FEntityEngine
{
	public FEntity[] m_entities;
	FTweens m_tweens = new FTweens();

	public FEntityEngine(int max, Camera cam, int layer)
	{
		m_entities = new FEntity[max];
		for (int i = 0; i < max; i++)
			m_entities[i] = new FEntity();
	}

	FEntity at(int id)
	{
		// An out-of-range id yields a throwaway entity, so setters given -1 change nothing that is
		// kept.
		return id >= 0 && id < m_entities.Length ? m_entities[id] : new FEntity();
	}

	public int addEntity(EntityType type, Vector3 pos)
	{
		for (int i = 0; i < m_entities.Length; i++)
		{
			if (!m_entities[i].active)
			{
				// The first inactive slot gets a new object; the pool size fixed in the
				// constructor is the limit, and -1 means the pool is full.
				m_entities[i] = new FEntity { active = true, visible = true, position = pos };
				return i;
			}
		}
		return -1;
	}

	public void initEntityLogic(int id, UiEntityBase logic)
	{
		at(id).logic = logic;
		logic.m_entityEngine = this;
		logic.m_entityId = id;
	}

	internal void attach(FEntity e, FSprite s)
	{
		// A sprite belongs to one entity at a time, so attaching moves it out of its former
		// entity's list.
		if (s.m_entity != null)
			s.m_entity.sprites.Remove(s);
		s.m_entity = e;
		e.sprites.Add(s);
		s.place();
	}

	// p_keepGlobalPos: the sprite stays where it is on screen; else its position becomes its offset in the entity
	public void addEntitySprite(int entityId, int spriteId, FSpriteEngine engine, bool p_keepGlobalPos)
	{
		FEntity e = at(entityId);
		FSprite s = engine.at(spriteId);
		if (p_keepGlobalPos)
		{
			float k = e.scale * e.visualScale;
			Vector3 d = (Vector3)s.globalPos - engine.m_offset - e.position;
			// Example: a sprite at global (110, 50), engine offset zero, entity at (100, 0), scale
			// 2 and visual scale 1: the offset (10, 50) becomes (5, 25). A zero scale keeps the
			// unscaled offset and avoids a division by zero.
			s.position = k == 0f ? d : new Vector3(d.x / k, d.y / k, s.position.z);
		}
		attach(e, s);
	}

	public int createEntitySprite(int entityId, FSpriteEngine engine, Vector3 localPos, FFrame frame)
	{
		int id = engine.addSprite(localPos, frame);
		if (id >= 0)
			attach(at(entityId), engine.m_sprites[id]);
		return id;
	}

	public void setEntityPosition(int id, Vector3 pos)
	{
		at(id).position = pos;
		at(id).place();
	}

	public void setEntityPhysicalScale(int id, float scale)
	{
		at(id).scale = scale;
		at(id).place();
	}

	public void setEntityVisualScale(int id, float scale)
	{
		at(id).visualScale = scale;
		at(id).place();
	}

	// Its sprites keep their order relative to it
	public void setEntityOrder(int id, float order)
	{
		FEntity e = at(id);
		foreach (FSprite s in e.sprites)
			s.order += order - e.order;
		e.order = order;
	}

	public void setEntityVisibility(int id, bool visible)
	{
		at(id).visible = visible;
		at(id).place();
	}

	public void setEntityTouchRect(int id, Vector2 size, bool p_centered)
	{
		at(id).touchSize = size;
	}

	public void addEntityTween(int id, TweenProperty property, TweenStyle style, Vector3 from, Vector3 to, float seconds, float delay)
	{
		m_tweens.add(id, property, style, from, to, seconds, delay);
	}

	public void removeEntity(int id)
	{
		FEntity e = at(id);
		foreach (FSprite s in e.sprites)
		{
			// Only sprites that are still active are removed from their engine; all are then
			// marked inactive and placed, and the entity's tweens go too.
			if (s.m_engine != null && s.active)
				s.m_engine.removeSprite(s.m_id);
			s.active = false;
			s.place();
		}
		e.sprites.Clear();
		e.active = e.visible = false;
		m_tweens.remove(id);
	}

	public void update()
	{
		m_tweens.update((id, prop, v) =>
		{
			FEntity e = m_entities[id];
			// A scale tween uses only the x of the value, and a rotation tween only the z, which
			// it sets on every sprite.
			if (prop == TweenProperty.position)
				e.position = v;
			else if (prop == TweenProperty.scale)
				e.visualScale = v.x;
			else
				foreach (FSprite s in e.sprites)
					s.rotation = v.z;
			e.place();
		});
		// A snapshot: entities added meanwhile wait for the next frame; removed ones are skipped
		foreach (FEntity e in (FEntity[])m_entities.Clone())
		{
			if (e.active && e.logic != null)
				e.logic.update();
		}
		foreach (FEntity e in m_entities)
		{
			if (e.active)
				e.place();
		}
	}

	public void destroy()
	{
		for (int i = 0; i < m_entities.Length; i++)
		{
			if (m_entities[i].active)
				removeEntity(i);
		}
	}
}
