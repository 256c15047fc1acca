namespace Racing
{
public static class IndexMath
{
	/// <summary>
	/// Wraps value into 0 .. count-1, so stepping past either end comes round to the other.
	/// </summary>
	public static int Wrap(int value, int count)
	{
		return ((value % count) + count) % count;
	}
}
}
