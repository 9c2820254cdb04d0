/*
 * Built lazily on the first use of Instance, it fills every public field by reflection: a Material
 * field loads from "Materials/" plus the field's name and any other field from "Fonts/" plus its
 * name, so renaming a field changes the asset it loads.
 */
using System.Reflection;
using UnityEngine;

// Shared materials ("Materials/<name>") and font properties ("Fonts/<name>") from Resources.
public class ResourcesDataBank
{
	static ResourcesDataBank s_instance;
	public static ResourcesDataBank Instance { get { return s_instance ?? (s_instance = new ResourcesDataBank()); } }

	public Material BillyFontMaterial, NotificationFontMaterial, RabbidsGoHomeFontMaterial, MenuSheetMaterial, MenuSheet3Material,
		GoogleServicesMaterial, SpriteSheetMaterial, SolarSystemSheetMaterial, TitleScreenSheetMaterial, ShopSheetMaterial,
		UiBackgroundSheetMaterial, MenuBackgroundSheetMaterial, TutorialMaterial, HudSheetMaterial;
	public TextAsset BillyFontProperties, NotificationFontProperties, RabbidsGoHomeFontProperties;

	ResourcesDataBank()
	{
		foreach (FieldInfo field in GetType().GetFields())
			field.SetValue(this, Resources.Load((field.FieldType == typeof(Material) ? "Materials/" : "Fonts/") + field.Name));
	}
}
