/*
 * Turns the player's settings into one flat list of alternating key and value, formatted by
 * PrefsCodec and encoded as UTF-8, and reads such bytes back into GameSettings. ToBytes and
 * Restore must use the same key constants; Restore pairs entries by position, so keys must sit at
 * even indexes.
 */
using System.Collections.Generic;
using System.Text;

namespace Racing
{
/// <summary>
/// The player's data as the bytes of a cloud save: pairs of a GameSettings key and its value,
/// written with PrefsCodec.
/// </summary>
public static class CloudSave
{
	/// <summary>
	/// The two list settings are formatted on their own first and then stored as single values
	/// inside the outer list, so Restore parses them a second time.
	/// </summary>
	public static byte[] ToBytes()
	{
		List<string> _values = new List<string>();
		_values.Add(GameSettings.KeyMusicVolume);
		_values.Add(PrefsCodec.Format(GameSettings.MusicVolume));
		_values.Add(GameSettings.KeySoundVolume);
		_values.Add(PrefsCodec.Format(GameSettings.SoundVolume));
		_values.Add(GameSettings.KeyCoins);
		_values.Add(PrefsCodec.Format(GameSettings.Coins));
		_values.Add(GameSettings.KeyUnlockedVehicles);
		_values.Add(PrefsCodec.Format(GameSettings.UnlockedVehicles));
		_values.Add(GameSettings.KeyOwnedItems);
		_values.Add(PrefsCodec.Format(GameSettings.OwnedItems));
		_values.Add(GameSettings.KeySelectedVehicle);
		_values.Add(PrefsCodec.Format(GameSettings.SelectedVehicle));
		_values.Add(GameSettings.KeyPlayerName);
		_values.Add(PrefsCodec.Format(GameSettings.PlayerName));
		_values.Add(GameSettings.KeyPrimaryOption);
		// Booleans are stored as 1 or 0; Restore treats only 1 as true.
		_values.Add(PrefsCodec.Format(GameSettings.PrimaryOption ? 1 : 0));
		_values.Add(GameSettings.KeySecondaryOption);
		_values.Add(PrefsCodec.Format(GameSettings.SecondaryOption ? 1 : 0));
		_values.Add(GameSettings.KeyLevel);
		_values.Add(PrefsCodec.Format(GameSettings.Level));
		_values.Add(GameSettings.KeyExperience);
		_values.Add(PrefsCodec.Format(GameSettings.Experience));
		_values.Add(GameSettings.KeyTotalDistance);
		_values.Add(PrefsCodec.Format(GameSettings.TotalDistance));
		_values.Add(GameSettings.KeyWins);
		_values.Add(PrefsCodec.Format(GameSettings.Wins));
		return Encoding.UTF8.GetBytes(PrefsCodec.Format(_values));
	}

	/// <summary>
	/// A value missing from the bytes keeps what the player has; the result is saved at once.
	/// </summary>
	public static void Restore(byte[] data)
	{
		// Pairs are read two at a time: [a,1,b,2,c] gives {a:1, b:2}, so an odd trailing entry is
		// dropped. With a repeated key, the later value wins.
		List<string> _values = PrefsCodec.ParseList(Encoding.UTF8.GetString(data));
		Dictionary<string, string> _map = new Dictionary<string, string>();
		for(int i = 0; i + 1 < _values.Count; i += 2)
		{
			_map[_values[i]] = _values[i + 1];
		}

		// Each setting's current value is the fallback, so a missing or unreadable entry leaves it
		// unchanged.
		GameSettings.MusicVolume = PrefsCodec.Parse(CloudSave.Get(_map, GameSettings.KeyMusicVolume), GameSettings.MusicVolume);
		GameSettings.SoundVolume = PrefsCodec.Parse(CloudSave.Get(_map, GameSettings.KeySoundVolume), GameSettings.SoundVolume);
		GameSettings.Coins = PrefsCodec.Parse(CloudSave.Get(_map, GameSettings.KeyCoins), GameSettings.Coins);
		// The list settings are guarded by ContainsKey instead of a fallback, so an absent key
		// leaves the current list in place.
		if(_map.ContainsKey(GameSettings.KeyUnlockedVehicles))
			GameSettings.UnlockedVehicles = PrefsCodec.ParseList(_map[GameSettings.KeyUnlockedVehicles]);
		if(_map.ContainsKey(GameSettings.KeyOwnedItems))
			GameSettings.OwnedItems = PrefsCodec.ParseList(_map[GameSettings.KeyOwnedItems]);
		GameSettings.SelectedVehicle = PrefsCodec.Parse(CloudSave.Get(_map, GameSettings.KeySelectedVehicle), GameSettings.SelectedVehicle);
		GameSettings.PlayerName = PrefsCodec.Parse(CloudSave.Get(_map, GameSettings.KeyPlayerName), GameSettings.PlayerName);
		// Any stored number other than 1 makes the option false.
		GameSettings.PrimaryOption = PrefsCodec.Parse(CloudSave.Get(_map, GameSettings.KeyPrimaryOption), GameSettings.PrimaryOption ? 1 : 0) == 1;
		GameSettings.SecondaryOption = PrefsCodec.Parse(CloudSave.Get(_map, GameSettings.KeySecondaryOption), GameSettings.SecondaryOption ? 1 : 0) == 1;
		GameSettings.Level = PrefsCodec.Parse(CloudSave.Get(_map, GameSettings.KeyLevel), GameSettings.Level);
		GameSettings.Experience = PrefsCodec.Parse(CloudSave.Get(_map, GameSettings.KeyExperience), GameSettings.Experience);
		GameSettings.TotalDistance = PrefsCodec.Parse(CloudSave.Get(_map, GameSettings.KeyTotalDistance), GameSettings.TotalDistance);
		GameSettings.Wins = PrefsCodec.Parse(CloudSave.Get(_map, GameSettings.KeyWins), GameSettings.Wins);

		// Saved once, after every field has been assigned.
		GameSettings.Save();
	}

	/// <summary>
	/// Returns null for a missing key, because TryGetValue leaves the out value at its default.
	/// </summary>
	static string Get(Dictionary<string, string> map, string key)
	{
		string _value;
		map.TryGetValue(key, out _value);
		return _value;
	}
}
}
