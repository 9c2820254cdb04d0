/*
 * Declares the gear and popup types, the queued popup record and the coin-only gear shop.
 * createShop lays out one button per gear with name and level texts plus a coin counter, then
 * selects the first item and fills the texts through refresh. updateShop is called per frame: it
 * hides the buttons while a popup is up and otherwise turns controller or touch input into
 * purchases. buy spends coins, raises the stored level and refreshes the texts. These calls share
 * the static fields, so createShop must run before updateShop or removeShop.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The order matches m_items in createShop; in getLevel and setLevel, any id other than ROCKET_PACK
/// or BAT falls to the hat.
/// </summary>
public enum GearId { ROCKET_PACK, BAT, HAT }

public enum GearType { UPGRADE, COSMETIC }

public enum PopupType { Alert, LevelUnlock, ExitConfirmation, GoogleServicesSignIn, Question, GreetingImage, TextWhileActionNotCompleted, GearShopConfirmBuy, InAppPurchaseProcessing }

public enum PopupAction { None, Touch, LaunchFlyingRabbit, RefillFuel, OpenShop, UpgradeBat, OpenInGameShop, BuyBoost }

// A popup waiting in UiNotifications' queue.
public struct Popup
{
	public delegate void CallbackDelegate(bool p_beforeDisplay);

	public PopupType type;
	public string title, text, button1Text, button2Text, imageFilename;
	public int val;
	public PopupAction m_action;
	public bool m_pauseGameWhileDisplayed;
	public float m_boxPositionX, m_boxPositionY, m_boxWidth, m_boxHeight;
	public List<int> m_pulseEntityIds;
	public List<FEntityEngine> m_pulseEntityEngines;
	public CallbackDelegate m_callback;
}

// The gear shop: each gear's next level is bought with coins (50 * (level + 1)); no real money.
public static class GearShop
{
	const float ITEM_SCALE = 0.2f;
	public static MenuHeaderBar m_headerBar;
	private static GearItem[] m_items;
	private static MenuButton[] m_buttons;
	private static int[] m_levelTextIds;
	private static int m_coinsEntityId, m_coinsTextId, m_selected;
	private static FEntityEngine m_entityEngine;

	public static void createShop(FEntityEngine e, FSpriteEngine uiEngine, FSpriteEngine uiEngine3, FSpriteEngine shopEngine)
	{
		float gs = Main.m_globalSizeScale;
		FFontEngine f = Main.m_fontEngineSmall;
		m_entityEngine = e;
		m_headerBar = new MenuHeaderBar(null, true, e, uiEngine3, f);
		m_items = new GearItem[] {
			new GearItem(Strings.get(StringID.GEAR_ROCKET), 0f, SpriteFrame.SHOP_ITEM_ROCKET, GearId.ROCKET_PACK, GearType.UPGRADE),
			new GearItem(Strings.get(StringID.GEAR_BAT), 0f, SpriteFrame.SHOP_ITEM_BAT, GearId.BAT, GearType.UPGRADE),
			new GearItem(Strings.get(StringID.GEAR_HAT), 0f, SpriteFrame.SHOP_ITEM_HAT, GearId.HAT, GearType.COSMETIC) };
		m_buttons = new MenuButton[m_items.Length];
		m_levelTextIds = new int[m_items.Length];
		for (int i = 0; i < m_items.Length; i++)
		{
			// the item's box and icon, its name and level on the right
			Vector2 pos = new Vector2(-60f, 50f - 65f * i) * gs;
			MenuButton b = m_buttons[i] = new MenuButton(FrameData.get(SpriteFrame.SHOP_ITEM_BG), pos, ITEM_SCALE, e, shopEngine);
			b.addImage(FrameData.get(m_items[i].icon), Vector2.zero);
			MenuText.add(e, b.m_entityId, f, m_items[i].name, pos + new Vector2(50f, 10f) * gs, 0.6f, FAlign.LEFT);
			m_levelTextIds[i] = MenuText.add(e, b.m_entityId, f, string.Empty, pos + new Vector2(50f, -10f) * gs, 0.5f, FAlign.LEFT);
		}
		// Offset from half the screen size: at 1280 by 720 with gs 2.25, this is (482.5, 303.75).
		Vector2 coinsPos = new Vector2(Screen.width * 0.5f - 70f * gs, Screen.height * 0.5f - 25f * gs);
		m_coinsEntityId = e.addEntity(EntityType.UiElement, coinsPos);
		e.createEntitySprite(m_coinsEntityId, uiEngine3, Vector3.zero, FrameData.get(SpriteFrame.COIN_ICON));
		e.setEntityPhysicalScale(m_coinsEntityId, 0.5f * gs);
		m_coinsTextId = MenuText.add(e, m_coinsEntityId, f, string.Empty, coinsPos + new Vector2(15f * gs, 0f), 0.6f, FAlign.LEFT);
		MenuText.add(e, m_coinsEntityId, f, Strings.get(StringID.SHOP_TITLE), new Vector2(0f, coinsPos.y), 0.8f, FAlign.CENTER);
		m_selected = 0;
		// Needs m_buttons filled, as select rescales m_buttons[m_selected] before moving the
		// selection.
		select(0);
		refresh();
	}

	private static int getLevel(GearId id)
	{
		// For the hat, the "level" is the selected hat index, so buying the hat steps that index
		// up to MAX_LEVEL.
		return id == GearId.ROCKET_PACK ? RabbidItems.getRocketItemLevel(true) : id == GearId.BAT ? RabbidItems.getBatItemLevel(true) : RabbidItems.getPlayerSelectedHat();
	}

	private static void setLevel(GearId id, int level)
	{
		if (id == GearId.ROCKET_PACK)
			RabbidItems.setRocketItemLevel(level);
		else if (id == GearId.BAT)
			RabbidItems.setBatItemLevel(level);
		else
			RabbidItems.setPlayerSelectedHat(level);
	}

	// Prices, levels and the coin balance on screen
	private static void refresh()
	{
		float gs = Main.m_globalSizeScale;
		FFontEngine f = Main.m_fontEngineSmall;
		for (int i = 0; i < m_items.Length; i++)
		{
			int level = getLevel(m_items[i].id);
			// The price is 50 times the next level: level 0 costs 50 and level 2 costs 150. At
			// level 3 the price is 0 and is left off the text.
			m_items[i].prize = level < RabbidItems.MAX_LEVEL ? 50 * (level + 1) : 0;
			string text = Strings.get(StringID.LEVEL) + " " + level + "/" + RabbidItems.MAX_LEVEL;
			if (m_items[i].prize > 0)
				text += "   " + m_items[i].prize + " " + Strings.get(StringID.SHOP_CATEGORY_COINS);
			f.createString(m_levelTextIds[i], text, 0.5f * gs, FAlign.LEFT, FAlign.CENTER);
		}
		f.createString(m_coinsTextId, Options.coins.ToString(), 0.6f * gs, FAlign.LEFT, FAlign.CENTER);
	}

	// Controller selection (highlighted when a controller is connected)
	private static void select(int i)
	{
		// The old button returns to normal size first. The new one grows by 20% (to 0.24) only
		// when a controller is connected, so touch players see no highlight.
		m_buttons[m_selected].setScale(ITEM_SCALE);
		m_selected = i;
		if (ControllerMapping.isControllerConnected())
			m_buttons[i].setScale(ITEM_SCALE * 1.2f);
	}

	private static void buy(int i)
	{
		GearId id = m_items[i].id;
		int level = getLevel(id);
		int price = (int)m_items[i].prize;
		// At the top level, buying only plays the invalid sound and spends nothing.
		if (level >= RabbidItems.MAX_LEVEL)
		{
			Main.m_soundEngine.playSound(AudioStorage.get(HSound.UI_INVALID_01), 1f, false);
		}
		else if (Options.coins >= price)
		{
			// Coins are taken before the level is raised and the texts refreshed, and the same
			// amount is added to the shop-spending total that tracking reports.
			Options.coins -= price;
			MSDKTracking.totalCoinsSpentInShop += price;
			setLevel(id, level + 1);
			Main.m_soundEngine.playSound(AudioStorage.get(HSound.SHOP_BUY), 1f, false);
			UiNotifications.addPopupNotification(PopupType.GearShopConfirmBuy, null, Strings.get(StringID.SHOP_BOUGHT), Strings.get(StringID.OK), null);
			refresh();
		}
		else
		{
			UiNotifications.addPopupNotification(PopupType.Alert, null, Strings.get(StringID.SHOP_NOT_ENOUGH_COINS), Strings.get(StringID.OK), null);
		}
	}

	public static void updateShop()
	{
		// While a popup is shown, the item buttons are hidden and no input is read this frame.
		bool popup = UiNotifications.popupOnScreen;
		foreach (MenuButton b in m_buttons)
			b.setVisibility(!popup);
		if (popup)
			return;
		// Up wins over down; the new index goes through ToolBox.getRolledValue with the range 0 to
		// the last item.
		int d = ControllerMapping.isKeyDown("dpad_up", true) ? -1 : ControllerMapping.isKeyDown("dpad_down", true) ? 1 : 0;
		if (d != 0)
			select(ToolBox.getRolledValue(m_selected + d, 0, m_items.Length - 1));
		if (ControllerMapping.isKeyDown("buttonA", true))
			buy(m_selected);
		for (int i = 0; i < m_buttons.Length; i++)
			if (m_buttons[i].wasReleased)
				buy(i);
	}

	public static void removeShop()
	{
		m_headerBar.destroy();
		foreach (MenuButton b in m_buttons)
			b.destroy();
		m_entityEngine.removeEntity(m_coinsEntityId);
	}
}
