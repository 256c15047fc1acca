using UnityEngine;

namespace Racing
{
/// <summary>
/// One bike of the CarRepository: its name (귤) and its prefab.
/// </summary>
[System.Serializable]
public class CarEntry
{
	public string 귤;
	public GameObject prefab;
}
}
