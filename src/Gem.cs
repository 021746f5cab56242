/*
 * Runs one gem's animations as a small state machine advanced in Update: a colour change, an
 * arcing swap to a new position, and rising to or sinking from the win height. Each starter method
 * first finishes the running animation at its end pose. The anim setter keeps the Rigidbody
 * kinematic while animating; when an animation other than a win ends, it hands the gem back to
 * physics with a random impulse.
 */
using UnityEngine;

public class Gem : MonoBehaviour
{
	enum AnimType
	{
		NONE,
		ColorChange,
		Swap,
		Win,
		EndWin
	}

	public Mesh meshWhite;
	public Mesh meshRed;
	public Mesh meshGreen;
	public Mesh meshBlue;
	public Mesh meshYellow;
	public float animTime;
	public float maxDistance;

	private Mesh _color;
	private Vector3 _scale;
	private Vector3 _pos;
	private Vector3 _oldPos;
	private MeshFilter _mesh;
	private AnimType _anim;
	private float _animProgress;
	private float _hitStrength = 1.0f;

	/// <summary>
	/// Setting NONE from any state except Win or EndWin frees a kinematic body and shakes it; any
	/// other assignment makes the body kinematic.
	/// </summary>
	AnimType anim
	{
		get { return _anim; }
		set
		{
			var rg = GetComponent<Rigidbody>();
			if (value == AnimType.NONE && _anim != AnimType.EndWin && _anim != AnimType.Win)
			{
				if (rg.isKinematic)
				{
					rg.isKinematic = false;
					shake();
				}
			}
			else
			{
				rg.isKinematic = true;
			}
			_anim = value;
		}
	}

	void Awake()
	{
		_mesh = GetComponent<MeshFilter>();
		_scale = transform.localScale;
	}

	public void changeColor(GemColor color)
	{
		// Snaps the running animation to its final pose before the new one starts.
		_endAnimation();

		switch (color)
		{
			case GemColor.Blue:
				_color = meshBlue;
				break;
			case GemColor.Red:
				_color = meshRed;
				break;
			case GemColor.Green:
				_color = meshGreen;
				break;
			case GemColor.White:
				_color = meshWhite;
				break;
			case GemColor.Yellow:
				_color = meshYellow;
				break;
		}

		anim = AnimType.ColorChange;
	}

	public void swap(Vector3 pos)
	{
		_endAnimation();

		_oldPos = transform.position;
		_pos = pos;
		anim = AnimType.Swap;
	}

	public void Win()
	{
		_endAnimation();

		_pos = transform.position;
		anim = AnimType.Win;
	}

	public void endWin()
	{
		_endAnimation();

		_pos = transform.position;
		anim = AnimType.EndWin;
	}

	public void flash()
	{
		disableFlash();

		var particleSystem = GetComponentInChildren<ParticleSystem>();
		particleSystem.Play();
	}

	public void disableFlash()
	{
		var particleSystem = GetComponentInChildren<ParticleSystem>();
		particleSystem.Clear();
		particleSystem.Stop();
	}

	public void shake()
	{
		var rg = GetComponent<Rigidbody>();
		// Impulse of _hitStrength along up, tilted at random by up to 120 degrees on X and Z.
		rg.AddForce(Quaternion.Euler(Random.Range(-120f, 120f), 0, Random.Range(-120f, 120f)) * Vector3.up * _hitStrength, ForceMode.Impulse);
	}

	void Update()
	{
		switch (anim)
		{
			case AnimType.ColorChange:
				_animProgress += Time.deltaTime / animTime;

				if (_animProgress >= 1)
					_endAnimation();
				else
				{
					_mesh.mesh = _color;
					// During a colour change the gem jitters up to 10 degrees per axis and eases
					// in from one unit back along a cubic curve that is slow at first and fast at
					// the end.
					transform.rotation = Quaternion.Euler(Random.Range(-10f, 10f), Random.Range(-10f, 10f), Random.Range(-10f, 10f));
					transform.localPosition = Vector3.Lerp(Vector3.back, Vector3.zero, Mathf.Pow(_animProgress, 3));
				}
				break;
			case AnimType.Swap:
				_animProgress += Time.deltaTime / animTime;
				if (_animProgress >= 1)
					_endAnimation();
				else
				{
					Vector3 distance = _pos - _oldPos;
					// Arc: the horizontal distance is covered linearly, while the height term
					// cos(p*pi/2)*maxDistance, scaled by p, is 0 at both ends; e.g. p = 0.5 lifts
					// the gem by about 0.35*maxDistance. The Y rotation atan2(-dz, dx) turns
					// Vector3.right toward the target.
					Vector3 heightVector = Vector3.right * distance.magnitude + Vector3.up * Mathf.Cos(_animProgress / 2 * Mathf.PI) * maxDistance;
					transform.position = _oldPos + Quaternion.Euler(0, Mathf.Atan2(-distance.z, distance.x) * 180 / Mathf.PI, 0) * heightVector * _animProgress;
				}
				break;
			case AnimType.Win:
				// Win is timed by Board.instance.animTime, not by this gem's animTime.
				_animProgress += Time.deltaTime / Board.instance.animTime;
				if (_animProgress >= 1)
					_endAnimation();
				else
				{
					transform.position = new Vector3(transform.position.x, Mathf.Lerp(transform.parent.position.y, Board.instance.winGemHeight, _animProgress), transform.position.z);
				}
				break;
			case AnimType.EndWin:
				_animProgress += Time.deltaTime / animTime;
				if (_animProgress >= 1)
					_endAnimation();
				else
				{
					transform.position = new Vector3(transform.position.x, Mathf.Lerp(Board.instance.winGemHeight, transform.parent.position.y, _animProgress), transform.position.z);
				}
				break;
		}
	}

	void _endAnimation()
	{
		_animProgress = 0;
		switch (anim)
		{
			case AnimType.ColorChange:
				transform.localScale = _scale;
				_mesh.mesh = _color;
				transform.localPosition = Vector3.back * .001f;
				break;
			case AnimType.Swap:
				transform.position = _pos;
				break;
			case AnimType.Win:
				transform.position = new Vector3(transform.position.x, Board.instance.winGemHeight, transform.position.z);
				break;
			case AnimType.EndWin:
				transform.position = new Vector3(transform.position.x, transform.parent.position.y, transform.position.z);
				// Clearing EndWin first makes the NONE assignment below take the release branch of
				// the setter, so the gem drops back under physics with a shake; after Win that
				// same assignment leaves it kinematic and lifted.
				anim = AnimType.NONE;
				break;
		}
		anim = AnimType.NONE;
	}
}
