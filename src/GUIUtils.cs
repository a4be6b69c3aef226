/*
 * Shared enums for car categories, fades, menu states, race modes, race status and sounds, each
 * with explicit integer values.
 */
using System;
using UnityScript.Lang;

[Serializable]
public enum CarCategory
{
	Monster_Trucks = 0,
	Rat_Buggies = 1,
	Heavy_Trucks = 2,
	Busses = 3,
}

[Serializable]
public enum FadeDirection
{
	IN = 0,
	OUT = 1,
	OFF = 2,
}

[Serializable]
public enum GuiFade
{
	IN = 0,
	OUT = 1,
	STAY = 2,
}

[Serializable]
public enum MenuState
{
	/// <summary>
	/// Values are set explicitly, so each state's stored integer stays fixed if members are
	/// reordered.
	/// </summary>
	CROSSOVER_LOADING_SCREEN = 10,
	PUBLISHER_SPLASH = 20,
	MAIN = 100,
	OPTIONS = 110,
	INSTRUCTIONS = 120,
	CREDITS = 130,
	GAME = 140,
	CUP_SELECTION = 150,
	CAR_SELECTION = 160,
	RESET_ARCHIVEMENTS = 170,
	RACE_OVER = 180,
	NO_ACTION = 190,
	PAUSE = 200,
	FREEDRIVE = 210,
	FREEDRIVE_LOCKED = 220,
	PIRACY = 500,
	LEVEL_DOWNLOAD_FAILURE = 510,
}

[Serializable]
public enum RaceMode
{
	/// <summary>
	/// CUP and FREEDRIVE share a name with MenuState.FREEDRIVE, but they belong to separate enums
	/// with separate values.
	/// </summary>
	CUP = 10,
	FREEDRIVE = 20,
}

[Serializable]
public enum RaceStatus
{
	MENU = 10,
	COUNTDOWN = 20,
	STARTED = 30,
	FINISHED = 40,
	PAUSED = 50,
}

[Serializable]
public enum Sounds
{
	/// <summary>
	/// Numbering starts at 4, so casting an integer below 4 yields no named sound.
	/// </summary>
	Sirene = 4,
	Checkpoint = 5,
	Race_won = 6,
	Button_Hover = 7,
	Button_Click = 8,
	Typewriter = 9,
	Warning = 10,
	Karate_Ya = 11,
	StampHit = 12,
	Cash_Register = 13,
	Race_won2 = 14,
}
