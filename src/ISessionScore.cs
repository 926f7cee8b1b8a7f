// A game session's score: set up with InitScore, run between StartSession and EndSession; rounds are
// kept by RecordRound and dropped by RestoreRound (undo).
public interface ISessionScore
{
	void InitScore(int initScore);
	void StartSession();
	void RecordRound();
	void RestoreRound();
	void ReportScore(int score);
	void EndSession();
	int GetSessionScore();
	int GetStartScore();
	int GetScore();
}
