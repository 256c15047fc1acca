using System.Collections.Generic;
using System.Text;

namespace Racing
{
/// <summary>
/// The player's data as the bytes of a cloud save: pairs of a GameSettings key and its value,
/// written with 길.
/// </summary>
public static class 긡
{
	public static byte[] 궼()
	{
		List<string> _values = new List<string>();
		_values.Add(GameSettings.KeyMusicVolume);
		_values.Add(길.귤(GameSettings.MusicVolume));
		_values.Add(GameSettings.KeySoundVolume);
		_values.Add(길.귤(GameSettings.SoundVolume));
		_values.Add(GameSettings.KeyCoins);
		_values.Add(길.귤(GameSettings.Coins));
		_values.Add(GameSettings.KeyUnlockedVehicles);
		_values.Add(길.귤(GameSettings.UnlockedVehicles));
		_values.Add(GameSettings.KeyOwnedItems);
		_values.Add(길.귤(GameSettings.OwnedItems));
		_values.Add(GameSettings.KeySelectedVehicle);
		_values.Add(길.귤(GameSettings.SelectedVehicle));
		_values.Add(GameSettings.KeyPlayerName);
		_values.Add(길.귤(GameSettings.PlayerName));
		_values.Add(GameSettings.KeyPrimaryOption);
		_values.Add(길.귤(GameSettings.PrimaryOption ? 1 : 0));
		_values.Add(GameSettings.KeySecondaryOption);
		_values.Add(길.귤(GameSettings.SecondaryOption ? 1 : 0));
		_values.Add(GameSettings.KeyLevel);
		_values.Add(길.귤(GameSettings.Level));
		_values.Add(GameSettings.KeyExperience);
		_values.Add(길.귤(GameSettings.Experience));
		_values.Add(GameSettings.KeyTotalDistance);
		_values.Add(길.귤(GameSettings.TotalDistance));
		_values.Add(GameSettings.KeyWins);
		_values.Add(길.귤(GameSettings.Wins));
		return Encoding.UTF8.GetBytes(길.귤(_values));
	}

	/// <summary>
	/// A value missing from the bytes keeps what the player has; the result is saved at once.
	/// </summary>
	public static void 귤(byte[] data)
	{
		List<string> _values = 길.금(Encoding.UTF8.GetString(data));
		Dictionary<string, string> _map = new Dictionary<string, string>();
		for(int i = 0; i + 1 < _values.Count; i += 2)
		{
			_map[_values[i]] = _values[i + 1];
		}

		GameSettings.MusicVolume = 길.귤(긡.Get(_map, GameSettings.KeyMusicVolume), GameSettings.MusicVolume);
		GameSettings.SoundVolume = 길.귤(긡.Get(_map, GameSettings.KeySoundVolume), GameSettings.SoundVolume);
		GameSettings.Coins = 길.귤(긡.Get(_map, GameSettings.KeyCoins), GameSettings.Coins);
		if(_map.ContainsKey(GameSettings.KeyUnlockedVehicles))
			GameSettings.UnlockedVehicles = 길.금(_map[GameSettings.KeyUnlockedVehicles]);
		if(_map.ContainsKey(GameSettings.KeyOwnedItems))
			GameSettings.OwnedItems = 길.금(_map[GameSettings.KeyOwnedItems]);
		GameSettings.SelectedVehicle = 길.귤(긡.Get(_map, GameSettings.KeySelectedVehicle), GameSettings.SelectedVehicle);
		GameSettings.PlayerName = 길.귤(긡.Get(_map, GameSettings.KeyPlayerName), GameSettings.PlayerName);
		GameSettings.PrimaryOption = 길.귤(긡.Get(_map, GameSettings.KeyPrimaryOption), GameSettings.PrimaryOption ? 1 : 0) == 1;
		GameSettings.SecondaryOption = 길.귤(긡.Get(_map, GameSettings.KeySecondaryOption), GameSettings.SecondaryOption ? 1 : 0) == 1;
		GameSettings.Level = 길.귤(긡.Get(_map, GameSettings.KeyLevel), GameSettings.Level);
		GameSettings.Experience = 길.귤(긡.Get(_map, GameSettings.KeyExperience), GameSettings.Experience);
		GameSettings.TotalDistance = 길.귤(긡.Get(_map, GameSettings.KeyTotalDistance), GameSettings.TotalDistance);
		GameSettings.Wins = 길.귤(긡.Get(_map, GameSettings.KeyWins), GameSettings.Wins);

		GameSettings.Save();
	}

	static string Get(Dictionary<string, string> map, string key)
	{
		string _value;
		map.TryGetValue(key, out _value);
		return _value;
	}
}
}
