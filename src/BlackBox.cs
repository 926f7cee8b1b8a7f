/*
 * Gives per-stage spawn probabilities for bricks, extra brick counts and the hole item; the
 * thresholds and rates are public fields so they can be tuned on the component.
 */
using UnityEngine;

public class BlackBox : MonoBehaviour 
{
	public int SPAWN_BRICK_BOUND_LOW = 100;
	public float SPAWN_BRICK_PROB_LOW = 0.55f;
	public int SPAWN_BRICK_BOUND_HIGH = 200;
	public float SPAWN_BRICK_PROB_HIGH = 0.8f;

	public int SPAWN_BRICKX15_BOUND = 30;
	public float SPAWN_BRICKX15_PROB = 0.33f;

	public int SPAWN_BRICKX2_BOUND = 30;
	public float SPAWN_BRICKX2_PROB = 0.33f;

	public int SPAWN_ITEM_HOLE_BOUND = 100;
	public float SPAWN_ITEM_HOLE_PROB_LOW_LEVEL = 0.15f;
	public float SPAWN_ITEM_HOLE_PROB_HIGH_LEVEL = 0.1f;

	public float GetSpawnBrick( int stage )
	{
		float ratio = SPAWN_BRICK_PROB_LOW;
		if( stage <= SPAWN_BRICK_BOUND_LOW )
		{
			ratio = SPAWN_BRICK_PROB_LOW;
		}
		else if( stage >= SPAWN_BRICK_BOUND_HIGH )
		{
			ratio = SPAWN_BRICK_PROB_HIGH;
		}
		else
		{
			// With the default fields, the rate between the bounds follows the line through (100,
			// 0.55) and (200, 0.8). The slope is 0.25 / 100 = 0.0025 and the intercept is (110 -
			// 80) / 100 = 0.3, so stage 150 gives 0.675.
			float slope = (SPAWN_BRICK_PROB_HIGH - SPAWN_BRICK_PROB_LOW) / (SPAWN_BRICK_BOUND_HIGH - SPAWN_BRICK_BOUND_LOW);
			float inter = (SPAWN_BRICK_BOUND_HIGH*SPAWN_BRICK_PROB_LOW - SPAWN_BRICK_BOUND_LOW*SPAWN_BRICK_PROB_HIGH)/ (SPAWN_BRICK_BOUND_HIGH - SPAWN_BRICK_BOUND_LOW);
			ratio = slope * stage + inter;
		}
		return ratio;
	}
	public float GetSpawnBrickCountX15( int stage )
	{
		float ratio = SPAWN_BRICKX15_PROB;
		if( stage >= SPAWN_BRICKX15_BOUND )
		{
			ratio = SPAWN_BRICKX15_PROB;
		}
		else
		{
			// Below the bound the rate rises linearly from 0 at stage 0, e.g. 0.33 / 30 * 15 =
			// 0.165 at stage 15; the X2 method uses the same ramp.
			float slope = (SPAWN_BRICKX15_PROB / (SPAWN_BRICKX15_BOUND));
			ratio = slope * stage;
		}
		return ratio;
	}
	public float GetSpawnBrickCountX2( int stage )
	{
		float ratio = SPAWN_BRICKX2_PROB;
		if( stage >= SPAWN_BRICKX2_BOUND )
		{
			ratio = SPAWN_BRICKX2_PROB;
		}
		else
		{
			float slope = (SPAWN_BRICKX2_PROB / (SPAWN_BRICKX2_BOUND));
			ratio = slope * stage;
		}
		return ratio;
	}
	public float GetSpawnItemHole( int stage )
	{
		float ratio = SPAWN_ITEM_HOLE_PROB_LOW_LEVEL;

		// A step, not a ramp: 0.15 below stage 100 and 0.1 from stage 100 on.
		if( stage >= SPAWN_ITEM_HOLE_BOUND )
		{
			ratio = SPAWN_ITEM_HOLE_PROB_HIGH_LEVEL;
		}
		return ratio;
	}
	void Start()
	{
		Test();
	}
	void OnValidate()
	{
		Test();
	}
	public void Test()
	{
	}
}
