// Stand-in for the Unity engine, so the game's code runs without it.
using System;
using System.Buffers.Binary;
using System.IO;
using System.Text;

namespace UnityEngine
{
	// Assets are files under Host.ResourcesRoot; the file ending gives the kind of asset.
	public static class Resources
	{

		public static Object Load(string path)
		{
			foreach (string ext in new[] { ".prefab", ".mat", ".png", ".wav", ".txt" })
			{
				string file = Path.Combine(Host.ResourcesRoot, path + ext);
				if (!File.Exists(file)) continue;
				if (Host.s_assets.TryGetValue(file, out Object cached)) return cached;
				Object o = ext switch {
					".prefab" => prefab(file),
					".mat" => new Material(),
					".png" => png(file),
					".wav" => new AudioClip(),
					_ => new TextAsset { text = File.ReadAllText(file) } };
				if (o == null) return null;
				o.name = Path.GetFileNameWithoutExtension(file);
				return Host.s_assets[file] = o;
			}
			return null;
		}

		// One component class name a line; the template stays out of the scene.
		static GameObject prefab(string file)
		{
			GameObject g = new(null, false);
			foreach (string line in File.ReadAllLines(file)) if (line.Trim().Length > 0) g.AddComponent(line.Trim());
			return g;
		}

		// Size from the IHDR chunk, which follows the 8-byte signature.
		static Texture2D png(string file)
		{
			byte[] b = File.ReadAllBytes(file);
			if (b.Length < 24 || b[0] != 0x89 || Encoding.ASCII.GetString(b, 1, 3) != "PNG" || Encoding.ASCII.GetString(b, 12, 4) != "IHDR")
			{
				Debug.LogError("Resources: not a PNG file: " + file);
				return null;
			}
			return new Texture2D(BinaryPrimitives.ReadInt32BigEndian(b.AsSpan(16)), BinaryPrimitives.ReadInt32BigEndian(b.AsSpan(20)));
		}
	}
}
