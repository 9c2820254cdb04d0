/*
 * Each string is one sprite of this engine's own sprite engine holding the text; layout() counts
 * columns and lines to set the sprite's frame size in font units and puts the scale on the sprite
 * separately. Character width and line height default to 20 and 32 unless the font properties give
 * two numbers first.
 */
using System.Globalization;
using UnityEngine;

// Text: one sprite of m_spriteEngine a string (FSprite.text), sized from the font's "charWidth lineHeight".
public class FFontEngine
{
	public float m_charSpacingScale = 1f;
	public FSpriteEngine m_spriteEngine;
	float m_globalScale = 1f, m_charWidth = 20f, m_lineHeight = 32f, m_lineSpacing;

	public FFontEngine(Material material, int maxChars, Camera camera, int layer, bool p_pixelPerfect, FCrop crop, TextAsset fontProperties, Shader shader, bool p_useKerning = true, float p_lineSpacing = 1f)
	{
		m_spriteEngine = new FSpriteEngine(material, camera, layer, maxChars, 1024, 1024, true, p_pixelPerfect, default(Vector3), shader);
		m_lineSpacing = p_lineSpacing;
		string[] p = fontProperties != null && fontProperties.text != null ? fontProperties.text.Split((char[])null, System.StringSplitOptions.RemoveEmptyEntries) : new string[0];
		float v;
		// Needs at least two tokens; each number is parsed with the invariant culture, so "12.5"
		// reads the same in any locale.
		if (p.Length > 1 && float.TryParse(p[0], NumberStyles.Float, CultureInfo.InvariantCulture, out v))
			m_charWidth = v;
		if (p.Length > 1 && float.TryParse(p[1], NumberStyles.Float, CultureInfo.InvariantCulture, out v))
			m_lineHeight = v;
	}

	public void setGlobalScale(float scale)
	{
		m_globalScale = scale;
	}

	public int createString(string text, Vector3 pos, float scale, FAlign h, FAlign v)
	{
		return layout(m_spriteEngine.addSprite(pos, new FFrame()), text, scale, 0f);
	}

	// Replaces the text of string id
	public int createString(int id, string text, float scale, FAlign h, FAlign v)
	{
		return layout(id, text, scale, 0f);
	}

	public int createTextBox(string text, Vector3 pos, float scale, FAlign h, FAlign v, float width)
	{
		return layout(m_spriteEngine.addSprite(pos, new FFrame()), text, scale, width);
	}

	public int createDropShadowString(string text, Vector3 pos, float scale, Color c, FAlign h, FAlign v)
	{
		int id = createString(text, pos, scale, h, v);
		setStringColor(id, c);
		return id;
	}

	// Sets the text and size of sprite id; lines longer than boxWidth (if > 0) wrap
	int layout(int id, string text, float scale, float boxWidth)
	{
		// A -1 from a full sprite engine passes straight back.
		if (id < 0)
			return id;
		FSprite s = m_spriteEngine.at(id);
		float k = scale * m_globalScale, cw = m_charWidth * m_charSpacingScale;
		// Characters per line come from the box width in scaled units. Example: box 200, character
		// width 20, spacing 1, scale 0.5: 200 / 10 gives 20 per line. No box, or a zero character
		// width, means no wrapping.
		int perLine = boxWidth > 0f && cw * k > 0f ? System.Math.Max(1, (int)(boxWidth / (cw * k))) : int.MaxValue;
		int cols = 0, lines = 0;
		s.text = text ?? string.Empty;
		foreach (string line in s.text.Split('\n'))
		{
			// A 45-character line then takes (45 + 19) / 20 = 3 lines and counts 20 columns; an
			// empty line still counts as one.
			lines += line.Length > perLine ? (line.Length + perLine - 1) / perLine : 1;
			cols = System.Math.Max(cols, System.Math.Min(line.Length, perLine));
		}
		// Width and height stay unscaled; the sprite's scale k sizes them on screen.
		s.width = cols * cw;
		s.height = lines * m_lineHeight * m_lineSpacing;
		s.frame = new FFrame(0f, 0f, s.width, s.height);
		s.scale = k;
		return id;
	}

	public void rotateString(int id, float deg)
	{
		m_spriteEngine.at(id).rotation = deg;
	}

	public void setStringColor(int id, Color c)
	{
		m_spriteEngine.setSpriteColor(id, c);
	}

	public void setStringVisibility(int id, bool visible)
	{
		m_spriteEngine.setSpriteVisibility(id, visible);
	}

	public void clear()
	{
		m_spriteEngine.clear();
	}

	public void update()
	{
		m_spriteEngine.update();
	}

	public void destroy()
	{
		m_spriteEngine.destroy();
	}
}
