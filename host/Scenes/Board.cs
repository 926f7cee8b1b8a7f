// The play field every play scene has: brick, item and ball prefabs (with the animation clips the bricks' appear, move and hit
// rely on), the cages, PlaygroundSetting, TouchController, the brick-label canvases, and the stage object's inspector values.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using static Host.Kit;

namespace Host
{
	static partial class Scenes
	{
		/// <summary>
		/// The index of the layer named BallBouncingLayer, looked up on each read; only brick units
		/// are put on it, and items stay on layer 0.
		/// </summary>
		static int Bounce { get { return LayerMask.NameToLayer("BallBouncingLayer"); } }

		// Appear and move: events OnHitAnimationAt(0, 6, … 60) over 0.15 s, the local z going 0 → 10 (the move's progress).
		static RuntimeAnimatorController moveClip, hitClip;
		/// <summary>
		/// Builds one clip of length len with an OnHitAnimationAt event every step sixtieths, whose
		/// int parameter is that sixtieth. Step 6 gives 11 events (0, 6 … 60) and step 12 gives 6.
		/// The curve drives the object's local z.
		/// </summary>
		static RuntimeAnimatorController Controller(string name, float len, AnimationCurve z, int step)
		{
			var clip = new AnimationClip { name = name, length = len, wrapMode = WrapMode.Once };
			for (int i = 0; i <= 60; i += step)
				clip.AddEvent(new AnimationEvent { time = len * i / 60f, functionName = "OnHitAnimationAt", intParameter = i });
			clip.SetCurve("", typeof(Transform), "localPosition.z", z);
			return new RuntimeAnimatorController { animationClips = new[] { clip } };
		}
		static RuntimeAnimatorController MoveClip {
			// Built on first use and then shared by every unit's MoveAnimator: 0.15 s, with z
			// rising linearly from 0 to 10 and an event every 0.015 s.
			get { return moveClip ?? (moveClip = Controller("BrickMove", 0.15f, AnimationCurve.Linear(0, 0, 0.15f, 10), 6)); }
		}
		// The hit shake: out and back (z 0 → 1 → 0) in 0.25 s.
		static RuntimeAnimatorController HitClip {
			// Step 12 puts events at 0, 12, 24, 36, 48 and 60 sixtieths, that is every 0.05 s of
			// the 0.25 s clip.
			get { return hitClip ?? (hitClip = Controller("BrickHit", 0.25f, new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.1f, 1), new Keyframe(0.25f, 0)), 12)); }
		}

		static GameObject notationPref, hitEffect1, hitEffect2;
		static GameObject NotationPref {
			get {
				// Made once and shared by every unit's GeneralBrick; the UI prefab is scaled to a
				// hundredth on each axis.
				if (notationPref == null) {
					notationPref = Prefab("TextNotation", true, typeof(Text), typeof(Outline));
					notationPref.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
				}
				return notationPref;
			}
		}
		static GameObject HitEffect(ref GameObject p, string name)
		{
			// On the first call the prefab is created into the caller's cache field; later calls
			// return that field, so each of the two effect prefabs is built once.
			if (p == null) { p = Prefab(name, false, typeof(BrickHitPref)); Spr(p, "Sprite"); }
			return p;
		}

		// A board unit: root (script, collider, tag, layer), RenderGroup (brick_base, brick_hit, brick_pin, animator) and MoveAnimator.
		static GameObject Unit(string name, Type script, string tag, string groupTag, bool brick, Func<GameObject, Collider2D> collider)
		{
			// The root's components must include a GeneralBrick, since gb below is read from it
			// and used directly.
			GameObject p = Prefab(name, false, script);
			p.tag = tag;
			p.layer = brick ? Bounce : 0;
			collider(p);
			GameObject g = Make(p, "RenderGroup", typeof(BrickRenderGroup));
			g.tag = groupTag;
			// Sorting orders rise from base 2 to hit 3 and pin 4, so hit and pin draw over the
			// base; both of those start inactive.
			Spr(g, "brick_base", 2);
			if (brick) {
				Off(Spr(g, "brick_hit", 3).gameObject);
				Off(Spr(g, "brick_pin", 4).gameObject);
				// Only bricks get the hit-shake animator, while every unit, item or brick, gets
				// the move animator below.
				Add<Animator>(Make(g, "animator", typeof(BrickRenderGroupAnimatorPlayer)), a => a.runtimeAnimatorController = HitClip);
			}
			Add<Animator>(Make(p, "MoveAnimator", typeof(BrickAnimatorPlayerMove)), a => a.runtimeAnimatorController = MoveClip);
			var gb = p.GetComponent<GeneralBrick>();
			gb.TextNotationPref = NotationPref;
			gb.hitPrefs = new[] { HitEffect(ref hitEffect1, "HitEffect1"), HitEffect(ref hitEffect2, "HitEffect2") };
			// An empty array rather than null, so no explosion prefab is set.
			gb.explorsionPrefs = new GameObject[0];
			gb.soundExplosion = Clip("explosion");
			// The corner bricks are also built with typeof(Brick), so this holds for all five
			// brick prefabs.
			if (brick) p.GetComponent<Brick>().hitClip = Clip("hit");
			return p;
		}

		static Collider2D Box(GameObject p) { return p.AddComponent<BoxCollider2D>(); }
		static Collider2D Circle(GameObject p) { return p.AddComponent<CircleCollider2D>(); }
		// A corner brick: the triangle with its right angle at the named corner (unit points, scaled by BrickAdjustment).
		static Func<GameObject, Collider2D> Edge(float x, float y)
		{
			// Four points, with the last equal to the first, close the edge into a triangle whose
			// right angle is at (x, y). For example, Edge(-0.5, 0.5) runs (-0.5,-0.5) → (-0.5,0.5)
			// → (0.5,0.5) → back, giving the right angle at the left-top corner.
			return p => {
				var e = p.AddComponent<EdgeCollider2D>();
				e.points = new[] { new Vector2(x, -y), new Vector2(x, y), new Vector2(-x, y), new Vector2(x, -y) };
				return e;
			};
		}

		static Dictionary<string, object> board;
		// The prefabs and assets the four stage scripts share, by their field names.
		static Dictionary<string, object> Board()
		{
			// Reused while the solo brick entry still reads as non-null; otherwise the whole set
			// of prefabs is built again.
			if (board != null && board["BrickPrefabSolo"] as GameObject != null) return board;
			// Items get a circle collider and a group tag equal to the root tag, and are not
			// bricks, so they get no hit or pin sprites and no hit animator.
			var item = (Func<string, Type, string, GameObject>)((n, t, tag) => Unit(n, t, tag, tag, false, Circle));
			GameObject brick = Unit("Brick", typeof(Brick), "brick", "brick", true, Box);
			GameObject ball = Prefab("Ball", false, typeof(SpriteRenderer), typeof(CircleCollider2D), typeof(BallMovement));
			ball.tag = "ball";
			ball.GetComponent<SpriteRenderer>().sprite = Blank;
			ball.GetComponent<CircleCollider2D>().radius = 0.15f;
			GameObject allClear = Prefab("AllClear", false, typeof(Canvas));
			Txt(allClear, "Text", "ALL CLEAR");
			GameObject round = Prefab("TextRound", false, typeof(Canvas));
			Txt(round, "Text");
			// The keys are the field names Inspect matches against a stage script; BrickPrefabs
			// and BallPrefabs are one-element arrays. The corner bricks keep the root tag brick
			// and differ only in their RenderGroup's tag.
			return board = new Dictionary<string, object> {
				{ "BrickPrefabs", new[] { brick } }, { "BrickPrefabSolo", brick },
				{ "BrickPrefabLeftTop", Unit("BrickLT", typeof(Brick), "brick", "brick_lt", true, Edge(-0.5f, 0.5f)) },
				{ "BrickPrefabRightTop", Unit("BrickRT", typeof(Brick), "brick", "brick_rt", true, Edge(0.5f, 0.5f)) },
				{ "BrickPrefabLeftBottom", Unit("BrickLB", typeof(Brick), "brick", "brick_lb", true, Edge(-0.5f, -0.5f)) },
				{ "BrickPrefabRightBottom", Unit("BrickRB", typeof(Brick), "brick", "brick_rb", true, Edge(0.5f, -0.5f)) },
				{ "BrickItemBallPrefab", item("ItemBall", typeof(BrickItemBall), "it_ball") },
				{ "BrickItemBouncePrefab", item("ItemBounce", typeof(BrickItemBounce), "it_bounce") },
				{ "BrickItemCoinPrefab", item("ItemCoin", typeof(BrickItemCoin), "it_coin") },
				{ "BrickItemCrossPrefab", item("ItemCross", typeof(BrickItemCross), "it_cross") },
				{ "BrickItemCrossVPrefab", item("ItemCrossV", typeof(BrickItemCross), "it_cross_v") },
				{ "BrickItemCrossHPrefab", item("ItemCrossH", typeof(BrickItemCross), "it_cross_h") },
				{ "BrickItemDoublePrefab", item("ItemDouble", typeof(BrickItemDouble), "it_double") },
				{ "BrickItemHolePrefab", item("ItemHole", typeof(BrickItemHole), "it_hole") },
				{ "BrickItemRandomPrefab", item("ItemRandom", typeof(BrickItemRandom), "it_random") },
				{ "BrickItemBoomPrefab", item("ItemBomb", typeof(BrickItemBomb), "it_bomb") },
				{ "BallPrefabs", new[] { ball } },
				{ "AllClearPref", allClear }, { "TextRoundPref", round },
				{ "soundBrickCrash", new List<AudioClip> { Clip("crash1"), Clip("crash2"), Clip("crash3") } },
				{ "clipShooting", Clip("shoot") }, { "clipGameEnd", Clip("end", 1f) }, { "clipGameStart", Clip("start", 1f) },
				{ "tut_hand", Blank }, { "tut_guideline", Blank }, { "tut_hand_gathering", Blank },
				{ "AlarmSprite", Blank }, { "AlarmBottomSprite", Blank },
			};
		}

		// Sets the named fields a component has (as the inspector would).
		static void Inspect(Component c, Dictionary<string, object> values)
		{
			foreach (KeyValuePair<string, object> kv in values) {
				// Only public instance fields are set. A missing field, a value of another type or
				// a null value is skipped, so a stage script lacking some keys still takes the
				// rest; for example, a GameObject[] value never lands in a GameObject field.
				FieldInfo f = c.GetType().GetField(kv.Key, BindingFlags.Public | BindingFlags.Instance);
				if (f != null && f.FieldType.IsInstanceOfType(kv.Value)) f.SetValue(c, kv.Value);
			}
		}

		// The camera, dialogs, playground, cages, touch, label canvases and "StageManager" with the mode's stage script.
		static T Field<T>(int columns, int rows) where T : MonoBehaviour
		{
			MainCamera();
			DialogManager();
			Add<PlaygroundSetting>(Make("PlaygroundSetting"), p => { p.countOfColumns = columns; p.countOfRows = rows; });
			// The bottom cage is told apart from the other three by both tag (cage2) and layer
			// (BallBouncingLayer2).
			foreach (string side in new[] { "Cage_left", "Cage_top", "Cage_right", "Cage_bottom" }) {
				GameObject cage = Make(side, typeof(BoxCollider2D), typeof(CageAdjustment), typeof(AudioSource));
				cage.tag = side == "Cage_bottom" ? "cage2" : "cage";
				cage.layer = LayerMask.NameToLayer(side == "Cage_bottom" ? "BallBouncingLayer2" : "BallBouncingLayer");
			}
			Canvas("CanvasBrickDuration");
			Canvas("CanvasItem");
			// TouchController before the stage: its Start puts the launch point at boundInitShoot, and a resumed game's must win.
			Make("TouchController", typeof(TouchController));
			GameObject sm = Make("StageManager", typeof(AudioSource), typeof(BlackBox));
			sm.GetComponent<AudioSource>().clip = Clip("game_bgm", 60f);
			// The stage script is added last, once the playground, cages and touch controller
			// exist, and then given the shared board prefabs and sounds.
			T stage = sm.AddComponent<T>();
			Inspect(stage, Board());
			return stage;
		}

		// The in-game HUD: texts, the bottom buttons (OnClickButton with their message) and the layout sprites.
		static GameObject Hud<T>(string name, out T hud) where T : MonoBehaviour
		{
			GameObject c = Canvas(name);
			hud = c.AddComponent<T>();
			// The paths under ButtonSpeed and ButtonSkipNext create those objects first; Btn below
			// finds them by path and adds Image and Button, so these texts end up inside the
			// buttons.
			Texts(c, "TextMaxStage", "TextStage", "TextBalls", "TextMaxTitle", "TextStageTitle", "TextMaxNew", "TextCoin",
				"ButtonSpeed/TextTime", "ButtonSpeed/TextCoin", "ButtonSkipNext/TextFree", "ButtonSkipNext/TextCoin");
			// Each entry is button:argument, and every button calls hud.OnClickButton with its
			// argument; for example, ButtonUndo passes undo.
			foreach (var b in new[] { "ButtonBag:bagDialog", "ButtonSpeed:speed", "ButtonSkipNext:removeballs", "ButtonUndo:undo",
				"ButtonPause:pause", "ButtonMusic:musicONOFF", "ButtonSound:soundONOFF" })
				Btn(c, b.Split(':')[0], hud, "OnClickButton", b.Split(':')[1]);
			// The layout sprites sit at sorting order -1, below the units' base sprites at 2.
			foreach (string s in new[] { "PlayGround", "PlayGround_over", "PlayGround_bottom", "PlayGround_bottomball", "PlayGround_top",
				"PlayGround_gold", "PlayGround_score", "PlayGround_score_best" })
				Spr(c, s, -1);
			return c;
		}
	}
}
