/*
 * A level-select tile that is moved by physics. A press records the touch, thickens the outline
 * and lets FixedUpdate pull the rigidbody toward the finger with impulses. Release tweens the
 * outline back with Go, using the config that Start builds, so Start must run before EndSelected.
 * Each frame, Update stretches and turns a connector sprite toward the `connection` transform.
 * There are two parallel sets of lock, star and title visuals, normal and light, and OnClick calls
 * levelSelect.OnSelectLevel only when the tile is unlocked for the current world.
 */
using System.Collections;
using UnityEngine;

public class LevelBox : MonoBehaviour
{
	[HideInInspector]
	public LevelSelectController levelSelect;
		
	public Rigidbody2D _rigidbody;
	public tk2dUIItem uiItem;
	
	public SpringJoint2D leftJoint;
	public SpringJoint2D rightJoint;	
	
	public tk2dSprite connectorLine;
	public tk2dSprite connectorLineFade;
	
	public tk2dBaseSprite background;
	public tk2dSlicedSprite outline;
	
	/// <summary>
	/// Target of the connector line; while it is null, Update draws nothing, and Init hides the
	/// line if it is still unset then.
	/// </summary>
	[HideInInspector]
	public Transform connection;
	
	/// <summary>
	/// Cached connector scale; only x is rewritten each frame, so y and z keep the sprite's own
	/// values.
	/// </summary>
	private Vector3 lineScale;
	/// <summary>
	/// Line length divided by this gives the x scale, e.g. a distance of 200 with the default 50
	/// gives a scale of 4.
	/// </summary>
	public float lineDistScaler = 50f;
	public float lineFadeDistScaler = 256f;
	
	public tk2dSprite lockIcon;
	public tk2dSprite starIcon;
	
	public tk2dSprite lightLockIcon;
	public tk2dSprite lightStarIcon;
	
	public tk2dTextMesh titleText;
	public tk2dTextMesh lightTitleText;
	
	public GameObject testLevelIcon;
	
	[HideInInspector]
	public bool isLocked;
	[HideInInspector]
	public bool isStarred;
	[HideInInspector]
	public bool isLightLocked;
	[HideInInspector]
	public bool isLightStarred;
	
	[HideInInspector]
	public int index;
	[HideInInspector]
	public int levelIndex;
	
	private bool isPressing;
	/// <summary>
	/// Finger id captured in OnPress, so FixedUpdate follows the same finger even with several
	/// touches down.
	/// </summary>
	private int touchId;
	
	public float downTime;
	private Vector2 downPos;
	
	/// <summary>
	/// World-unit radius around the tile inside which no pull is applied; it is compared squared,
	/// so 10 means a squared offset above 100.
	/// </summary>
	public float minDragDist = 10;
	public float dragVelocityScaler = 0.2f;
	
	private GoTween selectTween;
	public float selectBorderScaler = 4;
	public float selectTime = 0.1f;
	public float deselectTime = 0.1f;
	/// <summary>
	/// Built once in Start; it tweens EdgeThickness back to the border width read then.
	/// </summary>
	private GoTweenConfig deselectConfig;
	
	private float _edgeThickness = 0.1f;
	private float _originalEdgeThickness = 0.1f;
	
	private float _fadeOut = 0;
	
	void Awake()
	{
		_rigidbody = rigidbody2D;
		// The faded connector stays hidden until UseFadedConnector swaps it in.
		connectorLineFade.gameObject.SetActive(false);

		testLevelIcon.SetActive(false);
		starIcon.gameObject.SetActive(false);
		lockIcon.gameObject.SetActive(false);
		
		lightStarIcon.gameObject.SetActive(false);
		lightLockIcon.gameObject.SetActive(false);
	}
	
	void Start()
	{
		// The left border is taken as the baseline for all four sides, since EdgeThickness writes
		// one value to every side.
		_edgeThickness = outline.borderLeft;
		_originalEdgeThickness = _edgeThickness;
		
		// floatProp names the property, so each tween step runs the EdgeThickness setter and
		// reapplies the border.
		deselectConfig = new GoTweenConfig().floatProp("EdgeThickness", _edgeThickness);
		
		lineScale = connectorLine.scale;
	}
	
	public void Init(string name, int index, int levelIndex)
	{
		this.index = index;
		this.levelIndex = levelIndex;
		
		titleText.text = name;
		lightTitleText.text = name;
		
		if(connection == null)
		{
			connectorLine.gameObject.SetActive(false);
		}
	}
	
	public float StarAlpha
	{
		get { return isStarred ? 1 : 0.5f; }
	}
	
	public float LightStarAlpha
	{
		get { return isLightStarred ? 1 : 0.5f; }
	}
	
	/// <summary>
	/// The lock icon and the star and title are shown exclusively; unlocking shows the star even
	/// when unstarred, so call SetStarred after this to get the final star state.
	/// </summary>
	public void SetLocked(bool isLocked)
	{
		this.isLocked = isLocked;
		
		lockIcon.gameObject.SetActive(isLocked);
		starIcon.gameObject.SetActive(!isLocked);
		titleText.gameObject.SetActive(!isLocked);
	}
	
	public void SetLightLocked(bool isLocked)
	{
		isLightLocked = isLocked;
		
		lightLockIcon.gameObject.SetActive(isLocked);
		lightStarIcon.gameObject.SetActive(!isLocked);
		lightTitleText.gameObject.SetActive(!isLocked);
	}
	
	public void SetStarred(bool isStarred)
	{
		this.isStarred = isStarred;
		starIcon.gameObject.SetActive(isStarred);
		starIcon.Alpha = StarAlpha;
	}
	
	/// <summary>
	/// Unlike SetStarred, this sets no alpha; LightStarAlpha is applied only by UnlockSequence.
	/// </summary>
	public void SetLightStarred(bool isLightStarred)
	{
		this.isLightStarred = isLightStarred;
		lightStarIcon.gameObject.SetActive(isLightStarred);
	}
	
	public void MakeTestLevel()
	{
		testLevelIcon.SetActive(true);
		
		// hide everything else
		starIcon.gameObject.SetActive(false);
		lockIcon.gameObject.SetActive(false);
		lightStarIcon.gameObject.SetActive(false);
		lightLockIcon.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Repoints connectorLine at the faded sprite, so Update scales that sprite from now on; the
	/// old reference is overwritten, so there is no switching back.
	/// </summary>
	public void UseFadedConnector()
	{
		connectorLine.gameObject.SetActive(false);
		connectorLine = connectorLineFade;
		connectorLine.gameObject.SetActive(true);
		lineScale = connectorLine.scale;
		lineDistScaler = lineFadeDistScaler;
	}
	
	/// <summary>
	/// Shows both lock icons and the outline at half alpha; UnlockSequence later tweens the outline
	/// back to 1.
	/// </summary>
	public void MakeHidden()
	{
		// hide everything else
		starIcon.gameObject.SetActive(false);
		lockIcon.gameObject.SetActive(false);
		lightStarIcon.gameObject.SetActive(false);
		lightLockIcon.gameObject.SetActive(false);
		titleText.gameObject.SetActive(false);
		lightTitleText.gameObject.SetActive(false);
		
		lockIcon.gameObject.SetActive(true);
		lightLockIcon.gameObject.SetActive(true);
		lightLockIcon.Alpha = lockIcon.Alpha = 0.5f;
		outline.Alpha = 0.5f;
	}
	
	/// <summary>
	/// Coroutine lasting duration plus one second: the lock fades and grows to 3x while the outline
	/// turns opaque, then the star fades in from 0 to its starred or half alpha over 1 s.
	/// </summary>
	public IEnumerator UnlockSequence(float duration = 1.0f, bool isLightWorld = false)
	{
		tk2dSprite lockSprite;
		tk2dSprite starSprite;
		
		if(isLightWorld)
		{
			lockSprite = lightLockIcon;
			starSprite = lightStarIcon;
		}
		else
		{
			lockSprite = lockIcon;
			starSprite = starIcon;
		}
			
		lockSprite.TweenAlpha(0, duration, GoEaseType.ExpoOut);
		lockSprite.transform.TweenLocalScale(3.0f, duration, GoEaseType.ExpoOut);
		outline.TweenAlpha(1, duration, GoEaseType.ExpoOut);
		
		yield return new WaitForSeconds(duration);
		
		lockSprite.gameObject.SetActive(false);
		starSprite.gameObject.SetActive(true);
		starSprite.Alpha = 0;
		
		starSprite.TweenAlpha(isLightWorld ? LightStarAlpha : StarAlpha, 1, GoEaseType.ExpoOut);
		
		yield return new WaitForSeconds(1);
	}
	
	void Update()
	{
		if(connection != null)
		{
			Vector2 lineVec = connection.localPosition - transform.localPosition;
			float lineDist = lineVec.magnitude;
			// Atan2 gives radians in the range -π to π; converted to degrees about z, it points
			// the sprite's x axis at the connection, e.g. straight up gives 90°.
			float lineAngle = Mathf.Atan2(lineVec.y, lineVec.x);
		
			lineScale.x = lineDist/lineDistScaler;
			
			connectorLine.scale = lineScale;
			connectorLine.transform.localRotation = Quaternion.AngleAxis(lineAngle*Mathf.Rad2Deg, Vector3.forward);
		}
	}
	
	void FixedUpdate()
	{
		if(isPressing)
		{		
			Vector3 self = transform.position;
			
			// If the finger is gone, no force is applied, even though isPressing stays set until
			// OnRelease.
			if(tk2dUIManager.Instance.ContainsTouchByID(touchId))
			{
				Vector3 target = tk2dUIManager.Instance.GetTouchByID(touchId).position;
				target = Camera.main.ScreenToWorldPoint(target);
				
				Vector2 vec = target - self;
				
				if(vec.sqrMagnitude > minDragDist*minDragDist)
				{
					// The impulse grows with the offset, so the tile springs toward the finger,
					// e.g. an offset of 100 with 0.2 gives 20 per physics step.
					_rigidbody.AddForce(vec * dragVelocityScaler, ForceMode2D.Impulse);
				}
			}
		}
	}
	
	public void OnPress()
	{
		isPressing = true;
		touchId = uiItem.Touch.fingerId;
		
		downPos = uiItem.Touch.position;
		downTime = Time.time;
		
		BeginSelected();
	}
	
	/// <summary>
	/// Presses of 0.05 s or less always count; longer ones are dropped if the finger moved over 50
	/// pixels or the list's swipe speed exceeds 10. For example, 0.2 s with 30 px moved and SwipeVX
	/// 4 still selects.
	/// </summary>
	public void OnClick()
	{
		float clickTime = Time.time - downTime;
				
		if(clickTime > 0.05f)
		{
			// too long a down time, means missed taps
			if(Vector2.Distance(downPos, uiItem.Touch.position) > 50)
			{
				return;
			}
			
			if(Mathf.Abs(levelSelect.SwipeVX) > 10)
			{
				return;
			}
		}
			
		if(!isLocked)
		{
			// Light-lock matters only in the light world; elsewhere, not being locked is enough.
			if(GameModel.instance.CurrentWorldType!=WorldType.Lightworld || !isLightLocked)
			{
				levelSelect.OnSelectLevel(index);
			}
		}
	}
	
	public void OnRelease()
	{
		isPressing = false;
		EndSelected();
	}
	
	public float EdgeThickness
	{
		get { return _edgeThickness; }
		set 
		{
			_edgeThickness = value;
			outline.SetBorder(_edgeThickness, _edgeThickness, _edgeThickness, _edgeThickness);
		}
	}
	
	/// <summary>
	/// The running deselect tween is destroyed first so it cannot overwrite the jump, e.g. from 0.1
	/// to 0.4 with the default scaler of 4.
	/// </summary>
	public void BeginSelected()
	{
		if(selectTween!=null) selectTween.destroy();
		
		EdgeThickness = _originalEdgeThickness * selectBorderScaler;
	}
	
	public void EndSelected()
	{
		if(selectTween!=null) selectTween.destroy();
		selectTween = Go.to(this, deselectTime, deselectConfig);
	}	
	
	public float FadeOut
	{
		get { return _fadeOut; }
		set { _fadeOut = value; }
	}
}
