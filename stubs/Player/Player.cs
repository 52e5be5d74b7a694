// The host's part of the Unity player: the scene table builds scenes, frames run on a virtual
// clock, typed commands become input, and "show" prints the screen.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

public static class Player
{
    /// <summary>Starts afresh (no objects, clock at 0) with the named scene. A device enters at the
    /// splash and reaches every screen through the main menu, whose Start installs the payment
    /// handlers; a start at another screen passes through the menu for one frame.</summary>
    public static void Start(string scene)
    {
        // The native stand-ins are found by name at run time, as on a device; load them now.
        typeof(com.hlsdk.TaltetixFacade4Unity).ToString();
        Engine.SceneBuilder = SceneTable.Build;
        Engine.Reset();
        if (!scene.StartsWith("Splash") && scene != "MainMenu")
        {
            Engine.LoadScene("MainMenu");
            Engine.Frame();
            NorvaDex.Patterns.Facade.Instance.RemoveMediator(typeof(MainMenuMediator).Name);
        }
        Engine.LoadScene(scene);
    }

    public static void Wait(float seconds)
    {
        float end = Time.time + seconds - 1e-4f;
        while (Time.time < end && !Engine.QuitRequested) Engine.Frame();
    }

    /// <summary>Runs one command line; input commands take one frame.</summary>
    public static void Run(string line)
    {
        string[] w = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) return;
        switch (w[0])
        {
            case "wait": Wait(Number(w, 1)); return;
            case "click": Click(Arg(w)); break;
            case "key":
                KeyCode key;
                if (!Enum.TryParse(Arg(w), out key)) throw new ArgumentException("no key " + Arg(w));
                Input.PressKey(key);
                break;
            case "tilt": Input.acceleration = new Vector3(Number(w, 1), Number(w, 2), Number(w, 3)); break;
            case "press": Input.MouseDown(new Vector3(Number(w, 1), Number(w, 2), 0)); break;
            case "move": Input.MouseMove(new Vector3(Number(w, 1), Number(w, 2), 0)); break;
            case "release": Input.MouseUp(new Vector3(Number(w, 1), Number(w, 2), 0)); break;
            case "show": Engine.Output(Show(w.Length > 1 ? Arg(w) : null)); return;
            case "quit": Application.Quit(); return;
            default: throw new ArgumentException("commands: wait S, click NAME, key NAME, tilt X Y Z, press/move/release X Y, show [NAME], quit");
        }
        Engine.Frame();
    }

    static string Arg(string[] w)
    {
        if (w.Length < 2) throw new ArgumentException(w[0] + " needs a name");
        return string.Join(" ", w.Skip(1));
    }

    static float Number(string[] w, int i)
    {
        float f;
        if (w.Length <= i || !float.TryParse(w[i], NumberStyles.Float, CultureInfo.InvariantCulture, out f))
            throw new ArgumentException(w[0] + " needs numbers");
        return f;
    }

    /// <summary>The active object of that name (or /absolute/path), searched depth first.</summary>
    public static Transform Find(string name)
    {
        if (name.StartsWith("/"))
        {
            GameObject go = GameObject.Find(name);
            return go == null ? null : go.transform;
        }
        foreach (GameObject root in Engine.Roots())
        {
            Transform t = Find(root.transform, name);
            if (t != null) return t;
        }
        return null;
    }

    static Transform Find(Transform t, string name)
    {
        if (!t.gameObject.activeInHierarchy) return null;
        if (t.name == name) return t;
        foreach (Transform c in t)
        {
            Transform f = Find(c, name);
            if (f != null) return f;
        }
        return null;
    }

    /// <summary>A tap: the finger pressed on the object's screen point, and a frame later lifted
    /// there; lastHit is the object; OnClick goes to it, or up its parents to the first script
    /// that handles it, as the button wiring of the scene would send it.</summary>
    public static void Click(string name)
    {
        Transform t = Find(name);
        if (t == null) throw new ArgumentException("no active object " + name);
        Vector3 point = ScreenPoint(t);
        Input.MouseDown(point);
        Engine.Frame();
        Input.MouseUp(point);
        UICamera.lastHit = new RaycastHit(t, Vector3.back);
        for (Transform p = t; p != null; p = p.parent)
            foreach (MonoBehaviour b in p.gameObject.GetComponents<MonoBehaviour>())
                if (Handles(b))
                {
                    b.SendMessage("OnClick");
                    return;
                }
        Engine.Output("[click] nothing handles " + name);
    }

    /// <summary>Where the object shows on the screen of the camera above it (its UI camera), or
    /// of the main camera: the inverse of the stand-in camera's orthographic ray.</summary>
    static Vector3 ScreenPoint(Transform t)
    {
        Camera cam = null;
        for (Transform p = t; p != null && cam == null; p = p.parent) cam = p.gameObject.GetComponents<Camera>().FirstOrDefault();
        if (cam == null) cam = Camera.mainCamera;
        if (cam == null) return new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        float k = cam.orthographicSize * 2 / Screen.height;
        Vector3 local = Quaternion.Inverse(cam.transform.rotation) * (t.position - cam.transform.position);
        return new Vector3(local.x / k + Screen.width / 2f, local.y / k + Screen.height / 2f, 0);
    }

    static bool Handles(MonoBehaviour b)
    {
        for (Type t = b.GetType(); t != null; t = t.BaseType)
            if (t.GetMethod("OnClick", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) != null)
                return true;
        return false;
    }

    /// <summary>The active objects under the named one (or every root) as an indented tree, with
    /// each label's text, sprite name and frame, and slider value.</summary>
    public static string Show(string name = null)
    {
        StringBuilder sb = new StringBuilder();
        if (name == null)
            foreach (GameObject root in Engine.Roots()) Print(root.transform, 0, sb);
        else
        {
            Transform t = Find(name);
            if (t == null) throw new ArgumentException("no active object " + name);
            Print(t, 0, sb);
        }
        return sb.ToString().TrimEnd();
    }

    static void Print(Transform t, int depth, StringBuilder sb)
    {
        if (!t.gameObject.activeSelf) return;
        sb.Append(' ', depth * 2).Append(t.name);
        foreach (Component c in t.gameObject.GetComponents<Component>())
        {
            if (c is AnimNum) sb.Append("  number ").Append(((AnimNum)c).curNum());
            else if (c is UILabel) sb.Append("  label \"").Append(((UILabel)c).text.Replace("\n", "\\n")).Append('"');
            else if (c is UISpriteAnimation) sb.Append("  frame ").Append(((UISpriteAnimation)c).currentFrame);
            else if (c is UISprite && ((UISprite)c).spriteName != "" && t.gameObject.GetComponents<UISpriteAnimation>().Length == 0) sb.Append("  sprite ").Append(((UISprite)c).spriteName);
            else if (c is UISlider) sb.Append("  slider ").Append(((UISlider)c).sliderValue.ToString("0.00", CultureInfo.InvariantCulture));
        }
        sb.Append('\n');
        foreach (Transform c in t) Print(c, depth + 1, sb);
    }
}
