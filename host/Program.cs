// Plays Unity's part for the game: seeds Random, sets the data folder and platform, adds the start
// object, runs frames and reads typed commands from standard input.
using System;
using System.Linq;
using System.Text;
using FENLEVIA.Libraries;
using FENLEVIA.UI;
using LineBomb.Ingame;
using UI.Popup;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using FENLEVIA;

/// <summary>
/// Headless driver. Each non-empty, non-# input line is echoed with "&gt; " before it runs, so the
/// output reads as a transcript.
/// </summary>
public static class Program
{
    private const float FrameTime = 1f / 60f;

    public static int Main(string[] args)
    {
        Application.platform = args.Contains("--ios") ? RuntimePlatform.IPhonePlayer : RuntimePlatform.Android;
        var dataIdx = Array.IndexOf(args, "--data");
        // --data and --seed take the next argument as their value. Without them the data folder is
        // ./save and the seed is 1, so runs repeat.
        Application.persistentDataPath = dataIdx >= 0 ? args[dataIdx + 1] : System.IO.Path.Combine(Environment.CurrentDirectory, "save");
        System.IO.Directory.CreateDirectory(Application.persistentDataPath);
        var seedIdx = Array.IndexOf(args, "--seed");
        UnityEngine.Random.InitState(seedIdx >= 0 ? int.Parse(args[seedIdx + 1]) : 1);

        new GameObject("GameMain").AddComponent<GameMain>();
        // Start-up gets one second of game time (60 frames) before the first command.
        Run(1f);

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#")) continue;
            Console.WriteLine("> " + line.Trim());
            // A click, key or toggle without an argument becomes "?", which falls to the usage
            // text instead of reading words[1].
            if (words.Length < 2 && (words[0] == "click" || words[0] == "key" || words[0] == "toggle")) words = new[] { "?" };
            switch (words[0])
            {
                // Invariant culture, so "0.5" parses the same in every locale.
                case "wait": Run(words.Length > 1 ? float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture) : 1f); break;
                case "click": Say(Click(words[1], words.Length > 2 ? int.Parse(words[2]) : 1) ? null : "no clickable button: " + words[1]); Settle(); break;
                case "key": if (Enum.TryParse<KeyCode>(words[1], true, out var key)) Engine.PressKey(key); else Say("no key: " + words[1]); Run(0.1f); break;
                case "toggle": Say(SetToggle(words[1], words.Length > 2 && words[2] == "on") ? null : "no toggle: " + words[1]); Run(0.1f); break;
                case "pause": Engine.ApplicationPause(words.Length > 1 && words[1] == "on"); Run(0.1f); break;
                case "look": Console.WriteLine(Look()); break;
                case "quit": return 0;
                default: Say("commands: wait <s>, click <button> [n], key <KeyCode>, toggle <name> on|off, pause on|off, look, quit"); break;
            }
        }
        return 0;
    }

    private static void Say(string text)
    {
        if (text != null) Console.WriteLine(text);
    }

    private static void Run(float seconds)
    {
        // Only whole 1/60 s frames run. The 0.0001 slack keeps float drift from adding a frame,
        // e.g. 0.1 s gives 6 frames.
        for (var t = 0f; t < seconds - 0.0001f; t += FrameTime) Engine.Step(FrameTime);
    }

    // 누른 뒤 씬 전환이 끝날 때까지 (전환 중에는 씬이 뒤로 가기를 받지 않는다)
    private static void Settle()
    {
        Run(0.1f);
        // Waits at most 2 s of frames for a transition to end, so a stuck transition cannot stall
        // the driver.
        for (var t = 0f; t < 2f && Singleton<GameSceneManager>.Instance.IsTransition; t += FrameTime) Engine.Step(FrameTime);
    }

    private static GameObject[] Named(string name)
    {
        // Only objects active in the hierarchy count, and names match case-insensitively.
        return Engine.AllObjects.Where(o => o.activeInHierarchy && string.Equals(o.name, name, StringComparison.OrdinalIgnoreCase)).ToArray();
    }

    // 같은 이름의 셀 버튼은 n 번째 (1부터)
    private static bool Click(string name, int n)
    {
        // n is 1-based. Skip with a count of zero or less skips nothing, so n <= 1 picks the first
        // match.
        var go = Named(name).Where(o => o.GetComponent<Button>() != null && Visible(o.transform)).Skip(n - 1).FirstOrDefault();
        return go != null && EventSystem.Click(go);
    }

    private static bool SetToggle(string name, bool on)
    {
        var toggle = Named(name).Select(go => go.GetComponent<Toggle>()).FirstOrDefault(t => t != null);
        if (toggle == null) return false;
        // A click flips the toggle, so it is clicked only when the state differs and an
        // already-set toggle fires nothing.
        if (toggle.isOn != on) EventSystem.Click(toggle.gameObject);
        return true;
    }

    private static bool Visible(Component c)
    {
        if (!c.gameObject.activeInHierarchy) return false;
        for (var t = c.transform; t != null; t = t.parent)
        {
            var group = t.GetComponent<CanvasGroup>();
            // && binds before ||, so alpha is only checked where a CanvasGroup exists. A zero x or
            // y scale on any ancestor also hides.
            if (group != null && group.alpha <= 0f || t.localScale.x == 0f || t.localScale.y == 0f) return false;
        }
        return true;
    }

    private static Color ColourOf(Component c)
    {
        var graphic = c.GetComponent<Graphic>();
        if (graphic != null) return graphic.color;
        var sprite = c.GetComponent<SpriteRenderer>();
        // Tries Graphic, then SpriteRenderer, else the ParticleSystem start colour; the object
        // needs one of the three.
        return sprite != null ? sprite.color : c.GetComponent<ParticleSystem>().main.startColor.color;
    }

    private static string Hex(Color c)
    {
        // Each channel is clamped to 0..1 and rounded, e.g. 0.5 * 255 = 127.5 rounds to 128. Alpha
        // is left out.
        int B(float v) => (int)Math.Round(Mathf.Clamp01(v) * 255f);
        return $"#{B(c.r):X2}{B(c.g):X2}{B(c.b):X2}";
    }

    private static string Look()
    {
        var sb = new StringBuilder();
        sb.AppendLine("scene: " + Singleton<GameSceneManager>.Instance.CurrSceneType);
        sb.AppendLine("popups: " + string.Join(", ", Singleton<PopupManager>.Instance.popupStack.Select(p => p.name)));
        var texts = Engine.AllObjects.SelectMany(o => o.GetComponents<Text>()).Where(Visible).Select(t => t.name + "=\"" + t.text + "\"")
            .Concat(Engine.AllObjects.SelectMany(o => o.GetComponents<TMPro.TMP_Text>()).Where(t => Visible(t) && t.alpha > 0f).Select(t => t.name + "=\"" + t.text + "\""));
        sb.AppendLine("texts: " + string.Join(", ", texts));
        var buttons = Engine.AllObjects.SelectMany(o => o.GetComponents<Button>()).Where(b => Visible(b) && EventSystem.CanClick(b.gameObject)).Select(b => b.name);
        // Cell buttons share names, so each name is listed once.
        sb.AppendLine("buttons: " + string.Join(", ", buttons.Distinct()));
        var colours = Engine.AllObjects.SelectMany(o => o.GetComponents<SkinColorObject>()).Where(Visible)
            .GroupBy(s => s.SkinKey).Select(g => g.Key + "=" + Hex(ColourOf(g.First())));
        sb.AppendLine("colours: " + string.Join(", ", colours));
        var ch = Singleton<IngameController>.Instance.CurrCharacter;
        if (ch != null)
            sb.Append($"ball: {ch.CharacterState}, distance {ch.CharacterDistance:0.0}, score {Singleton<IngameController>.Instance.Score}, playing {Singleton<IngameController>.Instance.IsPlaying}, fever {ch.IsFeverMode}, sprite {ch.transform.Find("Body").GetComponent<SpriteRenderer>().sprite?.name}");
        return sb.ToString();
    }
}
