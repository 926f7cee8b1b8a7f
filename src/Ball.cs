public static class Ball
{
	// How a ball is got (BallsManager.BallInfo.getWay); FACEBOOK is WAY_FB_LIKE.
	public enum Way
	{
		FACEBOOK = 1,
		IAP
	}
}
