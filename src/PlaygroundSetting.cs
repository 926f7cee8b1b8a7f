using System;
using UnityEngine;

// The board's grid and the screen areas around it, in world units, for the scene it is placed in.
// Row 0 is the top row, column 0 the left one; positionLeftTop is the grid's left-top corner.
// The play area is the grid; its bottom line is where balls are launched and return to. The full
// area (inside the cages) is the grid and one more row below it. From the bottom of the screen:
// bottom bar, full area, top bar, and the ads area takes the rest up to the top of the screen.
public class PlaygroundSetting : MonoBehaviour
{
	public int countOfColumns = 7;
	public int countOfRows = 9;
	// 0: fitted to the camera (which also sets positionLeftTop); otherwise both are used as set.
	public float lengthOfCell = 0f;
	public Vector2 positionLeftTop;

	// Heights of the bars, and the least for the ads area, as parts of the camera's height.
	const float RATIO_TOP = 0.07f;
	const float RATIO_BOTTOM = 0.07f;
	const float RATIO_ADS = 0.06f;

	public Bounds boundFullArea { get; private set; }
	public Bounds boundPlayArea { get; private set; }
	public Bounds boundTopArea { get; private set; }
	public Bounds boundBottomArea { get; private set; }
	public Bounds boundAdsArea { get; private set; }
	public Bounds boundInitShoot { get; private set; }

	void Awake()
	{
		GameDirector.Instance.playgroundSetting = this;
		if (lengthOfCell <= 0) {
			FitToCamera();
		} else {
			UpdateBounds();
		}
	}

	// row may be -1 (above the grid) up to countOfRows (the launch row below it).
	public Bounds getBoundsCell(int row, int col)
	{
		return new Bounds(new Vector3(positionLeftTop.x + (col + 0.5f) * lengthOfCell, getBoundsCellY(row)), new Vector3(lengthOfCell, lengthOfCell));
	}

	public float getBoundsCellY(int row)
	{
		return positionLeftTop.y - (row + 0.5f) * lengthOfCell;
	}

	// A new grid size is fitted to the camera again.
	public void setColumns(int columns)
	{
		countOfColumns = columns;
		FitToCamera();
		GameDirector.Instance.OnSettingChanged(EventArgs.Empty);
	}

	public void setRows(int rows)
	{
		countOfRows = rows;
		FitToCamera();
		GameDirector.Instance.OnSettingChanged(EventArgs.Empty);
	}

	public void setLengthOfCell(float length)
	{
		lengthOfCell = length;
		UpdateBounds();
		GameDirector.Instance.OnSettingChanged(EventArgs.Empty);
	}

	public void setPositionLeftTopX(float x)
	{
		positionLeftTop.x = x;
		UpdateBounds();
		GameDirector.Instance.OnSettingChanged(EventArgs.Empty);
	}

	public void setPositionLeftTopY(float y)
	{
		positionLeftTop.y = y;
		UpdateBounds();
		GameDirector.Instance.OnSettingChanged(EventArgs.Empty);
	}

	// The widest cells that fit, the grid centred and standing on the bottom bar.
	void FitToCamera()
	{
		Vector2 lb, rt;
		GetScreenWorld(out lb, out rt);
		float width = rt.x - lb.x;
		float height = rt.y - lb.y;
		lengthOfCell = Mathf.Min(width / countOfColumns, height * (1f - RATIO_TOP - RATIO_BOTTOM - RATIO_ADS) / (countOfRows + 1));
		positionLeftTop = new Vector2((lb.x + rt.x) / 2 - lengthOfCell * countOfColumns / 2, lb.y + height * RATIO_BOTTOM + lengthOfCell * (countOfRows + 1));
		UpdateBounds();
	}

	void UpdateBounds()
	{
		Vector2 lb, rt;
		GetScreenWorld(out lb, out rt);
		float height = rt.y - lb.y;
		float left = positionLeftTop.x;
		float right = left + lengthOfCell * countOfColumns;
		float top = positionLeftTop.y;
		float bottomOfGrid = top - lengthOfCell * countOfRows;
		float bottom = bottomOfGrid - lengthOfCell;
		float topOfBar = top + height * RATIO_TOP;

		boundPlayArea = MakeBounds(left, bottomOfGrid, right, top);
		boundFullArea = MakeBounds(left, bottom, right, top);
		boundInitShoot = new Bounds(new Vector3((left + right) / 2, bottomOfGrid), new Vector3(lengthOfCell, lengthOfCell));
		boundBottomArea = MakeBounds(left, bottom - height * RATIO_BOTTOM, right, bottom);
		boundTopArea = MakeBounds(left, top, right, topOfBar);
		boundAdsArea = MakeBounds(left, topOfBar, right, Mathf.Max(topOfBar, rt.y));
	}

	static Bounds MakeBounds(float minX, float minY, float maxX, float maxY)
	{
		return new Bounds(new Vector3((minX + maxX) / 2, (minY + maxY) / 2), new Vector3(maxX - minX, maxY - minY));
	}

	// The world corners of the screen; without a camera, Unity's default orthographic size 5 at
	// the origin.
	static void GetScreenWorld(out Vector2 lb, out Vector2 rt)
	{
		Camera cam = Camera.main;
		if (cam != null) {
			lb = cam.ScreenToWorldPoint(new Vector3(0, 0, 0));
			rt = cam.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));
		} else {
			float halfWidth = 5f * Screen.width / Screen.height;
			lb = new Vector2(-halfWidth, -5f);
			rt = new Vector2(halfWidth, 5f);
		}
	}
}
