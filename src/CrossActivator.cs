using UnityEngine;

/// <summary>
/// Forwards the cross flag to the board when it changes
/// </summary>
public class CrossActivator : MonoBehaviour {

    bool _crossActive;
    public bool crossActive;
    
	void Update () {
        if (crossActive != _crossActive)
        {
            Board.instance.cardCross = crossActive;
        }
        _crossActive = crossActive;
	}
}
