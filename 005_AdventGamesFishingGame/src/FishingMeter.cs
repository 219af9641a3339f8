/*
 * Moves a UI rect up and down inside its parent, accelerating toward random goals that change
 * after random intervals and bouncing off either end at 60% speed. Start measures the travel range
 * first because placing the rect and picking a target both read it; Update runs only while
 * isActive is true.
 */
using UnityEngine;

public class FishingMeter : MonoBehaviour
{
	[Header("Difficulty")]
	[Range(0f, 1f)]
	public float difficulty = 0.5f;

	[Header("Movement")]
	public float maxSpeed = 300f;
	public float acceleration = 800f;
	private float meterHeight = 400f;
	[SerializeField] private RectTransform meterRect;

	public bool isActive = true;

	private float _position;
	private float _velocity;
	private float _targetPos;
	private float _dirChangeTimer;

	void Start()
	{
		// Travel range is parent height minus the rect's own height, e.g. 500 - 100 = 400.
		meterHeight = meterRect.parent.GetComponent<RectTransform>().rect.height - meterRect.rect.height;
		RandomizeLocation();
		PickNewTarget();
	}

	void Update()
	{
		if(isActive == false)
			return;

		_dirChangeTimer -= Time.deltaTime;
		if(_dirChangeTimer <= 0f)
			PickNewTarget();

		float dir = Mathf.Sign(_targetPos - _position);
		_velocity += dir * acceleration * Time.deltaTime;

		// With maxSpeed 300 and difficulty 0.5 the cap is Lerp(90, 300, 0.5) = 195.
		float effectiveMaxSpeed = Mathf.Lerp(maxSpeed * 0.3f, maxSpeed, difficulty);
		_velocity = Mathf.Clamp(_velocity, -effectiveMaxSpeed, effectiveMaxSpeed);

		_position += _velocity * Time.deltaTime;
		if(_position <= 0f)
		{
			_position = 0f;
			_velocity = Mathf.Abs(_velocity) * 0.6f;
		}
		else if(_position >= meterHeight)
		{
			_position = meterHeight;
			_velocity = -Mathf.Abs(_velocity) * 0.6f;
		}

		meterRect.anchoredPosition = new Vector2(meterRect.anchoredPosition.x, _position);
	}

	void PickNewTarget()
	{
		_targetPos = Random.Range(0f, meterHeight);

		// At difficulty 0.5 the next retarget comes after 1.25 to 2.75 seconds.
		float minInterval = Mathf.Lerp(2f, 0.5f, difficulty);
		float maxInterval = Mathf.Lerp(4f, 1.5f, difficulty);
		_dirChangeTimer = Random.Range(minInterval, maxInterval);
	}

	public void RandomizeLocation()
	{
		_position = Random.Range(0f, meterHeight);
		meterRect.anchoredPosition = new Vector2(meterRect.anchoredPosition.x, _position);
	}

	public void SetHeight(float height)
	{
		meterRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
		meterHeight = meterRect.parent.GetComponent<RectTransform>().rect.height - meterRect.rect.height;
	}
}
