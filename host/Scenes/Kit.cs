// Helpers that build scene objects and prefabs the way a scene file would: paths of objects, components, inspector values, OnClick entries.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	static class Kit
	{
		// Roots made by the current scene builder, inactive ones included, for path look-ups.
		public static readonly Dictionary<string, GameObject> Roots = new Dictionary<string, GameObject>();

		// Finds or creates each object of `path` under `parent` (a scene root when null); the leaf gets `comps`.
		// Objects under a RectTransform (or with a Canvas) are UI objects and get a RectTransform.
		public static GameObject Make(GameObject parent, string path, params Type[] comps)
		{
			GameObject go = parent;
			foreach (string part in path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries)) {
				Transform t = go == null ? null : go.transform.Find(part);
				GameObject next;
				if (t != null) next = t.gameObject;
				else if (go == null && Roots.TryGetValue(part, out next) && next != null) { }
				else {
					next = new GameObject(part);
					if (go != null) {
						if (go.transform is RectTransform) next.AddComponent<RectTransform>();
						next.transform.SetParent(go.transform, false);
						next.layer = go.layer;
					} else Roots[part] = next;
				}
				go = next;
			}
			foreach (Type c in comps) {
				if (c == typeof(Canvas) && !(go.transform is RectTransform)) go.AddComponent<RectTransform>();
				if (go.GetComponent(c) == null) go.AddComponent(c);
			}
			return go;
		}

		public static GameObject Make(string path, params Type[] comps) { return Make(null, path, comps); }

		public static T Add<T>(GameObject go, Action<T> init = null) where T : Component
		{
			T c = go.GetComponent<T>() ?? go.AddComponent<T>();
			if (init != null) init(c);
			return c;
		}

		public static Text Txt(GameObject parent, string path, string text = "")
		{
			Text t = Add<Text>(Make(parent, path));
			t.text = text;
			return t;
		}

		public static Image Img(GameObject parent, string path) { return Add<Image>(Make(parent, path)); }

		// A Button whose OnClick entry calls `method` on `target` (a component or GameObject) with `arg`.
		public static Button Btn(GameObject parent, string path, UnityEngine.Object target = null, string method = null, object arg = null)
		{
			GameObject go = Make(parent, path, typeof(Image), typeof(Button));
			Button b = go.GetComponent<Button>();
			if (method != null) b.onClick.AddPersistentCall(target, method, arg);
			return b;
		}

		// Several buttons on one target: ("ButtonName", "Method") pairs.
		public static void Btns(GameObject parent, UnityEngine.Object target, params string[] pairs)
		{
			for (int i = 0; i + 1 < pairs.Length; i += 2) Btn(parent, pairs[i], target, pairs[i + 1]);
		}

		public static void Texts(GameObject parent, params string[] paths)
		{
			foreach (string p in paths) Txt(parent, p);
		}

		public static GameObject Off(GameObject go) { go.SetActive(false); return go; }

		// An asset-like object (prefab); its children are made with Make(prefab, ...).
		public static GameObject Prefab(string name, bool ui, params Type[] comps)
		{
			GameObject p = EngineHost.CreatePrefab(name);
			if (ui && !(p.transform is RectTransform)) p.AddComponent<RectTransform>();
			return Make(p, "", comps);
		}

		// One blank sprite (a white square, 100 pixels per unit) shared by all placeholders.
		static Sprite blank;
		public static Sprite Blank {
			get {
				if (blank == null) {
					var tex = new Texture2D(64, 64);
					var px = new Color[64 * 64];
					for (int i = 0; i < px.Length; i++) px[i] = Color.white;
					tex.SetPixels(px);
					tex.Apply();
					blank = Sprite.Create(tex, new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f), 100f);
				}
				return blank;
			}
		}

		public static SpriteRenderer Spr(GameObject parent, string path, int order = 0)
		{
			SpriteRenderer r = Add<SpriteRenderer>(Make(parent, path));
			r.sprite = Blank;
			r.sortingOrder = order;
			return r;
		}

		static readonly Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();
		public static AudioClip Clip(string name, float seconds = 0.2f)
		{
			AudioClip c;
			if (!clips.TryGetValue(name, out c) || c == null)
				clips[name] = c = AudioClip.Create(name, (int)(44100 * seconds), 1, 44100, false);
			return c;
		}
	}
}
