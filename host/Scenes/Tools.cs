// The tool scenes no game scene loads (start the host with --scene): "test" (the name GameDirector and AdsManager skip) holds the
// map tools and the test components; "mapbuilder" holds the map builder's toolbar and dialogs.
using System;
using UnityEngine;
using UnityEngine.UI;
using static Host.Kit;

namespace Host
{
	static partial class Scenes
	{
		static void TestScene()
		{
			MainCamera().gameObject.AddComponent<MoveCamera>();
			foreach (Type t in new[] { typeof(MapConverter), typeof(MapValidator), typeof(TestPVPLogger), typeof(TestTextLoader), typeof(SaveLoad), typeof(ExampleGUI) })
				Make(t.Name, t);
		}

		// The editor that opens the two dialogs and hears their Closed is not in the first commit (notes G4 D7): the toolbar
		// opens them through the dialog manager and logs what they hand back.
		static void MapBuilder()
		{
			MainCamera();
			DialogManager();
			GameObject ui = Canvas("ui_mapbuilder");
			Btn(ui, "ButtonMain", Add<UIABBMapBuilder>(ui), "OnClickGoToMain");
			Btn(ui, "ButtonMapSize").onClick.AddListener(() => {
				var d = GameDirector.Instance.dialogs.ShowGameDialog<DialogSetMapSize>(global::MapBuilder.Constants.DLG_SETMAPSIZE);
				if (d != null) d.Closed += (s, e) => Debug.Log("mapbuilder: map size " + e.X + " x " + e.Y);
			});
			Btn(ui, "ButtonDuration").onClick.AddListener(() => {
				var d = GameDirector.Instance.dialogs.ShowGameDialog<DialogSetBrickDuration>(global::MapBuilder.Constants.DLG_SETDURATION);
				if (d != null) d.Closed += (s, e) => Debug.Log("mapbuilder: brick duration " + e.Duration);
			});
		}
	}
}
