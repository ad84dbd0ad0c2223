// Stand-in for 2D Toolkit (tk2d): sprites and text meshes keep their state and draw nothing;
// tk2dUIManager turns mouse button 0 into touch 0 and fires the events of the item under it.
using System;
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour
{
	// Its place among tk2d's nine anchors, lower row first: GetNormalizedAnchor reads the value.
	public enum Anchor { LowerCenter = 1 }

	public Vector3 scale = Vector3.one;
	public Color color = Color.white;
	public float Alpha { get => color.a; set => color.a = value; }
}

public class tk2dSprite : tk2dBaseSprite { }

public class tk2dSlicedSprite : tk2dBaseSprite
{
	public float borderLeft;

	/// <summary>
	/// Only the left border is kept; tk2d's SetBorder sets all four borders.
	/// </summary>
	public void SetBorder(float left, float bottom, float right, float top) => borderLeft = left;
}

public class tk2dTextMesh : MonoBehaviour
{
	string textField = "";
	float[] characterAlpha = new float[0];
	public Color color = Color.white;
	public float Alpha { get => color.a; set => color.a = value; }

	public string text
	{
		get => textField;
		set
		{
			textField = value ?? "";
			characterAlpha = new float[textField.Length];
			Array.Fill(characterAlpha, 1f);
		}
	}

	public int NumTotalCharacters() => textField.Length;
	public float GetAlphaForCharacter(int index) => characterAlpha[index];
	public void SetAlphaForCharacter(int index, float alpha) => characterAlpha[index] = alpha;
}

public struct tk2dUITouch
{
	public int fingerId;
	public Vector2 position;
}

public class tk2dUIItem : MonoBehaviour
{
	public event Action OnDown, OnRelease, OnClick;
	public tk2dUITouch Touch;

	internal void Down() => OnDown?.Invoke();
	internal void Release() => OnRelease?.Invoke();
	internal void Click() => OnClick?.Invoke();
}

public class tk2dUIManager : MonoBehaviour
{
	public static tk2dUIManager Instance;
	tk2dUITouch touch;
	bool touching;
	tk2dUIItem pressed;

	void Awake() => Instance = this;

	public bool ContainsTouchByID(int id) => touching && id == touch.fingerId;
	public tk2dUITouch GetTouchByID(int id) => touch;

	tk2dUIItem ItemUnderTouch()
	{
		Vector2 p = Camera.main.ScreenToWorldPoint(touch.position);
		return Engine.Find<tk2dUIItem>().Find(i => i.enabled && i.gameObject.activeInHierarchy && i.collider is Collider2D c && c.Live && c.OverlapPoint(p));
	}

	void Update()
	{
		touch.position = Input.mousePosition;
		if (Input.GetMouseButtonDown(0))
		{
			touching = true;
			pressed = ItemUnderTouch();
		}
		if (pressed != null) pressed.Touch = touch;
		if (Input.GetMouseButtonDown(0) && pressed != null) pressed.Down();
		if (!Input.GetMouseButtonUp(0)) return;
		touching = false;
		tk2dUIItem item = pressed;
		pressed = null;
		if (item == null) return;
		item.Release();
		if (ItemUnderTouch() == item) item.Click();
	}
}
