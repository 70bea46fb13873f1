// NGUI's plain stand-in (plug-in not shipped here): UICamera keeps touch state; Notify calls the named method on the object's components.
using System.Reflection;
using UnityEngine;

public class UICamera : MonoBehaviour
{
    public enum ClickNotification { None, Always, BasedOnDelta }

    /// <summary>One touch (or the mouse): where it is and which objects it pressed and drags.</summary>
    public class Touch
    {
        public Vector2 pos, lastPos, delta, totalDelta;
        public GameObject last, current, pressed, dragged;
        public float pressTime, clickTime;
        public ClickNotification clickNotification = ClickNotification.Always;
        public bool touchBegan = true, pressStarted, dragStarted;
    }

    public bool allowMultiTouch = true;

    public static Touch currentTouch;
    public static Camera currentCamera;
    public static GameObject hoveredObject;
    public static GameObject selectedObject;
    public static Vector2 lastTouchPosition = Vector2.zero;
    public static Vector2 lastEventPosition { get { return lastTouchPosition; } set { lastTouchPosition = value; } }
    public static bool isDragging { get { return currentTouch != null && currentTouch.dragStarted; } }
    public static int touchCount { get { return currentTouch != null && currentTouch.pressed != null ? 1 : 0; } }

    static UICamera()
    {
        EngineLoop.Resetting += () =>
        {
            currentTouch = null; currentCamera = null;
            hoveredObject = null; selectedObject = null; lastTouchPosition = Vector2.zero;
        };
    }

    /// <summary>The camera of the first UICamera in the scene, else Camera.main.</summary>
    public static Camera mainCamera
    {
        get
        {
            UICamera uc = Object.FindObjectOfType<UICamera>();
            Camera c = uc != null ? uc.GetComponent<Camera>() : null;
            return c != null ? c : Camera.main;
        }
    }

    public static bool IsPressed(GameObject go) { return go != null && currentTouch != null && currentTouch.pressed == go; }

    /// <summary>Calls funcName(obj) -- or funcName() -- on every MonoBehaviour of an active object, as SendMessage would.</summary>
    public static void Notify(GameObject go, string funcName, object obj)
    {
        if (go == null || !go.activeInHierarchy || string.IsNullOrEmpty(funcName)) return;
        foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
        {
            if (mb == null) continue;
            MethodInfo m = FindMethod(mb.GetType(), funcName, obj, out object[] args);
            if (m == null) continue;
            try { m.Invoke(mb, args); }
            catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
            if (go == null || !go.activeInHierarchy) return;
        }
    }

    /// <summary>Most derived instance method of that name taking obj as its one argument, else one taking none.</summary>
    internal static MethodInfo FindMethod(System.Type type, string name, object obj, out object[] args, bool noArg = false)
    {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        MethodInfo none = null;
        for (System.Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
        {
            foreach (MethodInfo m in t.GetMethods(flags))
            {
                if (m.Name != name) continue;
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 1 && !noArg)
                {
                    System.Type pt = ps[0].ParameterType;
                    if (obj == null ? !pt.IsValueType : pt.IsInstanceOfType(obj))
                    {
                        args = new[] { obj };
                        return m;
                    }
                }
                else if (ps.Length == 0 && none == null) none = m;
            }
        }
        args = null;
        return none;
    }
}
