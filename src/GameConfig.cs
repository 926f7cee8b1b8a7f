public static class GameConfig
{
	// Ball ids of the balls sold in the shop (BallsManager.FillBallInfo).
	public enum BallId
	{
		BOUNCE = 6,
		LASER = 12,
		NANO = 19,
		POWER = 26,
		TRIPLE = 30
	}
}
