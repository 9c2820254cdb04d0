/*
 * Displays a temperature readout as a UI entity. The constructor registers the entity, attaches an
 * empty left-aligned text sprite, and sets its position and scale. Each update reads the flying
 * rabbid's temperature from the game scene and either rewrites the text or hides it.
 */
using UnityEngine;

public class FreezeMeter : UiEntityBase
{
    GameScene m_scene;
    public FSpriteEngine m_spriteEngine;
    public FFontEngine m_fontEngine;

    Vector2 m_pos;
    float m_scale;

    int textSpriteId;

    public FreezeMeter(Vector2 pos, FEntityEngine entityEngine, FSpriteEngine spriteEngine, FFontEngine fontEngine)
    {
        m_scene = Main.m_gameScene;
        m_spriteEngine = spriteEngine;
        m_entityEngine = entityEngine;
        m_fontEngine = fontEngine;
        m_scale = 0.5f;

        // The physical scale is the meter's 0.5 times the global size scale, so a global scale of
        // 2 gives 1.0.
        float globalScale = m_scale * Main.m_globalSizeScale;
        m_pos = pos;
        m_entityId = m_entityEngine.addEntity(EntityType.UiElement, m_pos);

        // A negative id means the entity was not added, so no logic or sprite is attached.
        if (m_entityId >= 0)
        {
            m_entityEngine.initEntityLogic(m_entityId, this);

            textSpriteId = m_fontEngine.createString(string.Empty, m_pos, 1.0f, FAlign.LEFT, FAlign.CENTER);
            m_entityEngine.addEntitySprite(m_entityId, textSpriteId, m_fontEngine.m_spriteEngine, true);
            m_fontEngine.setStringColor(textSpriteId, Color.white);

            m_entityEngine.setEntityPosition(m_entityId, m_pos);
            m_entityEngine.setEntityPhysicalScale(m_entityId, globalScale);
        }
    }

    public override void update()
    {
        float temperature = m_scene.m_flyingRabbid.m_temperature;

        if (textSpriteId >= 0)
        {
            // The temperature is shown times 100 and truncated by the int cast, so 0.375 reads "T:
            // 37". Exactly zero hides the text instead.
            if (temperature != 0.0f)
                m_fontEngine.createString(textSpriteId, "T: " + (int)(temperature * 100), 1.0f, FAlign.CENTER, FAlign.CENTER);
            else
                m_fontEngine.m_spriteEngine.setSpriteVisibility(textSpriteId, false, true);
        }
    }
}
