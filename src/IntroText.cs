/*
 * Reveals multi-line text letter by letter by tweening each character's alpha, holds it, then
 * fades the letters out in the same staggered order. ShowTextSequence builds fresh line objects
 * from a hidden prefab. introDelay accumulates the per-letter and per-line delays, and that total
 * also sets the hold length. A click while the text is skippable completes the reveal early and
 * cuts the hold short.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class IntroText : MonoBehaviour
{
	public GameObject textLinePrefab;
	public float lineYSpacing;
	private bool isSkippable;
	public float holdTime = 3;
	private List<SimpleTween> tweens = new List<SimpleTween>();
	private List<tk2dTextMesh> lines = new List<tk2dTextMesh>();
	public float fadeOutWaitPerCharacter = 0.06f;
	public float waitPerCharacter = 0.1f;
	public float waitPerComma = 0.7f;
	public float waitPerFullStop = 0.7f;
	public float minFadeOut = 0.2f;
	public float maxFadeOut = 2;

	public float waitPerLineEnd = 1f;

	private int state;
	private bool isSkipping;
	private bool skippedFadeOut;
	private float introDelay;

	private void Awake()
	{
		// The prefab is only a template for CreateLine; hiding it keeps it off screen.
		textLinePrefab.SetActive(false);
	}

	private
		void OnDisable()
	{
		
	}

	private void Update()
	{
		if (isSkippable)
		{
			if (Input.GetMouseButtonDown(0))
			{
				Skip();
			}
		}
	}

	private void Skip()
	{
		if (state == 0)
		{
			// Pending reveal tweens are destroyed, then every letter tweens from its current alpha
			// to full over 0.3 seconds.
			foreach (var tween in tweens)
			{
				tween.Tween.destroy();
			}
			tweens.Clear();

			foreach (var text in lines)
			{
				// hack to show all the text
				for (var i = 0; i < text.NumTotalCharacters(); i++)
				{
					TweenLetter(text, 0.3f, i, GoEaseType.Linear, 0, text.GetAlphaForCharacter(i), 1);
				}
			}

			state = 1;
			isSkipping = true;
			introDelay += 0.5f;
		}
		else if (state == 1)
		{
		}
	}

	public TweenSettings characterTweenSettings;
	public TweenSettings characterOutTweenSettings;

	public GoEaseType fadeOutEase;
	public AnimationCurve characterCurve;

	IEnumerator sequence;

	public IEnumerator ShowTextSequence(string text, bool isSkippable = true)
	{
		sequence = _ShowTextSequence(text, isSkippable);
		yield return StartCoroutine(sequence);
	}

	private IEnumerator _ShowTextSequence(string text, bool isSkippable = true)
	{
		this.isSkippable = isSkippable;

		// The lines and letter delays of an earlier sequence are dropped.
		foreach (var line in lines)
		{
			Destroy(line.gameObject);
		}
		lines.Clear();
		introDelay = 0;
		state = 0;

		string[] lineStrings = text.Split('\n');

		if (!isSkipping)
		{
			// Centres the block vertically: 3 lines with spacing 2 sit at local y 0, 2 and 4, so
			// the parent moves to y -2.
			transform.localPosition = new Vector3(0, (lineStrings.Length - 1) * lineYSpacing * -0.5f, 0);
		}

		foreach (string line in lineStrings)
		{
			CreateLine(line);
		}
		foreach (var line in lines)
		{
			LineIntroSequence(line);
		}

		isSkipping = false;

		// introDelay now totals every letter and line-end wait, so the hold outlasts the whole
		// reveal before holdTime counts.
		float hold = holdTime + characterTweenSettings.duration + introDelay;

		float currTime = Time.time;
		while (Time.time < currTime + hold)
		{
			if (isSkipping || skippedFadeOut)
			{
				break;
			}
			yield return 0;
		}

		state = 1;
		// Only references are dropped here; reveal tweens still running keep going.
		tweens.Clear();

		// After a skip, the fade-out starts half a second later, giving the 0.3 second quick
		// reveal time to finish.
		introDelay = isSkipping ? 0.5f : 0;

		foreach (var line in lines)
		{
			LineIntroSequence(line, true);
		}

		state = 2;

		yield return new WaitForSeconds(characterOutTweenSettings.duration + introDelay);
	}

	private void CreateLine(string str)
	{
		var pos = new Vector3(0, lines.Count * lineYSpacing, 0);
		var lineGo = Instantiate(textLinePrefab) as GameObject;
		lineGo.transform.parent = transform;
		lineGo.transform.localPosition = pos;
		lineGo.SetActive(true);
		var textMesh = lineGo.GetComponent<tk2dTextMesh>();
		textMesh.text = str;
		for (var i = 0; i < textMesh.NumTotalCharacters(); i++)
		{
			textMesh.SetAlphaForCharacter(i, 0);
		}
		lines.Add(textMesh);
	}

    private void LineIntroSequence(tk2dTextMesh text, bool reverse = false)
	{
		var wordTexts = text.text.Split(' ');

		float alphaFrom = 0;
		float alphaTo = 1;
		var tween = characterTweenSettings;
		if (reverse)
		{
			alphaFrom = 1;
			alphaTo = 0;
			tween = characterOutTweenSettings;
		}

		var currCharIndex = 0;
		foreach (string wordText in wordTexts)
		{
			int start = currCharIndex;
			// Indices follow the string, so the +1 below steps over the space between words; e.g.
			// "ab c" tweens letters 0, 1 and 3 at delays 0, 0.1 and 0.2 with the default waits.
			for (var i = start; i < start + wordText.Length; i++)
			{
				TweenLetter(text, tween.duration, i, tween.easeType, introDelay, alphaFrom, alphaTo);
				introDelay += waitPerCharacter;
			}
			currCharIndex += wordText.Length + 1;
		}

		if (!reverse)
		{
			introDelay += waitPerLineEnd;
		}
	}

	private void TweenLetter(tk2dTextMesh text, float duration, int index, GoEaseType easeType,
        float delay = 0f, float from = 0f, float to = 1f)
	{
		tweens.Add(new SimpleTween(duration, x => text.SetAlphaForCharacter(index, x), easeType, delay, from, to));
	}
}
