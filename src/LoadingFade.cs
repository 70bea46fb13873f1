/*
 * Base for loading transitions; LoadingScene calls Init, then FadeIn, later FadeOut, passing
 * callbacks.
 */
using UnityEngine;

public abstract class LoadingFade : MonoBehaviour
{
    public abstract void Init();
    public abstract void FadeIn(ED_Void callback);
    public abstract void FadeOut(ED_Void callback);
}
