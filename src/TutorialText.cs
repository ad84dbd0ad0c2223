/*
 * Shows one tutorial line at a time, cross-fading between texts. SetTutorialText either swaps
 * instantly or starts TextSequence, which fades the old text out and the new one in, and can clear
 * it after a hold.
 */
using UnityEngine;
using System.Collections;

public class TutorialText : MonoBehaviour
{
    public tk2dTextMesh textMesh;

    private MeshRenderer meshRenderer;


    void Awake()
    {
        meshRenderer = GetComponent<MeshRenderer>();

        textMesh.text = string.Empty;
        meshRenderer.enabled = false;
    }

    public void SetTutorialText(string txt, bool instant = false, float holdDuration = -1)
    {
        // Turns the two characters backslash and n into a line break.
        if (txt.Contains("\\n"))
            txt = txt.Replace("\\n", "\n");

        // Repeating the shown text is a no-op, so running fades aren't restarted.
        if (textMesh.text == txt)
        {
            return;
        }

        // New text stops an earlier sequence and its fades, so they cannot clear or overwrite it.
        StopAllCoroutines();
        Go.killAllTweensWithTarget(textMesh);

        if (instant)
        {
            textMesh.text = txt;
            meshRenderer.enabled = !string.IsNullOrEmpty(txt);
            return;
        }

        StartCoroutine(TextSequence(txt, holdDuration));
    }

    IEnumerator TextSequence(string newText, float holdDuration)
    {
        if (meshRenderer.enabled)
        {
            Go.to(textMesh, 1f, new GoTweenConfig()
                .floatProp("Alpha", 0, false));

            yield return new WaitForSeconds(1);
        }
        else
        {
            // Hidden text jumps to transparent so the new text fades in from zero.
            textMesh.Alpha = 0;
        }

        textMesh.text = newText;
        
        // Empty text leaves the renderer off and skips the fade-in.
        meshRenderer.enabled = !string.IsNullOrEmpty(newText);
        
        if (meshRenderer.enabled)
        {
            Go.to(textMesh, 1f, new GoTweenConfig()
                .floatProp("Alpha", 1, false));

            yield return new WaitForSeconds(1);

            // A negative hold keeps the text shown; otherwise it fades out and is cleared after
            // the hold.
            if (holdDuration >= 0)
            {
                yield return new WaitForSeconds(holdDuration);

                yield return StartCoroutine(TextSequence(string.Empty, 0));
            }
        }
    }

}
