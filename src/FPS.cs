using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// script for debug fps
/// </summary>
public class FPS : MonoBehaviour {

    Text _text;
	float  _frameCount = 0;
	float  _dt = 0;
	float  _fps = 0;
	float  _updateRate = 4.0f;  // 4 updates per sec.
	
	// Use this for initialization
	void Start ()
    {
        _text = GetComponent<Text>();
	}
	
	// Update is called once per frame
	void Update ()
    {
        _frameCount++;
		_dt += Time.unscaledDeltaTime;
		if (_dt > 1.0f/_updateRate)
		{
			_fps = _frameCount / _dt ;
			_frameCount = 0;
			_dt = 0;
            _text.text = string.Format("{0:#.#}",_fps);
		}
	}
}
