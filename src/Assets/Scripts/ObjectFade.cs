/*
 * Fades all child renderers in or out, including inactive ones. A timer counts down from the fade
 * time to zero, and each material's alpha is set from it. FadeIn and FadeOut enable the renderers,
 * set the starting alpha and arm the timer. Update then applies the alpha each frame and disables
 * the renderers once a fade out ends. Start runs whichever fade autoFade names. Every renderer
 * takes the first renderer's colour, so only alpha differs between fade states.
 */
using UnityEngine;

public class ObjectFade : MonoBehaviour
{
    public AutoFade autoFade = AutoFade.IN;
    public float fadeInTime = 0.5f;
    public float fadeOutTime = 0.5f;

    private Renderer[] renderer;
    private Color color;
    private float time;
    private bool mIsFade;
    private bool mIsOut;

    void Start()
    {
        renderer = this.GetComponentsInChildren<Renderer>(true);
        if (renderer.Length > 0)
        {
            color = renderer[0].material.color;
        }

        mIsFade = false;
        mIsOut = false;
        if (autoFade == AutoFade.IN)
        {
            FadeIn();
        }
        else if (autoFade == AutoFade.OUT)
        {
            FadeOut();
        }
    }

    void Update()
    {
        if (mIsFade)
        {
            time -= Time.deltaTime;
            if (time <= 0)
            {
                time = 0;
                mIsFade = false;
                if (mIsOut)
                {
                    foreach (Renderer render in renderer)
                    {
                        render.enabled = false;
                    }
                }
            }

            if (mIsOut)
            {
                // Example: with fadeOutTime 0.5 and 0.2 s left, alpha is 0.4. A fade in with the
                // same numbers gives 0.6.
                color.a = time / fadeOutTime;
            }
            else
            {
                color.a = 1 - time / fadeInTime;
            }

            foreach (Renderer render in renderer)
            {
                render.material.color = color;
            }
        }
    }


    /// <summary>
    /// 渐隐
    /// </summary>
    public void FadeOut()
    {
        color.a = 1;
        foreach (Renderer render in renderer)
        {
            render.enabled = true;
            render.material.color = color;
        }

        time = fadeOutTime;
        mIsOut = true;
        mIsFade = true;
    }

    /// <summary>
    /// 渐现
    /// </summary>
    public void FadeIn()
    {
        color.a = 0;
        foreach (Renderer render in renderer)
        {
            render.enabled = true;
            render.material.color = color;
        }
        time = fadeInTime;
        mIsOut = false;
        mIsFade = true;
    }


    public void SetShader()
    {
        foreach (Renderer render in renderer)
        {
            render.enabled = true;
            // Re-enables each renderer and gives it the shader found by name, replacing whatever
            // shader it had.
            render.material.shader = Shader.Find("Unlit/Transparent Cutout");
        }
    }

    public enum AutoFade
    {
        NONE,
        IN,
        OUT
    }
}
