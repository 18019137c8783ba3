// Test helper: starts the game the way host/ does and plays it with frames, clicks and keys.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using FENLEVIA;
using FENLEVIA.Data;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    internal static class Play
    {
        private static string _data;

        // A new player (empty save folder), or a restart of the last one; the title's cross-promotion
        // interstitial is closed first, as a player does, unless the test looks at it.
        public static void Start(bool restart = false, RuntimePlatform platform = RuntimePlatform.Android, bool keepCrossInterstitial = false)
        {
            // Every test starts from a fresh engine.
            Engine.Reset();
            // statics that a process restart would drop: GlobalValue's run state, BillingManager's store controller
            foreach (var f in typeof(GlobalValue).GetFields(BindingFlags.Public | BindingFlags.Static))
                f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
            // Needs a list, not the null left by the reset above.
            GlobalValue.spawnPosList = new List<float>();
            foreach (var name in new[] { "storeController", "extensionProvider" })
                typeof(FENLEVIA.Native.BillingManager).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            if (!restart)
            {
                // A new, empty save folder per new player. A restart keeps the last one.
                _data = Path.Combine(Path.GetTempPath(), "linebomb-test-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(_data);
            }
            Debug.WriteToConsole = false;
            Application.platform = platform;
            Application.persistentDataPath = _data;
            // A fixed seed makes spawns and random picks repeat from run to run.
            UnityEngine.Random.InitState(1);
            new GameObject("GameMain").AddComponent<GameMain>();
            // Time for the title to come up before its buttons are clicked.
            Wait(1.5f);
            if (!keepCrossInterstitial) Click("CrossClose");
        }

        // the first play's tutorial: jump, then switch
        public static void PassTutorial()
        {
            Click("Right");
            Wait(2);
            Click("Left");
            Wait(2);
        }

        private static List<string> _log;

        // Debug.Log lines from now on
        public static List<string> CaptureLog()
        {
            // Subscribes only once. The handler adds to whatever list _log holds, so earlier lists
            // stop receiving lines.
            if (_log == null) Application.logMessageReceived += (text, stack, type) => _log.Add(text);
            return _log = new List<string>();
        }

        public static void Wait(float seconds)
        {
            // Fixed 1/60 s frames. The small margin keeps float sums from adding a frame:
            // Wait(0.1f) steps 6 frames.
            for (var t = 0f; t < seconds - 0.0001f; t += 1f / 60f) Engine.Step(1f / 60f);
        }

        // the n-th active button of that name (cells share names)
        public static bool Click(string name, int n = 1)
        {
            // n counts from 1. Only buttons and toggles that are shown count.
            var go = Engine.AllObjects.Where(o => o.activeInHierarchy && o.name == name && (o.GetComponent<Button>() != null || o.GetComponent<Toggle>() != null) && Shown(o.transform))
                .Skip(n - 1).FirstOrDefault();
            var done = go != null && EventSystem.Click(go);
            // Every click, even a failed one, lets 6 frames pass.
            Wait(0.1f);
            return done;
        }

        private static bool Shown(Transform t)
        {
            for (; t != null; t = t.parent)
                if (t.GetComponent<CanvasGroup>()?.alpha <= 0f || t.localScale.x == 0f) return false;
            return true;
        }

        public static void Key(KeyCode key)
        {
            Engine.PressKey(key);
            Wait(0.1f);
        }

        public static T Find<T>(string name = null) where T : Component
        {
            return Engine.AllObjects.Where(o => name == null || o.name == name).Select(o => o.GetComponent<T>()).FirstOrDefault(c => c != null);
        }

        public static string TextOf(string name)
        {
            var go = Engine.AllObjects.First(o => o.name == name);
            // Falls back to a TextMeshPro text when there is no UI Text.
            return go.GetComponent<Text>()?.text ?? go.GetComponent<TMPro.TMP_Text>().text;
        }
    }
}
