using UnityEngine;

/// <summary>
/// Sound indexes for SoundManager.PlaySound, named by game event.
/// </summary>
public class SoundType {
	public const int COUNTDOWN_3 = 0;
	public const int COUNTDOWN_2 = 1;
	public const int COUNTDOWN_1 = 2;
	public const int COUNTDOWN_RACE = 3;
	public const int FINISH_WIN = (int)Sounds.Race_won;
	public const int FINISH_LOSE = (int)Sounds.Sirene;
	public const int BONUS_UNLOCKED = (int)Sounds.Race_won2;
	public const int BONUS_CAR_BOUGHT = (int)Sounds.Cash_Register;
}
