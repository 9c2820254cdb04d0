using UnityEngine;

// Colour and number helpers.
public static class ToolBox
{
	public static Color getColor(int r, int g, int b, int a)
	{
		return new Color(r / 255f, g / 255f, b / 255f, a / 255f);
	}

	// For shaders that double the colour: half of it (alpha kept).
	public static Color getDoubleColor(int r, int g, int b, int a)
	{
		return new Color(r / 510f, g / 510f, b / 510f, a / 255f);
	}

	// Wraps v into min..max (both included).
	public static int getRolledValue(int v, int min, int max)
	{
		int n = max - min + 1;
		return min + ((v - min) % n + n) % n;
	}
}
