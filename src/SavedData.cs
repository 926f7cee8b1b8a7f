using System;
using System.Collections.Generic;
using UnityEngine;

public interface ISavedGame
{
	SavedData CaptureGame();
	bool RestoreGame(SavedData data);
}

// A snapshot of a game as JSON of its public fields.
[Serializable]
public abstract class SavedData
{
	public string ToJson()
	{
		return JsonUtility.ToJson(this);
	}

	public static T FromJson<T>(string json) where T : SavedData
	{
		return JsonUtility.FromJson<T>(json);
	}
}

// One unit of the board: a brick ("brick", or the corner shapes "brick_lb/lt/rb/rt") or an "item"
// whose tag is in item. x is the row, y the column; clr is "r#g#b#a", each 0-255.
[Serializable]
public class GameUnit
{
	public string type;
	public string x;
	public string y;
	public string duration;
	public string clr;
	public string item;
}

[Serializable]
public class SavedDataABB : SavedData
{
	public int stage;
	public bool isEnableRelay;
	public int countOfRelay;
	// Already includes the doubled balls when isBallDouble; RestoreGame halves it.
	public int countOfBalls;
	public int allBrickCount;
	public int sessionBrickCount;
	public bool isBallDouble;
	public List<GameUnit> gameUnits = new List<GameUnit>();
	public Vector2 shootPos;
	public Vector2 shootDir;
	public bool isShoot;

	public static SavedDataABB FromGameStage(GameStage g)
	{
		SavedDataABB data = FromBricks(g.GetBrickState());
		data.stage = g.stage;
		data.isEnableRelay = g.IsEnableRelay;
		data.countOfRelay = g.countOfRelay;
		data.countOfBalls = g.countOfBalls;
		data.isBallDouble = g.isBallDouble;
		data.shootDir = g.shootingDirection;
		data.isShoot = g.IsShooting();
		return data;
	}

	public static SavedDataABB FromGameStage(GameStage99Balls g)
	{
		SavedDataABB data = FromBricks(g.GetBrickState());
		data.countOfBalls = g.countOfBalls;
		data.isBallDouble = g.isBallDouble;
		data.isShoot = g.IsShooting();
		return data;
	}

	public static SavedDataABB FromGameStage(GameStagestage g)
	{
		SavedDataABB data = FromBricks(g.GetBrickState());
		data.stage = g.stage;
		data.isEnableRelay = g.IsEnableRelay;
		data.countOfBalls = g.countOfBalls;
		data.allBrickCount = g.allBrickCount;
		data.sessionBrickCount = g.sessionBrickCount;
		data.isBallDouble = g.isBallDouble;
		data.shootDir = g.shootingDirection;
		data.isShoot = g.IsShooting();
		return data;
	}

	// The launch point is the guide's start, which is where the current shot left from.
	static SavedDataABB FromBricks(Dictionary<int, GameObject> bricks)
	{
		SavedDataABB data = new SavedDataABB();
		data.shootPos = GameDirector.Instance.touchController.guidePosStartFrom;
		foreach (GameObject obj in bricks.Values) {
			if (obj == null) {
				continue;
			}
			data.gameUnits.Add(ToUnit(obj.GetComponent<GeneralBrick>()));
		}
		return data;
	}

	// Brick.Awake tags every brick root "brick"; the corner shape is the tag of its RenderGroup.
	static GameUnit ToUnit(GeneralBrick brick)
	{
		GameUnit unit = new GameUnit();
		if (brick.tag == "brick") {
			Transform group = brick.transform.Find("RenderGroup");
			unit.type = (group != null && group.tag.StartsWith("brick_")) ? group.tag : "brick";
			unit.item = "";
		} else {
			unit.type = "item";
			unit.item = brick.tag;
		}
		unit.x = brick.x.ToString();
		unit.y = brick.y.ToString();
		unit.duration = brick.duration.ToString();
		Color c = brick.GetBrickColorExtern();
		unit.clr = string.Format("{0}#{1}#{2}#{3}", Mathf.RoundToInt(c.r * 255), Mathf.RoundToInt(c.g * 255), Mathf.RoundToInt(c.b * 255), Mathf.RoundToInt(c.a * 255));
		return unit;
	}
}
