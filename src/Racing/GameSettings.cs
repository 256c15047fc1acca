/*
 * Holds player settings and progress as static state, loaded from Unity PlayerPrefs the first time
 * any member is touched and written back only by Save. The static constructor sets defaults, calls
 * Load, which reads every value through PrefsCodec, and then makes sure the default vehicle is
 * unlocked. Properties are plain pass-throughs over private fields, so edits stay in memory until
 * Save runs WriteToPrefs and then PlayerPrefs.Save. Each value is stored under one of the string
 * key constants, which the read and write paths share, and the bool settings are stored as the
 * ints 1 or 0.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Racing
{
	public static class GameSettings
	{
		/// <summary>
		/// Every key constant is both read in LoadFromPrefs and written in WriteToPrefs; if two
		/// keys shared one string, the later write would overwrite the earlier one.
		/// </summary>
		public const string KeyVersion = "1";

		public const string KeyFirstLaunch = "2";

		public const string KeyMusicVolume = "3";

		public const string KeySoundVolume = "4";

		public const string KeyCoins = "5";

		public const string KeyUnlockedVehicles = "6";

		public const string KeyOwnedItems = "7";

		public const string KeySelectedVehicle = "8";

		public const string KeyPlayerName = "9";

		public const string KeyPrimaryOption = "10";

		public const string KeyLevel = "11";

		public const string KeySelectedIndex = "12";

		public const string KeyExperience = "13";

		public const string KeySecondaryOption = "14";

		public const string KeyTotalDistance = "15";

		public const string KeyWins = "16";

		/// <summary>
		/// These defaults are applied in the static constructor and ResetToDefaults, and the same
		/// values are passed as fallbacks in LoadFromPrefs.
		/// </summary>
		public const float DefaultMusicVolume = 1f;

		public const float DefaultSoundVolume = 1f;

		public const bool DefaultFirstLaunch = true;

		public const bool DefaultPrimaryOption = true;

		public const bool DefaultSecondaryOption = false;

		public const int DefaultCoins = 750;

		public const string DefaultVehicle = "moto4";

		public const string DefaultPlayerName = "Player";

		public const int DefaultSelectedIndex = -1;

		private static float musicVolume;

		private static float soundVolume;

		/// <summary>
		/// Both lists are handed out by reference through their properties, so a caller's Add or
		/// Remove changes what the next Save writes.
		/// </summary>
		private static List<string> unlockedVehicles;

		private static List<string> ownedItems;

		private static string selectedVehicle;

		private static string playerName;

		private static int coins;

		private static int level;

		private static int experience;

		private static int selectedIndex;

		private static int totalDistance;

		private static int wins;

		private static bool isFirstLaunch;

		private static bool secondaryOption;

		private static bool primaryOption;

		/// <summary>
		/// Runs once, before the first access to any static member of this class.
		/// </summary>
		static GameSettings()
		{
			// Load below assigns every one of these fields again, so these values are replaced by
			// whatever Load produces.
			GameSettings.MusicVolume = GameSettings.DefaultMusicVolume;
			GameSettings.SoundVolume = GameSettings.DefaultSoundVolume;
			GameSettings.IsFirstLaunch = GameSettings.DefaultFirstLaunch;
			GameSettings.SecondaryOption = GameSettings.DefaultSecondaryOption;
			GameSettings.Coins = GameSettings.DefaultCoins;
			GameSettings.SelectedVehicle = GameSettings.DefaultVehicle;
			GameSettings.PlayerName = GameSettings.DefaultPlayerName;
			GameSettings.PrimaryOption = GameSettings.DefaultPrimaryOption;
			GameSettings.Level = 0;
			GameSettings.Experience = 0;
			GameSettings.SelectedIndex = GameSettings.DefaultSelectedIndex;
			GameSettings.TotalDistance = 0;
			GameSettings.Wins = 0;
			GameSettings.UnlockedVehicles = new List<string>();
			GameSettings.OwnedItems = new List<string>();
			GameSettings.Load();
			// Runs after Load, so the default vehicle ends up unlocked even when the stored list
			// lacks it.
			if (!GameSettings.UnlockedVehicles.Contains(GameSettings.DefaultVehicle))
			{
				GameSettings.UnlockedVehicles.Add(GameSettings.DefaultVehicle);
			}
		}

		/// <summary>
		/// Has no body; calling it only makes the runtime run the static constructor, and so load
		/// the stored settings, if no other member has been used yet.
		/// </summary>
		public static void Initialize()
		{
		}

		/// <summary>
		/// Like every property below, a plain pass-through with no range check and no saving; a
		/// value such as 1.5 is kept exactly as given.
		/// </summary>
		public static float MusicVolume
		{
			get
			{
				return GameSettings.musicVolume;
			}
			set
			{
				GameSettings.musicVolume = value;
			}
		}

		public static float SoundVolume
		{
			get
			{
				return GameSettings.soundVolume;
			}
			set
			{
				GameSettings.soundVolume = value;
			}
		}

		public static List<string> UnlockedVehicles
		{
			get
			{
				return GameSettings.unlockedVehicles;
			}
			set
			{
				GameSettings.unlockedVehicles = value;
			}
		}

		public static List<string> OwnedItems
		{
			get
			{
				return GameSettings.ownedItems;
			}
			set
			{
				GameSettings.ownedItems = value;
			}
		}

		public static string SelectedVehicle
		{
			get
			{
				return GameSettings.selectedVehicle;
			}
			set
			{
				GameSettings.selectedVehicle = value;
			}
		}

		public static string PlayerName
		{
			get
			{
				return GameSettings.playerName;
			}
			set
			{
				GameSettings.playerName = value;
			}
		}

		/// <summary>
		/// There is no floor at zero: taking 800 from the default 750 leaves -50, which Save writes
		/// as is.
		/// </summary>
		public static int Coins
		{
			get
			{
				return GameSettings.coins;
			}
			set
			{
				GameSettings.coins = value;
			}
		}

		public static int Level
		{
			get
			{
				return GameSettings.level;
			}
			set
			{
				GameSettings.level = value;
			}
		}

		public static int Experience
		{
			get
			{
				return GameSettings.experience;
			}
			set
			{
				GameSettings.experience = value;
			}
		}

		public static int SelectedIndex
		{
			get
			{
				return GameSettings.selectedIndex;
			}
			set
			{
				GameSettings.selectedIndex = value;
			}
		}

		public static int TotalDistance
		{
			get
			{
				return GameSettings.totalDistance;
			}
			set
			{
				GameSettings.totalDistance = value;
			}
		}

		public static int Wins
		{
			get
			{
				return GameSettings.wins;
			}
			set
			{
				GameSettings.wins = value;
			}
		}

		public static bool IsFirstLaunch
		{
			get
			{
				return GameSettings.isFirstLaunch;
			}
			set
			{
				GameSettings.isFirstLaunch = value;
			}
		}

		public static bool SecondaryOption
		{
			get
			{
				return GameSettings.secondaryOption;
			}
			set
			{
				GameSettings.secondaryOption = value;
			}
		}

		public static bool PrimaryOption
		{
			get
			{
				return GameSettings.primaryOption;
			}
			set
			{
				GameSettings.primaryOption = value;
			}
		}

		/// <summary>
		/// Order matters: WriteToPrefs only stages the values in PlayerPrefs, and PlayerPrefs.Save
		/// then writes them to disk.
		/// </summary>
		public static void Save()
		{
			GameSettings.WriteToPrefs();
			PlayerPrefs.Save();
		}

		/// <summary>
		/// Changes only the in-memory values; nothing is stored until Save is called.
		/// </summary>
		public static void ResetToDefaults()
		{
			GameSettings.MusicVolume = GameSettings.DefaultMusicVolume;
			GameSettings.SoundVolume = GameSettings.DefaultSoundVolume;
			GameSettings.IsFirstLaunch = GameSettings.DefaultFirstLaunch;
			GameSettings.Coins = GameSettings.DefaultCoins;
			GameSettings.SelectedVehicle = GameSettings.DefaultVehicle;
			GameSettings.PlayerName = GameSettings.DefaultPlayerName;
			GameSettings.Level = 0;
			GameSettings.Experience = 0;
			GameSettings.SelectedIndex = GameSettings.DefaultSelectedIndex;
			GameSettings.TotalDistance = 0;
			GameSettings.Wins = 0;
			GameSettings.UnlockedVehicles = new List<string>();
			GameSettings.OwnedItems = new List<string>();
			// The list was just replaced by an empty one, so this check always passes and the
			// default vehicle is always added.
			if (!GameSettings.UnlockedVehicles.Contains(GameSettings.DefaultVehicle))
			{
				GameSettings.UnlockedVehicles.Add(GameSettings.DefaultVehicle);
			}
		}

		private static void Load()
		{
			GameSettings.LoadFromPrefs();
		}

		private static void LoadFromPrefs()
		{
			// The version is parsed with 25 as its fallback, the same number WriteToPrefs stores
			// under KeyVersion.
			int version = PrefsCodec.Parse(PlayerPrefs.GetString(GameSettings.KeyVersion), 25);
			// Each Parse call gets a fallback of the target's type, such as a float default here
			// and the int literal 0 for Level, so changing a literal's type changes which parse
			// runs.
			GameSettings.MusicVolume = PrefsCodec.Parse(PlayerPrefs.GetString(GameSettings.KeyMusicVolume), GameSettings.DefaultMusicVolume);
			GameSettings.SoundVolume = PrefsCodec.Parse(PlayerPrefs.GetString(GameSettings.KeySoundVolume), GameSettings.DefaultSoundVolume);
			// The lists take no fallback; whatever ParseList returns replaces the list the static
			// constructor built.
			GameSettings.UnlockedVehicles = PrefsCodec.ParseList(PlayerPrefs.GetString(GameSettings.KeyUnlockedVehicles));
			GameSettings.OwnedItems = PrefsCodec.ParseList(PlayerPrefs.GetString(GameSettings.KeyOwnedItems));
			GameSettings.SelectedVehicle = PrefsCodec.Parse(PlayerPrefs.GetString(GameSettings.KeySelectedVehicle), GameSettings.DefaultVehicle);
			GameSettings.PlayerName = PrefsCodec.Parse(PlayerPrefs.GetString(GameSettings.KeyPlayerName), GameSettings.DefaultPlayerName);
			GameSettings.Coins = PrefsCodec.Parse(PlayerPrefs.GetString(GameSettings.KeyCoins), GameSettings.DefaultCoins);
			GameSettings.Level = PrefsCodec.Parse(PlayerPrefs.GetString(GameSettings.KeyLevel), 0);
			GameSettings.Experience = PrefsCodec.Parse(PlayerPrefs.GetString(GameSettings.KeyExperience), 0);
			GameSettings.SelectedIndex = PrefsCodec.Parse(PlayerPrefs.GetString(GameSettings.KeySelectedIndex), GameSettings.DefaultSelectedIndex);
			GameSettings.TotalDistance = PrefsCodec.Parse(PlayerPrefs.GetString(GameSettings.KeyTotalDistance), 0);
			GameSettings.Wins = PrefsCodec.Parse(PlayerPrefs.GetString(GameSettings.KeyWins), 0);
			// Bools are read as ints and only 1 counts as true; the fallbacks 1, 0 and 1 match
			// DefaultFirstLaunch, DefaultSecondaryOption and DefaultPrimaryOption.
			GameSettings.IsFirstLaunch = PrefsCodec.Parse(PlayerPrefs.GetString(GameSettings.KeyFirstLaunch), 1) == 1;
			GameSettings.SecondaryOption = PrefsCodec.Parse(PlayerPrefs.GetString(GameSettings.KeySecondaryOption), 0) == 1;
			GameSettings.PrimaryOption = PrefsCodec.Parse(PlayerPrefs.GetString(GameSettings.KeyPrimaryOption), 1) == 1;
		}

		/// <summary>
		/// The keys are the constants that LoadFromPrefs reads too; changing one orphans stored
		/// data.
		/// </summary>
		private static void WriteToPrefs()
		{
			// Writes the literal 25, the value LoadFromPrefs also uses as its version fallback.
			PlayerPrefs.SetString(GameSettings.KeyVersion, PrefsCodec.Format(25));
			PlayerPrefs.SetString(GameSettings.KeyMusicVolume, PrefsCodec.Format(GameSettings.MusicVolume));
			PlayerPrefs.SetString(GameSettings.KeySoundVolume, PrefsCodec.Format(GameSettings.SoundVolume));
			// Lists go through a Format overload of their own, which pairs with ParseList on load.
			PlayerPrefs.SetString(GameSettings.KeyUnlockedVehicles, PrefsCodec.Format(GameSettings.UnlockedVehicles));
			PlayerPrefs.SetString(GameSettings.KeyOwnedItems, PrefsCodec.Format(GameSettings.OwnedItems));
			PlayerPrefs.SetString(GameSettings.KeySelectedVehicle, PrefsCodec.Format(GameSettings.SelectedVehicle));
			PlayerPrefs.SetString(GameSettings.KeyPlayerName, PrefsCodec.Format(GameSettings.PlayerName));
			PlayerPrefs.SetString(GameSettings.KeyCoins, PrefsCodec.Format(GameSettings.Coins));
			PlayerPrefs.SetString(GameSettings.KeyLevel, PrefsCodec.Format(GameSettings.Level));
			PlayerPrefs.SetString(GameSettings.KeyExperience, PrefsCodec.Format(GameSettings.Experience));
			PlayerPrefs.SetString(GameSettings.KeySelectedIndex, PrefsCodec.Format(GameSettings.SelectedIndex));
			PlayerPrefs.SetString(GameSettings.KeyTotalDistance, PrefsCodec.Format(GameSettings.TotalDistance));
			PlayerPrefs.SetString(GameSettings.KeyWins, PrefsCodec.Format(GameSettings.Wins));
			// Stores 0 regardless of IsFirstLaunch, while LoadFromPrefs treats only 1 as true.
			PlayerPrefs.SetString(GameSettings.KeyFirstLaunch, PrefsCodec.Format(0));
			// True becomes 1 and false becomes 0, matching the == 1 test in LoadFromPrefs.
			PlayerPrefs.SetString(GameSettings.KeySecondaryOption, PrefsCodec.Format(GameSettings.SecondaryOption ? 1 : 0));
			PlayerPrefs.SetString(GameSettings.KeyPrimaryOption, PrefsCodec.Format(GameSettings.PrimaryOption ? 1 : 0));
		}
	}
}
