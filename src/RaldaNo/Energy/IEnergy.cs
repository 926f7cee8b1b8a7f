using System;

namespace RaldaNo.Energy
{
	public interface IEnergy
	{
		int GetRemain();
		bool Consume(int amount);
		bool Fill(int amount);
		int UpdateAutoFill();
		event EventHandler AutoFillFull;
	}
}
