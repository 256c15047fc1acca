using System;
using System.Collections.Generic;
using UnityEngine;

namespace Racing
{
	/// <summary>
	/// Static store of player settings and progress, backed by PlayerPrefs.
	/// </summary>
	public static class GameSettings
	{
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

		static GameSettings()
		{
			GameSettings.MusicVolume = 1f;
			GameSettings.SoundVolume = 1f;
			GameSettings.IsFirstLaunch = true;
			GameSettings.SecondaryOption = false;
			GameSettings.Coins = 750;
			GameSettings.SelectedVehicle = "moto4";
			GameSettings.PlayerName = "Player";
			GameSettings.PrimaryOption = true;
			GameSettings.Level = 0;
			GameSettings.Experience = 0;
			GameSettings.SelectedIndex = -1;
			GameSettings.TotalDistance = 0;
			GameSettings.Wins = 0;
			GameSettings.UnlockedVehicles = new List<string>();
			GameSettings.OwnedItems = new List<string>();
			// Load overwrites every default assigned above, including both lists; the assignments
			// only cover the time before Load and values it cannot parse.
			GameSettings.Load();
			// The starting bike stays unlocked even if stored data omits it, so the default
			// selection is always usable.
			bool flag = !GameSettings.UnlockedVehicles.Contains("moto4");
			if (flag)
			{
				GameSettings.UnlockedVehicles.Add("moto4");
			}
		}

		/// <summary>
		/// Touching the class runs the static constructor, which performs the load; the body is
		/// empty on purpose.
		/// </summary>
		public static void Initialize()
		{
		}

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
		/// Writes every value as a string, then flushes preferences to disk so a crash afterwards
		/// keeps them.
		/// </summary>
		public static void Save()
		{
			GameSettings.WriteToPrefs();
			PlayerPrefs.Save();
		}

		/// <summary>
		/// Changes memory only and leaves PrimaryOption and SecondaryOption as they are; call Save
		/// to persist the reset.
		/// </summary>
		public static void ResetToDefaults()
		{
			GameSettings.MusicVolume = 1f;
			GameSettings.SoundVolume = 1f;
			GameSettings.IsFirstLaunch = true;
			GameSettings.Coins = 750;
			GameSettings.SelectedVehicle = "moto4";
			GameSettings.PlayerName = "Player";
			GameSettings.Level = 0;
			GameSettings.Experience = 0;
			GameSettings.SelectedIndex = -1;
			GameSettings.TotalDistance = 0;
			GameSettings.Wins = 0;
			GameSettings.UnlockedVehicles = new List<string>();
			GameSettings.OwnedItems = new List<string>();
			// The list was just created empty, so this always adds the starting bike.
			bool flag = !GameSettings.UnlockedVehicles.Contains("moto4");
			if (flag)
			{
				GameSettings.UnlockedVehicles.Add("moto4");
			}
		}

		private static void Load()
		{
			GameSettings.LoadFromPrefs();
		}

		/// <summary>
		/// Every value, including numbers, is stored as a string and parsed with a fallback equal
		/// to its default.
		/// </summary>
		private static void LoadFromPrefs()
		{
			string @string = PlayerPrefs.GetString("1");
			// Value is read but never applied; version 25 matches what WriteToPrefs stores.
			int num = PrefsCodec.Parse(@string, 25);
			string string2 = PlayerPrefs.GetString("3");
			GameSettings.MusicVolume = PrefsCodec.Parse(string2, 1f);
			string string3 = PlayerPrefs.GetString("4");
			GameSettings.SoundVolume = PrefsCodec.Parse(string3, 1f);
			string string4 = PlayerPrefs.GetString("6");
			GameSettings.UnlockedVehicles = PrefsCodec.ParseList(string4);
			string string5 = PlayerPrefs.GetString("7");
			GameSettings.OwnedItems = PrefsCodec.ParseList(string5);
			string string6 = PlayerPrefs.GetString("8");
			GameSettings.SelectedVehicle = PrefsCodec.Parse(string6, "moto4");
			string string7 = PlayerPrefs.GetString("9");
			GameSettings.PlayerName = PrefsCodec.Parse(string7, "Player");
			string string8 = PlayerPrefs.GetString("5");
			GameSettings.Coins = PrefsCodec.Parse(string8, 750);
			string string9 = PlayerPrefs.GetString("11");
			GameSettings.Level = PrefsCodec.Parse(string9, 0);
			string string10 = PlayerPrefs.GetString("13");
			GameSettings.Experience = PrefsCodec.Parse(string10, 0);
			string string11 = PlayerPrefs.GetString("12");
			GameSettings.SelectedIndex = PrefsCodec.Parse(string11, -1);
			string string15 = PlayerPrefs.GetString("15");
			GameSettings.TotalDistance = PrefsCodec.Parse(string15, 0);
			string string16 = PlayerPrefs.GetString("16");
			GameSettings.Wins = PrefsCodec.Parse(string16, 0);
			string string12 = PlayerPrefs.GetString("2");
			// Missing or unparseable entries fall back to 1, so a fresh install reports a first
			// launch.
			int num2 = PrefsCodec.Parse(string12, 1);
			GameSettings.IsFirstLaunch = num2 == 1;
			string string13 = PlayerPrefs.GetString("14");
			int num3 = PrefsCodec.Parse(string13, 0);
			GameSettings.SecondaryOption = num3 == 1;
			// Default 1 keeps PrimaryOption on when nothing was stored, matching
			// DefaultPrimaryOption.
			string string14 = PlayerPrefs.GetString("10");
			int num4 = PrefsCodec.Parse(string14, 1);
			GameSettings.PrimaryOption = num4 == 1;
		}

		/// <summary>
		/// Key strings here must stay equal to those in LoadFromPrefs; changing one orphans stored
		/// data.
		/// </summary>
		private static void WriteToPrefs()
		{
			string value = PrefsCodec.Format(25);
			PlayerPrefs.SetString("1", value);
			string value2 = PrefsCodec.Format(GameSettings.MusicVolume);
			PlayerPrefs.SetString("3", value2);
			string value3 = PrefsCodec.Format(GameSettings.SoundVolume);
			PlayerPrefs.SetString("4", value3);
			string value4 = PrefsCodec.Format(GameSettings.UnlockedVehicles);
			PlayerPrefs.SetString("6", value4);
			string value5 = PrefsCodec.Format(GameSettings.OwnedItems);
			PlayerPrefs.SetString("7", value5);
			string value6 = PrefsCodec.Format(GameSettings.SelectedVehicle);
			PlayerPrefs.SetString("8", value6);
			string value7 = PrefsCodec.Format(GameSettings.PlayerName);
			PlayerPrefs.SetString("9", value7);
			string value8 = PrefsCodec.Format(GameSettings.Coins);
			PlayerPrefs.SetString("5", value8);
			string value9 = PrefsCodec.Format(GameSettings.Level);
			PlayerPrefs.SetString("11", value9);
			string value10 = PrefsCodec.Format(GameSettings.Experience);
			PlayerPrefs.SetString("13", value10);
			string value11 = PrefsCodec.Format(GameSettings.SelectedIndex);
			PlayerPrefs.SetString("12", value11);
			string value15 = PrefsCodec.Format(GameSettings.TotalDistance);
			PlayerPrefs.SetString("15", value15);
			string value16 = PrefsCodec.Format(GameSettings.Wins);
			PlayerPrefs.SetString("16", value16);
			// Saving always stores 0 here, so any launch after the first save is no longer treated
			// as the first, whatever IsFirstLaunch holds in memory.
			string value12 = PrefsCodec.Format(0);
			PlayerPrefs.SetString("2", value12);
			// Booleans are stored as 1 or 0; on load only exactly 1 reads as true.
			string value13 = PrefsCodec.Format(GameSettings.SecondaryOption ? 1 : 0);
			PlayerPrefs.SetString("14", value13);
			string value14 = PrefsCodec.Format(GameSettings.PrimaryOption ? 1 : 0);
			PlayerPrefs.SetString("10", value14);
		}
	}
}
