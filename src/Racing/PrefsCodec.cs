using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Racing
{
/// <summary>
/// Turns the values that GameSettings keeps in PlayerPrefs into strings and back; a missing or
/// unparseable string gives the fallback.
/// </summary>
public static class PrefsCodec
{
	// 리스트 항목 끝
	const char END = ';';
	const char ESCAPE = '\\';

	public static int Parse(string value, int fallback)
	{
		int _result;
		if(int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out _result))
			return _result;

		return fallback;
	}

	public static float Parse(string value, float fallback)
	{
		float _result;
		if(float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _result))
			return _result;

		return fallback;
	}

	public static string Parse(string value, string fallback)
	{
		if(string.IsNullOrEmpty(value))
			return fallback;

		return value;
	}

	/// <summary>
	/// Every item ends with ';', and '\' escapes the next character, so any item round-trips.
	/// </summary>
	public static List<string> ParseList(string value)
	{
		List<string> _list = new List<string>();
		if(string.IsNullOrEmpty(value))
			return _list;

		StringBuilder _item = new StringBuilder();
		for(int i = 0; i < value.Length; i++)
		{
			char c = value[i];
			if(c == ESCAPE && i + 1 < value.Length)
			{
				i++;
				_item.Append(value[i]);
			}
			else if(c == END)
			{
				_list.Add(_item.ToString());
				_item.Length = 0;
			}
			else
			{
				_item.Append(c);
			}
		}
		return _list;
	}

	public static string Format(int value)
	{
		return value.ToString(CultureInfo.InvariantCulture);
	}

	public static string Format(float value)
	{
		return value.ToString("R", CultureInfo.InvariantCulture);
	}

	public static string Format(string value)
	{
		return value ?? string.Empty;
	}

	public static string Format(List<string> value)
	{
		StringBuilder _result = new StringBuilder();
		foreach(string _item in value)
		{
			foreach(char c in _item)
			{
				if(c == END || c == ESCAPE)
					_result.Append(ESCAPE);
				_result.Append(c);
			}
			_result.Append(END);
		}
		return _result.ToString();
	}
}
}
