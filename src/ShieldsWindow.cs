/*
 * Screen that adds no behaviour to GuiScreen's start and show; it only exposes a building name
 * text and a sample unit item.
 */
using utils;

using UnityEngine;
using UnityEngine.UI;

internal class ShieldsWindow : GuiScreen
{
	public Text BuildingName;
	public UnitItem SampleItem;


	protected override void OnStart() {
		base.OnStart();
	}

	public override void OnShow() {
		base.OnShow();
	}
}
