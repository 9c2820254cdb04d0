/*
 * Holds one gear entry: display name, price, icon, id, type and quantity. One constructor takes a
 * numeric dollar price and leaves the formatted text empty; the other takes preformatted price
 * text and sets the numeric price to zero.
 */
using System;
using UnityEngine;

public struct GearItem
{
	public string name;
	public string formatedPrize;
	public float prize; //prize in dollars
	public SpriteFrame icon;
	public GearId id;
	public GearType type;
	public int quantity;
	
	public GearItem(string name, float prize, SpriteFrame icon, GearId id, GearType type, int quantity = 1)
	{
		this.name = name;
		this.prize = prize;
		this.formatedPrize = String.Empty;
		this.icon = icon;
		this.id = id;
		this.type = type;
		this.quantity = quantity;
	}
	
	/// <summary>
	/// Items built here report prize as 0, so any price check must use formatedPrize instead.
	/// </summary>
	public GearItem(string name, string formatedPrize, SpriteFrame icon, GearId id, GearType type, int quantity = 1)
	{
		this.name = name;
		this.prize = 0f;
		this.formatedPrize = formatedPrize;
		this.icon = icon;
		this.id = id;
		this.type = type;
		this.quantity = quantity;
	}
}
