// Stand-in for the NGUI 2.x plug-in: the widgets, panel, slider, sprite animation and UI camera the
// screens use. Nothing is drawn; the state is kept for the game and for the Player's "show".
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BetterList<T>
{
    public T[] buffer = new T[0];
    public int size;

    public void Add(T item)
    {
        if (size == buffer.Length) Array.Resize(ref buffer, Math.Max(8, size * 2));
        buffer[size++] = item;
    }
}

public class UIAtlas : MonoBehaviour
{
    public class Sprite
    {
        public string name;
        public Rect inner;
    }
}

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;
    public int depth { get; set; }
    public float alpha { get { return color.a; } set { color.a = value; } }
    /// <summary>Sizes the widget to its art; the art is blank, so nothing changes.</summary>
    public virtual void MakePixelPerfect() { }
}

public class UILabel : UIWidget
{
    public string text { get; set; } = "";
}

public class UISprite : UIWidget
{
    public string spriteName = "";
    public float fillAmount { get; set; } = 1f;

    /// <summary>The atlas entry of the current sprite: blank art as large as the widget.</summary>
    public UIAtlas.Sprite GetAtlasSprite()
    {
        Vector3 s = transform.localScale;
        return new UIAtlas.Sprite { name = spriteName, inner = new Rect(0, 0, s.x, s.y) };
    }
}

/// <summary>The project's sprite animation: frames advance with time while playing; the frames are
/// the atlas sprites named by their number (atlasFrames of them, the atlas being blank).</summary>
[RequireComponent(typeof(UISprite))]
public class UISpriteAnimation : MonoBehaviour
{
    public int atlasFrames;
    public bool loop { get; set; } = true;
    public int framesPerSecond { get; set; } = 30;
    int frame, count;
    bool playing = true;
    float delta;

    public int frames { get { return count; } }

    public int currentFrame
    {
        get { return frame; }
        set { frame = value; Apply(); }
    }

    public void RebuildSpriteList() { count = atlasFrames; }

    public void gotoAndStop(int frame) { playing = false; currentFrame = frame; }
    public void gotoAndPlay(int frame) { playing = true; delta = 0; currentFrame = frame; }

    void Apply()
    {
        UISprite sprite = GetComponent<UISprite>();
        if (sprite != null) sprite.spriteName = frame.ToString();
    }

    void Update()
    {
        if (!playing || count == 0 || framesPerSecond <= 0) return;
        delta += Time.deltaTime;
        float rate = 1f / framesPerSecond;
        while (delta >= rate && playing)
        {
            delta -= rate;
            if (frame + 1 < count) currentFrame = frame + 1;
            else if (loop) currentFrame = 0;
            else playing = false;
        }
    }
}

public class UIPanel : MonoBehaviour
{
    /// <summary>The active widgets this panel draws: those whose nearest panel it is.</summary>
    public BetterList<UIWidget> widgets
    {
        get
        {
            BetterList<UIWidget> list = new BetterList<UIWidget>();
            foreach (UIWidget w in GetComponentsInChildren<UIWidget>())
                if (w.enabled && Nearest(w.transform) == this) list.Add(w);
            return list;
        }
    }

    static UIPanel Nearest(Transform t)
    {
        for (; t != null; t = t.parent)
            if (t.gameObject.GetComponents<UIPanel>().Length > 0) return t.gameObject.GetComponents<UIPanel>()[0];
        return null;
    }
}

public class UISlider : MonoBehaviour
{
    public delegate void OnValueChange(float val);
    public OnValueChange onValueChange;
    float value = 1f;
    bool dragging;

    public float sliderValue
    {
        get { return value; }
        set
        {
            value = Mathf.Clamp01(value);
            if (Mathf.Approximately(this.value, value)) return;
            this.value = value;
            if (onValueChange != null) onValueChange(value);
        }
    }

    /// <summary>A press on the bar's collider, and a drag after it, set the value from the touch.</summary>
    void Update()
    {
        Collider box = collider;
        Camera cam = UICamera.mainCamera;
        if (box == null || cam == null) return;
        Ray ray = cam.ScreenPointToRay(Input.mousePosition);
        Bounds b = box.bounds;
        if (Input.GetMouseButtonDown(0)) dragging = b.IntersectRay(ray);
        if (Input.GetMouseButtonUp(0)) dragging = false;
        if (dragging || Input.GetMouseButtonUp(0) && b.IntersectRay(ray))
            sliderValue = (ray.origin.x - b.min.x) / b.size.x;
    }
}

public class UICamera : MonoBehaviour
{
    /// <summary>What the last touch hit (the Player's "click" sets it).</summary>
    public static RaycastHit lastHit;

    /// <summary>The camera of the first active UI camera.</summary>
    public static Camera mainCamera
    {
        get
        {
            UICamera ui = (UICamera)FindObjectOfType(typeof(UICamera));
            return ui == null ? null : ui.GetComponent<Camera>();
        }
    }
}
