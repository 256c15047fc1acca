using UnityEngine;

public class GuiEventForwarder : MonoBehaviour {

    public event System.Action<bool> Pressed;

    // Use this for initialization
    void Start ()
    {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    /// <summary>
    /// Relays the press state to listeners; nothing happens when none are attached.
    /// </summary>
    void OnPress(bool pressed)
    {
        if (Pressed != null)
        {
            Pressed(pressed);
        }
    }
}
